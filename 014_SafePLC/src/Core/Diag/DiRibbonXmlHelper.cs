/*
 * Loads a ribbon definition XML once per process and exposes a static map from button id to
 * visibility flag. The static constructor creates the map and parses the file named by
 * PropertiesProvider.DiRibbonXmlPath, resolved against the executing directory. XmlSerializer
 * reads the file into the nested DiRiboon and DiButton types, and each button's Id and IsVisible
 * are copied into the map. The DeviceInterfaceFirmwareMerge button also depends on a hardlock
 * user-level check. Any failure is reported in a message box rather than thrown, and the map keeps
 * whatever entries were added before the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SafePLC.Core.Diag
{
    public class DiRibbonXmlHelper
    {
        /// <summary>
        /// Filled only by the static constructor; callers read it after the first touch of the
        /// class, and an id missing from the XML has no key.
        /// </summary>
        public static Dictionary<string, bool> Visibilities { get; private set; }

        static DiRibbonXmlHelper()
        {
            Visibilities = new Dictionary<string, bool>();
            // The dictionary must exist before parsing, because ParseXml adds to it and may stop
            // halfway through.
            ParseXml(PropertiesProvider.DiRibbonXmlPath);
        }

        private static void ParseXml(string path)
        {
            try
            {
                // A relative path such as "Config\\Ribbon.xml" is joined to the executing
                // directory; an absolute path replaces that directory, as Path.Combine does.
                string xmlContent = File.ReadAllText(Path.Combine(AppInfo.Paths.ExecutingDir, path));
                // FromTypes returns one serializer per type passed, so index 0 is the one for
                // DiRiboon.
                XmlSerializer serializer = XmlSerializer.FromTypes(new[] { typeof(DiRiboon) })[0];
                XDocument doc = XDocument.Parse(xmlContent);
                DiRiboon ribbonFromXml = (DiRiboon)serializer.Deserialize(doc.CreateReader());
                foreach (DiButton button in ribbonFromXml.Buttons)
                {
                    if ("DeviceInterfaceFirmwareMerge".Equals(button.Id))
                    {
                        // Both must be true: a button marked visible in the XML stays hidden
                        // unless the hardlock check also passes.
                        bool final = button.IsVisible && SafePlcApi.Current.Hardlock.IsCallalorUserLevel1();
                        // A repeated Id does not throw; the later Button element's value replaces
                        // the earlier one.
                        if (Visibilities.ContainsKey(button.Id))
                        {
                            Visibilities[button.Id] = final;
                        }
                        else
                        {
                            Visibilities.Add(button.Id, final);
                        }
                    }
                    else
                    {
                        if (Visibilities.ContainsKey(button.Id))
                        {
                            Visibilities[button.Id] = button.IsVisible;
                        }
                        else
                        {
                            Visibilities.Add(button.Id, button.IsVisible);
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                // Dispatcher.Invoke runs the dialog on the UI thread, whichever thread first
                // touched the class and triggered the static constructor.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Cannot parse xml from path: " + path +
                                                                           ". Message: " + e.Message +
                                                                           ". Inner exception: " + e.InnerException +
                                                                           ". Stacktrace: " + e.StackTrace);
                }));
            }
        }


        /// <summary>
        /// Expected shape: a DeviceInterfaceRibbon root, a Buttons element, then Button elements
        /// with Id and IsVisible attributes.
        /// </summary>
        [XmlRoot("DeviceInterfaceRibbon")]
        public class DiRiboon
        {
            [XmlArray("Buttons")]
            [XmlArrayItem("Button")]
            public List<DiButton> Buttons { get; set; }
        }

        public class DiButton
        {
            [XmlAttribute("Id")]
            public string Id { get; set; }

            /// <summary>
            /// Parsed as an XML boolean, so "true", "false", "1" or "0"; any other text makes
            /// deserialization fail and the map stays empty.
            /// </summary>
            [XmlAttribute("IsVisible")]
            public bool IsVisible { get; set; }
        }
    }
}
