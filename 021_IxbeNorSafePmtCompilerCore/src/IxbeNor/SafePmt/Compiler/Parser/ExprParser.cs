/*
 * Evaluates arithmetic, comparison and bitwise text expressions to a double. Parse first replaces
 * some brace-delimited groups by their recursively computed values. Tokenize then cuts the text at
 * operator symbols, brackets, commas and spaces. Evaluate reduces the token list in three stages:
 * brackets and function calls innermost first, then comma-separated lists, then operators by
 * priority. Operators, functions and variables live in three dictionaries that Setup fills from
 * the constructor and the Add methods extend; the split pattern is built once, right after Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxbeNor.SafePmt.Compiler.Parser
{
    /// <summary>
    /// Operator entry used by Evaluate. Execute applies the binary function to two operand values,
    /// and ExecuteUnary applies the one-argument function to one value; each returns a new
    /// ExprToken holding the result. When two operators compete, Evaluate runs the one with the
    /// lower or equal Priority first.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{_oper}, Priority = {_priority}")]
    public class ExprOperator
    {
        /// <summary>
        /// Read only by the DebuggerDisplay attribute; Evaluate finds operators by their dictionary
        /// key.
        /// </summary>
        private string _oper;
        private Func<double, double, double> _func;
        /// <summary>
        /// Null for operators built with the three-argument constructor, so only operators given a
        /// unary function can act as a sign, as in -5 or 2*-3.
        /// </summary>
        private Func<double, double> _funcUnary;
        /// <summary>
        /// Lower numbers bind tighter; see the priority step in Evaluate.
        /// </summary>
        private int _priority;

        public ExprOperator(string oper, Func<double, double, double> func, int priority)
        {
            _oper = oper;
            _func = func;
            _funcUnary = null;
            _priority = priority;
        }

        /// <summary>
        /// Used for operators that may also stand before a single operand, such as + and - in
        /// Setup.
        /// </summary>
        public ExprOperator(string oper, Func<double, double, double> func, Func<double, double> funcUnary, int priority)
        {
            _oper = oper;
            _func = func;
            _funcUnary = funcUnary;
            _priority = priority;
        }

        public int Priority
        {
            get
            {
                return _priority;
            }
        }

        public ExprToken Execute(ExprToken arg1, ExprToken arg2)
        {
            return new ExprToken(_func(arg1.Value, arg2.Value));
        }

        /// <summary>
        /// Called by Evaluate for a leading sign and for an operator that directly follows another;
        /// it needs _funcUnary to be set.
        /// </summary>
        public ExprToken ExecuteUnary(ExprToken arg1)
        {
            return new ExprToken(_funcUnary(arg1.Value));
        }
    }

    public class ExprParser
    {
        /// <summary>
        /// Keys are the operator symbols; those present when the constructor runs also become split
        /// points of the tokenizer.
        /// </summary>
        private Dictionary<string, ExprOperator> _mapOperators = new Dictionary<string, ExprOperator>();
        /// <summary>
        /// Named constants. Evaluate checks this map before operators, so a name here wins over an
        /// operator with the same text.
        /// </summary>
        private Dictionary<string, double> _mapVariables = new Dictionary<string, double>();
        /// <summary>
        /// A function name is recognised only when it is the token right before an opening bracket;
        /// the function receives all comma-separated argument values as one array.
        /// </summary>
        private Dictionary<string, Func<double[], double>> _mapFunctions = new Dictionary<string, Func<double[], double>>();
        /// <summary>
        /// Built once in the constructor, so operators added later through AddOperator are
        /// evaluated but do not split text; they need spaces or brackets around them to become
        /// separate tokens.
        /// </summary>
        private string _tokenizerPattern = string.Empty;
        /// <summary>
        /// Matches a literal '{'; Parse uses it with a count of 1 to drop only the first brace.
        /// </summary>
        private static readonly Regex _innerPartRegex = new Regex(Regex.Escape("{"));

        /// <summary>
        /// Matches '{', then word characters only (letters, digits, underscore), then '}', so a
        /// group holding operators, spaces or nested braces is not matched.
        /// </summary>
        private static readonly Regex _regexObj = new Regex(@"{\w*}");

        /// <summary>
        /// Substrings removed from the expression before tokenizing, in the order they were added.
        /// </summary>
        private List<string> _ignoreTokens = new List<string>();
        /// <summary>
        /// Next automatic priority; it advances only when AddOperator is given a negative priority.
        /// </summary>
        private int _nextPriority = 0;
        /// <summary>
        /// When true and no UserVariableEvent handler is attached, an unknown token that is the
        /// last one in its token list is dropped instead of raising an error.
        /// </summary>
        private bool _ignoreLastUnknownToken = true;

        /// <summary>
        /// Set to null at the start of each Parse and assigned when evaluation completes; Value
        /// reads it.
        /// </summary>
        private ExprToken m_result;

        /// <summary>
        /// With empty marks, the expression is not split on marks, so no text is treated as a
        /// marked variable.
        /// </summary>
        private string[] _variableMarks = new string[] { "", "" };
        /// <summary>
        /// Обработчик неизвестных переменных. Возвращает действительное значение,
        /// связываемое с именем недействительной переменной.
        /// </summary>
        public event UserVariableHandlerDelegate UserVariableEvent;

        /// <summary>
        /// Receives the text of an unknown token and returns the number to use for it.
        /// </summary>
        public delegate double UserVariableHandlerDelegate(string name);

        /// <summary>
        /// Setup must run before the pattern is built, because the split pattern takes its operator
        /// symbols from _mapOperators at this point.
        /// </summary>
        public ExprParser()
        {
            //Create all standard parser
            Setup();

            //Build tokenizer
            List<string> toksSplit = _mapOperators.Keys.ToList();
            // Spaces, brackets and commas also split the text, although they are not operators.
            toksSplit.Add(" ");
            toksSplit.Add("(");
            toksSplit.Add(")");
            toksSplit.Add(",");

            // The alternation keeps delimiters, because Regex.Split with a capture group returns
            // them as tokens. Operators are listed longest first, so ">=" is tried before ">"
            // and a multi-character operator is kept whole.
            _tokenizerPattern = "(" + String.Join("|", toksSplit.OrderByDescending(obj => obj.Length).Select(obj => Regex.Escape(obj)).ToArray()) + ")";
        }

        /// <summary>
        /// Result of the last completed Parse; reading it before any Parse, or after a Parse that
        /// threw, dereferences a null m_result.
        /// </summary>
        public double Value
        {
            get
            {
                return m_result.Value;
            }
        }

        /// <summary>
        /// Read by Evaluate at each unknown token; see _ignoreLastUnknownToken.
        /// </summary>
        public bool IgnoreLastUnknownToken
        {
            get
            {
                return _ignoreLastUnknownToken;
            }
            set
            {
                _ignoreLastUnknownToken = value;
            }
        }

        /// <summary>
        /// Add a new operator to the parser
        /// </summary>
        /// <param name="oper"></param>
        /// <param name="func"></param>
        /// <param name="priority"></param>
        public void AddOperator(string oper, Func<double, double, double> func, int priority = -1)
        {
            // A negative priority takes the next automatic one. An explicit priority leaves the
            // counter unchanged, so "-" in Setup shares the level of "+" without shifting the
            // operators registered after it.
            if (priority < 0)
            {
                priority = _nextPriority;
                _nextPriority++;
            }

            ExprOperator exprOper = new ExprOperator(oper, func, priority);
            // Dictionary.Add throws ArgumentException when the symbol is already registered, so an
            // operator cannot be replaced this way.
            _mapOperators.Add(oper, exprOper);
        }

        /// <summary>
        /// Add a new operator to the parser
        /// </summary>
        /// <param name="oper"></param>
        /// <param name="func"></param>
        /// <param name="funcUnary"></param>
        /// <param name="priority"></param>
        public void AddOperator(string oper, Func<double, double, double> func, Func<double, double> funcUnary, int priority = -1)
        {
            if (priority < 0)
            {
                priority = _nextPriority;
                _nextPriority++;
            }

            ExprOperator exprOper = new ExprOperator(oper, func, funcUnary, priority);
            _mapOperators.Add(oper, exprOper);
        }

        /// <summary>
        /// Add a new variable to the parser
        /// </summary>
        /// <param name="name"></param>
        /// <param name="val"></param>
        public void AddVariable(string name, double val)
        {
            // A duplicate name throws, so an existing variable such as PI cannot be updated
            // through this method.
            _mapVariables.Add(name, val);
        }

        /// <summary>
        /// Add a new function to the parser
        /// </summary>
        /// <param name="name"></param>
        /// <param name="func"></param>
        public void AddFunction(string name, Func<double[], double> func)
        {
            // A duplicate name throws. The delegate checks its own argument count, as the ones in
            // Setup do.
            _mapFunctions.Add(name, func);
        }

        /// <summary>
        /// Token för vilka alla förekomster i strängen tas bort innan tokenisering
        /// </summary>
        /// <param name="token"></param>
        public void AddIgnoreToken(string token)
        {
            // Null and empty tokens are skipped, because string.Replace in Tokenize throws on an
            // empty search string.
            if (!string.IsNullOrEmpty(token)) _ignoreTokens.Add(token);
        }

        /// <summary>
        /// Mark i uttrycket som betecknar början resp. slutet på variabler vilka innehåller operatorer.
        /// </summary>
        /// <param name="start">Variabelns startmarkering</param>
        /// <param name="end">Variabelns slutmarkering</param>
        public void AddVariableMarks(string start, string end)
        {
            // A null or empty argument keeps the current mark; Tokenize splits on marks only when
            // both marks are non-empty.
            if (!string.IsNullOrEmpty(start)) _variableMarks[0] = start;
            if (!string.IsNullOrEmpty(end)) _variableMarks[1] = end;
        }

        /// <summary>
        /// Parse an expression and compute the value
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public double Parse(string expression)
        {

            m_result = null;
            // The first '{' and the last '}' of the whole text are removed before searching, so
            // the outermost braces are never matched. For "{x}" this leaves "x" with no match,
            // which ends the recursion when the nested call below receives "{x}" itself. In
            // "{a}+{b}+{c}" only "{b}" is found.
            var innerExpressions = getAllInnerExpr(ReplaceLastOccurrence(_innerPartRegex.Replace(expression, "", 1), "}", ""));
            // Each replacement swaps every occurrence of that braced text at once, so a later
            // match with the same text finds nothing left to replace.
            foreach (Match innerExpression in innerExpressions)
            {
                // The number is inserted in the invariant format, the one the tokenizer reads back,
                // so a decimal comma of the current culture cannot split it as an argument list.
                expression = expression.Replace(innerExpression.Value, Parse(innerExpression.Value).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            List<ExprToken> outTokens = new List<ExprToken>();
            Tokenize(expression, outTokens);

            List<ExprToken> retVals = new List<ExprToken>();
            // A null retVars makes Evaluate compute real values instead of collecting names with
            // zeros in their place.
            Evaluate(outTokens, retVals, null);

            // A top-level comma list such as "1,2" yields two values and is rejected here; commas
            // are accepted only inside the brackets of a function call.
            if (retVals.Count != 1)
                throw new ArithmeticException("Invalid number of return values!");
            m_result = retVals[0];
            return m_result.Value;

            
        }
        /// <summary>
        /// Removes or replaces only the final occurrence of Find and returns Source unchanged when
        /// there is none; ("a}b}", "}", "") gives "a}b".
        /// </summary>
        public static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);

            if (place == -1)
                return Source;

            return Source.Remove(place, Find.Length).Insert(place, Replace);
        }
        /// <summary>
        /// Returns the matches in left-to-right order; each match text includes its braces.
        /// </summary>
        public static MatchCollection getAllInnerExpr(string expression)
        {
            return _regexObj.Matches(expression);
        }

        /// <summary>
        /// Extract all variables in the expression.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public List<string> ExtractVariables(string expression)
        {
            // Tokenize applies the same ignore tokens and variable marks as Parse, but there is no
            // brace substitution or evaluation here.
            List<ExprToken> outTokens = new List<ExprToken>();
            Tokenize(expression, outTokens);
            // Duplicates are kept, so "x*x" lists x twice. Registered variables such as PI are
            // listed too, because only operators, functions, values, brackets and commas are
            // filtered out.
            List<string> vars = new List<string>();
            // Operators, numbers, brackets, commas and function names are skipped.
            foreach (var item in outTokens.Where(t => !_mapOperators.ContainsKey(t.Token) && !t.IsValue && t.Token != "(" && t.Token != ")" && t.Token != "," && !_mapFunctions.ContainsKey(t.Token)))
                vars.Add(item.Token);
            return vars;
        }

        /// <summary>
        /// Split the expression into valid tokens
        /// </summary>
        /// <param name="expr"></param>
        /// <param name="tokens"></param>
        protected void Tokenize(string expr, List<ExprToken> tokens)
        {
            string exprStr = (string)expr.Clone();

            //Ta bort token som ska ignoreras
            foreach (string ignoreToken in _ignoreTokens)
                exprStr = exprStr.Replace(ignoreToken, "");

            //Exrahera variabler
            string matchPattern = @"(" + Regex.Escape(_variableMarks[0]) + "|" + Regex.Escape(_variableMarks[1]) + ")";
            // Marks come back from Regex.Split as separate tokens because the pattern captures
            // them; a start mark turns this flag on and an end mark turns it off.
            bool isInVariable = false;
            // With marks "[" and "]", "[a-b]+1" splits into "", "[", "a-b", "]" and "+1", which
            // gives the tokens "a-b", "+" and "1".
            foreach (string token in (string.IsNullOrEmpty(_variableMarks[0]) || string.IsNullOrEmpty(_variableMarks[1]) ? new string[] { exprStr } : Regex.Split(exprStr, matchPattern)))
            {
                if (token == _variableMarks[0])
                    isInVariable = true;
                else if (token == _variableMarks[1])
                    isInVariable = false;
                else if (isInVariable)
                {
                    // Text between marks becomes one untrimmed token, even if it holds operators
                    // or spaces.
                    if (!string.IsNullOrEmpty(token))
                        tokens.Add(new ExprToken(token));
                }
                else
                {
                    // Empty pieces between adjacent delimiters, and the spaces themselves, are
                    // trimmed to nothing and dropped.
                    foreach (string sn in Regex.Split(token, _tokenizerPattern))
                    {
                        string trim = sn.Trim();
                        if (!string.IsNullOrEmpty(trim))
                            tokens.Add(new ExprToken(trim));
                    }
                }
            }
        }

        /// <summary>
        /// Execute a valid set of expression tokens.
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="retVals"></param>
        /// <param name="retVars"></param>
        private void Evaluate(List<ExprToken> tokens, List<ExprToken> retVals, List<string> retVars)
        {
            //Parenteserna
            for (int parPos = tokens.LastIndexOf(new ExprToken("(")); //sista positionen av (
                parPos >= 0;
                parPos = tokens.LastIndexOf(new ExprToken("(")))
            {
                // Because no '(' follows parPos, the first ')' after it closes this bracket, which
                // makes it an innermost pair. In "max(2,3)+1" the tokens "2 , 3" evaluate to two
                // values, max is found just before the bracket, and "3 + 1" remains.
                int closeParPos = tokens.IndexOf(new ExprToken(")"), parPos); //hittar slutet av (
                if (closeParPos < 0)
                    throw new ArithmeticException("Missing closing bracket!");

                List<ExprToken> funcToks = new List<ExprToken>();
                // Each pass takes the element at parPos + 1, because each removal shifts the rest
                // left. Afterwards tokens[parPos] is '(' and then ')', which the two calls below
                // remove.
                for (int i = parPos + 1; i < closeParPos; ++i)
                {
                    funcToks.Add(tokens[parPos + 1]);
                    tokens.RemoveAt(parPos + 1);
                }
                tokens.RemoveAt(parPos);
                tokens.RemoveAt(parPos);

                List<ExprToken> subRetVals = new List<ExprToken>();
                // Only commas can make the inner list yield several values; at least one value is
                // required here.
                Evaluate(funcToks, subRetVals, retVars);
                if (subRetVals.Count == 0)
                    throw new ArithmeticException("Invalid number of return values!");

                //Kolla om det är en funktion:
                Func<double[], double> func = null;

                // Removing the function name shifts the bracket position left by one, so the
                // result is inserted at parPos - 1 below.
                if ((parPos - 1 >= 0) && (_mapFunctions.TryGetValue(tokens[parPos - 1].Token, out func)))
                    tokens.RemoveAt(parPos - 1);

                if (func == null)
                {
                    // Plain brackets must hold exactly one value, so "(1,2)" without a function
                    // name throws.
                    if (subRetVals.Count != 1)
                        throw new ArithmeticException("Invalid number of return values!");

                    ExprToken retToken = subRetVals[0]; //Ersätt parenteserna med returvärdet
                    tokens.Insert(parPos, retToken);
                }
                else
                {
                    List<double> args = new List<double>();
                    foreach (ExprToken token in subRetVals)
                        args.Add(token.Value);
                    // All argument values are passed in order, and the function checks the count
                    // itself.
                    var ret = new ExprToken(retVars == null ? func(args.ToArray()) : 0); //Vi vill ej substituera värden i debugläge
                    tokens.Insert(parPos - 1, ret);
                }
            }

            //Combinations and subformulas
            int cPos = 0;
            // Splits the list at commas, evaluates each segment on its own and appends its single
            // value to retVals. Setting sPos to the list end picks up the segment after the last
            // comma, so "2,3" gives [2, 3]. With no comma, sPos is -1 and the loop is skipped.
            int sPos = tokens.IndexOf(new ExprToken(","));
            while (cPos < sPos)
            {
                List<ExprToken> cToks = new List<ExprToken>();
                for (int i = cPos; i < sPos; ++i)
                {
                    cToks.Add(tokens[cPos]);
                    tokens.RemoveAt(cPos);
                }
                // No comma follows the last segment, so this guard avoids removing past the end of
                // the list.
                if (cPos < tokens.Count)
                    tokens.RemoveAt(cPos); //,

                List<ExprToken> subRetVals = new List<ExprToken>();
                Evaluate(cToks, subRetVals, retVars);
                if (subRetVals.Count != 1)
                    throw new ArithmeticException("Invalid number of return values!");
                retVals.Add(subRetVals[0]);

                sPos = tokens.IndexOf(new ExprToken(","));
                if (sPos < 0)
                    sPos = tokens.Count;
            }

            //Equations
            if (retVals.Count > 0) //Variabler och funktioner för sig går ej att evaulera
                return;

            // The operator stage is a small reducer. ops holds at most three operand values and
            // l_exprOper and r_exprOper hold the pending operators between them. u_exprOper is a
            // sign waiting for the operand at unaryPos, and negative marks an operator read before
            // any operand. Each pass either performs one reduction or consumes one token.
            bool negative = false;
            ExprOperator l_exprOper = null;
            ExprOperator r_exprOper = null;
            ExprOperator u_exprOper = null;
            int unaryPos = 0;
            List<ExprToken> ops = new List<ExprToken>();

            while ((tokens.Count != 0) || (l_exprOper != null) || (r_exprOper != null))
            {
                // Fires once the operand after a sign has arrived. In "2*-3" the '-' waits at
                // unaryPos 1 until 3 is pushed, then 3 becomes -3 and 2*-3 gives -6.
                if ((u_exprOper != null) && (ops.Count > unaryPos)) //Exekvera unär operand efter operator
                {
                    ops[unaryPos] = (retVars == null ? u_exprOper.ExecuteUnary(ops[unaryPos]) : new ExprToken(0)); //Vi vill ej substituera värden i debugläge
                    u_exprOper = null;
                }

                else if ((l_exprOper != null) && negative && (ops.Count == 1)) //Exekvera negativ operand
                {
                    // A leading operator acts as a sign on the first operand: in "-5+2", 5 becomes
                    // -5 before '+' is read, giving -3. The operator is then cleared, so it is not
                    // also applied as a binary operator.
                    ops[0] = (retVars == null ? l_exprOper.ExecuteUnary(ops[0]) : new ExprToken(0)); //Vi vill ej substituera värden i debugläge
                    l_exprOper = null;
                    negative = false;
                }

                else if ((l_exprOper != null) && (r_exprOper != null) && (ops.Count == 3)) //Beräkna med prioritet
                {
                    // The lower or equal priority number runs first, so equal levels go left to
                    // right. In "1+2*3", '+' is 5 and '*' is 4, so 2*3 runs first and leaves 1 and
                    // 6 with '+'. In "1-2+3", 1-2 runs first and the result is 2.
                    if (l_exprOper.Priority <= r_exprOper.Priority)
                    {
                        ops[0] = (retVars == null ? l_exprOper.Execute(ops[0], ops[1]) : new ExprToken(0)); //Vi vill ej substituera värden i debugläge
                        ops.RemoveAt(1);

                        // The right operator moves into the left slot, which frees the right slot
                        // for the next operator.
                        l_exprOper = r_exprOper;
                        r_exprOper = null;
                    }
                    else
                    {
                        ops[1] = (retVars == null ? r_exprOper.Execute(ops[1], ops[2]) : new ExprToken(0)); //Vi vill ej substituera värden i debugläge
                        ops.RemoveAt(2);
                        r_exprOper = null;
                    }
                }

                else if (tokens.Count == 0) //Beräkna eventuell sista biten
                {
                    // Computes the remaining left operator once the tokens are used up; with only
                    // one operand, as in "1+", it throws.
                    if (l_exprOper != null)
                    {
                        if (ops.Count != 2)
                            throw new ArithmeticException("Invalid number of arguments");

                        ops[0] = (retVars == null ? l_exprOper.Execute(ops[0], ops[1]) : new ExprToken(0)); //Vi vill ej substituera värden i debugläge
                        ops.RemoveAt(1);
                        l_exprOper = null;
                    }
                }

                else
                {
                    // The lookup order is variable, then operator, then numeric value, then
                    // unknown-token handling.
                    double val = 0.0f;

                    if ((tokens[0].Token != null))
                    {
                        if (_mapVariables.TryGetValue(tokens[0].Token, out val))
                        {
                            // Each variable name is collected only once; Parse passes null, so
                            // nothing is collected there.
                            if ((retVars != null) && (!retVars.Contains(tokens[0].Token)))
                                retVars.Add(tokens[0].Token);
                            ops.Add(new ExprToken(val));
                            tokens.RemoveAt(0);
                            continue;
                        }

                        ExprOperator exprOper = null;
                        if (_mapOperators.TryGetValue(tokens[0].Token, out exprOper))
                        {
                            // An operator that arrives when each operand so far is already paired
                            // with an operator (one operand after l_exprOper, two after
                            // r_exprOper) has no left operand of its own, so it is kept as a sign
                            // for the next operand.
                            if ((l_exprOper != null) && (ops.Count == (r_exprOper == null ? 1 : 2)))
                            {
                                // An operator directly after another applies as unary to the next operand.
                                u_exprOper = exprOper;
                                unaryPos = ops.Count;
                                tokens.RemoveAt(0);
                                continue;
                            }
                            if (l_exprOper == null)
                                l_exprOper = exprOper;
                            else if (r_exprOper == null)
                                r_exprOper = exprOper;
                            // Marks an operator read before any operand; the sign step above then
                            // applies it to the first operand.
                            negative = (ops.Count == 0);
                            tokens.RemoveAt(0);
                            continue;
                        }
                    }

                    if (tokens[0].IsValue)
                    {
                        ops.Add(tokens[0]);
                        tokens.RemoveAt(0);
                    }
                    else
                    {
                        if (tokens[0].Token != null)
                        {
                            // When a handler is attached it takes every unknown token, so the
                            // ignore-last rule below applies only when there is no handler.
                            if (UserVariableEvent != null)
                            {
                                val = UserVariableEvent(tokens[0].Token);
                                if ((retVars != null) && (!retVars.Contains(tokens[0].Token)))
                                    retVars.Add(tokens[0].Token);
                                ops.Add(new ExprToken(val));
                                tokens.RemoveAt(0);
                                continue;
                            }
                            else
                                if (_ignoreLastUnknownToken && tokens.Count == 1)
                            {
                                // Drops only the final token of the current list, and an unknown
                                // token anywhere else still throws. Inside brackets the list is
                                // the bracket content, so a trailing name there is dropped too.
                                tokens.RemoveAt(0);
                                continue;
                            }
                            else if (retVars != null)
                            {
                                if (!retVars.Contains(tokens[0].Token))
                                    retVars.Add(tokens[0].Token);
                                // When names are being collected, an unknown token is recorded and
                                // counts as 0, so evaluation can continue.
                                ops.Add(new ExprToken(0));
                                tokens.RemoveAt(0);
                                continue;
                            }
                        }

                        if (tokens[0].Token != null)
                            throw new ArithmeticException("Unknown token: " + tokens[0].Token);
                        throw new ArithmeticException("Unknown token");
                    }
                }
            }

            // Exactly one value must remain; "2 3" leaves two values and throws.
            if (ops.Count != 1)
                throw new ArithmeticException("Invalid number of arguments");
            retVals.Add(ops[0]);
        }

        /// <summary>
        /// Unit test just for fast templating.
        /// </summary>
        public static void UnitTest()
        {
            // Builds a parser and registers three variables; nothing is evaluated or checked.
            ExprParser kp = new ExprParser();
            kp.AddVariable("X", 5);
            kp.AddVariable("Y23", 3);
            kp.AddVariable("2Z3", 2);
        }

        /// <summary>
        /// Lägger till alla standardoperatorer, variabler och funktioner som stöds:
        /// Operatorer:
        /// '%', '^'、':'、'/'、'*'、'+'、'-'、'>'、'<'、'='、'>='、'<='、'|', 'BIT_OR', 'BIT_AND', 'BIT_SHL','BIT_SHR'
        /// Funktioner:
        ///  sqrt(), abs(), rem(), round(), if(), min(), max(), sin(), cos()、tan()、arcsin()、arccos()、arctan()
        /// Variabler:
        ///  PI
        /// </summary>
        private void Setup()
        {
            // Registration order sets the precedence, from "%" as the tightest to "BIT_SHR" as the
            // loosest, with "-" sharing the level of "+"; all these operators also join the tokenizer pattern.
            AddOperator("%", (double arg1, double arg2) => arg1 % arg2, -1);
            // The resulting priorities are: % 0, ^ 1, : 2, / 3, * 4, + and - 5, > 6, < 7, = 8, >=
            // 9, <= 10, | 11, BIT_OR 12, BIT_AND 13, BIT_SHL 14, BIT_SHR 15. '%' keeps the sign of
            // the dividend, so -7 % 3 is -1.
            AddOperator("^", (double arg1, double arg2) => Math.Pow(arg1, arg2), -1);
            // ':' divides like '/', but at its own tighter level.
            AddOperator(":", (double arg1, double arg2) => arg1 / arg2, -1);
            AddOperator("/", (double arg1, double arg2) => (arg1 / arg2), -1);
            AddOperator("*", (double arg1, double arg2) => (arg1 * arg2), -1);
            AddOperator("+", (double arg1, double arg2) => (arg1 + arg2), (double arg1) => (arg1), -1);
            // Passing the priority of '+' leaves _nextPriority unchanged, so '>' still gets 6.
            AddOperator("-", (double arg1, double arg2) => (arg1 - arg2), (double arg1) => (-arg1), _mapOperators["+"].Priority);
            // Comparisons yield 1 or 0, which the if function reads as true or false; '=' compares
            // doubles exactly.
            AddOperator(">", (double arg1, double arg2) => (arg1 > arg2 ? 1 : 0), -1);
            AddOperator("<", (double arg1, double arg2) => (arg1 < arg2 ? 1 : 0), -1);
            AddOperator("=", (double arg1, double arg2) => (arg1 == arg2 ? 1 : 0), -1);
            AddOperator(">=", (double arg1, double arg2) => (arg1 >= arg2 ? 1 : 0), -1);
            AddOperator("<=", (double arg1, double arg2) => (arg1 <= arg2 ? 1 : 0), -1);
            // '|' and BIT_OR both truncate their operands to long first, so 2.9 | 1 gives 3.
            AddOperator("|", (double arg1, double arg2) => ((long)arg1 | (long)arg2), -1);
            AddOperator("BIT_OR", (double arg1, double arg2) => ((long)arg1 | (long)arg2), -1);
            AddOperator("BIT_AND", (double arg1, double arg2) => ((long)arg1 & (long)arg2), -1);
            // Shift operands are truncated to int, and C# uses only the low five bits of the shift
            // count, so 1 BIT_SHL 33 gives 2.
            AddOperator("BIT_SHL", (double arg1, double arg2) => ((int)arg1 << (int)arg2), -1);
            AddOperator("BIT_SHR", (double arg1, double arg2) => ((int)arg1 >> (int)arg2), -1);

            AddFunction("sqrt", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Sqrt(args[0]);
            });

            AddFunction("abs", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Abs(args[0]);
            });

            AddFunction("rem", delegate (double[] args)
            {
                if (args.Length != 2)
                    throw new ArithmeticException("Invalid number of arguments");
                // IEEERemainder rounds the quotient to the nearest integer, unlike '%': rem(11,3)
                // is -1 while 11 % 3 is 2.
                return Math.IEEERemainder(args[0], args[1]);
            });

            AddFunction("round", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                // Math.Round without a mode rounds halves to even, so round(2.5) is 2 and
                // round(3.5) is 4.
                return Math.Round(args[0]);
            });

            AddFunction("min", delegate (double[] args)
            {
                if (args.Length != 2)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Min(args[0], args[1]);
            });

            AddFunction("max", delegate (double[] args)
            {
                if (args.Length != 2)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Max(args[0], args[1]);
            });

            AddFunction("sin", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                // Angles are in radians, as Math.Sin expects.
                return Math.Sin(args[0]);
            });

            AddFunction("arcsin", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Asin(args[0]);
            });

            AddFunction("cos", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Cos(args[0]);
            });
            AddFunction("arccos", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Acos(args[0]);
            });
            AddFunction("tan", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Tan(args[0]);
            });
            AddFunction("arctan", delegate (double[] args)
            {
                if (args.Length != 1)
                    throw new ArithmeticException("Invalid number of arguments");
                return Math.Atan(args[0]);
            });
            // All three arguments are computed before the call, so both branches are evaluated
            // whatever the condition; any nonzero condition selects args[1].
            AddFunction("if", delegate (double[] args)
            {
                if (args.Length != 3)
                    throw new ArithmeticException("Invalid number of arguments");
                if (args[0] != 0)
                    return args[1];
                else
                    return args[2];
            });

            // Registered last; a second AddVariable("PI", ...) would throw.
            AddVariable("PI", Math.PI);
        }
    }
}
