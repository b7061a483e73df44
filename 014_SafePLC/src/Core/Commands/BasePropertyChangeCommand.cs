/*
 * Sets one named property of a dynamic object through the property grid wrapper's indexer as an
 * undoable step, inside a property grid batch update. Callers assign Instance and PropertyName
 * before each run. Execute first writes the script line while both are still set, then pre-execute
 * builds a readable undo name from the old and new value, execution writes the new value, and
 * post-execute clears both properties and ends the batch. Because post-execute also runs when
 * pre-execute fails, the batch is ended on every path that began it.
 */
using System.Dynamic;
using System.Reflection;
using System.Text;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command that uses the <see cref="IPropertyGridItemWrapper"/> indexer
    /// for editing of specified element.
    /// <see cref="Instance"/>, <see cref="PropertyName"/> should be
    /// assigned before execution.
    /// </summary>
    internal class BasePropertyChangeCommand : UndoBaseCommand
    {
        #region Constructor
        public BasePropertyChangeCommand()
            : base(string.Empty)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The object to change its property.
        /// </summary>
        public DynamicObject Instance { get; set; }

        /// <summary>
        /// Property name to change.
        /// </summary>
        public string PropertyName { get; set; }
        #endregion

        #region Overrides        
        protected override bool OnPreExecute(object parameter)
        {
            // Batch mode begins first, so it is begun whenever post execute ends it, also when
            // pre execute returns false below.
            MainVM.DocVM.BeginUpdatePropertyGridBatchMode();

            // Returning false here also skips base pre execute.
            if (Instance == null || string.IsNullOrEmpty(PropertyName))
                return false;

            // The undo name is only rebuilt for a non-null new value; with a null parameter
            // UndoName is left as it was.
            if (parameter != null)
            {
                var property = (Instance as IPropertyGridItemWrapper).GetDynamicProperty(PropertyName) as BaseProperty;
                if (property != null)
                {
                    // For a grid property the text uses the localized display name and localized
                    // values, for example "Width: 10 -> 20".
                    var sbUndNm = new StringBuilder(LocalizationMgr.GetString(property.DisplayName, true));
                    sbUndNm.Append(": ");
                    sbUndNm.Append(property.ValueToLocalizedValue(property.Value));
                    sbUndNm.Append(" -> ");
                    sbUndNm.Append(property.ValueToLocalizedValue(parameter));
                    UndoName = sbUndNm.ToString();
                }
                else
                {
                    // With no grid property, the old value comes from the element's own indexer
                    // when it has that property, otherwise from a public CLR property found by
                    // reflection; if neither exists, the command stops here.
                    object val;
                    var instAsElVM = Instance as ElementObjectVM;
                    if (instAsElVM != null && instAsElVM.HasProperty(PropertyName))
                    {
                        val = instAsElVM[PropertyName];
                    }
                    else
                    {
                        PropertyInfo prop = Instance.GetType().GetProperty(PropertyName);
                        if (prop == null)
                            return false;

                        val = prop.GetValue(Instance, null);
                    }

                    // Raw names and values are used here, with "null" for a missing value, for
                    // example "Width 10 -> 20" or "Tag null -> A".
                    var sbUndNm = new StringBuilder(PropertyName);
                    sbUndNm.Append(" ");
                    if (val != null)
                        sbUndNm.Append(val);
                    else
                        sbUndNm.Append("null");
                    sbUndNm.Append(" -> ");
                    if (parameter != null)
                        sbUndNm.Append(parameter);
                    else
                        sbUndNm.Append("null");

                    UndoName = sbUndNm.ToString();
                }
            }

            // Batch mode began before base pre execute; the matching end is in OnPostExecute,
            // which runs even when pre execute fails.
            return base.OnPreExecute(parameter);
        }

        protected override bool OnExecute(object parameter)
        {
            var wrapper = Instance as IPropertyGridItemWrapper;
            if (wrapper == null)
                return false;

            // A failed cast to the wrapper returns false, and post-execute then receives isAborted
            // as true.
            wrapper[PropertyName] = parameter;

            return true;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
            // Clearing happens on every run, so the same command object must be given Instance and
            // PropertyName again before its next execution.
            Instance = null;
            PropertyName = null;

            base.OnPostExecute(parameter, isAborted);

            // The batch ends only after the base has released the running command and raised the
            // post-execute event.
            MainVM.DocVM.EndUpdatePropertyGridBatchMode();
        }

        protected override void WriteCommnadToScript(object parameter)
        {
            // Fields are joined by semicolons, for example
            // "BasePropertyChangeCommand;Property=Width;ValueType=Double;Value=20;Info=…", and
            // ObjectPath is added only for ObjectVM instances.
            string strCmd = GetType().Name;
            strCmd += ";Property=" + PropertyName;
            if (parameter == null)
                strCmd += ";ValueType=null";
            else
                strCmd += ";ValueType=" + parameter.GetType().Name;
            if (parameter == null)
                strCmd += ";Value=null";
            else
                strCmd += ";Value=" + parameter;

            if (Instance is ObjectVM)
                strCmd += ";ObjectPath=" + ((ObjectVM)Instance).GetObjectPath();

            strCmd += ";Info=" + Instance;

            AddLineToScript(strCmd);
        }
        #endregion
    }
}
