using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Emulator.Animations;

namespace Emulator.Components
{
    /// <summary>
    /// The emulation core. A background thread runs one device cycle every cycle time: it moves
    /// the axes, runs the safety functions (Functions for a compact configuration, FunctionsModular
    /// for a modular one), runs the PLC stage and shows the outputs on the relays.
    /// The process image is one byte array per cycle. Functions write their results and the form
    /// writes the inputs into the current image; reads with fromLastCycle get the image as it
    /// stood at the end of the previous cycle, as a PLC reads the outputs of its last scan.
    /// The device's PLC program is not interpreted (its instruction set is not part of the
    /// project): the PLC stage passes the plain inputs through to the outputs in order, input
    /// bit n to output bit n.
    /// </summary>
    internal class CoreCycle
    {
        private const int CompactImageSize = 256;
        private const int ModularImageSize = 512;

        // Plain inputs (see EmulatorForm.setInputsValue) and the digital outputs of the output
        // part of the image, which follows the input part: compact DO8 and HW_Output (the output
        // part starts at 96), modular DO (it starts at 184), as the functions read them.
        private const int CompactInputByte = 16;
        private const int CompactOutputByte = 112;
        private const int CompactIoBytes = 2;
        private const int ModularInputByte = 80;
        private const int ModularOutputByte = 282;
        private const int ModularIoBytes = 6;

        // Axis ids as the functions pass them: the compact device counts from 1, the modular from 3.
        private const int CompactFirstAxisId = 1;
        private const int ModularFirstAxisId = 3;

        // The axis fields are shown every this many cycles.
        private const int DisplayEveryCycles = 12;

        internal byte[] CFGcompact;
        internal byte[] CFGmodular1;
        internal byte[] CFGmodular2;

        private readonly EmulatorForm form;
        private readonly uint defaultCycleTime;
        private readonly object imageLock = new object();
        private byte[] image = new byte[ModularImageSize];
        private byte[] lastImage = new byte[ModularImageSize];
        private readonly Dictionary<string, bool> relayStates = new Dictionary<string, bool>();
        private readonly List<int> axisKeys = new List<int>();
        private readonly Dictionary<int, Control> panels = new Dictionary<int, Control>();
        private readonly HashSet<int> ranged = new HashSet<int>();
        private readonly Dictionary<int, double> axisAcc = new Dictionary<int, double>();
        private object initializedFor;
        private volatile bool running;
        private int ticker;
        private Thread thread;

        internal CoreCycle(int cycleTimeMs, EmulatorForm emulatorForm)
        {
            defaultCycleTime = (uint)cycleTimeMs;
            form = emulatorForm;
            running = true;
            thread = new Thread(run);
            thread.IsBackground = true;
            thread.Name = "CoreCycle";
            thread.Start();
        }

        private bool Modular { get { return CFGcompact == null && CFGmodular1 != null; } }

        #region cycle

        private void run()
        {
            while (running)
            {
                uint cycleTime = getCfgCycleTime();
                try
                {
                    cycle(cycleTime);
                }
                catch (Exception ex)
                {
                    Logger.Error("CoreCycle.cycle: " + ex);
                }
                Thread.Sleep((int)cycleTime);
            }
        }

        /// <summary>
        /// One device cycle. Nothing runs before a configuration is loaded, the status animation
        /// exists and the window is created; the functions run in RUN and SLAVE state only.
        /// </summary>
        internal void cycle(uint cycleTime)
        {
            object cfg = (object)CFGcompact ?? CFGmodular1;
            if (cfg == null || !form.configurationLoaded || form.StatusAnimation == null || !form.IsHandleCreated)
                return;
            if (!ReferenceEquals(cfg, initializedFor))
            {
                initialize();
                initializedFor = cfg;
            }
            moveAxes(cycleTime / 1000.0);
            OperatingState state = form.StatusAnimation.getState();
            if (state == OperatingState.RUN || state == OperatingState.SLAVE)
            {
                if (Modular)
                    form.FunctionsM.loop();
                else
                    form.Functions.loop();
                if (state == OperatingState.RUN)
                    plcStage();
            }
            lock (imageLock)
            {
                Array.Copy(image, lastImage, image.Length);
            }
            showOutputs();
            ticker++;
        }

