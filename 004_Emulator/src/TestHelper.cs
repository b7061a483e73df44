using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Emulator
{
    /// <summary>
    /// Records an emulator session in EmulatorForm.TestDirectory: the devices the emulator was
    /// started with (definition file, one PNG per device image), the configurations it loaded and
    /// the steps clicked or checked. The standalone emulator starts again from this record
    /// (readDefinition).
    /// </summary>
    internal static class TestHelper
    {
        /// <summary>
        /// Every read and write of steps takes a lock on the list itself; keep that for any new
        /// access.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> steps = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// storeForTest replaces this element rather than clearing it, so the definition file lists
        /// only the devices of the last start.
        /// </summary>
        private static XElement devices = new XElement("devices");
        private static bool shift;

        private static string DefinitionPath
        {
            get { return Path.Combine(EmulatorForm.TestDirectory, EmulatorForm.TestDefinition); }
        }

        /// <summary>
        /// Empties the test folder and the recorded steps.
        /// </summary>
        internal static void cleanFolder()
        {
            try
            {
                if (Directory.Exists(EmulatorForm.TestDirectory))
                    Directory.Delete(EmulatorForm.TestDirectory, true);
                Directory.CreateDirectory(EmulatorForm.TestDirectory);
            }
            catch (Exception e)
            {
                Logger.Error("TestHelper.cleanFolder: " + e.Message);
            }
            // The steps are cleared even when deleting or recreating the folder failed.
            lock (steps)
                steps.Clear();
        }

        /// <summary>
        /// Stores the start arguments and writes the definition file.
        /// </summary>
        internal static void storeForTest(Dictionary<string, string> names, Dictionary<string, Bitmap> images, Dictionary<string, string> inputs,
            Dictionary<string, string> relays, bool shiftProcessImage, Dictionary<string, int> devicesIds)
        {
            shift = shiftProcessImage;
            devices = new XElement("devices");
            // Only keys of names become devices; keys found only in images, inputs or relays are
            // ignored.
            foreach (string key in names.Keys)
            {
                string image = "";
                if (images.ContainsKey(key))
                {
                    // The key is used verbatim in the file name, for example key "3" gives
                    // "device3.png".
                    image = "device" + key + ".png";
                    try
                    {
                        images[key].Save(Path.Combine(EmulatorForm.TestDirectory, image), ImageFormat.Png);
                    }
                    catch (Exception e)
                    {
                        Logger.Error("TestHelper.storeForTest: " + e.Message);
                        // A failed save still records the device, with an empty image that
                        // readDefinition turns into an empty path.
                        image = "";
                    }
                }
                devices.Add(new XElement("device",
                    new XAttribute("key", key),
                    new XAttribute("name", names[key]),
                    new XAttribute("image", image),
                    new XAttribute("id", devicesIds != null && devicesIds.ContainsKey(key) ? devicesIds[key] : 0),
                    new XElement("inputs", inputs.ContainsKey(key) ? inputs[key] : ""),
                    new XElement("relays", relays.ContainsKey(key) ? relays[key] : "")));
            }
            printDefinition();
        }

        internal static void storeCFG(string file, byte[] cfg)
        {
            try
            {
                // The folder is created here because cleanFolder may not have run or may have
                // failed; an existing file of that name is overwritten.
                Directory.CreateDirectory(EmulatorForm.TestDirectory);
                File.WriteAllBytes(Path.Combine(EmulatorForm.TestDirectory, file), cfg);
            }
            catch (Exception e)
            {
                Logger.Error("TestHelper.storeCFG: " + e.Message);
            }
        }

        internal static void addStepDefinition(string kind, string value)
        {
            lock (steps)
                steps.Add(new KeyValuePair<string, string>(kind, value));
        }

        /// <summary>
        /// Writes the definition file: devices and steps so far.
        /// </summary>
        internal static void printDefinition()
        {
            // The steps are copied under the lock and the file is written after it is released, so
            // adding a step never waits on disk I/O.
            XElement stepsElement = new XElement("steps");
            lock (steps)
                foreach (var step in steps)
                    stepsElement.Add(new XElement("step", new XAttribute("kind", step.Key), step.Value));
            try
            {
                Directory.CreateDirectory(EmulatorForm.TestDirectory);
                // Each call rewrites the whole file: shift, all devices and all steps so far.
                new XDocument(new XElement("emulatorTest", new XAttribute("shift", shift), devices, stepsElement)).Save(DefinitionPath);
            }
            catch (Exception e)
            {
                Logger.Error("TestHelper.printDefinition: " + e.Message);
            }
        }

        internal static void openTestFolder()
        {
            try
            {
                // A relative TestDirectory is resolved against the current directory before the
                // folder is opened.
                Process.Start(Path.GetFullPath(EmulatorForm.TestDirectory));
            }
            catch (Exception e)
            {
                Logger.Error("TestHelper.openTestFolder: " + e.Message);
            }
        }

        /// <summary>
        /// Fills the Program start dictionaries from a stored definition. Returns false when there
        /// is none or it cannot be read.
        /// </summary>
        internal static bool readDefinition()
        {
            if (!File.Exists(DefinitionPath))
                return false;
            try
            {
                XElement root = XDocument.Load(DefinitionPath).Root;
                // A missing devices element or a missing id attribute throws, which ends up in the
                // catch and returns false.
                foreach (XElement device in root.Element("devices").Elements("device"))
                {
                    string key = (string)device.Attribute("key");
                    string image = (string)device.Attribute("image");
                    // Entries are overwritten per key and never cleared, so keys already in the
                    // Program dictionaries stay.
                    Program.names[key] = (string)device.Attribute("name");
                    Program.imagesPath[key] = string.IsNullOrEmpty(image) ? "" : Path.Combine(EmulatorForm.TestDirectory, image);
                    Program.devicesIds[key] = (int)device.Attribute("id");
                    Program.inputs[key] = (string)device.Element("inputs");
                    Program.relays[key] = (string)device.Element("relays");
                }
                // This is read after the devices, so a missing shift attribute returns false with
                // the dictionaries already filled.
                Program.shift = (bool)root.Attribute("shift");
                // The count also includes entries that were in Program.names before this call.
                return Program.names.Count > 0;
            }
            catch (Exception e)
            {
                Logger.Error("TestHelper.readDefinition: " + e.Message);
                return false;
            }
        }
    }
}
