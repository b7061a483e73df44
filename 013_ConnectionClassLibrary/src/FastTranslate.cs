/*
 * Loads German and English strings from DITranslate.xml beside the application into a static map
 * keyed by ID, once, on first use of the class. Translate looks up the given text as an ID and
 * returns the chosen language's string, or the text itself when none is usable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ConnectionClassLibrary
{
    static class FastTranslate
    {
        public struct Dict
        {
            public string DEU; // German translate
            public string ENG; // English translate
        }
        public static Dict DictStruct;
        public static Dictionary<string, Dict> ListDict;

        static FastTranslate()
        {
            ListDict = new Dictionary<string, Dict>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external entities or DTDs.
            doc.XmlResolver = null;
            if (File.Exists((AppDomain.CurrentDomain.BaseDirectory) + ("DITranslate.xml")))
            {
                doc.Load((AppDomain.CurrentDomain.BaseDirectory) + ("DITranslate.xml"));
                XmlNode xnl = doc.SelectSingleNode("/Translate/ConnectionClass");
                if (xnl == null)
                    return;
                foreach (XmlNode node in xnl.ChildNodes)
                {
                    XmlNodeList ChildNL = node.ChildNodes;
                    // The first three children are read by position as German, English and ID,
                    // with no name checks.
                    FillDict(ChildNL[0].InnerText, ChildNL[1].InnerText, ChildNL[2].InnerText);
                }
            }
        }

        public static void FillDict(string DEU, string ENG, string ID)
        {
            DictStruct.DEU = DEU;
            DictStruct.ENG = ENG;
            // Only the first entry per ID is kept. Add stores a copy of the struct, so reusing
            // DictStruct leaves earlier entries unchanged.
            if (!ListDict.ContainsKey(ID))
                ListDict.Add(ID, DictStruct);
        }

        public static string Translate(string text, int language)
        {
            // Any value other than 1, including 0, selects English.
            if (language == 1) // DE
            {
                if (!ListDict.ContainsKey(text))
                    return text;
                // "<null>" marks a missing translation, just like null.
                if (ListDict[text].DEU == "<null>" || ListDict[text].DEU == null)
                    return text;
                else
                    return ListDict[text].DEU;
            }
            else // ENG
            {
                if (!ListDict.ContainsKey(text))
                    return text;
                if (ListDict[text].ENG == "<null>" || ListDict[text].ENG == null)
                    return text;
                else
                    return ListDict[text].ENG;
            }
        }    
    }
}