        /// <summary>
        /// Runs when a new configuration has been loaded: starts the functions from their initial
        /// state and, the first time, creates one axis panel per configured axis and goes to RUN. A
        /// later configuration keeps the state: the device layer sends it, its offset and CRC tables
        /// in STOP.
        /// </summary>
        private void initialize()
        {
            lock (imageLock)
            {
                image = new byte[Modular ? ModularImageSize : CompactImageSize];
                lastImage = new byte[image.Length];
            }
            if (Modular)
                form.FunctionsM.Init();
            else
                form.Functions.Init();
            if (axisKeys.Count == 0)
                createAxes();
            if (initializedFor == null)
                form.StatusAnimation.changeState(OperatingState.RUN, null);
            form.refreshInputs();
        }

        private void createAxes()
        {
            Device device = Device.Instance;
            if (Modular)
            {
                foreach (var bg in form.SMXmodular1.AchsBG ?? new smx100_cfg.SMXAchsbaugruppe_TYP[0])
                    foreach (var axis in bg.Axis ?? new smx100_cfg.AXIS_TYP[0])
                        if (axis.KlassenID != 0)
                            addAxis(device, axis.FaktorPos, axis.FaktorSpeed, axis.Messlaenge);
            }
            else if (form.SMX.Config.AchsBG != null)
            {
                foreach (var axis in form.SMX.Config.AchsBG[0].Peripherie.Axis)
                    if (axis.KlassenID != 0)
                        addAxis(device, axis.FaktorPos, axis.FaktorSpeed, axis.Messlaenge);
            }
            if (axisKeys.Count > 0)
                form.Invoke(new Action(form.drawEncoders));
        }

        private void addAxis(Device device, int factorPos, int factorSpeed, int sectorLength)
        {
            device.addEncored(this);
            int key = device.EncoderPanels.Keys.Max();
            int dev = Device.ActiveDeviceID;
            axisKeys.Add(key);
            panels[key] = device.EncoderPanels[key].EncoderSinglePanel;
            form.setFactorPos(dev, key, factorPos == 0 ? 1 : factorPos);
            form.setFactorSpeed(dev, key, factorSpeed == 0 ? 1 : factorSpeed);
            if (sectorLength > 0)
                form.setSectorLength(dev, key, sectorLength);
        }

        /// <summary>
        /// The fields of an axis panel are set through Invoke, so only once its window exists.
        /// </summary>
        private void setRanges(int dev, int key)
        {
            form.setPositionStepsEncoder(dev, key, -1000000, 1000000, "steps");
            form.setPositionSpeedEncoder(dev, key, 0, 100000, "steps/s");
            form.setPositionAccelerationEncoder(dev, key, 0, 1000000, "steps/s2");
            form.setSpeedSpeedEncoder(dev, key, -100000, 100000, "steps/s");
            form.setSpeedAccelerationEncoder(dev, key, 0, 1000000, "steps/s2");
        }

        /// <summary>
        /// The stand-in PLC program: plain input bit n drives output bit n.
        /// </summary>
        private void plcStage()
        {
            int input = Modular ? ModularInputByte : CompactInputByte;
            int output = Modular ? ModularOutputByte : CompactOutputByte;
            int count = Modular ? ModularIoBytes : CompactIoBytes;
            lock (imageLock)
            {
                Array.Copy(image, input, image, output, count);
            }
        }

        /// <summary>
        /// Relay n of the form follows output bit n; only changes reach the form.
        /// </summary>
        private void showOutputs()
        {
            int output = Modular ? ModularOutputByte : CompactOutputByte;
            int count = (Modular ? ModularIoBytes : CompactIoBytes) * 8;
            int n = 0;
            foreach (string name in form.RelayNames.ToList())
            {
                if (n >= count)
                    break;
                bool value = (getSignalValue(output + n / 8, true) & (1 << (n % 8))) != 0;
                bool old;
                if (!relayStates.TryGetValue(name, out old) || old != value)
                {
                    relayStates[name] = value;
                    // On the window's thread, where the relay's tree node is painted.
                    form.BeginInvoke(new Action(() => form.SetRelayValue(value, name)));
                }
                n++;
            }
        }

