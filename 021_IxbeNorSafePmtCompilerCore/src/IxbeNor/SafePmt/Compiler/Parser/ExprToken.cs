using System;
using System.Diagnostics;
using System.Globalization;

namespace IxbeNor.SafePmt.Compiler.Parser
{
    /// <summary>
    /// Tokens start as raw text and are parsed lazily on first read of IsValue or Value; a token
    /// built from a number is already evaluated.
    /// </summary>
    [DebuggerDisplay("{_token}, {_value}")]
    public class ExprToken
    {
        private string _token;
        private bool _evaluated;
        private double _value;

        /// <summary>
        /// Create a ExprToken
        /// </summary>
        /// <param name="token">original token text</param>
        public ExprToken(string token)
        {
            _value = 0;
            _token = token;
            _evaluated = false;
        }

        /// <summary>
        /// Create a evaluated ExprToken
        /// </summary>
        /// <param name="value">evaluated value</param>
        public ExprToken(double value)
        {
            _token = null;
            _evaluated = true;
            _value = value;
        }

        /// <summary>
        /// read original token text
        /// </summary>
        public string Token
        {
            get { return _token; }
        }

        /// <summary>
        /// return if it can be evaluated as value
        /// </summary>
        public bool IsValue
        {
            get
            {
                // A token that fails every parse stays unevaluated, so each later read parses it
                // again and still reports false.
                if (!_evaluated) Parse();
                return _evaluated;
            }
        }

        /// <summary>
        /// return evaluated value
        /// </summary>
        public double Value
        {
            get
            {
                if (!_evaluated) Parse();
                return _value;
            }
        }

        /// <summary>
        /// evaluate the original token text, try to understand it and convert to value
        /// </summary>
        protected void Parse()
        {
            // try parse token as integer number
            if (TryParseIntegerNumber(_token, ref _value))
            {
                _evaluated = true;
                return;
            }

            // try parse token as hex number
            if (TryParseHexNumber(_token,ref _value))
            {
                _evaluated = true;
                return;
            }

            // try parse token as double
            if (double.TryParse(_token, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _value))
            {
                _evaluated = true;
                return;
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ExprToken other))
                return false;

            // Two evaluated tokens compare by number, two raw tokens by text; a raw token never
            // equals an evaluated one, even "5" against 5.0.
            if (_token == null && other._token == null)
                return _value == other._value;

            if(_token != null && other._token != null)
                return _token == other._token;

            return false;
        }

        public override int GetHashCode()
        {
            // Reference-based hash, so equal tokens can hash differently and should not serve as
            // dictionary keys.
            return base.GetHashCode();
        }

        public static bool TryParseIntegerNumber(string input, ref double output)
        {
            if(int.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out var dest))
            {
                output = dest;
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool TryParseHexNumber(string input, ref double output)
        {
            // Only the prefix is checked here; the rest must be unsigned hex, so "0xFF" gives 255
            // and "0x" alone is rejected.
            if (input.IndexOf("0x") == 0 || input.IndexOf("0X") == 0)
            {
                if (input.Length > 2 && uint.TryParse(input.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var dest))
                {
                    output = dest;
                    return true;
                }
            }
            return false;
        }
    }
}
