/*
 * Keeps one Device per integer ID in a shared static dictionary, filled by load from matching name
 * and image maps, and hands out the entry for ActiveDeviceID through Instance. Each device also
 * owns a numbered set of encoder panels that addEncored grows and clearEncoders empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Concurrent;

using Emulator.Utils;

namespace Emulator.Components
{
    public class Device
    {
        /// <summary>
        /// Returns the stored device for the active ID, first adding a fresh Device if none exists;
        /// TryGetValue then replaces the local placeholder with the stored one.
        /// </summary>
        public static Device Instance
        {
            get
            {
                if (!_instances.ContainsKey(ActiveDeviceID))
                {
                    _instances.TryAdd(ActiveDeviceID, new Device(ActiveDeviceID));
                }

                Device device = new Device(ActiveDeviceID);
                _instances.TryGetValue(ActiveDeviceID, out device);

                return device;
            }
        }

        internal double Zoom { get; private set; }


        internal int InputButtonsInRow { get; private set; }


        public static int ActiveDeviceID;

        public static List<string> devices;
        internal Point status;
        internal Bitmap deviceImage;
        internal String deviceName;
        internal static ConcurrentDictionary<int, Device> _instances = new ConcurrentDictionary<int, Device>();
        public static Dictionary<string, string> namesIDs;
        internal Dictionary<int, EncoderPanel> EncoderPanels;
        private int axisCount;
        private int Index;
        
        public Device(int index)
        {
            Index = index;
            this.Zoom = 10;
            this.InputButtonsInRow = 7; //!!! hack numbers of button in one row            
            axisCount = 0;
            this.status = new Point(25, 145);
            EncoderPanels = new Dictionary<int, EncoderPanel>();
        }

        public static void load(Dictionary<string, string> names, Dictionary<string, Bitmap> images)
        {
            // Replacing the dictionary drops every earlier device, so later Instance calls only
            // see the devices added here.
            _instances = new ConcurrentDictionary<int, Device>();
            namesIDs = names;
            ActiveDeviceID = int.Parse(names.Keys.First());
            devices = new List<string>();
            foreach (string key in images.Keys)
            {
                // Each image key must parse as an int and also appear in names, else this throws.
                int id = int.Parse(key);
                Device cd = new Device(id);
                cd.deviceImage = new Bitmap(images[key]);
                cd.deviceName = names[key];
                devices.Add(names[key]);
                _instances.TryAdd(id, cd);
            }
        }
        internal void addEncored(CoreCycle coreCycle)
        {
            // Incremented before use, so the first panel gets axis 1; Add throws if a panel with
            // the same index is already stored.
            axisCount++;
            EncoderPanel encoderPanel = new EncoderPanel(coreCycle, Index, axisCount);
            EncoderPanels.Add(encoderPanel.getIndex(), encoderPanel);
        }

        internal void clearEncoders()
        {
            EncoderPanels.Clear();
            axisCount = 0;
        }
    }
}
