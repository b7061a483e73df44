/*
 * Resolves dependent property values of element view models in dependency order. Callers queue
 * owner/property pairs with AddPropertyToEvaluate, and the first pair queued becomes the
 * initiator; only an Evaluate call that names the initiator drains the queue. Each pass tries
 * every pending property. EvaluateProperty first fills the inputs of the property's library
 * functions through FillInputsOfPropertyFunction, which resolves input keys as property paths,
 * registers change notifications on the sources, and fails when a source is still pending or
 * unevaluated, queuing that source. Successful properties get their default, bound, unit, enable,
 * visible and validation caches recomputed and are marked evaluated, while failed ones wait for a
 * later pass. The queues, the initiator and the running flag live on the single Current instance,
 * and owners are told about changed values only after the whole queue is done.
 */
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// PropertyEvaluator to calculate complete values.
    /// </summary>
    internal class PropertyEvaluator
    {
        /// <summary>
        /// Returns the current PropertyEvaluator
        /// </summary>
        public static PropertyEvaluator Current
        {
            // Created lazily on the first read with no locking. All static helpers below go
            // through this one instance, so its queues and initiator are shared by every caller.
            get
            {
                if (_current == null)
                {
                    _current = new PropertyEvaluator();
                }
                return _current;
            }
        }
        /// <summary>
        /// Backing field for Current. It stays null until Current is first read.
        /// </summary>
        private static PropertyEvaluator _current;

        /// <summary>
        /// First owner passed to AddPropertyToEvaluate since the last run ended. Only an Evaluate
        /// call naming this object together with _initiatorProperty processes the queue, and the
        /// finally block in Evaluate clears both.
        /// </summary>
        private object _initiatorObject;
        private string _initiatorProperty;
        /// <summary>
        /// Set while Evaluate drains the queue. It sends new additions to
        /// _toEvaluateAddedDuringEvaluation and makes nested Evaluate calls return at once.
        /// </summary>
        private bool _evaluatingIsRunning;
        /// <summary>
        /// Set when a property owned by the initiator object changes its enable or visible state
        /// during the last run.
        /// </summary>
        private bool _flagChanged;

        public PropertyEvaluator()
        {
        }

        /// <summary>
        /// Returns true if an evaluated function was changed.
        /// </summary>
        public bool FlagChanged
        {
            get
            {
                // Reports a change only when a flag of the initiating object changed and
                // RaisePropertyChanged calls are enabled. With CallRaisePropertyChanged set to
                // false, this reads false even after a flag change.
                return _flagChanged && _callRaisePropertyChanged;
            }
        }

        /// <summary>
        /// True if the evaluater should call RaisePropertyChanged after evaluation.
        /// False to avoid double callings of RaisePropertyChanged and calc log generation.
        /// </summary>
        public bool CallRaisePropertyChanged
        {
            get
            {
                return _callRaisePropertyChanged;
            }
            set
            {
                _callRaisePropertyChanged = value;
            }
        }

        /// <summary>
        /// Add the property which values have to be evaluated.
        /// </summary>
        public bool AddPropertyToEvaluate(ElementObjectVM owner, string propertyName)
        {
            // The first property queued while no run is pending becomes the initiator, so a later
            // Evaluate call for exactly this owner and name starts the run. Properties queued
            // afterwards only join the queue.
            if (_initiatorObject == null)
            {
                _initiatorObject = owner;
                _initiatorProperty = propertyName;
            }

            PropertyToEvaluate property = new PropertyToEvaluate(owner, propertyName);
            // During a run the pending set is iterated through a snapshot and also checked by
            // FillInputsOfPropertyFunction. New entries therefore go to a separate set, which
            // Evaluate merges in after each pass.
            if (_evaluatingIsRunning)
            {
                // Duplicates, as judged by PropertyToEvaluate's equality, are rejected per set and
                // reported with false, telling the caller that the pair was already waiting.
                if (_toEvaluateAddedDuringEvaluation.Contains(property))
                {
                    return false;
                }
                _toEvaluateAddedDuringEvaluation.Add(property);
            }
            else
            {
                if (_toEvaluate.Contains(property))
                {
                    return false;
                }
                _toEvaluate.Add(property);
            }
            return true;
        }

        /// <summary>
        /// Start to evaluate all value for the properties added.
        /// </summary>
        public void Evaluate(object obj, string propertyName)
        {
            // Blocks re-entry: an evaluation triggered from inside a run returns here, and its
            // property is handled by the running loop instead.
            if (_evaluatingIsRunning)
            {
                return;
            }
            // Only the call that matches the initiator starts work. For example, with A.X queued
            // first and then B.Y, Evaluate(B, "Y") returns here and the queue stays until
            // Evaluate(A, "X") arrives. When no initiator is set, the null property name stops the
            // call.
            if (obj != _initiatorObject || _initiatorProperty == null || _initiatorProperty != propertyName)
            {
                return;
            }

            // Collects the properties whose value changed, so their owners are notified only after
            // the run, once all dependent caches are up to date.
            List<PropertyToNotify> properties = new List<PropertyToNotify>();
            _evaluatingIsRunning = true;
            try
            {
            // Reset per run so that FlagChanged reflects only this run.
            _flagChanged = false;

            // Each pass of this loop tries every pending property once. Example: A reads B,
            // neither is evaluated, and A is queued. In pass 1, A's inputs find B unevaluated, so
            // B is queued in the side set and A fails; B is then merged. In pass 2, A fails again
            // while B is pending, and B succeeds and is removed. In pass 3, A succeeds and the set
            // is empty.
            while (_toEvaluate.Count != 0)
            {
                // Remembers the last property that succeeded in this pass. A null value after the
                // pass means no progress was made.
                PropertyToEvaluate customProperty = null;

                // Iterates a snapshot because successful entries are removed from _toEvaluate
                // inside the loop.
                foreach (PropertyToEvaluate pToEvaluate in _toEvaluate.ToArray())
                {
                    bool isFlagChanged = false;
                    bool valueChanged = false;
                    // The model property is looked up by name in the owner's element data, and its
                    // library definition drives EvaluateProperty.
                    Model.BaseProperty prop = pToEvaluate.Owner.ModelAsElementObjectM.ElementData.Properties[pToEvaluate.PropertyName];
                    // False means an input was not ready or the property has no library
                    // definition. The entry stays queued for another pass, and none of its caches
                    // have been changed.
                    if (EvaluateProperty(pToEvaluate, prop, ref isFlagChanged, ref valueChanged))
                    {
                        // Marking it evaluated lets dependents stop waiting for it in
                        // FillInputsOfPropertyFunction.
                        prop.IsEvaluated = true;
                        // Flag changes count only when the property belongs to the initiator
                        // object. Changes on other owners do not affect FlagChanged.
                        if (isFlagChanged && pToEvaluate.Owner == _initiatorObject)
                        {
                            _flagChanged = true;
                        }
                        if (valueChanged)
                        {
                            properties.Add(new PropertyToNotify(pToEvaluate.Owner, prop));
                        }
                        customProperty = pToEvaluate;
                        _toEvaluate.Remove(customProperty);
                    }
                }

                if (customProperty != null)
                {
                    _toEvaluate.Remove(customProperty);
                }
                else if (!_toEvaluateAddedDuringEvaluation.Any())
                {
                    // Reached when a pass made no progress and queued nothing new. For example, if
                    // A and B read each other, each fails because the other is still in
                    // _toEvaluate, so the loop could never end on its own. The owner and property
                    // names of the stuck entries are gathered here.
                    string toEvaluateElements = "";
                    foreach (PropertyToEvaluate item in _toEvaluate)
                    {
                        toEvaluateElements = toEvaluateElements + "\r\n" + item.Owner.Name + " " + item.PropertyName;
                    }

                    SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                        {
                        }));

                    // Clearing the stuck entries ends the while loop. They stay unevaluated, so a
                    // later run can try them again.
                    _toEvaluate.Clear();
                }

                // Moves properties queued during this pass into the pending set so the next pass
                // tries them, and empties the side set for the next pass.
                if (_toEvaluateAddedDuringEvaluation.Any())
                {
                    foreach (PropertyToEvaluate prop in _toEvaluateAddedDuringEvaluation)
                    {
                        _toEvaluate.Add(prop);
                    }
                    _toEvaluateAddedDuringEvaluation.Clear();
                }
            }

            }
            finally
            {
            // Runs even when an evaluation throws, so the evaluator is never left marked as
            // running and the next AddPropertyToEvaluate picks a new initiator.
            _evaluatingIsRunning = false;
            _initiatorObject = null;
            _initiatorProperty = null;
            }

            // Notifications are sent after the run state is reset, so they can queue properties
            // and start new runs. Saving and restoring _flagChanged keeps this run's result, since
            // any new run sets the field afresh.
            bool oldFlagChanged = _flagChanged;
            foreach (PropertyToNotify toNotifiy in properties)
            {
                toNotifiy.Owner.NotifyNewPropertyValue(toNotifiy.Property);
            }
            _flagChanged = oldFlagChanged;
        }

        /// <summary>
        /// Use this if a custom validation of the input function is needed.
        /// </summary>
        public void EvaluateRunFromFirst()
        {
            // Restarts processing for the stored initiator. It does nothing while a run is active
            // or when no initiator is pending; otherwise it drains the whole current queue, not
            // just the latest addition.
            Evaluate(_initiatorObject, _initiatorProperty);
        }

        /// <summary>
        /// Evaluate the function that validates the inputs for ValueValidation and Value for an property with a new input.
        /// </summary>
        public bool EvaluateInputValidationForInput(PropertyToEvaluate pto,
            Model.BaseProperty property,
            object input)
        {
            // Checks a candidate input against the property's input validation function before it
            // is stored. With no such function, every input passes.
            Model.LibraryBaseProperty libraryProperty = property.LibraryProperty;
            if (libraryProperty.InputValidationFunction == null)
            {
                return true;
            }

            // False here means an input source is still pending or was just queued, so the
            // candidate is rejected for now rather than checked against stale inputs.
            if (!FillInputsOfPropertyFunction(pto, libraryProperty, libraryProperty.InputValidationFunction))
            {
                return false;
            }

            string log = "";
            if (libraryProperty.InputValidationFunction != null)
            {
                // The candidate replaces the Value input, so the function judges the new input
                // instead of the stored value.
                libraryProperty.InputValidationFunction.Inputs["Value"] = input;

                // Numeric types also pass their cached bounds. For example, an int property with
                // MinimumCache 0 and MaximumCache 100 validating input 150 gives the function all
                // three values.
                if (libraryProperty is Model.LibraryPropertyInt)
                {
                    libraryProperty.InputValidationFunction.Inputs["Minimum"] = ((Model.PropertyInt)property).MinimumCache;
                    libraryProperty.InputValidationFunction.Inputs["Maximum"] = ((Model.PropertyInt)property).MaximumCache;
                }
                else if (libraryProperty is Model.LibraryPropertyUInt)
                {
                    libraryProperty.InputValidationFunction.Inputs["Minimum"] = ((Model.PropertyUInt)property).MinimumCache;
                    libraryProperty.InputValidationFunction.Inputs["Maximum"] = ((Model.PropertyUInt)property).MaximumCache;
                }
                else if (libraryProperty is Model.LibraryPropertyFloat)
                {
                    libraryProperty.InputValidationFunction.Inputs["Minimum"] = ((Model.PropertyFloat)property).MinimumCache;
                    libraryProperty.InputValidationFunction.Inputs["Maximum"] = ((Model.PropertyFloat)property).MaximumCache;
                }

                bool? value = libraryProperty.InputValidationFunction.GetBoolValue(ref log);
                // A null result counts as invalid, so only an explicit true accepts the input.
                return value.HasValue && value.Value;
            }

            if (log.Length > 0)
            {
                SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                    {
                    }
                    ));
            }
            return true;
        }

        /// <summary>
        /// Evaluate the value of a property.
        /// </summary>
        private bool EvaluateProperty(PropertyToEvaluate pto, 
            Model.BaseProperty property,
            ref bool flagChanged,
            ref bool valueChanged)
        {
            // Without a library definition there are no functions to run, so the property fails
            // and stays pending until the queue is cleared.
            Model.LibraryBaseProperty libraryProperty = property.LibraryProperty;
            if (libraryProperty == null)
            {
                return false;
            }

            // The inputs of every function are filled before any cache is touched. If one source
            // is not ready, the method returns false and the property is left unchanged for the
            // next pass.
            if (libraryProperty is Model.LibraryPropertyBool)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyBool).DefaultValueFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyEnum)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyEnum).DefaultValueFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyString)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyString).DefaultValueFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyInt)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyInt).DefaultValueFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyInt).MinimumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyInt).MaximumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyInt).UnitFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyInt).ComplexFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyUInt)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyUInt).DefaultValueFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyUInt).MinimumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyUInt).MaximumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyUInt).UnitFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyUInt).ComplexFunction))
                {
                    return false;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyFloat)
            {
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyFloat).DefaultValueFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyFloat).MinimumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyFloat).MaximumFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyFloat).UnitFunction))
                {
                    return false;
                }
                if (!FillInputsOfPropertyFunction(pto, libraryProperty,
                    (libraryProperty as Model.LibraryPropertyFloat).ComplexFunction))
                {
                    return false;
                }
            }

            // Functions shared by all property types are filled after the type-specific ones, with
            // the same early return.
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

            // Collects the log text from every function call below.
            string log = "";
            if (libraryProperty.UseDefaultValueFunction != null)
            {
                // A true result resets the property to its default, unless it already uses the
                // default, and counts as a value change.
                bool? useDefaultValue = libraryProperty.UseDefaultValueFunction.GetBoolValue(ref log);
                if (useDefaultValue == true && !property.IsUsedDefaultValue())
                {
                    property.ResetToDefaultValue();
                    valueChanged = true;
                }
            }
            // Bool, Enum and String follow the same pattern: recompute the default, and if the
            // reported value moved, raise the changing event against the old state.
            if (libraryProperty is Model.LibraryPropertyBool && 
                (libraryProperty as Model.LibraryPropertyBool).DefaultValueFunction != null)
            {
                // A null result from the function is stored in the default cache as it is.
                bool? newValue = (libraryProperty as Model.LibraryPropertyBool).DefaultValueFunction.GetBoolValue(ref log);
                // Holds the value reported before the default is updated, not necessarily the old
                // default itself.
                bool oldDefaultValue = (property as Model.PropertyBool).ValueBool;

                (property as Model.PropertyBool).DefaultValueCache = newValue;
                // The reported value differs only if the new default changed what ValueBool reads.
                if ((property as Model.PropertyBool).ValueBool != oldDefaultValue)
                {
                    // The old default is put back briefly so RaisePropertyChangingPublic sees the
                    // state before the change. oldValue is passed by reference and may come back
                    // altered by the owner; the new default is then set again.
                    object oldValue = (property as Model.PropertyBool).ValueBool;
                    (property as Model.PropertyBool).DefaultValueCache = oldDefaultValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldDefaultValue, ref oldValue);
                    (property as Model.PropertyBool).DefaultValueCache = newValue;
                    // Compares what the changing handler returned with the value that holds now
                    // that the new default is restored.
                    if ((bool)oldValue != (property as Model.PropertyBool).ValueBool)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                            {
                            }));
                    }
                    valueChanged = true;
                }

            }
            else if (libraryProperty is Model.LibraryPropertyEnum && 
                (libraryProperty as Model.LibraryPropertyEnum).DefaultValueFunction != null)
            {
                // Same sequence as the Bool branch, with the default read as a string.
                string newValue = (libraryProperty as Model.LibraryPropertyEnum).DefaultValueFunction.GetStringValue(ref log);
                string oldDefaultValue = (property as Model.PropertyEnum).ValueEnum;

                (property as Model.PropertyEnum).DefaultValueCache = newValue;
                if ((property as Model.PropertyEnum).ValueEnum != oldDefaultValue)
                {
                    object oldValue = (property as Model.PropertyEnum).ValueEnum;
                    (property as Model.PropertyEnum).DefaultValueCache = oldDefaultValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldDefaultValue, ref oldValue);
                    (property as Model.PropertyEnum).DefaultValueCache = newValue;
                    if ((string)oldValue != (property as Model.PropertyEnum).ValueEnum)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                            {
                            }));
                    }
                    valueChanged = true;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyString && 
                (libraryProperty as Model.LibraryPropertyString).DefaultValueFunction != null)
            {
                // Same sequence as the Enum branch, applied to a plain string property.
                string newValue = (libraryProperty as Model.LibraryPropertyString).DefaultValueFunction.GetStringValue(ref log);
                string oldDefaultValue = (property as Model.PropertyString).ValueString;

                (property as Model.PropertyString).DefaultValueCache = newValue;
                if ((property as Model.PropertyString).ValueString != oldDefaultValue)
                {
                    object oldValue = (property as Model.PropertyString).ValueString;
                    (property as Model.PropertyString).DefaultValueCache = oldDefaultValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldDefaultValue, ref oldValue);
                    (property as Model.PropertyString).DefaultValueCache = newValue;
                    if ((string)oldValue != (property as Model.PropertyString).ValueString)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                            {
                            }));
                    }
                    valueChanged = true;
                }
            }
            else if (libraryProperty is Model.LibraryPropertyInt)
            {
                // A ComplexFunction can supply several caches in one call, and the single-purpose
                // functions after it then refine them.
                Model.LibraryPropertyInt libraryPropertyInt = (Model.LibraryPropertyInt)libraryProperty;
                // The value reported before any default changes. It is compared after both default
                // sources have run to detect a visible change.
                int oldDefaultValue = (property as Model.PropertyInt).ValueInt;

                if (libraryPropertyInt.ComplexFunction != null)
                {
                    // The Value input is null while the property shows its default, so the
                    // function sees that no explicit value is set. Otherwise it gets the current
                    // int.
                    if ((property as Model.PropertyInt).IsUsedDefaultValue())
                    {
                        libraryPropertyInt.ComplexFunction.Inputs["Value"] = null;
                    }
                    else
                    {
                        libraryPropertyInt.ComplexFunction.Inputs["Value"] = (property as Model.PropertyInt).ValueInt;
                    }

                    libraryPropertyInt.ComplexFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                    // The returned string is discarded. The results are read back from the
                    // function's Inputs dictionary under fixed keys.
                    libraryPropertyInt.ComplexFunction.GetStringValue(ref log);

                    object newValue;
                    // Each result is applied only when its runtime type is exactly the expected
                    // one. For example, a DefaultValue written back as a long 5 or a double 5.0 is
                    // ignored, and the old cache is kept.
                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("DefaultValue", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(int))
                    {
                        (property as Model.PropertyInt).DefaultValueCache = (int)newValue;
                    }

                    // Updates to minimum and maximum do not set valueChanged.
                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("Minimum", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(int))
                    {
                        object oldMin = (property as Model.PropertyInt).MinimumCache;
                        (property as Model.PropertyInt).MinimumCache = (int)newValue;
                    }

                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("Maximum", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(int))
                    {
                        object oldMax = (property as Model.PropertyInt).MaximumCache;
                        (property as Model.PropertyInt).MaximumCache = (int)newValue;
                    }

                    // A new unit counts as a value change, so the owner is notified.
                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("Unit", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(string))
                    {
                        string oldUnit = (property as Model.PropertyInt).UnitCache;
                        string newUnit = (string)newValue;
                        (property as Model.PropertyInt).UnitCache = newUnit;
                        if (newUnit != oldUnit)
                        {
                            valueChanged = true;
                        }
                    }

                    // A changed validity flag counts as a value change. Because the cache is
                    // nullable, a first result of true against a null cache also counts.
                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("ValueValidation", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(bool))
                    {
                        bool? oldValueValidation = (property as Model.PropertyInt).ValueValidationCache;
                        (property as Model.PropertyInt).ValueValidationCache = (bool?)newValue;
                        if ((bool?)newValue != oldValueValidation)
                        {
                            valueChanged = true;
                        }
                    }

                    // The ValidationResult text from the function replaces the cached text, and a
                    // different text counts as a value change.
                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("ValidationResult", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(string))
                    {
                        string oldValidationResult = (property as Model.BaseProperty).ValidationResultCache;
                        string newValidationResult = (string)newValue;
                        (property as Model.BaseProperty).ValidationResultCache = (string)newValue;
                        if (newValidationResult != oldValidationResult)
                        {
                            valueChanged = true;
                        }
                    }

                    // Enable changes are flag changes, not value changes. Because the cache is
                    // bool?, a first result of true against a null cache counts as changed.
                    if (libraryPropertyInt.ComplexFunction.Inputs.TryGetValue("Enable", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(bool))
                    {
                        bool newEnable = (bool)newValue;
                        bool? oldEnable = (property as Model.BaseProperty).EnableCache;
                        if (newEnable != oldEnable)
                        {
                            flagChanged = true;
                        }
                        (property as Model.BaseProperty).EnableCache = (bool)newValue;
                    }
                }

                // A separate DefaultValueFunction runs after ComplexFunction, so its result wins
                // over a DefaultValue written by the complex function.
                if (libraryPropertyInt.DefaultValueFunction != null)
                {
                    (property as Model.PropertyInt).DefaultValueCache = libraryPropertyInt.DefaultValueFunction.GetIntValue(ref log);
                }
                // Compared with the value from before both default sources ran, so a change from
                // either source triggers the changing event once.
                if ((property as Model.PropertyInt).ValueInt != oldDefaultValue)
                {
                    object oldValue = (property as Model.PropertyInt).ValueInt;
                    // The freshly computed default, kept so it can be restored after the changing
                    // event has seen the old default.
                    object oldDefValue = (property as Model.PropertyInt).DefaultValueCache;
                    (property as Model.PropertyInt).DefaultValueCache = oldDefaultValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldDefaultValue, ref oldValue);
                    (property as Model.PropertyInt).DefaultValueCache = (int?)oldDefValue;
                    if ((int)oldValue != (property as Model.PropertyInt).ValueInt)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                            {
                            }));
                    }
                    valueChanged = true;
                }
                // A separate minimum function overrides any bound from ComplexFunction, and a null
                // result is stored as it is.
                if (libraryPropertyInt.MinimumFunction != null)
                {
                    int? newValue = libraryPropertyInt.MinimumFunction.GetIntValue(ref log);
                    object oldValue = (property as Model.PropertyInt).MinimumCache;
                    (property as Model.PropertyInt).MinimumCache = newValue;
                }

                if (libraryPropertyInt.MaximumFunction != null)
                {
                    int? newValue = libraryPropertyInt.MaximumFunction.GetIntValue(ref log);
                    object oldValue = (property as Model.PropertyInt).MaximumCache;
                    (property as Model.PropertyInt).MaximumCache = newValue;
                }

                // A unit from its own function overrides the one from ComplexFunction, and only a
                // changed string counts as a value change.
                if (libraryPropertyInt.UnitFunction != null)
                {
                    string newValue = libraryPropertyInt.UnitFunction.GetStringValue(ref log);
                    string oldValue = (property as Model.PropertyInt).UnitCache;
                    (property as Model.PropertyInt).UnitCache = newValue;
                    if (newValue != oldValue)
                    {
                        valueChanged = true;
                    }
                }
            }
            else if (libraryProperty is Model.LibraryPropertyUInt)
            {
                // Mirrors the int branch with unsigned types. A ComplexFunction result must be
                // exactly a uint, so an int 5 written back is ignored.
                Model.LibraryPropertyUInt libraryPropertyUInt = (Model.LibraryPropertyUInt)libraryProperty;
                // The unsigned value reported before any default changes.
                uint oldDefaultValue = (property as Model.PropertyUInt).ValueInt;
                if (libraryPropertyUInt.ComplexFunction != null)
                {
                    if ((property as Model.PropertyUInt).IsUsedDefaultValue())
                    {
                        libraryPropertyUInt.ComplexFunction.Inputs["Value"] = null;
                    }
                    else
                    {
                        libraryPropertyUInt.ComplexFunction.Inputs["Value"] = (property as Model.PropertyUInt).ValueInt;
                    }

                    libraryPropertyUInt.ComplexFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                    libraryPropertyUInt.ComplexFunction.GetStringValue(ref log);

                    object newValue;
                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("DefaultValue", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(uint))
                    {
                        (property as Model.PropertyUInt).DefaultValueCache = (uint)newValue;
                    }

                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("Minimum", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(uint))
                    {
                        object oldMin = (property as Model.PropertyUInt).MinimumCache;
                        (property as Model.PropertyUInt).MinimumCache = (uint)newValue;
                    }

                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("Maximum", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(uint))
                    {
                        object oldMax = (property as Model.PropertyUInt).MaximumCache;
                        (property as Model.PropertyUInt).MaximumCache = (uint)newValue;
                    }

                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("Unit", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(string))
                    {
                        string oldUnit = (property as Model.PropertyUInt).UnitCache;
                        string newUnit = (string)newValue;
                        (property as Model.PropertyUInt).UnitCache = newUnit;
                        if (newUnit != oldUnit)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("ValueValidation", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(bool))
                    {
                        bool? oldValueValidation = (property as Model.PropertyUInt).ValueValidationCache;
                        (property as Model.PropertyUInt).ValueValidationCache = (bool?)newValue;
                        if ((bool?)newValue != oldValueValidation)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("ValidationResult", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(string))
                    {
                        string oldValidationResult = (property as Model.BaseProperty).ValidationResultCache;
                        string newValidationResult = (string)newValue;
                        (property as Model.BaseProperty).ValidationResultCache = (string)newValue;
                        if (newValidationResult != oldValidationResult)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropertyUInt.ComplexFunction.Inputs.TryGetValue("Enable", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(bool))
                    {
                        bool newEnable = (bool)newValue;
                        bool? oldEnable = (property as Model.BaseProperty).EnableCache;
                        if (newEnable != oldEnable)
                        {
                            flagChanged = true;
                        }
                        (property as Model.BaseProperty).EnableCache = (bool)newValue;
                    }
                }


                // As in the int branch, this function's default overrides one written by
                // ComplexFunction.
                if (libraryPropertyUInt.DefaultValueFunction != null)
                {
                    (property as Model.PropertyUInt).DefaultValueCache = libraryPropertyUInt.DefaultValueFunction.GetUIntValue(ref log);
                }
                if ((property as Model.PropertyUInt).ValueInt != oldDefaultValue)
                {
                    object oldValue = (property as Model.PropertyUInt).ValueInt;
                    object oldDefValue = (property as Model.PropertyUInt).DefaultValueCache;
                    (property as Model.PropertyUInt).DefaultValueCache = oldDefaultValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldDefaultValue, ref oldValue);
                    (property as Model.PropertyUInt).DefaultValueCache = (uint?)oldDefValue;
                    if ((uint)oldValue != (property as Model.PropertyUInt).ValueInt)
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                            {
                            }));
                    }
                    valueChanged = true;
                }
                if (libraryPropertyUInt.MinimumFunction != null)
                {
                    uint? newValue = libraryPropertyUInt.MinimumFunction.GetUIntValue(ref log);
                    object oldValue = (property as Model.PropertyUInt).MinimumCache;
                    (property as Model.PropertyUInt).MinimumCache = newValue;
                }

                if (libraryPropertyUInt.MaximumFunction != null)
                {
                    uint? newValue = libraryPropertyUInt.MaximumFunction.GetUIntValue(ref log);
                    object oldValue = (property as Model.PropertyUInt).MaximumCache;
                    (property as Model.PropertyUInt).MaximumCache = newValue;
                }

                if (libraryPropertyUInt.UnitFunction != null)
                {
                    string newValue = libraryPropertyUInt.UnitFunction.GetStringValue(ref log);
                    string oldValue = (property as Model.PropertyUInt).UnitCache;
                    (property as Model.PropertyUInt).UnitCache = newValue;
                    if (newValue != oldValue)
                    {
                        valueChanged = true;
                    }
                }
            }
            else if (libraryProperty is Model.LibraryPropertyFloat)
            {
                // Mirrors the int branch with double values. After the changing event, no further
                // comparison of the returned value is made.
                Model.LibraryPropertyFloat libraryPropertyFloat = (Model.LibraryPropertyFloat)libraryProperty;
                double oldDefaultValue = (property as Model.PropertyFloat).ValueDouble;

                if (libraryPropertyFloat.ComplexFunction != null)
                {
                    if ((property as Model.PropertyFloat).IsUsedDefaultValue())
                    {
                        libraryPropertyFloat.ComplexFunction.Inputs["Value"] = null;
                    }
                    else
                    {
                        libraryPropertyFloat.ComplexFunction.Inputs["Value"] = (property as Model.PropertyFloat).ValueDouble;
                    }

                    libraryPropertyFloat.ComplexFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                    libraryPropertyFloat.ComplexFunction.GetStringValue(ref log);

                    object newValue;
                    // Only a boxed double is accepted, so an int 3 written back is ignored while
                    // 3.0 as a double is applied.
                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("DefaultValue", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(double))
                    {
                        (property as Model.PropertyFloat).DefaultValueCache = (double)newValue;
                    }

                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("Minimum", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(double))
                    {
                        object oldMin = (property as Model.PropertyFloat).MinimumCache;
                        (property as Model.PropertyFloat).MinimumCache = (double)newValue;
                    }

                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("Maximum", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(double))
                    {
                        object oldMax = (property as Model.PropertyFloat).MaximumCache;
                        (property as Model.PropertyFloat).MaximumCache = (double)newValue;
                    }

                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("Unit", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(string))
                    {
                        string oldUnit = (property as Model.PropertyFloat).UnitCache;
                        string newUnit = (string)newValue;
                        (property as Model.PropertyFloat).UnitCache = newUnit;
                        if (newUnit != oldUnit)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("ValueValidation", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(bool))
                    {
                        bool? oldValueValidation = (property as Model.PropertyFloat).ValueValidationCache;
                        (property as Model.PropertyFloat).ValueValidationCache = (bool?)newValue;
                        if ((bool?)newValue != oldValueValidation)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("ValidationResult", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(string))
                    {
                        string oldValidationResult = (property as Model.BaseProperty).ValidationResultCache;
                        string newValidationResult = (string)newValue;
                        (property as Model.BaseProperty).ValidationResultCache = (string)newValue;
                        if (newValidationResult != oldValidationResult)
                        {
                            valueChanged = true;
                        }
                    }

                    if (libraryPropertyFloat.ComplexFunction.Inputs.TryGetValue("Enable", out newValue) &&
                        newValue != null &&
                        newValue.GetType() == typeof(bool))
                    {
                        bool newEnable = (bool)newValue;
                        bool? oldEnable = (property as Model.BaseProperty).EnableCache;
                        if (newEnable != oldEnable)
                        {
                            flagChanged = true;
                        }
                        (property as Model.BaseProperty).EnableCache = (bool)newValue;
                    }
                }

                if (libraryPropertyFloat.DefaultValueFunction != null)
                {
                    (property as Model.PropertyFloat).DefaultValueCache = libraryPropertyFloat.DefaultValueFunction.GetDoubleValue(ref log);
                }
                // The comparison is exact, so any difference in the reported double, however
                // small, counts as a change.
                if ((property as Model.PropertyFloat).ValueDouble != oldDefaultValue)
                {
                    object oldValue = (property as Model.PropertyFloat).ValueDouble;
                    object oldDefValue = (property as Model.PropertyFloat).DefaultValueCache;
                    (property as Model.PropertyFloat).DefaultValueCache = oldDefaultValue;
                    pto.Owner.RaisePropertyChangingPublic(pto.PropertyName, oldDefaultValue, ref oldValue);
                    (property as Model.PropertyFloat).DefaultValueCache = (double?)oldDefValue;
                    valueChanged = true;
                }
                if (libraryPropertyFloat.MinimumFunction != null)
                {
                    double? newValue = libraryPropertyFloat.MinimumFunction.GetDoubleValue(ref log);
                    object oldValue = (property as Model.PropertyFloat).MinimumCache;
                    (property as Model.PropertyFloat).MinimumCache = newValue;
                }

                if (libraryPropertyFloat.MaximumFunction != null)
                {
                    double? newValue = libraryPropertyFloat.MaximumFunction.GetDoubleValue(ref log);
                    object oldValue = (property as Model.PropertyFloat).MaximumCache;
                    (property as Model.PropertyFloat).MaximumCache = newValue;
                }

                if (libraryPropertyFloat.UnitFunction != null)
                {
                    string newValue = libraryPropertyFloat.UnitFunction.GetStringValue(ref log);
                    string oldValue = (property as Model.PropertyFloat).UnitCache;
                    (property as Model.PropertyFloat).UnitCache = newValue;
                    if (newValue != oldValue)
                    {
                        valueChanged = true;
                    }
                }
            }

            // Runs after the type branches, so its result overrides an Enable written by a
            // ComplexFunction. A difference from the cache, including from null, is a flag change.
            if (libraryProperty.EnableFunction != null)
            {
                bool? value = libraryProperty.EnableFunction.GetBoolValue(ref log);
                if (value != property.EnableCache)
                {
                    flagChanged = true;
                }
                property.EnableCache = value;
            }

            // Visible receives the enable state just computed, so EnableFunction has to run before
            // this block.
            if (libraryProperty.VisibleFunction != null)
            {
                libraryProperty.VisibleFunction.Inputs["Enable"] = property.EnableCache;
                bool? value = libraryProperty.VisibleFunction.GetBoolValue(ref log);
                if (value != property.VisibleCache)
                {
                    flagChanged = true;
                }
                property.VisibleCache = value;
            }

            // Validation runs last so that it sees the final value, enable state and bounds of
            // this pass.
            if (libraryProperty.ValueValidationFunction != null)
            {
                libraryProperty.ValueValidationFunction.Inputs["Value"] = property.Value;
                libraryProperty.ValueValidationFunction.Inputs["Enable"] = property.Enable();
                libraryProperty.ValueValidationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                // Bounds are passed only for int and float properties, and only when the matching
                // bound function exists. No bounds are set here for unsigned properties.
                if (libraryProperty is Model.LibraryPropertyInt)
                {
                    if ((libraryProperty as Model.LibraryPropertyInt).MinimumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Minimum"] = ((Model.PropertyInt)property).MinimumCache;
                    }
                    if ((libraryProperty as Model.LibraryPropertyInt).MaximumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Maximum"] = ((Model.PropertyInt)property).MaximumCache;
                    }
                }
                else if (libraryProperty is Model.LibraryPropertyFloat)
                {
                    // For floats, the generic Value input is replaced by the double value.
                    libraryProperty.ValueValidationFunction.Inputs["Value"] = ((Model.PropertyFloat)property).ValueDouble;
                    if ((libraryProperty as Model.LibraryPropertyFloat).MinimumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Minimum"] = ((Model.PropertyFloat)property).MinimumCache;
                    }
                    if ((libraryProperty as Model.LibraryPropertyFloat).MaximumFunction != null)
                    {
                        libraryProperty.ValueValidationFunction.Inputs["Maximum"] = ((Model.PropertyFloat)property).MaximumCache;
                    }
                }

                // A changed validity counts as a value change and also marks that an old message
                // may need clearing.
                bool? valueValidationValue = libraryProperty.ValueValidationFunction.GetBoolValue(ref log);
                bool checkTextValid = false;
                if (valueValidationValue != property.ValueValidationCache)
                {
                    valueChanged = true;
                    checkTextValid = true;
                }
                property.ValueValidationCache = valueValidationValue;

                object newResult;
                // A message written back by the function takes precedence. Without one, a change
                // in validity clears the text; for example, going from invalid to valid with no
                // new text removes the old message.
                if (libraryProperty.ValueValidationFunction.Inputs.TryGetValue("ValidationResult", out newResult) &&
                    newResult != null &&
                    newResult.GetType() == typeof(string))
                {
                    string oldValidationResult = (property as Model.BaseProperty).ValidationResultCache;
                    string newValidationResult = (string)newResult;
                    (property as Model.BaseProperty).ValidationResultCache = (string)newResult;
                    if (newValidationResult != oldValidationResult)
                    {
                        valueChanged = true;
                    }
                }
                else if (checkTextValid)
                {
                    property.ValidationResultCache = string.Empty;
                }
            }

            if (log.Length > 0)
            {
                SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                    {
                    }
                    ));
            }
            // Reaching here means the property counts as evaluated. True says nothing about
            // whether anything changed; that is reported through the ref flags.
            return true;
        }

        private bool FillInputsOfPropertyFunction(PropertyToEvaluate pto, Model.LibraryBaseProperty libraryProperty,
            Model.BaseFunction function)
        {
            // A missing function or missing inputs need nothing filled and never block evaluation.
            if (function == null || function.Inputs == null)
            {
                return true;
            }

            // Works on a copy because input values are overwritten in function.Inputs during the
            // loop.
            List<KeyValuePair<string, object>> localInputs = function.Inputs.ToList();
            // Moves a key before any key that embeds it in braces, for example "Index" before
            // "Channel{Index}.Name". The plain input then already holds its resolved value when
            // the template is expanded below.
            localInputs.Sort(delegate(KeyValuePair<string, object> x, KeyValuePair<string, object> y)
            {
                if (y.Key.Contains("{" + x.Key + "}"))
                {
                    return -1;
                }
                return 0;
            });

            // Maps each templated key to its expanded property path. These paths are resolved
            // after all plain keys, in the second loop.
            Dictionary<string, string> translationKeyLocalization = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> input in localInputs)
            {
                // Each {name} is replaced with the current value of that input. For example, with
                // Index holding 2, the key "Channel{Index}.Name" becomes the path "Channel2.Name".
                if (input.Key.Contains("{") && input.Key.Contains("}"))
                {
                    string translationKey = input.Key;
                    foreach (KeyValuePair<string, object> inputLocalInput in localInputs)
                    {
                        if (translationKey.Contains("{" + inputLocalInput.Key + "}"))
                        {
                            translationKey = translationKey.Replace("{" + inputLocalInput.Key + "}", function.Inputs[inputLocalInput.Key].ToString());
                        }
                    }
                    translationKeyLocalization.Add(input.Key, translationKey);
                    continue;
                }
                // Two reserved keys receive the evaluated owner and the property name instead of a
                // path lookup.
                if (input.Key == "CurrentObject")
                {
                    function.Inputs[input.Key] = pto.Owner;
                    continue;
                }
                if (input.Key == "CurrentPropertyName")
                {
                    function.Inputs[input.Key] = pto.PropertyName;
                    continue;
                }

                ElementObjectVM propertyOwner;
                string propertyName;
                // Other keys are property paths relative to the owner. The resolved value becomes
                // the input, and the out values give the element and the property at the end of
                // the path.
                function.Inputs[input.Key] = pto.Owner.GetValueFromPropertyPath(
                    input.Key, out propertyOwner, out propertyName, false);
                if (propertyOwner != null)
                {
                    // A named property at the end of the path is a dependency that has to be
                    // evaluated before this one.
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        // The source is still pending in this run, so this property waits for a
                        // later pass.
                        if (_toEvaluate.Contains(new PropertyToEvaluate(propertyOwner, propertyName)))
                        {
                            return false;
                        }

                        if (propertyOwner.ModelAsElementObjectM.ElementData.Properties.ContainsKey(propertyName))
                        {
                            // An unevaluated source is queued (in the side set during a run) and
                            // this property fails for now, so Evaluate tries the source in the
                            // next pass. Inputs filled so far are filled again on the next
                            // attempt.
                            if (!propertyOwner.ModelAsElementObjectM.ElementData.Properties[propertyName].IsEvaluated)
                            {
                                AddPropertyToEvaluate(propertyOwner, propertyName);
                                return false;
                            }
                        }
                        else
                        {
                            SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                }));
                        }
                        // AddPropertyNotification has to be called right after FillInputsOfPropertyFunction 
                        // until all following properties evaluate called with Property Evaluator AddPropertyToEvaluate etc.
                        propertyOwner.AddPropertyNotification(propertyName, pto.Owner, pto.PropertyName, false);
                    }
                    else
                    {
                        // Paths without a property name end on a plain member, and only those
                        // ending in Name get a notification.
                        AddNotificationForStaticProperty(input.Key, propertyOwner, pto.Owner, pto.PropertyName);
                    }
                }
            }

            // Resolves the templated keys through their expanded paths but stores each value under
            // the original key, so the function still finds it by the name it declared.
            foreach (KeyValuePair<string, string> input in translationKeyLocalization)
            {
                if (input.Key == "CurrentObject")
                {
                    function.Inputs[input.Key] = pto.Owner;
                    continue;
                }
                if (input.Key == "CurrentPropertyName")
                {
                    function.Inputs[input.Key] = pto.PropertyName;
                    continue;
                }

                ElementObjectVM propertyOwner;
                string propertyName;
                // The same dependency checks as for plain keys apply to the expanded path.
                function.Inputs[input.Key] = pto.Owner.GetValueFromPropertyPath(
                    input.Value, out propertyOwner, out propertyName, false);
                if (propertyOwner != null)
                {
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        if (_toEvaluate.Contains(new PropertyToEvaluate(propertyOwner, propertyName)))
                        {
                            return false;
                        }

                        if (propertyOwner.ModelAsElementObjectM.ElementData.Properties.ContainsKey(propertyName))
                        {
                            if (!propertyOwner.ModelAsElementObjectM.ElementData.Properties[propertyName].IsEvaluated)
                            {
                                AddPropertyToEvaluate(propertyOwner, propertyName);
                                return false;
                            }
                        }
                        else
                        {
                            SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                }));
                        }
                        // AddPropertyNotification has to be called right after FillInputsOfPropertyFunction 
                        // until all following properties evaluate called with Property Evaluator AddPropertyToEvaluate etc.
                        propertyOwner.AddPropertyNotification(propertyName, pto.Owner, pto.PropertyName, false);
                    }
                    else
                    {
                        AddNotificationForStaticProperty(input.Key, propertyOwner, pto.Owner, pto.PropertyName);
                    }
                }
            }

            // Every input was resolved and every source it depends on was already evaluated.
            return true;
        }

        /// <summary>
        /// Adds a notification on the Name property for inputs whose path ends with Name.
        /// </summary>
        public static void AddNotificationForStaticProperty(string propertyPath,
            ElementObjectVM inputOwner,
            ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            // Add notification on Language changing for Name properties to translate in resulting strings.
            int lastNameIndex = propertyPath.LastIndexOf(".Name");
            // Matches paths that are exactly "Name" or end in ".Name". For "Sensor.Name" (length
            // 11), LastIndexOf gives 6, which equals 11 - 5. For "Sensor.NameX", it also gives 6,
            // but 12 - 5 is 7, so there is no match.
            if (inputOwner != null &&
                ((lastNameIndex != -1 &&
                lastNameIndex == propertyPath.Length - 5) ||
                propertyPath == "Name" ))
            {
                // Registers a notification so that the destination property is notified when the
                // source's Name changes.
                inputOwner.AddPropertyNotification("Name", destinationObjectVM, destinationProperty, false);
            }
        }

        /// <summary>
        /// FillInputsForGlobalFunction.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="function"></param>
        /// <param name="log"></param>
        public static void FillInputsForGlobalFunction(ElementObjectVM owner, Model.BaseFunction function,
            ref string log)
        {
            // Fills a function's inputs from the owner outside of property evaluation, forcing
            // evaluation of any source that is not evaluated yet.
            if (function == null || function.Inputs == null)
            {
                return;
            }

            // Iterates a copy because values are written back into function.Inputs.
            foreach (KeyValuePair<string, object> input in function.Inputs.ToList())
            {
                if (input.Key == "CurrentObject")
                {
                    function.Inputs[input.Key] = owner;
                    continue;
                }


                ElementObjectVM inputOwner;
                string inputPropertyName;
                // Only CurrentObject is reserved here. Any other key, including
                // CurrentPropertyName, is treated as a property path from the owner.
                object inputValue = owner.GetValueFromPropertyPath(
                    input.Key, out inputOwner, out inputPropertyName, false);

                // Evaluate Property if it is not evaluated yet.
                if (inputOwner != null && !string.IsNullOrEmpty(inputPropertyName))
                {
                    if (inputOwner.ModelAsElementObjectM.ElementData.Properties.ContainsKey(inputPropertyName))
                    {
                        // Forces evaluation of the source before it is read: the source is queued,
                        // EvaluateRunFromFirst runs the pending queue, and the path is then read
                        // again. If a run is already active, nothing runs here and the re-read
                        // value can still be the old one. If another initiator is pending, the run
                        // covers its queue too.
                        if (!inputOwner.ModelAsElementObjectM.ElementData.Properties[inputPropertyName].IsEvaluated)
                        {
                            Current.AddPropertyToEvaluate(inputOwner, inputPropertyName);
                            Current.EvaluateRunFromFirst();
                            inputValue = owner.GetValueFromPropertyPath(
                                    input.Key, out inputOwner, out inputPropertyName, false);
                        }
                    }
                    else
                    {
                        SafePlcApi.Current.App.Dispatcher.BeginInvoke((Action)(() =>
                        {
                        }));
                    }
                }

                // A null result does not overwrite an input that already holds a LogicalElementVM.
                // Any other value is written, and so is null over an input of any other type.
                if (inputValue != null || !(function.Inputs[input.Key] is LogicalElementVM))
                {
                    function.Inputs[input.Key] = inputValue;
                }

                // With a non-null log, each input is appended as an indented line ending in CR LF,
                // for example "    Speed = 10", or "= null" for a missing value.
                if (log != null)
                {
                    if (inputValue == null)
                    {
                        log += "    " + input.Key + " = null\r\n";
                    }
                    else
                    {
                        log += "    " + input.Key + " = " + inputValue.ToString() + "\r\n";
                    }
                }
            }
        }

        /// <summary>
        /// Properties waiting in the current or next run. Entries are removed as they succeed, or
        /// cleared together when a pass gets stuck.
        /// </summary>
        private HashSet<PropertyToEvaluate> _toEvaluate = new HashSet<PropertyToEvaluate>();
        /// <summary>
        /// Properties queued while a run is active. They are merged into _toEvaluate after each
        /// pass.
        /// </summary>
        private HashSet<PropertyToEvaluate> _toEvaluateAddedDuringEvaluation = new HashSet<PropertyToEvaluate>();

        /// <summary>
        /// Defaults to true. When false, FlagChanged always reads false.
        /// </summary>
        private bool _callRaisePropertyChanged = true;
    }
}