        internal void stop()
        {
            running = false;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(1000);
        }

        internal int getTickerInt()
        {
            return ticker;
        }

        /// <summary>
        /// The first 16 digital outputs as one word, output n in bit n.
        /// </summary>
        internal int getOutputs()
        {
            int output = Modular ? ModularOutputByte : CompactOutputByte;
            return getSignalValue(output, true) | getSignalValue(output + 1, true) << 8;
        }

        /// <summary>
        /// The modular configuration's cycle time in ms, else the one this core was made with.
        /// </summary>
        internal uint getCfgCycleTime()
        {
            if (Modular && form.SMXmodular1.device != null && form.SMXmodular1.device[0].Cycle_Time > 0)
                return (uint)form.SMXmodular1.device[0].Cycle_Time;
            return defaultCycleTime;
        }

        #endregion

        #region process image

        internal byte getSignalValue(int idx, bool fromLastCycle)
        {
            lock (imageLock)
            {
                byte[] source = fromLastCycle ? lastImage : image;
                return idx >= 0 && idx < source.Length ? source[idx] : (byte)0;
            }
        }

        internal byte getSignalValueModular(int idx)
        {
            return getSignalValue(idx, true);
        }

        internal void setInternalBuferValue(int idx, byte value)
        {
            lock (imageLock)
            {
                if (idx >= 0 && idx < image.Length)
                    image[idx] = value;
            }
        }

        /// <summary>
        /// Sets or clears one bit; a bit outside 0..7 or a byte outside the image is ignored.
        /// </summary>
        internal void setInternalBuferValue(int idx, int bit, bool value)
        {
            if (bit < 0 || bit > 7)
                return;
            lock (imageLock)
            {
                if (idx < 0 || idx >= image.Length)
                    return;
                if (value)
                    image[idx] |= (byte)(1 << bit);
                else
                    image[idx] &= (byte)~(1 << bit);
            }
        }

        internal void setInternalBuferValueModular(int idx, byte value)
        {
            setInternalBuferValue(idx, value);
        }

        internal void setInternalBuferValueModular(int idx, int bit, bool value)
        {
            setInternalBuferValue(idx, bit, value);
        }

        internal byte[] GetProcessImage()
        {
            lock (imageLock)
            {
                return (byte[])lastImage.Clone();
            }
        }

        /// <summary>
        /// Replaces the process image, for example with one recorded by GetProcessImage.
        /// </summary>
        internal void setProcessImage(byte[] processImage)
        {
            lock (imageLock)
            {
                Array.Clear(image, 0, image.Length);
                Array.Copy(processImage, image, Math.Min(processImage.Length, image.Length));
                Array.Copy(image, lastImage, image.Length);
            }
        }

        #endregion

        #region axes

        /// <summary>
        /// The id of the first axis as the functions count it.
        /// </summary>
        internal int FirstAxisId
        {
            get { return Modular ? ModularFirstAxisId : CompactFirstAxisId; }
        }

        /// <summary>
        /// Axis id as the functions count it; returns the form's device and encoder key, or -1
        /// for an axis that does not exist.
        /// </summary>
        private int axisKey(int axisId)
        {
            int n = axisId - FirstAxisId;
            return n >= 0 && n < axisKeys.Count ? axisKeys[n] : -1;
        }

        internal double getAxisSpeed(int axis)
        {
            int key = axisKey(axis);
            return key < 0 ? 0 : form.getEncoderSpeed(Device.ActiveDeviceID, key);
        }

        internal double getAxisPos(int axis)
        {
            int key = axisKey(axis);
            return key < 0 ? 0 : form.getEncoderPosition(Device.ActiveDeviceID, key);
        }

        internal double getAxisRelPosition(int axis)
        {
            int key = axisKey(axis);
            return key < 0 ? 0 : form.getEncoderRelPosition(Device.ActiveDeviceID, key);
        }

        internal double getAxisAcc(int axis)
        {
            int key = axisKey(axis);
            double acc;
            return key >= 0 && axisAcc.TryGetValue(key, out acc) ? acc : 0;
        }

