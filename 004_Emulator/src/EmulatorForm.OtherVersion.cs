/*
 * Runs the emulator window: the constructor loads device images, builds input and output checkbox
 * panels, then starts two BackgroundWorkers, one hosting the ServerCore and one redrawing the
 * device picture about every 30 ms. Checkbox changes flow through activateInputs into
 * setInputsValue, which turns each input name into a buffer number and bit index and writes it
 * into CoreCycle. That mapping uses a fixed table when a compact configuration is loaded and
 * prefix arithmetic otherwise. Choosing a device in the combo box sets Device.ActiveDeviceID and
 * restarts the animation worker, so the image, panels and encoder visibility follow that device.
 */
using Emulator.Animations;
using Emulator.Components;
using smx_cfg;
using smx100_cfg;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Emulator
{
    public partial class EmulatorForm : Form
    {
        #region members
        /// <summary>
        /// Read by getRelayByte, where a relay's position in the list decides its bit; the
        /// constructor creates it empty.
        /// </summary>
        private List<GreenDotAnimation> Relays;
        /// <summary>
        /// Input checkboxes keyed by input name: either the label itself, or the text after the
        /// last '[' of the part after '+'. activateInputs walks this dictionary to push every
        /// state.
        /// </summary>
        private Dictionary<string, CheckBox> inputs;
        /// <summary>
        /// Output checkboxes keyed the same way. SetRelayValue looks names up here and ignores
        /// unknown ones, and initializeOutputs keeps the first checkbox when a name repeats.
        /// </summary>
        private Dictionary<string, CheckBox> relays;


        private int _animationWidth;
        private int _animationHeight;

        /// <summary>
        /// Filled by loadCfg(byte[]) from the compact configuration bytes; loadCfgModular1 and
        /// loadCfgModular2 fill the two structures below in the same way.
        /// </summary>
        public SMXTransfer_TYP SMX = new SMXTransfer_TYP();
        public SMX_PARAM1_TYPNoHeader SMXmodular1 = new SMX_PARAM1_TYPNoHeader();
        public SMX_PARAM2_TYP SMXmodular2 = new SMX_PARAM2_TYP();


        /// <summary>
        /// Shapes drawn by updateView on the animation thread. The dictionary is cleared at the
        /// start of every animation run, and ConcurrentDictionary allows it to be enumerated while
        /// entries are added or removed.
        /// </summary>
        internal ConcurrentDictionary<string, AnimationElement> graphicElements { get; set; }

        /// <summary>
        /// Created by animationWorker_DoWork only while null, so a device change that restarts the
        /// worker keeps the same instance; updateView copies its state into statusLabel.
        /// </summary>
        internal StatusAnimation StatusAnimation { get; set; }

        /// <summary>
        /// Set by activateInputs to a text trace built while looping over the inputs.
        /// </summary>
        private string InputsToString { get; set; }

        /// <summary>
        /// Holds the configuration bytes and receives every input bit written by setInputsValue, so
        /// it must exist before activateInputs runs.
        /// </summary>
        internal CoreCycle CoreCycle { get; set; }

        /// <summary>
        /// Set true in the constructor and false by StopServer; the animation loop keeps drawing
        /// only while it is true.
        /// </summary>
        internal bool Running { get; private set; }

        internal Functions Functions { get; private set; }
        internal FunctionsModular FunctionsM { get; private set; }

        internal bool ShiftProcessImage { get; private set; }

        /// <summary>
        /// Per-device input and output panels, keyed by the device key of the constructor
        /// dictionaries; setInputsPanel shows only the entry whose key equals Device.ActiveDeviceID
        /// as text.
        /// </summary>
        private Dictionary<string, Panel> inputsPanels;
        private Dictionary<string, Panel> relaysPanels;
        /// <summary>
        /// Maps each output to a device id taken from DevicesIds; the key is the full text after
        /// '+' when there is one, otherwise the button label.
        /// </summary>
        internal Dictionary<string, int> deviceIdByOutput;

        internal Dictionary<string, int> DevicesIds { get; private set; }


        /// <summary>
        /// animationWorker_DoWork polls this every 300 ms before creating StatusAnimation, so no
        /// frame is drawn until something sets it true.
        /// </summary>
        public bool configurationLoaded = false;
        #endregion

        #region constructor
        /// <summary>
        /// Builds the form only when at least one image is given; with null or empty images it
        /// returns before InitializeComponent, so the controls, workers and dictionaries stay null.
        /// </summary>
        public EmulatorForm(Dictionary<string, string> names, Dictionary<string, Bitmap> images, Dictionary<string, string> inputs, Dictionary<string, string> relays, bool shift, Dictionary<string, int> devicesIds)
        {
            if (images == null || images.Count == 0)
                return;

            this.ShiftProcessImage = shift;

            this.DevicesIds = devicesIds;
            // Device state is loaded first because later steps read it: fillDeviceCombo binds
            // Device.devices and the animation worker uses Device.Instance.
            Device.load(names, images);
            this.graphicElements = new ConcurrentDictionary<string, AnimationElement>();
            this.Relays = new List<GreenDotAnimation>();
            Functions = new Functions(this);
            FunctionsM = new FunctionsModular(this);

            Running = true;
            // Creates the designer controls; panel, outputsPanel and both workers must exist
            // before the input and output panels are built and the workers are started.
            InitializeComponent();
            // Created after InitializeComponent and before the input panels, since activateInputs
            // at the end of the constructor writes into it.
            CoreCycle = new CoreCycle(8, this);
            loadCfg();
            // Both builders add their panels to the designer containers; the animation worker
            // later decides which device's panels are visible.
            inputsPanels = this.initializeInputs(inputs);
            this.relaysPanels = this.initializeOutputs(relays);
            // Handlers have to be attached before RunWorkerAsync, otherwise DoWork would run with
            // nothing subscribed.
            InitializeBackgroundWorker();
            serverWorker.WorkerReportsProgress = true;
            serverWorker.WorkerSupportsCancellation = true;
            // IsBusy is false on a freshly created worker, so both workers start here.
            if (serverWorker.IsBusy != true)
            {
                serverWorker.RunWorkerAsync();
            }
            animationWorker.WorkerReportsProgress = true;
            animationWorker.WorkerSupportsCancellation = true;
            if (animationWorker.IsBusy != true)
            {
                animationWorker.RunWorkerAsync();
            }
            // changeDevice is attached inside fillDeviceCombo, after the list is bound.
            fillDeviceCombo();
            // Pushes the initial state of every input checkbox into CoreCycle.
            this.activateInputs(null, null);
        }

        #endregion

        #region functionality
        /// <summary>
        /// Rebuilds the encoder list on the UI thread, using Invoke when called from another
        /// thread.
        /// </summary>
        internal void drawEncoders()
        {
            if (encodersPanel.InvokeRequired)
            {
                encodersPanel.Invoke((Action)(() => {
                    AddEncoders();
                }));
            }
            else
            {
                AddEncoders();
            }
        }
        /// <summary>
        /// Replaces encodersPanel's children with the encoder panels of every device, then hides
        /// all but the active device's, so one device's encoders show at a time.
        /// </summary>
        private void AddEncoders()
        {
            this.encodersPanel.Controls.Clear();

            foreach (Device d in Device._instances.Values)
            {
                foreach (EncoderPanel ep in d.EncoderPanels.Values)
                {
                    this.encodersPanel.Controls.Add(ep.EncoderSinglePanel);
                }
            }

            setVisibilityForEncoders();
        }
        private void setVisibilityForEncoders()
        {

            if (encodersPanel.InvokeRequired)
            {
                encodersPanel.Invoke((Action)(() => {
                    setVisibilityForEncodersFunc();
                }));
            }
            else
            {
                setVisibilityForEncodersFunc();
            }

        }
        /// <summary>
        /// An encoder panel is visible exactly when its owning device equals Device.Instance; if no
        /// device matches, every encoder panel is hidden.
        /// </summary>
        private void setVisibilityForEncodersFunc()
        {
            foreach (Device d in Device._instances.Values)
            {
                bool element = Device.Instance.Equals(d);
                foreach (EncoderPanel ep in d.EncoderPanels.Values)
                {
                    ep.EncoderSinglePanel.Visible = element;
                }
            }
        }
        /// <summary>
        /// DataSource is assigned before the handler is attached, so change events raised while the
        /// list is being bound do not reach changeDevice.
        /// </summary>
        private void fillDeviceCombo()
        {
            this.devicesComboBox.DataSource = Device.devices;
            this.devicesComboBox.SelectedValueChanged += new EventHandler(changeDevice);
        }
        /// <summary>
        /// Maps the selected name back to its id, shows that device's encoders, then restarts the
        /// animation worker so the image and panels are rebuilt for it.
        /// </summary>
        private void changeDevice(object sender, EventArgs e)
        {
            string value = ((ComboBox)sender).SelectedValue.ToString();
            Device.ActiveDeviceID = parseID(value);
            this.setVisibilityForEncoders();
            ResetDevice();
        }
        /// <summary>
        /// Searches Device.namesIDs for the key whose value equals name and parses that key as an
        /// int; returns -1 when no value matches. A key that is not numeric makes int.Parse throw
        /// FormatException.
        /// </summary>
        private int parseID(string name)
        {
            foreach (string namekey in Device.namesIDs.Keys)
            {
                if (Device.namesIDs[namekey].Equals(name))
                {
                    return int.Parse(namekey);
                }
            }
            return -1;
        }

        /// <summary>
        /// The animation loop ends because it checks restart, not CancellationPending;
        /// animationWorker_RunWorkerCompleted then sees restart and starts a new run.
        /// </summary>
        private void ResetDevice()
        {
            restart = true;
            animationWorker.CancelAsync();
        }

        private Dictionary<string, List<GreenDotAnimation>> generateInputAnimations(Dictionary<string, string> inputs)
        {
            Dictionary<string, List<GreenDotAnimation>> aux = new Dictionary<string, List<GreenDotAnimation>>();

            foreach (string key in inputs.Keys)
            {
                List<GreenDotAnimation> rectangles = new List<GreenDotAnimation>();
            }

            return aux;
        }

        /// <summary>
        /// Formats the current ticker value read from CoreCycle.
        /// </summary>
        public string StateToString()
        {
            return "[Ticker: " + CoreCycle.getTickerInt();
        }
        #endregion

        #region AnimationWorker
        /// <summary>
        /// Runs the ServerCore on the worker thread; once StartServer returns, progress 100 is
        /// reported and the worker completes.
        /// </summary>
        private void serverWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            (sender as BackgroundWorker).ReportProgress(1);
            BackgroundWorker bw = sender as BackgroundWorker;
            this.server = new Components.ServerCore(this);
            this.server.StartServer();
            bw.ReportProgress(100);
        }

        /// <summary>
        /// Clearing Running also ends the animation loop in animationWorker_DoWork on its next
        /// pass.
        /// </summary>
        private void StopServer()
        {
            Running = false;
            if (server != null)
            {
                this.server.StopServer();
            }
        }
        /// <summary>
        /// Closes the form only after a normal finish; Form_Closing turns that close into hiding
        /// the window.
        /// </summary>
        private void serverWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == false && e.Error == null)
                this.Close();
        }

        private void serverWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// Each run resets the graphic elements, resizes the picture and panels for the current
        /// device on the UI thread, waits for configuration, then redraws the bitmap every 30 ms
        /// until Running is false or a restart is requested. ReportProgress(10) after each frame
        /// makes the UI thread repaint activePictureBox.
        /// </summary>
        private void animationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            worker.ReportProgress(1);

            // Drops any shapes left from a previous run before the new device's first frame.
            this.graphicElements.Clear();
            if (animationPanel.InvokeRequired)
            {
                animationPanel.Invoke((Action)(() => { setImage(); }));
            }
            else
            {
                setImage();
            }
            if (activePictureBox.InvokeRequired)
            {
                activePictureBox.Invoke((Action)(() => { activePictureBox.Size = this.animationPanel.Size; }));
            }
            else
            {
                activePictureBox.Size = this.animationPanel.Size;
            }

            // Input panels take their width from contPanel and output panels from animationPanel;
            // only the active device's panel in each dictionary stays visible.
            setInputsPanel(inputsPanels, contPanel);
            setInputsPanel(relaysPanels, animationPanel);

            // The window size depends on the sizes just set by setImage and setInputsPanel, so it
            // is computed after them.
            lock (this)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke((Action)(() => { setWnidowSize(); }));
                }
                else
                {
                    setWnidowSize();
                }
            }

            // Frames are drawn straight into the picture box's own bitmap; the Refresh in
            // animationWorker_ProgressChanged puts them on screen.
            Bitmap image = (Bitmap)activePictureBox.Image;

            if (StatusAnimation == null)
            {
                while (!configurationLoaded)
                {
                    Thread.Sleep(300);
                }
                StatusAnimation = new StatusAnimation(this, Device.Instance.status, 16);
            }
            // One Graphics object serves the whole run and is locked in updateView while drawing.
            Graphics g = Graphics.FromImage(image);
            updateView(g);
            Thread.Sleep(100);
            // Each pass draws one frame, requests a repaint and sleeps 30 ms, so frames come at
            // most about 33 times a second.
            while (Running && !this.restart)
            {
                updateView(g);
                
                worker.ReportProgress(10);
                Thread.Sleep(30);
            }

        }

        /// <summary>
        /// Shows the active device image as the panel background and scales the panel to fit a 360
        /// by 450 area: zoom is capped at 360/width, then at 450/height if the height still
        /// overflows, then reduced by 0.1. For a 400 by 600 image with zoom 1.0: 400 exceeds 360,
        /// so zoom is 0.9; 600*0.9=540 exceeds 450 and 0.9 exceeds 0.75, so zoom is 0.75, then
        /// 0.65. That gives a 260 by 390 panel, a 268 by 406 animPanel and a form height of 706.
        /// </summary>
        private void setImage()
        {
            Bitmap img = Device.Instance.deviceImage;

            this.animationPanel.BackgroundImage = img;

            double zoom = Device.Instance.Zoom;

            if (img.Width * zoom > 360)
            {
                zoom = 360 / (double)img.Width;
            }


            double zoomH = 450.0 / (double)img.Height;
            if ((img.Height) * zoom > 450 && zoom > zoomH)
            {
                zoom = zoomH;
            }
            zoom = zoom - 0.1;

            this.animationPanel.Size = new Size((int)(img.Width * zoom), (int)(img.Height * zoom));

            activePictureBox.Size = new Size(this.animationPanel.Width, this.animationPanel.Height);
            this.animPanel.Size = new Size(this.animationPanel.Width + 8, this.animationPanel.Height + 16);
            this.Height = this.animPanel.Height + 300;

        }

        /// <summary>
        /// Width is both columns plus 64. Height is the taller of the left column (animPanel plus
        /// outputsPanel plus 64) and the right column (contPanel plus panel), plus 80, capped at
        /// 920. Example: animPanel 268x406, outputsPanel 88 high, contPanel 770x602 and panel 98
        /// high give width 1102 and height max(558, 700)+80=780.
        /// </summary>
        private void setWnidowSize()
        {
            this.Width = this.animPanel.Width + this.contPanel.Width + 64;
            int aux = this.animPanel.Height + this.outputsPanel.Height + 64;
            int aux2 = this.contPanel.Height + this.panel.Height;
            this.Height = (aux > aux2 ? aux : aux2) + 80;
            if (this.Height > 920)
            {
                this.Height = 920;
            }
        }

        /// <summary>
        /// Runs on the UI thread once per frame; an InvalidOperationException during the repaint is
        /// logged and that frame is skipped instead of ending the worker.
        /// </summary>
        private void animationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                activePictureBox.Refresh();
            }
            catch (InvalidOperationException ex)
            {
                Logger.Error("EmulatorFrom.animationWorker_ProgressChanged :" + ex.Message);
            }
        }

        /// <summary>
        /// Starts a fresh animation run after ResetDevice. When restart is not set, as after
        /// StopServer, a finished run is not started again.
        /// </summary>
        private void animationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (restart)
            {
                this.animationWorker.RunWorkerAsync();
                this.restart = false;
            }
        }

        /// <summary>
        /// Clears the bitmap to transparent and draws each element's rectangles as ellipse outlines
        /// with that element's Pen; elements whose Rectangles is null are skipped. Locking the
        /// Graphics keeps callers that lock the same object from drawing on it at the same time.
        /// </summary>
        private void updateView(Graphics graphic)
        {
            try
            {
                lock (graphic)
                {
                    graphic.Clear(Color.Transparent);
                    foreach (AnimationElement element in this.graphicElements.Values)
                    {
                        if (element.Rectangles != null)
                        {
                            foreach (Rectangle rectangle in element.Rectangles)
                            {
                                graphic.DrawEllipse(element.Pen, rectangle);
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException raised while drawing is logged, and the status
                // label below is still updated.
                Logger.Error("EmulatorForm.updateView() :" + ex.Message);
            }
            // StatusAnimation must exist here; animationWorker_DoWork creates it before its first
            // call to updateView.
            if (statusLabel.InvokeRequired)
            {
                statusLabel.Invoke((Action)(() => { statusLabel.Text = StatusAnimation.getState().ToString(); }));
            }
            else
            {
                statusLabel.Text = StatusAnimation.getState().ToString();
            }

        }
        #endregion

        #region Modular with Cfg 

        private void ManageCheckGroupBox(CheckBox currentCheckBox)
        {
            if (currentCheckBox.Checked)
            {
                foreach (Control c in currentCheckBox.Parent.Controls)
                {
                    if (c is CheckBox && !currentCheckBox.Equals(c))
                    {
                        ((CheckBox)c).Checked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Sends the current state of every input checkbox to CoreCycle again.
        /// </summary>
        internal void refreshInputs()
        {
            activateInputs(null, null);
        }
        internal void loadCfg()
        {
        }

        /// <summary>
        /// Stores the bytes on CoreCycle and, when they are not null, copies them into unmanaged
        /// memory behind 500 zero bytes and reads SMXTransfer_TYP from there, so the data starts at
        /// offset 500 of the structure. With null, CFGcompact becomes null, SMX keeps its previous
        /// value and setInputsValue uses its modular path.
        /// </summary>
        public void loadCfg(byte[] cfg)
        {
            this.CoreCycle.CFGcompact = cfg;
            if (CoreCycle.CFGcompact != null)
            {
                byte[] cfg2 = new byte[CoreCycle.CFGcompact.Length + 500];
                CoreCycle.CFGcompact.CopyTo(cfg2, 500); // to simulate padding in C#

                // The unmanaged block is freed right after PtrToStructure, which copies the data
                // into the managed structure.
                IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(cfg2.Length);
                System.Runtime.InteropServices.Marshal.Copy(cfg2, 0, p, cfg2.Length);
                SMX = (SMXTransfer_TYP)System.Runtime.InteropServices.Marshal.PtrToStructure(p, typeof(SMXTransfer_TYP));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>
        /// Same marshalling as loadCfg(byte[]) but without leading padding; a null array clears
        /// CFGmodular1 and leaves SMXmodular1 unchanged.
        /// </summary>
        public void loadCfgModular1(byte[] cfg)
        {
            this.CoreCycle.CFGmodular1 = cfg;
            if (CoreCycle.CFGmodular1 != null)
            {
                byte[] cfg2 = new byte[CoreCycle.CFGmodular1.Length];
                CoreCycle.CFGmodular1.CopyTo(cfg2, 0);

                IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(cfg2.Length);
                System.Runtime.InteropServices.Marshal.Copy(cfg2, 0, p, cfg2.Length);
                SMXmodular1 = (SMX_PARAM1_TYPNoHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(p, typeof(SMX_PARAM1_TYPNoHeader));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
            }
        }


        /// <summary>
        /// Same as loadCfgModular1, for the second parameter block and SMXmodular2.
        /// </summary>
        public void loadCfgModular2(byte[] cfg)
        {
            this.CoreCycle.CFGmodular2 = cfg;
            if (CoreCycle.CFGmodular2 != null)
            {
                byte[] cfg2 = new byte[CoreCycle.CFGmodular2.Length];
                CoreCycle.CFGmodular2.CopyTo(cfg2, 0);

                IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(cfg2.Length);
                System.Runtime.InteropServices.Marshal.Copy(cfg2, 0, p, cfg2.Length);
                SMXmodular2 = (SMX_PARAM2_TYP)System.Runtime.InteropServices.Marshal.PtrToStructure(p, typeof(SMX_PARAM2_TYP));
                System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Perform the function reset
        /// </summary>
        private void ResetFunction(object sender, EventArgs e)
        {
            // Both function sets are reset, the Functions set first and then the modular one.
            this.Functions.ResetFunction();
            this.FunctionsM.ResetFunction();
        }

        /// <summary>
        /// Pushes each input checkbox's state to CoreCycle through setInputsValue, in dictionary
        /// order, and records a text trace in InputsToString. With two inputs the text grows from
        /// "," to ",[Input 1}]," to ",[Input 1}],[Input 2}],", and dropping the last comma stores
        /// ",[Input 1}],[Input 2}]". With no inputs it stores an empty string.
        /// </summary>
        private void activateInputs(object sender, EventArgs e)
        {
            string inputState = ",";

            int i = 1;
            foreach (string key in this.inputs.Keys)
            {
                bool current = this.inputs[key].Checked;
                inputState += "[Input " + i + "{";
                this.setInputsValue(key, current);
                i++;
                inputState = inputState.Substring(0, inputState.Length - 1) + "}],";
            }

            this.InputsToString = inputState.Substring(0, inputState.Length - 1);
        }
        /// <summary>
        /// Turns an input name into a buffer number and bit index for CoreCycle. When a compact
        /// configuration is loaded it uses the table below and returns. Otherwise it derives both
        /// from the name's prefix and the number after the dot, and writes through
        /// setInternalBuferValueModular.
        /// </summary>
        internal void setInputsValue(string name, bool value)
        {

            int buffer = 0;
            int index = 0;
            if (CoreCycle.CFGcompact != null)
            {
                switch (name)
                {
                    case "I0.00":
                    case "E0.1": { buffer = 16; index = 0; break; }//1
                    case "I0.01":
                    case "E0.2": { buffer = 16; index = 1; break; }//2
                    case "I0.02":
                    case "E0.3": { buffer = 16; index = 2; break; }//3
                    case "I0.03":
                    case "E0.4": { buffer = 16; index = 3; break; }//4
                    case "I0.04":
                    case "E0.5": { buffer = 16; index = 4; break; }//5
                    case "I0.05":
                    case "E0.6": { buffer = 16; index = 5; break; }//6
                    case "I0.06":
                    case "E0.7": { buffer = 16; index = 6; break; }//7
                    case "I0.07":
                    case "E0.8": { buffer = 16; index = 7; break; }//8
                    case "I0.08":
                    case "E0.9": { buffer = 17; index = 0; break; }//9
                    case "I0.09":
                    case "E0.10": { buffer = 17; index = 1; break; }//10
                    case "I0.10":
                    case "E0.11": { buffer = 17; index = 2; break; }//11
                    case "I0.11":
                    case "E0.12": { buffer = 17; index = 3; break; }//12
                    case "I0.12":
                    case "E0.13": { buffer = 17; index = 4; break; }//13
                    case "I0.13":
                    case "E0.14": { buffer = 17; index = 5; break; }//14
                    case "I1.00":
                    case "E1.1": { buffer = 18; index = 0; break; }//1
                    case "I1.01":
                    case "E1.2": { buffer = 18; index = 1; break; }//2
                    case "I1.02":
                    case "E1.3": { buffer = 18; index = 2; break; }//3
                    case "I1.03":
                    case "E1.4": { buffer = 18; index = 3; break; }//4
                    case "I1.04":
                    case "E1.5": { buffer = 18; index = 4; break; }//5
                    case "I1.05":
                    case "E1.6": { buffer = 18; index = 5; break; }//6
                    case "I1.06":
                    case "E1.7": { buffer = 18; index = 6; break; }//7
                    case "I1.07":
                    case "E1.8": { buffer = 18; index = 7; break; }//8
                    case "I1.08":
                    case "E1.9": { buffer = 19; index = 0; break; }//9
                    case "I1.09":
                    case "E1.10": { buffer = 19; index = 1; break; }//10
                    case "I1.10":
                    case "E1.11": { buffer = 19; index = 2; break; }//11
                    case "I1.11":
                    case "E1.12": { buffer = 19; index = 3; break; }//12
                    case "I2.00":
                    case "E2.1": { buffer = 4; index = 0; break; }//1
                    case "I2.01":
                    case "E2.2": { buffer = 4; index = 1; break; }//2
                    case "I2.02":
                    case "E2.3": { buffer = 4; index = 2; break; }//3
                    case "I2.03":
                    case "E2.4": { buffer = 4; index = 3; break; }//4
                    case "I2.04":
                    case "E2.5": { buffer = 4; index = 4; break; }//5
                    case "I2.05":
                    case "E2.6": { buffer = 4; index = 5; break; }//6
                    case "I2.06":
                    case "E2.7": { buffer = 4; index = 6; break; }//7
                    case "I2.07":
                    case "E2.8": { buffer = 4; index = 7; break; }//8
                    case "I2.08":
                    case "E2.9": { buffer = 19; index = 4; break; }//9
                    case "I2.09":
                    case "E2.10": { buffer = 19; index = 5; break; }//10
                    case "I2.10":
                    case "E2.11": { buffer = 19; index = 6; break; }//11
                    case "I2.11":
                    case "E2.12": { buffer = 19; index = 7; break; }//12


                    case "IQI1.00":
                    case "EAE1.1": { buffer = 78; index = 0; break; }//1
                    case "IQI1.01":
                    case "EAE1.2": { buffer = 78; index = 1; break; }//2
                    case "IQI1.02":
                    case "EAE1.3": { buffer = 78; index = 2; break; }//3
                    case "IQI1.03":
                    case "EAE1.4": { buffer = 78; index = 3; break; }//4
                    case "IQI1.04":
                    case "EAE1.5": { buffer = 78; index = 4; break; }//5
                    case "IQI1.05":
                    case "EAE1.6": { buffer = 78; index = 5; break; }//6
                    case "IQI1.06":
                    case "EAE1.7": { buffer = 78; index = 6; break; }//7
                    case "IQI1.07":
                    case "EAE1.8": { buffer = 78; index = 7; break; }//8
                    case "IQI1.08":
                    case "EAE1.9": { buffer = 79; index = 0; break; }//9
                    case "IQI1.09":
                    case "EAE1.10": { buffer = 79; index = 1; break; }//10
                    case "IQI2.00":
                    case "EAE2.1": { buffer = 79; index = 2; break; }//11
                    case "IQI2.01":
                    case "EAE2.2": { buffer = 79; index = 3; break; }//12
                    case "IQI2.02":
                    case "EAE2.3": { buffer = 79; index = 4; break; }//1
                    case "IQI2.03":
                    case "EAE2.4": { buffer = 79; index = 5; break; }//2
                    case "IQI2.04":
                    case "EAE2.5": { buffer = 79; index = 6; break; }//3
                    case "IQI2.05":
                    case "EAE2.6": { buffer = 79; index = 7; break; }//4
                    case "IQI2.06":
                    case "EAE2.7": { buffer = 27; index = 0; break; }//5
                    case "IQI2.07":
                    case "EAE2.8": { buffer = 27; index = 1; break; }//6
                    case "IQI2.08":
                    case "EAE2.9": { buffer = 27; index = 2; break; }//7
                    case "IQI2.09":
                    case "EAE2.10": { buffer = 27; index = 3; break; }//8
                    default:
                        index = 0;
                        buffer = 0;
                        break;
                }
                CoreCycle.setInternalBuferValue(buffer, index, value);
                return;
            }
            /*-------------cambios para E1.01-----------------*/
            if (name.StartsWith("E0"))
            {
                // E names count from 1: the number after the dot minus 1 gives bit 0 for ".1", and
                // every 8 bits move on one buffer from the group's base. Example: "E1.10" gives 9,
                // so buffer 88+1=89 and index 1. Text after the dot that is not a number makes
                // Int16.Parse throw.
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (80 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E1"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (88 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E2"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (91 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E3"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (94 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E4"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (97 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E5"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (100 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E6"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (103 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E7"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (106 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("E8"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (109 + (number / 8));
                index = number % 8;
            }
            /*-------------cambios para EU1.01-----------------*/
            if (name.StartsWith("EAE0"))
            {
                // EAE0 uses the same one-based rule as the E groups, with base 82.
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) - 1;
                buffer = (82 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE1"))
            {
                // EAE1 to EAE8 add 3 instead of subtracting 1, so ".1" lands on index 4 of the
                // group's base. Example: "EAE1.5" gives 8, so buffer 89+1=90 and index 0.
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (89 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE2"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (92 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE3"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (95 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE4"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (98 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE5"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (101 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE6"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (104 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE7"))
            {
                int number = Int16.Parse(name.Remove(0,(name.IndexOf(".") + 1))) + 3;
                buffer = (107 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("EAE8"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 3;
                buffer = (110 + (number / 8));
                index = number % 8;
            }
            /*-------------cambios para I1.01-----------------*/
            if (name.StartsWith("I0"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (80 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I1"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (88 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I2"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (91 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I3"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (94 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I4"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (97 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I5"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (100 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I6"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (103 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I7"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (106 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("I8"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (109 + (number / 8));
                index = number % 8;
            }
            /*-------------cambios para IU1.01-----------------*/
            if (name.StartsWith("IQI0"))
            {
                // IQI0 counts from 0 with base 82, like EAE0 shifted by one.
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1)));
                buffer = (82 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI1"))
            {
                // IQI1 to IQI8 add 4, matching the EAE groups: "IQI1.00" and "EAE1.1" both give
                // buffer 89, index 4.
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (89 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI2"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (92 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI3"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (95 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI4"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (98 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI5"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (101 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI6"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (104 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI7"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (107 + (number / 8));
                index = number % 8;
            }
            if (name.StartsWith("IQI8"))
            {
                int number = Int16.Parse(name.Remove(0, (name.IndexOf(".") + 1))) + 4;
                buffer = (110 + (number / 8));
                index = number % 8;
            }
            // The prefix checks are independent ifs; a name that matches none still writes buffer
            // 0, index 0.
            CoreCycle.setInternalBuferValueModular(buffer, index, value);
        }

        /// <summary>
        /// Packs relay visibility into a byte: the relay at list position i adds 2 to the power i
        /// when visible. Example: first and third relays visible give 1+4=5.
        /// </summary>
        internal byte getRelayByte()
        {
            byte ret = 0;
            int aux100 = 1;
            foreach (GreenDotAnimation relay in Relays)
            {
                ret += (byte)((relay.IsVisible == true) ? aux100 : 0);
                aux100 *= 2;
            }
            return ret;
        }

        /// <summary>
        /// Sets the checkbox of a known output on the UI thread; unknown names and null entries are
        /// ignored. Setting Checked raises checkedChange, which recolours the button and sends
        /// every input state again.
        /// </summary>
        internal void SetRelayValue(bool current, string name)
        {
            if (this.relays.ContainsKey(name))
            {
                var checkBox = this.relays[name];
                if (checkBox != null)
                {
                    if (checkBox.InvokeRequired)
                    {
                        checkBox.Invoke((Action)(() => { checkBox.Checked = current; }));
                    }
                    else
                    {
                        checkBox.Checked = current;
                    }
                }
            }
        }

        #region Encoders handlers
        /// <summary>
        /// Every encoder accessor below looks up
        /// Device._instances[deviceIndex].EncoderPanels[encoderIndex] and, when either key is
        /// absent, returns a default instead of throwing: zero or false for most getters, nothing
        /// for the setters.
        /// </summary>
        internal decimal getPositionStepsEncoder(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return Decimal.Zero;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].getPositionStepsEncoder();
        }

        internal decimal getPositionSpeedEncoder(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return Decimal.Zero;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].getPositionSpeedEncoder();
        }

        internal decimal getPositionAccelerationEncoder(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return Decimal.Zero;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].getPositionAccelerationEncoder();
        }
        internal decimal getSpeedAccelerationEncoder(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return Decimal.Zero;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].getSpeedAccelerationEncoder();
        }

        internal decimal getSpeedSpeedEncoder(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return Decimal.Zero;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].getSpeedSpeedEncoder();
        }

        internal bool getActiveTabEncoder(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return false;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].getActiveTabEncoder();
        }

        internal void setPositionStepsEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setPositionStepsEncoder(min, max, unit);
        }

        internal void setPositionSpeedEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setPositionSpeedEncoder(min, max, unit);
        }

        internal void setPositionAccelerationEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setPositionAccelerationEncoder(min, max, unit);
        }
        internal void setSpeedAccelerationEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setSpeedAccelerationEncoder(min, max, unit);
        }

        internal void setSpeedSpeedEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setSpeedSpeedEncoder(min, max, unit);
        }

        internal void setCurrentSpeedEncoder(int deviceIndex, int encoderIndex, double speed, string unit = "rps")
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setCurrentSpeedEncoder(speed, unit);
        }

        internal void setCurrentPositionEncoder(int deviceIndex, int encoderIndex, double position, string unit = "rps")
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].setCurrentPositionEncoder(position, unit);
        }

        /// <summary>
        /// Returns 1, not 0, when the device or encoder is not found.
        /// </summary>
        internal int getFactorPos(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return 1;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorPos;
        }

        internal void setFactorPos(int deviceIndex, int encoderIndex, int value)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorPos = value;
        }

        /// <summary>
        /// Also returns 1 when the device or encoder is not found.
        /// </summary>
        internal int getFactorSpeed(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return 1;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorSpeed;
        }

        internal void setFactorSpeed(int deviceIndex, int encoderIndex, int value)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorSpeed = value;
        }

        /// <summary>
        /// A device or encoder that is not found reports a sector length of 500.
        /// </summary>
        internal int getSectorLength(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return 500;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].SectorLength;
        }

        internal void setSectorLength(int deviceIndex, int encoderIndex, int value)
        {

            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].SectorLength = value;
        }

        internal double getEncoderSpeed(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return 0;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderSpeed;
        }

        internal void setEncoderSpeed(int deviceIndex, int encoderIndex, double value)
        {

            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderSpeed = value;
        }

        internal double getEncoderPosition(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return 0;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPosition;
        }

        internal void setEncoderPosition(int deviceIndex, int encoderIndex, double value)
        {

            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPosition = value;
        }

        internal double getEncoderRelPosition(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return 0;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderRelPosition;
        }

        internal void setEncoderRelPosition(int deviceIndex, int encoderIndex, double value)
        {

            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderRelPosition = value;
        }

        /// <summary>
        /// Returns false when the device or encoder is not found, so such an encoder never reports
        /// a change.
        /// </summary>
        internal bool getEncoderPositionChange(int deviceIndex, int encoderIndex)
        {
            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return false;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPositionChange;
        }

        internal void setEncoderPositionChange(int deviceIndex, int encoderIndex, bool value)
        {

            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPositionChange = value;
        }

        internal bool getAlignChange(int deviceIndex, int encoderIndex)
        {


            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return false;
            }
            return Device._instances[deviceIndex].EncoderPanels[encoderIndex].AlignChange;
        }

        internal void setAlignChange(int deviceIndex, int encoderIndex, bool value)
        {

            if (!Device._instances.ContainsKey(deviceIndex) || !Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
            {
                return;
            }
            Device._instances[deviceIndex].EncoderPanels[encoderIndex].AlignChange = value;
        }
        #endregion
        #endregion
    }
}
