using System;
using System.Windows.Markup;
using System.Xml;

namespace SafePLCBase.Core.Utilities
{    
    /// <summary>
    /// extracts objects from a xaml file
    /// </summary>
    public static class XamlParser
    {
        /// <summary>
        /// for a given xaml text string the corresponding object tree is returned
        /// </summary>
        /// <param name="xamlText">simple xaml text</param>
        /// <param name="errorMessage">empty if action succeeded, else error message</param>
        /// <returns>the element tree of given xml part / null if error occurred</returns>
        public static object GetObjectFromXamlText(string xamlText, out string errorMessage)
        {
            // Null or empty input returns null without calling the parser.
            if (string.IsNullOrEmpty(xamlText))
            {
                errorMessage = "Error loading XAML: GetElementFromXaml() - no xaml text";
                return null;
            }

            object xamlElement = null;
            errorMessage = "";

            // Every exception is caught, so callers find out about failure only through a null
            // result and a non-empty errorMessage.
            try
            {
                xamlElement = XamlReader.Parse(xamlText);
            }
            catch (XamlParseException e)
            {
                Console.WriteLine("XamlParseException: {0}", e.Message);
                errorMessage = "XamlParseException: " + e.Message;
            }
            catch (XmlException e)
            {
                Console.WriteLine("XmlException: {0}", e.StackTrace);
                // No separator is inserted after the prefix, so the message runs straight on from
                // it.
                errorMessage = "XmlException" + e.Message;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: {0}", e.StackTrace);
                errorMessage = "Exception" + e.Message;
            }

            return xamlElement;
        }

    }
}
