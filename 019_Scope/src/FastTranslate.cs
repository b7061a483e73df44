/*
 * Loads German and English UI strings from DITranslate.xml in the application's base directory
 * into a static table keyed by ID, then answers lookups with a fallback to the input text. The
 * static constructor runs the load once, before first use of the class, and does nothing when the
 * file is absent. Each child of /Translate/Scope gives one entry through FillDict. Translate then
 * picks the German or English field for a key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


namespace Scope
{
    static class FastTranslate
    {
        public struct Dict
        {
            public string DEU;
            public string ENG;
        }

        /// <summary>
        /// Shared scratch value that FillDict overwrites on every call; because Dict is a struct,
        /// Add stores a copy, so earlier entries are not changed by later calls.
        /// </summary>
        public static Dict DictStruct;

        public static Dictionary<string, Dict> ListDict = new Dictionary<string, Dict>();

        static FastTranslate()
        {
            XmlDocument xmlDocument = new XmlDocument();
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "DITranslate.xml"))
            {
                xmlDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "DITranslate.xml");
                foreach (XmlNode MainFormElement in
                    xmlDocument.SelectSingleNode("/Translate/Scope").ChildNodes)
                {
                    XmlNodeList ListMainFormElemChild = MainFormElement.ChildNodes;

                    // Children are read by position: first German, second English, third the ID.
                    FillDict(ListMainFormElemChild[0].InnerText, ListMainFormElemChild[1].InnerText, ListMainFormElemChild[2].InnerText);
                }
            }
        }

        public static void FillDict(string DEU, string ENG, string ID)
        {
            DictStruct.DEU = DEU;
            DictStruct.ENG = ENG;

            // With a duplicate ID the first entry loaded wins and later ones are ignored.
            if (!ListDict.ContainsKey(ID))
            {
                ListDict.Add(ID, DictStruct);
            }
        }

        public static string Translate(string text, int language)
        {
            // Only 1 selects German; every other value, including ScopeClass's default of 2,
            // selects English.
            if (language == 1)
            {
                if (!ListDict.ContainsKey(text))
                {
                    return text;
                }
                // A "<null>" marker or a missing text makes the key itself the result, e.g.
                // Translate("X", 1) returns "X".
                if ((ListDict[text].DEU == "<null>") || (ListDict[text].DEU == null))
                {
                    return text;
                }
                else
                {
                    return ListDict[text].DEU;
                }

            }
            else
            {
                if (!ListDict.ContainsKey(text))
                {
                    return text;
                }
                if ((ListDict[text].ENG == "<null>") || (ListDict[text].ENG == null))
                {
                    return text;
                }
                else
                {
                    return ListDict[text].ENG;
                }
            }

        }

        
    }
}