        internal bool getAxisAlignChange(int axis)
        {
            int key = axisKey(axis);
            return key >= 0 && form.getAlignChange(Device.ActiveDeviceID, key);
        }

        private class AxisTarget
        {
            internal bool Position;
            internal double Value;
            internal double Speed;
            internal double Acceleration;
        }

        private readonly Dictionary<int, AxisTarget> targets = new Dictionary<int, AxisTarget>();

        /// <summary>
        /// The axis (zero-based within its device) moves to the Steps value of its Position tab
        /// with that tab's speed and acceleration.
        /// </summary>
        internal void UpdateTargetPosition(int deviceIndex, int encoderIndex)
        {
            int key = encoderIndex + 1;
            var target = new AxisTarget
            {
                Position = true,
                Value = (double)form.getPositionStepsEncoder(deviceIndex, key),
                Speed = Math.Abs((double)form.getPositionSpeedEncoder(deviceIndex, key)),
                Acceleration = (double)form.getPositionAccelerationEncoder(deviceIndex, key)
            };
            lock (targets)
                targets[key] = target;
            form.setEncoderPositionChange(deviceIndex, key, true);
        }

        /// <summary>
        /// The axis runs at the Speed value of its Speed tab, reached with that tab's acceleration.
        /// </summary>
        internal void UpdateTargetSpeed(int deviceIndex, int encoderIndex)
        {
            int key = encoderIndex + 1;
            var target = new AxisTarget
            {
                Position = false,
                Value = (double)form.getSpeedSpeedEncoder(deviceIndex, key),
                Acceleration = (double)form.getSpeedAccelerationEncoder(deviceIndex, key)
            };
            lock (targets)
                targets[key] = target;
            form.setEncoderPositionChange(deviceIndex, key, false);
        }

        /// <summary>
        /// Integrates every axis over dt seconds. The speed ramps with the acceleration (0 means
        /// at once); a position target is approached at its speed and braked so that it stops on
        /// the target.
        /// </summary>
        private void moveAxes(double dt)
        {
            int dev = Device.ActiveDeviceID;
            foreach (int key in axisKeys)
            {
                AxisTarget target;
                lock (targets)
                    targets.TryGetValue(key, out target);
                double speed = form.getEncoderSpeed(dev, key);
                double pos = form.getEncoderPosition(dev, key);
                double wanted = 0;
                double acc = target == null ? 0 : target.Acceleration;
                if (target != null && !target.Position)
                {
                    wanted = target.Value;
                }
                else if (target != null)
                {
                    double rest = target.Value - pos;
                    double brake = acc > 0 ? Math.Sqrt(2 * acc * Math.Abs(rest)) : double.MaxValue;
                    wanted = Math.Sign(rest) * Math.Min(target.Speed, brake);
                    if (Math.Abs(rest) <= Math.Abs(wanted) * dt)
                    {
                        // The target is reached within this cycle.
                        wanted = 0;
                        speed = 0;
                        pos = target.Value;
                        form.setEncoderPositionChange(dev, key, false);
                    }
                }
                double newSpeed = acc > 0
                    ? speed + Math.Max(-acc * dt, Math.Min(acc * dt, wanted - speed))
                    : wanted;
                axisAcc[key] = dt > 0 ? (newSpeed - speed) / dt : 0;
                pos += newSpeed * dt;
                int sector = form.getSectorLength(dev, key);
                form.setEncoderSpeed(dev, key, newSpeed);
                form.setEncoderPosition(dev, key, pos);
                form.setEncoderRelPosition(dev, key, sector > 0 ? ((pos % sector) + sector) % sector : pos);
                if (!panels[key].IsHandleCreated)
                    continue;
                if (ranged.Add(key))
                    setRanges(dev, key);
                if (ticker % DisplayEveryCycles == 0)
                {
                    form.setCurrentSpeedEncoder(dev, key, Math.Round(newSpeed, 2), "steps/s");
                    form.setCurrentPositionEncoder(dev, key, Math.Round(pos, 2), "steps");
                }
            }
        }

        #endregion
    }
}
