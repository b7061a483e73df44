using System;
using System.Collections.Generic;
using System.Xml;

namespace SMXDeviceInterface.Tools
{
    /// <summary>German and English text of one alarm or failure code.</summary>
    public struct StructOfAlarms
    {
        public string DEU;
        public string ENG;
    }

    /// <summary>
    /// The texts of the device's alarm ("a" + code) and failure ("f" + code) numbers, from
    /// DIAlarms.xml beside the program: &lt;Alarms&gt;&lt;Alarm Code="a2345" DEU="..." ENG="..."/&gt;.
    /// Without the file the list is empty and the status bar shows the number alone.
    /// </summary>
    public static class NodeAlarm
    {
        public static readonly Dictionary<string, StructOfAlarms> ListOfAlarms = new Dictionary<string, StructOfAlarms>();

        static NodeAlarm()
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "DIAlarms.xml";
            if (!System.IO.File.Exists(file))
                return;
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.Load(file);
            foreach (XmlNode n in doc.SelectNodes("/Alarms/Alarm"))
            {
                if (n.Attributes["Code"] == null) continue;
                ListOfAlarms[n.Attributes["Code"].Value] = new StructOfAlarms
                {
                    DEU = n.Attributes["DEU"] != null ? n.Attributes["DEU"].Value : "",
                    ENG = n.Attributes["ENG"] != null ? n.Attributes["ENG"].Value : ""
                };
            }
        }
    }
}
