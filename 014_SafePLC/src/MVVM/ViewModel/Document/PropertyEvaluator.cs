/*
 * Recomputes library-defined derived data of element properties (default values, limits, units,
 * enable, visibility and validation) through one shared queue. Callers add owner/property pairs
 * with AddPropertyToEvaluate. The first pair added since the last run becomes the initiator, and
 * only Evaluate called with that same pair runs the queue. Each pass evaluates one property whose
 * function inputs are ready; the others are deferred and their unevaluated inputs are queued. This
 * repeats until the queue is empty or nothing can progress. EvaluateProperty fills each function's
 * inputs through FillInputsOfPropertyFunction, then writes the results into the property caches;
 * value notifications are sent only after the run state is reset.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Holds one queue of pending evaluations and the state of the run in progress; all callers
    /// share the instance from Current, so nested or reentrant calls see the same queue and the
    /// same initiator.
    /// </summary>
    internal class PropertyEvaluator
    {
        /// <summary>
        /// Backing field for the lazily created shared instance.
        /// </summary>
        private static PropertyEvaluator _current;
        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards; the static
        /// FillInputsForGlobalFunction also reaches the queue through it.
        /// </summary>
        public static PropertyEvaluator Current { get { if (_current == null) { _current = new PropertyEvaluator(); } return _current; } }

        /// <summary>
        /// Pending owner/property pairs; duplicates collapse by the equality of PropertyToEvaluate,
        /// and Evaluate removes an entry only after it was evaluated successfully or when the whole
        /// queue is given up.
        /// </summary>
        private HashSet<PropertyToEvaluate> _toEvaluate = new HashSet<PropertyToEvaluate>();
        /// <summary>
        /// Receives pairs added while a run is in progress, because Evaluate enumerates _toEvaluate
        /// with foreach and a HashSet must not change during enumeration; the entries are merged
        /// back after each pass.
        /// </summary>
        private HashSet<PropertyToEvaluate> _toEvaluateAddedDuringEvaluation = new HashSet<PropertyToEvaluate>();

        /// <summary>
        /// Object and property of the first pair added since the last run; Evaluate starts only for
        /// this pair, and its finally block clears both.
        /// </summary>
        private object _initiatorObject;
        private string _initiatorProperty;
        /// <summary>
        /// True while Evaluate works through the queue; it blocks nested runs and sends
        /// AddPropertyToEvaluate calls to the deferred set.
        /// </summary>
        private bool _evaluatingIsRunning;
        /// <summary>
        /// Set during a run when an evaluated property on the initiator object reports a change of
        /// its enable or visible state.
        /// </summary>
        private bool _flagChanged;
        /// <summary>
        /// Reports a flag change only while CallRaisePropertyChanged is true; with it false this
        /// always reads false, whatever happened in the run.
        /// </summary>
        public bool FlagChanged { get { return _flagChanged && _callRaisePropertyChanged; } }
        private bool _callRaisePropertyChanged = true;
        public bool CallRaisePropertyChanged { get { return _callRaisePropertyChanged; } set { _callRaisePropertyChanged = value; } }
        /// <summary>
        /// Set by the timer dialog through its ref parameter; while true, later rounding cases skip
        /// the dialog and reuse _roundDirection.
        /// </summary>
        private bool _selectAllFlag;
        /// <summary>
        /// Counts rounding cases, shown or applied without asking, since the last reset; it is
        /// passed to the dialog together with the queue size.
        /// </summary>
        private int _evaluateCnt;
        /// <summary>
        /// Last choice made in the rounding dialog: 1 takes the lower multiple, 2 the upper one,
        /// and any other value rejects the value. It starts at 1.
        /// </summary>
        private int _roundDirection = 1;

        /// <summary>
        /// Queues a pair for evaluation. Returns false when the same pair is already waiting in the
        /// set it would go to, and true when it was added.
        /// </summary>
        public bool AddPropertyToEvaluate(ElementObjectVM owner, string propertyName)
        {
            // The first caller after a completed run becomes the initiator; later additions,
            // including those FillInputsOfPropertyFunction makes for missing inputs, leave it
            // unchanged.
            if (_initiatorObject == null)
            {
                _initiatorObject = owner;
                _initiatorProperty = propertyName;
            }

            PropertyToEvaluate pte = new PropertyToEvaluate(owner, propertyName);
            // During a run the pair goes to the deferred set, so the set Evaluate is enumerating
            // is not modified. The duplicate check only looks at the target set, so a pair can sit
            // in both sets, and the merge then collapses it.
            if (_evaluatingIsRunning)
            {
                if (_toEvaluateAddedDuringEvaluation.Contains(pte)) { return false; }
                _toEvaluateAddedDuringEvaluation.Add(pte);
            }
            else
            {
                if (_toEvaluate.Contains(pte)) { return false; }
                _toEvaluate.Add(pte);
            }
            return true;
        }

        /// <summary>
        /// Startet die Berechnung der zu berechneten Eigenschaften.
        /// </summary>
        /// <param name="obj">Objekt vom dem die Berechnung mit Property anfängt.</param>
        /// <param name="propertyName">Property von der die Berechnung anfängt.</param>
        public void Evaluate(object obj, string propertyName)
        {
            // A nested call during a run returns at once; the running loop picks up anything
            // queued in the meantime.
            if (_evaluatingIsRunning)
            {
                return;
            }
            // Only the initiator may start the run: the object is compared by reference and the
            // property name by value. A call for any other property, or with no initiator set,
            // returns without touching the queue.
            if (obj != _initiatorObject || _initiatorProperty == null || _initiatorProperty != propertyName)
            {
                return;
            }

            // Value notifications are gathered here and sent after the run ends, so handlers that
            // queue more work start a fresh run instead of stopping at the nested-run guard.
            List<PropertyToNotify> toNotifyList = new List<PropertyToNotify>();
            _evaluatingIsRunning = true;
            try
            {
            // Cleared for each run; only changes on the initiator object set it again below.
            _flagChanged = false;
            // When the first entry in the set's enumeration order is named IDP_Delay, the
            // select-all flag and the rounding counter are reset, so the rounding dialog starts
            // fresh for this run.
            if (_toEvaluate.Count > 0 && _toEvaluate.ElementAt(0).PropertyName == "IDP_Delay")
            {
                _selectAllFlag = false;
                _evaluateCnt = 0;
            }
            // Each pass evaluates at most one property and then rescans the set from its start, so
            // a property deferred for missing inputs is retried once those inputs are evaluated.
            // Example: A needs B. A is deferred and B goes to the deferred set. The merge adds B,
            // the next pass evaluates B, and the pass after that evaluates A.
            while (_toEvaluate.Count != 0)
            {
                PropertyToEvaluate lastPTO = null;
                // Tries the entries in the set's enumeration order and stops at the first one that
                // evaluates.
                foreach (PropertyToEvaluate pto in _toEvaluate)
                {
                    bool flagChanged = false;
                    bool valueChanged = false;
                    // Looks up the model property object under the queued name; EvaluateProperty
                    // updates the caches of this object.
                    BaseProperty prop = pto.Owner.ModelAsElementObjectM.ElementData.Properties[pto.PropertyName];
                    // A false result means some function input is not ready yet; the entry stays
                    // queued and the next entry is tried.
                    if (EvaluateProperty(pto, prop, ref flagChanged, ref valueChanged))
                    {
                        // Marks the property as ready, so FillInputsOfPropertyFunction no longer
                        // defers the properties that depend on it.
                        prop.IsEvaluated = true;
                        // Only flag changes on the initiator's own object count toward
                        // FlagChanged; flag changes on other objects are not recorded here.
                        if (flagChanged && pto.Owner == _initiatorObject) { _flagChanged = true; }
                        // Collected for NotifyNewPropertyValue after the loop; a property
                        // evaluated again later in the same run can be listed twice.
                        if (valueChanged) { toNotifyList.Add(new PropertyToNotify(pto.Owner, prop)); }
                        lastPTO = pto;
                        // The foreach must end at once, because _toEvaluate is modified right
                        // after the loop.
                        break;
                    }
                }
                if (lastPTO != null)
                {
                    _toEvaluate.Remove(lastPTO);
                }
                else if (!_toEvaluateAddedDuringEvaluation.Any())
                {
                    // No queued entry was ready and no new input was queued, so another pass could
                    // not progress. The owner names and property names of the stuck entries are
                    // joined into log, and the queue is cleared. This ends the while loop and
                    // leaves those properties unevaluated.
                    string log = "";
                    foreach (PropertyToEvaluate lastPto in _toEvaluate)
                    {
                        log += "\r\n" + lastPto.Owner.Name + " " + lastPto.PropertyName;
                    }
                    SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                    _toEvaluate.Clear();
                }
                // Merges the pairs queued during this pass; duplicates of entries still waiting
                // collapse in the set.
                if (_toEvaluateAddedDuringEvaluation.Any())
                {
                    foreach (PropertyToEvaluate pte in _toEvaluateAddedDuringEvaluation)
                    {
                        _toEvaluate.Add(pte);
                    }
                    _toEvaluateAddedDuringEvaluation.Clear();
                }
            }
            }
            finally
            {
            // Runs even if evaluation throws, so a failure does not leave the guard set and the
            // initiator stale; otherwise every later Evaluate would return without doing any work.
            _evaluatingIsRunning = false;
            _initiatorObject = null;
            _initiatorProperty = null;
            }
            // Notification handlers may start nested runs that reset _flagChanged to false, so
            // this run's value is saved and restored around them for readers of FlagChanged.
            bool oldFlagChanged = _flagChanged;
            // Sent in the order the properties were evaluated, after the run state was cleared.
            foreach (PropertyToNotify ptn in toNotifyList)
            {
                ptn.Owner.NotifyNewPropertyValue(ptn.Property);
            }
            _flagChanged = oldFlagChanged;
        }

        /// <summary>
        /// Runs the queue for the stored initiator; it does nothing while a run is in progress or
        /// when no pair has been added since the last run.
        /// </summary>
        public void EvaluateRunFromFirst()
        {
            Evaluate(_initiatorObject, _initiatorProperty);
        }

        /// <summary>
        /// Checks a proposed value against the library's input validation function before the value
        /// is applied. Returns true when there is no such function and false when its inputs are
        /// not ready; otherwise it returns the function's result.
        /// </summary>
        public bool EvaluateInputValidationForInput(PropertyToEvaluate pto, BaseProperty property, object input)
        {
            LibraryBaseProperty libraryProperty = property.LibraryProperty;

            if (libraryProperty.InputValidationFunction == null)
            {
                return true;
            }

            // The other inputs are resolved first; Value, Minimum and Maximum are written
            // afterwards and override any path resolution under the same keys.
            if (!FillInputsOfPropertyFunction(pto, libraryProperty, libraryProperty.InputValidationFunction)) { return false; }

            string log = "";

            if (libraryProperty.InputValidationFunction != null)
            {
                // Value receives the proposed input, not the value currently stored in the
                // property.
                libraryProperty.InputValidationFunction.Inputs["Value"] = input;
                // Numeric properties also supply their cached limits, and the property object must
                // be of the matching model type or the cast throws; other kinds get no limits from
                // here.
                if (libraryProperty is LibraryPropertyInt)
                {
                    libraryProperty.InputValidationFunction.Inputs["Minimum"] = ((PropertyInt)property).MinimumCache;
                    libraryProperty.InputValidationFunction.Inputs["Maximum"] = ((PropertyInt)property).MaximumCache;
                }
                else if (libraryProperty is LibraryPropertyUInt)
                {
                    libraryProperty.InputValidationFunction.Inputs["Minimum"] = ((PropertyUInt)property).MinimumCache;
                    libraryProperty.InputValidationFunction.Inputs["Maximum"] = ((PropertyUInt)property).MaximumCache;
                }
                else if (libraryProperty is LibraryPropertyFloat)
                {
                    libraryProperty.InputValidationFunction.Inputs["Minimum"] = ((PropertyFloat)property).MinimumCache;
                    libraryProperty.InputValidationFunction.Inputs["Maximum"] = ((PropertyFloat)property).MaximumCache;
                }
                // The function reads its Inputs and returns a nullable bool; its messages go into
                // log.
                bool? inputIsValid = libraryProperty.InputValidationFunction.GetBoolValue(ref log);
                // Only an explicit true accepts the input; false and null both reject it.
                return inputIsValid.HasValue && inputIsValid.Value;
            }

            if (log.Length > 0)
            {
                SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
            }
            return true;
        }

        /// <summary>
        /// Computes everything the library defines for one property and writes it into the
        /// property's caches. flagChanged reports enable or visible changes, and valueChanged
        /// reports anything that needs a value notification. Returns false only when an input is
        /// not ready. All input filling happens before any function is evaluated, so a false result
        /// leaves the caches as they were.
        /// </summary>
        private bool EvaluateProperty(PropertyToEvaluate pto, BaseProperty property, ref bool flagChanged, ref bool valueChanged)
        {
            LibraryBaseProperty libraryProperty = property.LibraryProperty;

            // Each property kind fills the functions it owns; the first function that is not ready
            // stops the method.
            if (libraryProperty is LibraryPropertyBool)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyBool)libraryProperty).DefaultValueFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is LibraryPropertyEnum)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyEnum)libraryProperty).DefaultValueFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is LibraryPropertyString)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyString)libraryProperty).DefaultValueFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is LibraryPropertyInt)
            {
                // Integer, unsigned and float properties also have limit, unit and complex
                // functions, and their inputs must be ready too.
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyInt)libraryProperty).DefaultValueFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyInt)libraryProperty).MinimumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyInt)libraryProperty).MaximumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyInt)libraryProperty).UnitFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyInt)libraryProperty).ComplexFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is LibraryPropertyUInt)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyUInt)libraryProperty).DefaultValueFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyUInt)libraryProperty).MinimumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyUInt)libraryProperty).MaximumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyUInt)libraryProperty).UnitFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyUInt)libraryProperty).ComplexFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is LibraryPropertyFloat)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyFloat)libraryProperty).DefaultValueFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyFloat)libraryProperty).MinimumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyFloat)libraryProperty).MaximumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyFloat)libraryProperty).UnitFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty, ((LibraryPropertyFloat)libraryProperty).ComplexFunction))
                {
                    return false;
                }
            }
            // Functions common to all kinds are filled last; a null function counts as ready.
            if (!FillInputsOfPropertyFunction(pto, libraryProperty, libraryProperty.UseDefaultValueFunction))
            {
                return false;
            }
            if (!FillInputsOfPropertyFunction(pto, libraryProperty, libraryProperty.ValueValidationFunction))
            {
                return false;
            }
            if (!FillInputsOfPropertyFunction(pto, libraryProperty, libraryProperty.VisibleFunction))
            {
                return false;
            }
            if (!FillInputsOfPropertyFunction(pto, libraryProperty, libraryProperty.EnableFunction))
            {
                return false;
            }

            // Collects messages from every function call made in this evaluation.
            string log = "";
            // Resets the value to the default when the function returns true and the property is
            // not already on its default; null or false leaves the value as it is.
            if (libraryProperty.UseDefaultValueFunction != null)
            {
                bool? useDefaultValue = libraryProperty.UseDefaultValueFunction.GetBoolValue(ref log);
                if (useDefaultValue == true && property.IsUsedDefaultValue() == false)
                {
                    property.ResetToDefaultValue();
                    valueChanged = true;
                }
            }

            // Bool, enum and string properties only get a new default value; the current value can
            // still change if the property reads back its default.
            if (libraryProperty is LibraryPropertyBool
                && ((LibraryPropertyBool)libraryProperty).DefaultValueFunction != null)
            {
                bool? defaultValueBool = ((LibraryPropertyBool)libraryProperty).DefaultValueFunction.GetBoolValue(ref log);
                // Snapshot of the value before the default cache is replaced, used to detect
                // whether the visible value moved.
                bool? oldValue = ((PropertyBool)property).ValueBool;
                ((PropertyBool)property).DefaultValueCache = defaultValueBool;
                // Only a changed value raises the changing event; a new default on a property that
                // holds its own value causes no notification.
                if (((PropertyBool)property).ValueBool != oldValue)
                {
                    // For the changing event the old default is put back, so handlers see the
                    // state before the change. oldTemp carries the new value by ref, and the new
                    // default is restored afterwards.
                    object oldTemp = ((PropertyBool)property).ValueBool;
                    ((PropertyBool)property).DefaultValueCache = oldValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                    ((PropertyBool)property).DefaultValueCache = defaultValueBool;
                    // A handler may change oldTemp; when oldTemp no longer matches the current
                    // value, a dispatcher call is queued.
                    if ((bool)oldTemp != ((PropertyBool)property).ValueBool)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                    }
                    valueChanged = true;
                }
            }

            else if (libraryProperty is LibraryPropertyEnum
                && ((LibraryPropertyEnum)libraryProperty).DefaultValueFunction != null)
            {
                // Follows the same sequence as the bool case, with the default taken as a string.
                string defaultValueString = ((LibraryPropertyEnum)libraryProperty).DefaultValueFunction.GetStringValue(ref log);
                string oldValue = ((PropertyEnum)property).ValueEnum;
                ((PropertyEnum)property).DefaultValueCache = defaultValueString;
                if (((PropertyEnum)property).ValueEnum != oldValue)
                {
                    object oldTemp = ((PropertyEnum)property).ValueEnum;
                    ((PropertyEnum)property).DefaultValueCache = oldValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                    ((PropertyEnum)property).DefaultValueCache = defaultValueString;
                    if ((string)oldTemp != ((PropertyEnum)property).ValueEnum)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                    }
                    valueChanged = true;
                }
            }

            else if (libraryProperty is LibraryPropertyString
                && ((LibraryPropertyString)libraryProperty).DefaultValueFunction != null)
            {
                // Follows the same sequence for plain strings.
                string defaultValueString = ((LibraryPropertyString)libraryProperty).DefaultValueFunction.GetStringValue(ref log);
                string oldValue = ((PropertyString)property).ValueString;
                ((PropertyString)property).DefaultValueCache = defaultValueString;
                if (((PropertyString)property).ValueString != oldValue)
                {
                    object oldTemp = ((PropertyString)property).ValueString;
                    ((PropertyString)property).DefaultValueCache = oldValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                    ((PropertyString)property).DefaultValueCache = defaultValueString;
                    if ((string)oldTemp != ((PropertyString)property).ValueString)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                    }
                    valueChanged = true;
                }
            }

            else if (libraryProperty is LibraryPropertyInt)
            {
                // Integer properties are computed from an optional complex function first. The
                // separate default, limit and unit functions run afterwards and replace the
                // complex results when they are present.
                LibraryPropertyInt libraryPropInt = (LibraryPropertyInt)libraryProperty;
                // Value before any change; it is compared after all default updates to decide
                // whether to raise a changing event.
                int oldValue = ((PropertyInt)property).ValueInt;
                if (libraryPropInt.ComplexFunction != null)
                {
                    // The Value input is null while the property uses its default, so the function
                    // can tell a user-set value from the default.
                    if (((PropertyInt)property).IsUsedDefaultValue())
                    {
                        libraryPropInt.ComplexFunction.Inputs["Value"] = null;
                    }
                    else
                    {
                        libraryPropInt.ComplexFunction.Inputs["Value"] = ((PropertyInt)property).ValueInt;
                    }
                    libraryPropInt.ComplexFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                    // Calling the function runs it; its results are read back from its Inputs
                    // dictionary under fixed keys.
                    string logComplex = libraryPropInt.ComplexFunction.GetStringValue(ref log);

                    object tempFunctionOut;
                    // Each output is applied only when it is present, non-null and of exactly the
                    // expected runtime type. For example, a boxed long or double under an int key
                    // is ignored, and the cache keeps its old value.
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("DefaultValue", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(int))
                    {
                        ((PropertyInt)property).DefaultValueCache = (int?)tempFunctionOut;
                    }
                    // Limit updates do not set valueChanged on their own.
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("Minimum", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(int))
                    {
                        int? oldMin = ((PropertyInt)property).MinimumCache;
                        ((PropertyInt)property).MinimumCache = (int?)tempFunctionOut;
                    }
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("Maximum", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(int))
                    {
                        int? oldMax = ((PropertyInt)property).MaximumCache;
                        ((PropertyInt)property).MaximumCache = (int?)tempFunctionOut;
                    }
                    // Changes of Unit, ValueValidation and ValidationResult set valueChanged so
                    // the value notification is sent.
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("Unit", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        string oldUnit = ((PropertyInt)property).UnitCache;
                        string newUnit = (string)tempFunctionOut;
                        ((PropertyInt)property).UnitCache = newUnit;
                        if (newUnit != oldUnit)
                        {
                            valueChanged = true;
                        }
                    }
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("ValueValidation", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(bool))
                    {
                        bool? oldValidValue = ((PropertyInt)property).ValueValidationCache;
                        bool? newValidValue = (bool?)tempFunctionOut;
                        ((PropertyInt)property).ValueValidationCache = newValidValue;
                        if (newValidValue != oldValidValue)
                        {
                            valueChanged = true;
                        }
                    }
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("ValidationResult", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        string oldResult = property.ValidationResultCache;
                        string newResult = (string)tempFunctionOut;
                        property.ValidationResultCache = (string)tempFunctionOut;
                        if (newResult != oldResult)
                        {
                            valueChanged = true;
                        }
                    }
                    // Enable compares a bool with the nullable cache. While the cache is still
                    // null the comparison is false, so the first result always counts as a flag
                    // change.
                    if (libraryPropInt.ComplexFunction.Inputs.TryGetValue("Enable", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(bool))
                    {
                        bool flagChangedEn = (bool)tempFunctionOut;
                        bool? oldFlag = property.EnableCache;
                        if (!(flagChangedEn == oldFlag))
                        {
                            flagChanged = true;
                        }
                        property.EnableCache = (bool?)tempFunctionOut;
                    }
                }
                // A separate default function runs after the complex one and replaces any default
                // that function produced.
                if (libraryPropInt.DefaultValueFunction != null)
                {
                    ((PropertyInt)property).DefaultValueCache = libraryPropInt.DefaultValueFunction.GetIntValue(ref log);
                }
                // The comparison runs after both default sources were applied, so a default change
                // that alters the shown value is caught here.
                if (((PropertyInt)property).ValueInt != oldValue)
                {
                    object oldTemp = ((PropertyInt)property).ValueInt;
                    int? defTemp = ((PropertyInt)property).DefaultValueCache;

                    ((PropertyInt)property).DefaultValueCache = oldValue;
                    // Uses the same changing-event sequence as for bool values; defTemp holds the
                    // new default while the old value stands in.
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                    ((PropertyInt)property).DefaultValueCache = defTemp;
                    if ((int)oldTemp != ((PropertyInt)property).ValueInt)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                    }

                    valueChanged = true;
                }
                // Limits are refreshed after the value check, so the changing event above still
                // sees the previous limits.
                if (libraryPropInt.MinimumFunction != null)
                {
                    int? newCache = libraryPropInt.MinimumFunction.GetIntValue(ref log);
                    int? oldCache = ((PropertyInt)property).MinimumCache;
                    ((PropertyInt)property).MinimumCache = newCache;
                }
                if (libraryPropInt.MaximumFunction != null)
                {
                    int? newCache = libraryPropInt.MaximumFunction.GetIntValue(ref log);
                    int? oldCache = ((PropertyInt)property).MaximumCache;
                    ((PropertyInt)property).MaximumCache = newCache;
                }
                // Only a unit change marks the property for notification; limit changes do not.
                if (libraryPropInt.UnitFunction != null)
                {
                    string newCache = libraryPropInt.UnitFunction.GetStringValue(ref log);
                    string oldCache = ((PropertyInt)property).UnitCache;
                    ((PropertyInt)property).UnitCache = newCache;
                    if (newCache != oldCache)
                    {
                        valueChanged = true;
                    }
                }
            }
            else if (libraryProperty is LibraryPropertyUInt)
            {
                // Unsigned properties follow the integer steps; the property object may also be a
                // PropertyInt, and toInt records that case.
                LibraryPropertyUInt libraryPropUInt = (LibraryPropertyUInt)libraryProperty;
                uint oldValue = 0;
                bool toInt = false;
                // Reading through the PropertyUInt cast throws InvalidCastException when the
                // property object is a PropertyInt.
                try
                {
                    oldValue = ((PropertyUInt)property).ValueUInt;
                }
                catch (InvalidCastException)
                {
                    toInt = true;
                    // The int value is converted unchecked, so a negative value wraps: -1 becomes
                    // 4294967295. Casting back to int in the comparison below gives -1 again.
                    oldValue = (uint)((PropertyInt)property).ValueInt;
                }

                if (libraryPropUInt.ComplexFunction != null)
                {
                    if (((PropertyUInt)property).IsUsedDefaultValue())
                    {
                        libraryPropUInt.ComplexFunction.Inputs["Value"] = null;
                    }
                    else
                    {
                        libraryPropUInt.ComplexFunction.Inputs["Value"] = ((PropertyUInt)property).ValueUInt;
                    }
                    libraryPropUInt.ComplexFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                    string logComplex = libraryPropUInt.ComplexFunction.GetStringValue(ref log);
                    object tempFunctionOut;
                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("DefaultValue", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(uint))
                    {
                        ((PropertyUInt)property).DefaultValueCache = (uint?)tempFunctionOut;
                    }
                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("Minimum", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(uint))
                    {
                        uint? oldMin = ((PropertyUInt)property).MinimumCache;
                        ((PropertyUInt)property).MinimumCache = (uint?)tempFunctionOut;
                    }
                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("Maximum", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(uint))
                    {
                        uint? oldMax = ((PropertyUInt)property).MaximumCache;
                        ((PropertyUInt)property).MaximumCache = (uint?)tempFunctionOut;
                    }
                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("Unit", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        string oldUnit = ((PropertyUInt)property).UnitCache;
                        string newUnit = (string)tempFunctionOut;
                        ((PropertyUInt)property).UnitCache = newUnit;
                        if (newUnit != oldUnit)
                        {
                            valueChanged = true;
                        }
                    }
                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("ValueValidation", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(bool))
                    {
                        bool? oldValidValue = ((PropertyUInt)property).ValueValidationCache;
                        bool? newValidValue = (bool?)tempFunctionOut;
                        ((PropertyUInt)property).ValueValidationCache = newValidValue;

                        if (newValidValue != oldValidValue)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("ValidationResult", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        string oldResult = property.ValidationResultCache;
                        string newResult = (string)tempFunctionOut;
                        property.ValidationResultCache = (string)tempFunctionOut;
                        if (newResult != oldResult)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropUInt.ComplexFunction.Inputs.TryGetValue("Enable", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(bool))
                    {
                        bool flagChangedEn = (bool)tempFunctionOut;
                        bool? oldFlag = property.EnableCache;
                        if (!(flagChangedEn == oldFlag))
                        {
                            flagChanged = true;
                        }
                        property.EnableCache = (bool?)tempFunctionOut;
                    }

                }
                if (libraryPropUInt.DefaultValueFunction != null)
                {
                    ((PropertyUInt)property).DefaultValueCache = libraryPropUInt.DefaultValueFunction.GetUIntValue(ref log);
                }
                // toInt selects whether the current value is compared through the unsigned view or
                // the integer view of the property.
                if (toInt == false)
                {
                    if (((PropertyUInt)property).ValueUInt != oldValue)
                    {
                        object oldTemp = ((PropertyUInt)property).ValueUInt;
                        uint? defTemp = ((PropertyUInt)property).DefaultValueCache;
                        ((PropertyUInt)property).DefaultValueCache = oldValue;
                        pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                        ((PropertyUInt)property).DefaultValueCache = defTemp;
                        if ((uint)oldTemp != ((PropertyUInt)property).ValueUInt)
                        {
                            SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                        }
                        valueChanged = true;
                    }
                }
                else
                {
                    if (((PropertyInt)property).ValueInt != (int)oldValue)
                    {
                        object oldTemp = ((PropertyUInt)property).ValueUInt;
                        uint? defTemp = ((PropertyUInt)property).DefaultValueCache;
                        ((PropertyUInt)property).DefaultValueCache = oldValue;
                        pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                        ((PropertyUInt)property).DefaultValueCache = defTemp;
                        if ((uint)oldTemp != ((PropertyUInt)property).ValueUInt)
                        {
                            SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                        }
                        valueChanged = true;
                    }
                }

                // Limits and unit are refreshed after the value check, as for integers.
                if (libraryPropUInt.MinimumFunction != null)
                {
                    uint? newCache = libraryPropUInt.MinimumFunction.GetUIntValue(ref log);
                    uint? oldCache = ((PropertyUInt)property).MinimumCache;
                    ((PropertyUInt)property).MinimumCache = newCache;
                }
                if (libraryPropUInt.MaximumFunction != null)
                {
                    uint? newCache = libraryPropUInt.MaximumFunction.GetUIntValue(ref log);
                    uint? oldCache = ((PropertyUInt)property).MaximumCache;
                    ((PropertyUInt)property).MaximumCache = newCache;
                }
                if (libraryPropUInt.UnitFunction != null)
                {
                    string newCache = libraryPropUInt.UnitFunction.GetStringValue(ref log);
                    string oldCache = ((PropertyUInt)property).UnitCache;
                    ((PropertyUInt)property).UnitCache = newCache;
                    if (newCache != oldCache)
                    {
                        valueChanged = true;
                    }
                }
            }
            else if (libraryProperty is LibraryPropertyFloat)
            {
                // Float properties follow the integer steps and add a rounding path that the
                // complex function triggers.
                LibraryPropertyFloat libraryPropFloat = (LibraryPropertyFloat)libraryProperty;
                double oldValue = ((PropertyFloat)property).ValueDouble;

                if (libraryPropFloat.ComplexFunction != null)
                {
                    if (((PropertyFloat)property).IsUsedDefaultValue())
                    {
                        libraryPropFloat.ComplexFunction.Inputs["Value"] = null;
                    }
                    else
                    {
                        libraryPropFloat.ComplexFunction.Inputs["Value"] = ((PropertyFloat)property).ValueDouble;
                    }
                    libraryPropFloat.ComplexFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                    string logComplex = libraryPropFloat.ComplexFunction.GetStringValue(ref log);
                    object tempFunctionOut;
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("DefaultValue", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(Double))
                    {
                        ((PropertyFloat)property).DefaultValueCache = (double?)tempFunctionOut;
                    }
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("Minimum", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(Double))
                    {
                        double? oldMin = ((PropertyFloat)property).MinimumCache;
                        ((PropertyFloat)property).MinimumCache = (double?)tempFunctionOut;
                    }
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("Maximum", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(Double))
                    {
                        double? oldMax = ((PropertyFloat)property).MaximumCache;
                        ((PropertyFloat)property).MaximumCache = (double?)tempFunctionOut;
                    }
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("Unit", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        string oldUnit = ((PropertyFloat)property).UnitCache;
                        string newUnit = (string)tempFunctionOut;
                        ((PropertyFloat)property).UnitCache = newUnit;
                        if (newUnit != oldUnit)
                        {
                            valueChanged = true;
                        }
                    }
                    // The ValidationResult output also works as a trigger. The string timerchange
                    // starts rounding the value to a step taken from the default cache; any other
                    // string is stored as the validation result.
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("ValidationResult", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        if ((string)tempFunctionOut == "timerchange")
                        {
                            // The trigger is cleared in Inputs, so the later ValidationResult read
                            // stores an empty result instead of the trigger.
                            libraryPropFloat.ComplexFunction.Inputs["ValidationResult"] = "";
                            // The default cache serves as the rounding step; rounding happens only
                            // for the steps 16, 24 and 32, and any other step leaves the value
                            // untouched.
                            double roundVal = (double)((PropertyFloat)property).DefaultValueCache;
                            if (roundVal == 16 || roundVal == 24 || roundVal == 32)
                            {
                                double roundMin = roundVal;
                                // Candidates are kept between the step and this upper limit, both
                                // on the scaled value.
                                double roundMax = 31999992;
                                bool roundChanged = false;
                                double roundMinRec = 0;
                                double roundMaxRec = 0;
                                int selectedValue = 0;
                                // The value as entered, in its own unit; it is later compared with
                                // the lower candidate converted back to that unit.
                                double startVal = (double)((PropertyFloat)property).Value;


                                // Values in s are multiplied by 1000 before rounding to a multiple
                                // of the step. Example with step 16 and value 0.1: 100 / 16 =
                                // 6.25, so the floor gives 96 and the ceiling gives 112. Since 0.1
                                // differs from 96 / 1000 = 0.096, rounding is needed, and 0.096
                                // and 0.112 are offered.
                                if (((PropertyFloat)property).UnitCache == "s")
                                {
                                    // The (int) cast truncates the product. The lower candidate is
                                    // only raised to the step, and the upper one is only lowered
                                    // to the limit.
                                    roundMinRec = (int)(Math.Floor((double)((PropertyFloat)property).Value * 1000 / roundVal) * roundVal);
                                    roundMaxRec = (int)(Math.Ceiling((double)((PropertyFloat)property).Value * 1000 / roundVal) * roundVal);
                                    if (roundMinRec < roundMin) { roundMinRec = roundMin; }
                                    if (roundMaxRec > roundMax) { roundMaxRec = roundMax; }
                                    if (startVal != roundMinRec / 1000) { roundChanged = true; }
                                }                                               
                                else if (((PropertyFloat)property).UnitCache == "min")
                                {
                                    // Values in min are multiplied by 60000 and then rounded the
                                    // same way.
                                    roundMinRec = (int)(Math.Floor((double)((PropertyFloat)property).Value * 60000 / roundVal) * roundVal);
                                    roundMaxRec = (int)(Math.Ceiling((double)((PropertyFloat)property).Value * 60000 / roundVal) * roundVal);
                                    if (roundMinRec < roundMin) { roundMinRec = roundMin; }
                                    if (roundMaxRec > roundMax) { roundMaxRec = roundMax; }
                                    if (startVal != roundMinRec / 60000) { roundChanged = true; }
                                }
                                else
                                {
                                    // Any other unit is rounded without scaling.
                                    roundMinRec = (int)(Math.Floor((double)((PropertyFloat)property).Value / roundVal) * roundVal);
                                    roundMaxRec = (int)(Math.Ceiling((double)((PropertyFloat)property).Value / roundVal) * roundVal);
                                    if (roundMinRec < roundMin) { roundMinRec = roundMin; }
                                    if (roundMaxRec > roundMax) { roundMaxRec = roundMax; }
                                    if (startVal != roundMinRec) { roundChanged = true; }
                                }
                                // If the value already equals the lower multiple, it is rewritten
                                // without asking.
                                if (roundChanged)
                                {
                                    // Counts this rounding case and shows the dialog unless the
                                    // user chose to apply one answer to all; that choice comes
                                    // back through _selectAllFlag by ref.
                                    _evaluateCnt++;
                                    if (!_selectAllFlag)
                                    {
                                        if (((PropertyFloat)property).UnitCache == "s")
                                        {
                                            // The dialog receives the owner name, the entered
                                            // value, both candidates in the value's own unit, the
                                            // unit text, the running count and the number of
                                            // queued entries, and it returns the choice.
                                            selectedValue = SafePlcApi.Current.SimpleDialogProvider.ShowSetTimerBox(
                                                "IDS_Timer_Change_CycleTime",
                                                pto.Owner.Name,
                                                startVal.ToString(),
                                                ((double)(roundMinRec / 1000)).ToString(),
                                                ((double)(roundMaxRec / 1000)).ToString(),
                                                "s",
                                                ref _selectAllFlag,
                                                _evaluateCnt,
                                                _toEvaluate.Count);
                                        }
                                        else if (((PropertyFloat)property).UnitCache == "min")
                                        {
                                            selectedValue = SafePlcApi.Current.SimpleDialogProvider.ShowSetTimerBox(
                                                "IDS_Timer_Change_CycleTime",
                                                pto.Owner.Name,
                                                startVal.ToString(),
                                                ((double)(roundMinRec / 60000)).ToString(),
                                                ((double)(roundMaxRec / 60000)).ToString(),
                                                "min",
                                                ref _selectAllFlag,
                                                _evaluateCnt,
                                                _toEvaluate.Count);
                                        }
                                        else
                                        {
                                            selectedValue = SafePlcApi.Current.SimpleDialogProvider.ShowSetTimerBox(
                                                "IDS_Timer_Change_CycleTime",
                                                pto.Owner.Name,
                                                startVal.ToString(),
                                                ((double)roundMinRec).ToString(),
                                                ((double)roundMaxRec).ToString(),
                                                "ms",
                                                ref _selectAllFlag,
                                                _evaluateCnt,
                                                _toEvaluate.Count);
                                        }
                                        // The choice is stored, so later cases in the same
                                        // sequence can reuse it once select-all is set.
                                        _roundDirection = selectedValue;
                                    }
                                    else
                                    {
                                        // Select-all is active, so the previous answer is applied
                                        // without a dialog.
                                        selectedValue = _roundDirection;
                                    }

                                    // Choice 1 applies the lower candidate if it lies between the
                                    // step and the limit; otherwise the ValueValidation output
                                    // read below marks the value invalid. Example: a value above
                                    // the limit floors to a lower candidate above 31999992 and is
                                    // rejected.
                                    if (selectedValue == 1)
                                    {
                                        if (roundMinRec >= roundVal && roundMinRec <= roundMax)
                                        {
                                            if (((PropertyFloat)property).UnitCache == "s")
                                            {
                                                ((PropertyFloat)property).ValueDouble = (double)roundMinRec / 1000;
                                            }
                                            else if (((PropertyFloat)property).UnitCache == "min")
                                            {
                                                ((PropertyFloat)property).ValueDouble = (double)roundMinRec / 60000;
                                            }
                                            else
                                            {
                                                ((PropertyFloat)property).ValueDouble = (double)roundMinRec;
                                            }
                                            valueChanged = true;
                                        }
                                        else
                                        {
                                            libraryPropFloat.ComplexFunction.Inputs["ValueValidation"] = false;
                                        }
                                    }
                                    else if (selectedValue == 2)
                                    {
                                        // Choice 2 applies the upper candidate under the same
                                        // range check. Example: value 0 gives a ceiling of 0,
                                        // which is below the step, so it is rejected.
                                        if (roundMaxRec >= roundVal && roundMaxRec <= roundMax)
                                        {
                                            if (((PropertyFloat)property).UnitCache == "s")
                                            {
                                                ((PropertyFloat)property).ValueDouble = (double)roundMaxRec / 1000;
                                            }
                                            else if (((PropertyFloat)property).UnitCache == "min")
                                            {
                                                ((PropertyFloat)property).ValueDouble = (double)roundMaxRec / 60000;
                                            }
                                            else
                                            {
                                                ((PropertyFloat)property).ValueDouble = (double)roundMaxRec;
                                            }
                                            valueChanged = true;
                                        }
                                        else
                                        {
                                            libraryPropFloat.ComplexFunction.Inputs["ValueValidation"] = false;
                                        }
                                    }
                                    else
                                    {
                                        // Any other choice keeps the value and marks it invalid.
                                        libraryPropFloat.ComplexFunction.Inputs["ValueValidation"] = false;
                                    }
                                }
                                else
                                {
                                    // No rounding is needed, so the value is rewritten with the
                                    // lower candidate converted back to its unit, which equals the
                                    // entered value.
                                    if (((PropertyFloat)property).UnitCache == "s")
                                    {
                                        ((PropertyFloat)property).ValueDouble = (double)roundMinRec / 1000;
                                    }
                                    else if (((PropertyFloat)property).UnitCache == "min")
                                    {
                                        ((PropertyFloat)property).ValueDouble = (double)roundMinRec / 60000;
                                    }
                                    else
                                    {
                                        ((PropertyFloat)property).ValueDouble = (double)roundMinRec;
                                    }
                                    valueChanged = true;
                                }
                            }
                        }
                        else
                        {
                            string oldResult = property.ValidationResultCache;
                            string newResult = (string)tempFunctionOut;
                            property.ValidationResultCache = (string)tempFunctionOut;
                            if (newResult != oldResult)
                            {
                                valueChanged = true;
                            }
                        }
                    }
                    // ValueValidation is read after the rounding block, so a false set there
                    // reaches ValueValidationCache.
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("ValueValidation", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(bool))
                    {
                        bool? oldValidValue = ((PropertyFloat)property).ValueValidationCache;
                        bool? newValidValue = (bool?)tempFunctionOut;
                        ((PropertyFloat)property).ValueValidationCache = newValidValue;

                        if (newValidValue != oldValidValue)
                        {
                            valueChanged = true;
                        }
                    }
                    // ValidationResult is read again; after a timerchange trigger it now holds an
                    // empty string, which becomes the stored result.
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("ValidationResult", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                    {
                        string oldResult = property.ValidationResultCache;
                        string newResult = (string)tempFunctionOut;
                        property.ValidationResultCache = (string)tempFunctionOut;
                        if (newResult != oldResult)
                        {
                            valueChanged = true;
                        }
                    }
                    if (libraryPropFloat.ComplexFunction.Inputs.TryGetValue("Enable", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(bool))
                    {
                        bool flagChangedEn = (bool)tempFunctionOut;
                        bool? oldFlag = property.EnableCache;
                        if (!(flagChangedEn == oldFlag))
                        {
                            flagChanged = true;
                        }
                        property.EnableCache = (bool?)tempFunctionOut;
                    }

                }
                // As for integers, a separate default function replaces the complex default.
                if (libraryPropFloat.DefaultValueFunction != null)
                {
                    ((PropertyFloat)property).DefaultValueCache = libraryPropFloat.DefaultValueFunction.GetDoubleValue(ref log);
                }

                // A rounded value also counts as changed here, because oldValue was taken before
                // the complex function ran.
                if (((PropertyFloat)property).ValueDouble != oldValue)
                {
                    object oldTemp = ((PropertyFloat)property).ValueDouble;
                    double? defTemp = ((PropertyFloat)property).DefaultValueCache;
                    ((PropertyFloat)property).DefaultValueCache = oldValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldValue, ref oldTemp);
                    ((PropertyFloat)property).DefaultValueCache = defTemp;
                    double oldValueHelp = (double)oldTemp;
                    double currentValueHelp = ((PropertyFloat)property).ValueDouble;
                    valueChanged = true;
                }

                if (libraryPropFloat.MinimumFunction != null)
                {
                    double? newCache = libraryPropFloat.MinimumFunction.GetDoubleValue(ref log);
                    double? oldCache = ((PropertyFloat)property).MinimumCache;
                    ((PropertyFloat)property).MinimumCache = newCache;
                }
                if (libraryPropFloat.MaximumFunction != null)
                {
                    double? newCache = libraryPropFloat.MaximumFunction.GetDoubleValue(ref log);
                    double? oldCache = ((PropertyFloat)property).MaximumCache;
                    ((PropertyFloat)property).MaximumCache = newCache;
                }
                if (libraryPropFloat.UnitFunction != null)
                {
                    string newCache = libraryPropFloat.UnitFunction.GetStringValue(ref log);
                    string oldCache = ((PropertyFloat)property).UnitCache;
                    ((PropertyFloat)property).UnitCache = newCache;
                    if (newCache != oldCache)
                    {
                        valueChanged = true;
                    }
                }
            }

            // Enable and visibility are computed for every kind after the kind-specific steps; the
            // enable function replaces an Enable output of the complex function, and null versus a
            // value counts as a change.
            if (libraryProperty.EnableFunction != null)
            {
                bool? enable = libraryProperty.EnableFunction.GetBoolValue(ref log);
                if (enable != property.EnableCache)
                {
                    flagChanged = true;
                }
                property.EnableCache = enable;
            }
            // Visibility runs after enable because the cached enable state is passed in as its
            // Enable input.
            if (libraryProperty.VisibleFunction != null)
            {
                libraryProperty.VisibleFunction.Inputs["Enable"] = property.EnableCache;
                bool? visible = libraryProperty.VisibleFunction.GetBoolValue(ref log);
                if (visible != property.VisibleCache)
                {
                    flagChanged = true;
                }
                property.VisibleCache = visible;
            }

            // Value validation runs last, so it sees the final value, the enable state and the
            // limits computed above.
            if (libraryProperty.ValueValidationFunction != null)
            {
                libraryProperty.ValueValidationFunction.Inputs["Value"] = property.Value;
                // The result of the property's Enable() is passed here, while the visibility
                // function received the raw cache.
                libraryProperty.ValueValidationFunction.Inputs["Enable"] = property.Enable();
                libraryProperty.ValueValidationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                // Limits are passed only when the library defines a function for them; otherwise
                // the input keeps whatever it held before.
                if (libraryProperty is LibraryPropertyInt)
                {
                    if (((LibraryPropertyInt)libraryProperty).MinimumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Minimum"] = ((PropertyInt)property).MinimumCache;
                    }
                    if (((LibraryPropertyInt)libraryProperty).MaximumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Maximum"] = ((PropertyInt)property).MaximumCache;
                    }
                }
                else if (libraryProperty is LibraryPropertyUInt)
                {
                    if (((LibraryPropertyUInt)libraryProperty).MinimumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Minimum"] = ((PropertyUInt)property).MinimumCache;
                    }
                    if (((LibraryPropertyUInt)libraryProperty).MaximumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Maximum"] = ((PropertyUInt)property).MaximumCache;
                    }
                }
                else if (libraryProperty is LibraryPropertyFloat)
                {
                    // Float properties pass their value as a double, which replaces the generic
                    // Value set above.
                    libraryProperty.ValueValidationFunction.Inputs["Value"] = ((PropertyFloat)property).ValueDouble;
                    if (((LibraryPropertyFloat)libraryProperty).MinimumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Minimum"] = ((PropertyFloat)property).MinimumCache;
                    }
                    if (((LibraryPropertyFloat)libraryProperty).MaximumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Maximum"] = ((PropertyFloat)property).MaximumCache;
                    }
                }
                bool? valueValidation = libraryProperty.ValueValidationFunction.GetBoolValue(ref log);
                bool checkValidationResult = false;
                // A change of validity marks the property for notification and allows an outdated
                // result text to be cleared.
                if (valueValidation != property.ValueValidationCache)
                {
                    valueChanged = true;
                    checkValidationResult = true;
                }
                property.ValueValidationCache = valueValidation;

                object tempFunctionOut;
                // A string ValidationResult written by the function takes priority; without one,
                // the result is cleared only if the validity changed.
                if (libraryProperty.ValueValidationFunction.Inputs.TryGetValue("ValidationResult", out tempFunctionOut) && tempFunctionOut != null && tempFunctionOut.GetType() == typeof(string))
                {
                    string oldResult = property.ValidationResultCache;
                    string newResult = (string)tempFunctionOut;
                    property.ValidationResultCache = (string)tempFunctionOut;
                    if (newResult != oldResult)
                    {
                        valueChanged = true;
                    }

                }
                else if (checkValidationResult)
                {
                    property.ValidationResultCache = String.Empty;
                }
            }
            if (log.Length > 0)
            {
                SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
            }
            // Reaching this point means every input was ready; true tells Evaluate to mark the
            // property evaluated and remove it from the queue.
            return true;
        }

        /// <summary>
        /// FillInputsOfPropertyFunction below, for a function of no library property (the PMT export parameters).
        /// </summary>
        public bool FillInputsOfPropertyFunction(PropertyToEvaluate pto, BaseFunction function)
        {
            // Lets other code resolve a function's inputs with the same readiness rules; a false
            // result means a source is queued or still unevaluated.
            return FillInputsOfPropertyFunction(pto, null, function);
        }

        /// <summary>
        /// Resolves every input of one function for the queued property and reports whether all
        /// inputs are ready. Keys are property paths resolved from the owner; CurrentObject and
        /// CurrentPropertyName are filled with the owner and the queued name. Returns false at the
        /// first input whose source property is still queued or not yet evaluated, and queues a
        /// source of the second kind.
        /// </summary>
        private bool FillInputsOfPropertyFunction(PropertyToEvaluate pto, LibraryBaseProperty libraryProperty,
            BaseFunction function)
        {
            // A missing function or a missing inputs table counts as ready.
            if (function == null || function.Inputs == null)
            {
                return true;
            }
            // Iterates over a snapshot list, because entries of the same dictionary are
            // overwritten inside the loop.
            foreach (KeyValuePair<string, object> inputParam in function.Inputs.ToList())
            {
                if (inputParam.Key == "CurrentObject")
                {
                    function.Inputs[inputParam.Key] = pto.Owner;
                }
                else if (inputParam.Key == "CurrentPropertyName")
                {
                    function.Inputs[inputParam.Key] = pto.PropertyName;
                }
                else
                {
                    ElementObjectVM inputOwner;
                    string inputProperty;

                    // The value is written before the readiness checks, so on a false return this
                    // input may already hold a value, which the retry refreshes.
                    function.Inputs[inputParam.Key] =
                        pto.Owner.GetValueFromPropertyPath(inputParam.Key, out inputOwner, out inputProperty);

                    // A null owner means the path did not lead to an element; the value is then
                    // used without dependency tracking.
                    if (inputOwner != null)
                    {
                        if (!String.IsNullOrEmpty(inputProperty))
                        {
                            // A source that is still queued must be evaluated first, so the caller
                            // defers.
                            if (_toEvaluate.Contains(new PropertyToEvaluate(inputOwner, inputProperty)))
                            {
                                return false;
                            }
                            if (inputOwner.ModelAsElementObjectM.ElementData.Properties.ContainsKey(inputProperty))
                            {
                                // A source that exists but was never evaluated is queued; during a
                                // run it lands in the deferred set. The caller defers until that
                                // source is done.
                                if (!inputOwner.ModelAsElementObjectM.ElementData.Properties[inputProperty].IsEvaluated)
                                {
                                    AddPropertyToEvaluate(inputOwner, inputProperty);
                                    return false;
                                }
                            }
                            else
                            {
                                SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                            }

                            // After the source was found ready, the queued property is registered
                            // with the source owner under this source property.
                            inputOwner.AddPropertyNotification(inputProperty, pto.Owner, pto.PropertyName);
                        }
                        else
                        {
                            // A path that resolves to an element but to none of its model
                            // properties gets a dependency only when it ends in Name.
                            AddNotificationForStaticProperty(inputParam.Key, inputOwner, pto.Owner, pto.PropertyName);
                        }
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// Registers a dependency on an element's Name for paths that are exactly Name or end with
        /// .Name.
        /// </summary>
        public static void AddNotificationForStaticProperty(string propertyPath, ElementObjectVM inputOwner, ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            int idx = propertyPath.LastIndexOf(".Name");
            // && binds tighter than ||, so the test reads as "ends with .Name, or equals Name".
            // Example: Parent.Name has length 11 and its last .Name starts at 6 = 11 - 5, so it
            // matches; Parent.Names also starts at 6, but 12 - 5 = 7, so it does not match.
            if(idx != -1 && idx == (propertyPath.Length - 5) || propertyPath == "Name")
            {
                inputOwner.AddPropertyNotification("Name", destinationObjectVM, destinationProperty);
            }
        }

        /// <summary>
        /// Fills a function's inputs for an owner without the queue's deferral: an unevaluated
        /// source is evaluated on the spot through the shared instance and then read again.
        /// Registers no dependencies. When log is not null, each resolved input is appended as a
        /// line.
        /// </summary>
        public static void FillInputsForGlobalFunction(ElementObjectVM owner, BaseFunction function, ref string log)
        {
            if (function == null || function.Inputs == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> inputParam in function.Inputs.ToList())
            {
                // CurrentObject is the only special key here; a CurrentPropertyName key is
                // resolved as a path like any other.
                if (inputParam.Key == "CurrentObject")
                {
                    function.Inputs[inputParam.Key] = owner;
                }
                else
                {
                    ElementObjectVM inputOwner;
                    string inputProperty;

                    // Resolved into a local first, so it can be replaced after a forced
                    // evaluation.
                    object tmpValue = owner.GetValueFromPropertyPath(inputParam.Key, out inputOwner, out inputProperty);

                    if (inputOwner != null)
                    {
                        if (!String.IsNullOrEmpty(inputProperty))
                        {
                            if (inputOwner.ModelAsElementObjectM.ElementData.Properties.ContainsKey(inputProperty))
                            {
                                if (!inputOwner.ModelAsElementObjectM.ElementData.Properties[inputProperty].IsEvaluated)
                                {
                                    // Queues the source and runs the queue from the current
                                    // initiator, which is the source itself if none was set. If a
                                    // run is already in progress, the pair goes to the deferred
                                    // set and EvaluateRunFromFirst returns at once, so the value
                                    // read again may not be evaluated yet.
                                    Current.AddPropertyToEvaluate(inputOwner, inputProperty);
                                    Current.EvaluateRunFromFirst();
                                    // Reads the path again, so the function gets the value
                                    // computed just now.
                                    tmpValue = owner.GetValueFromPropertyPath(inputParam.Key, out inputOwner, out inputProperty);
                                }
                            }
                            else
                            {
                                SafePlcApi.Current.App.Dispatcher.BeginInvoke(new Action(() => { }), new object[] { });
                            }
                        }
                    }
                    // A null result does not overwrite an input that currently holds a
                    // LogicalElementVM; every other result, including null, is written.
                    if (tmpValue != null || !(function.Inputs[inputParam.Key] is LogicalElementVM))
                    {
                        function.Inputs[inputParam.Key] = tmpValue;
                    }
                    // Each line starts with four spaces and ends with CR LF; a null value is
                    // written as the word null.
                    if (log != null)
                    {
                        if (tmpValue == null)
                        {
                            log += "    " + inputParam.Key + " = null\r\n";
                        }
                        else
                        {
                            log += "    " + inputParam.Key + " = " + (tmpValue != null ? tmpValue.ToString() : null) + "\r\n";
                        }
                    }
                }
            }
        }
    }
}
