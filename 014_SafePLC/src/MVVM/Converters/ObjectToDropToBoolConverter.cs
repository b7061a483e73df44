using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Converters
{
    ///<summary>
    /// Converter to implement drop functionality to create new objects for given Ids.
    /// The object needs to be dragged onto the object with the specified Id.
    ///</summary>
    class ObjectToDropToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Converts a Parameter to a boolean (true if Id is the same)
        /// To be used in combination with  the <see cref="DropObjectBehaviour" />
        ///</summary>
        /// 
        /// <param name="value">Needs to be a <see cref="ElementObjectVM" /> instance</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Needs to be a string with the objects Id</param>
        /// <param name="culture">Not used</param>
        /// 
        /// <return> True if the value elementobject instance matches the specified Id</return>
        ///
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter as string;
            if (param == null)
            {
                // A missing or non-string parameter never marks an element as a drop target.
                return false;
            }

            //checks if the given values ID matches the parameter Id
            return value is ElementObjectVM && ((ElementObjectVM)value).ModelAsElementObjectM.GetDefinition().Id == param;
        }
        /// <summary>
        /// Gets dropped and creates the instance of the dropped object
        /// Called by the <see cref="DropObjectBehaviour" />
        /// </summary>
        /// <param name="value">The dropped bool Value</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">string of the dropped object Id</param>
        /// <param name="culture">Not used</param>
        /// <returns>A new IObjectVM instance of the dropped object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a bool value with a string Id creates nothing.
            if (!(value is bool) || !(parameter is string))
            {
                return null;
            }

            var id = parameter as string;

            //only on true values which means an object was dragged onto the element
            if ((bool)value)
            {
                // An unknown Id gives null, and then no object is created.
                var libObj = SafePlcApi.Current.LibraryProvider.GetLibraryObject(id);

                if (libObj == null)
                {
                    return null;
                }

                //creates the instance
                var obj = libObj.CreateInstances(SafePlcApi.Current.LibraryProvider, default(Point), SchemeTypeM.NotDefined, false, null, null, null, null).FirstOrDefault();

                if (obj != null)
                {
                    // A fresh clone map is passed, so the new view model shares nothing with
                    // objects created earlier.
                    var newObj = ObjectVM.CreateInstance(obj, null, new Dictionary<ICloneableObj, IObjectVM>(), false);

                    //update the properties of element objects
                    var elemObjVM = newObj as ElementObjectVM;
                    // Only element objects get their properties refreshed; other view models are
                    // returned as they are.
                    elemObjVM?.UpdateProperties(false);

                    return newObj;
                }
            }
            // A false value means nothing was dropped, so no object is created.
            return null;
        }
    }
}
