/*
 * Drives an emulator window. It turns per-device input and output strings into toggle buttons and
 * tree nodes, and writes each input toggle's state as a bit into CoreCycle's buffer. It reads
 * binary configuration blocks into structs that decide whether safe ("FBusIn") and non-safe ("FI")
 * input groups are added. Outputs are built before inputs because an input whose label appears in
 * an output's text is paired with that output, and SetRelayValue then drives the input to the
 * opposite state. One BackgroundWorker runs the server until StartServer returns. A second one
 * redraws the outlines in graphicElements onto the picture box image, pausing 30 ms between
 * frames, and restarts when the device selection changes.
 */
using Emulator.Animations;
using Emulator.Components;
using Emulator.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using smx100_cfg;
using smx_cfg;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;

namespace Emulator
{
    /// <summary>
    /// Form holding the emulator's controls and per-window state; device data is read through
    /// static members of Device.
    /// </summary>
    public class EmulatorForm : Form
    {
        /// <summary>
        /// Outlines drawn each frame: updateView enumerates the values on the animation worker
        /// thread and draws every rectangle of an element with its Pen. A ConcurrentDictionary can
        /// be enumerated while entries change, and the worker clears it at the start of each run.
        /// </summary>
        internal ConcurrentDictionary<string, AnimationElement> graphicElements { get; set; }

        /// <summary>
        /// getRelayByte packs the IsVisible flags of these animations into one byte, with the first
        /// entry as bit 0; the constructor only creates the empty list.
        /// </summary>
        private List<GreenDotAnimation> Relays;

        /// <summary>
        /// Created by the animation worker on its first run, after configurationLoaded turns true,
        /// and kept across restarts; updateView reads its state text on every frame.
        /// </summary>
        internal StatusAnimation StatusAnimation { get; set; }

        /// <summary>
        /// Built in the constructor with this form. loadCfg and its modular variants store raw
        /// configuration bytes on it, and setInputsValue writes input bits through it.
        /// </summary>
        internal CoreCycle CoreCycle { get; set; }

        /// <summary>
        /// Set true in the constructor and false by StopServer; the animation frame loop runs only
        /// while it is true.
        /// </summary>
        internal bool Running { get; private set; }

        internal Functions Functions { get; private set; }

        internal FunctionsModular FunctionsM { get; private set; }

        /// <summary>
        /// Set once from the constructor's shift argument and exposed to other classes.
        /// </summary>
        internal bool ShiftProcessImage { get; private set; }

        /// <summary>
        /// Maps device keys to device ids; initializeOutputs looks up every output dictionary key
        /// here, so a missing key throws KeyNotFoundException.
        /// </summary>
        internal Dictionary<string, int> DevicesIds { get; private set; }

        /// <summary>
        /// Relative folder that the parameterless loadCfg reads from, resolved against the
        /// process's current directory.
        /// </summary>
        internal static string TestDirectory = "test";

        /// <summary>
        /// File name that loadCfg() looks for inside TestDirectory and that loadCfg(byte[]) hands
        /// to TestHelper.storeCFG; the two modular names below are only handed to storeCFG.
        /// </summary>
        internal static string CfgFileName = "cfg.cfg2";
        internal static string CfgModular1FileName = "cfg-modular1.cfg2";
        internal static string CfgModular2FileName = "cfg-modular2.cfg2";
        internal static string TestDefinition = "definition.xml";

        /// <summary>
        /// Input name to its toggle button. One button can sit under several names when its label
        /// lists comma-separated names, and then every such name writes the same checked state.
        /// </summary>
        private Dictionary<string, CheckBox> inputs;
        /// <summary>
        /// Input name to its tree node, filled in the same pass as inputs; the sort handlers save
        /// and restore checked states from it by position.
        /// </summary>
        private Dictionary<string, TreeNode> inputs_tree;
        private Dictionary<string, CheckBox> relays;
        private Dictionary<string, TreeNode> relays_tree;
        /// <summary>
        /// Output button to the input button paired with it by a label match; SetRelayValue sets
        /// the paired input to the opposite state. It is cleared and refilled whenever the trees
        /// are rebuilt, because rebuilding creates new button objects.
        /// </summary>
        private Dictionary<CheckBox, CheckBox> lookBackRelayInput;
        /// <summary>
        /// Tree-node counterpart of lookBackRelayInput, read by the same SetRelayValue call.
        /// </summary>
        private Dictionary<TreeNode, TreeNode> lookBackRelayInput_tree;

        /// <summary>
        /// Null until a configuration turns the group on; keys run from "FBusIn.1" up to the
        /// configured count.
        /// </summary>
        private Dictionary<string, CheckBox> safeInputs;
        private Dictionary<string, TreeNode> safeInputs_tree;
        /// <summary>
        /// Null until a configuration turns the group on; keys run from "FI.1" to "FI.32".
        /// </summary>
        private Dictionary<string, CheckBox> nonSafeInputs;
        private Dictionary<string, TreeNode> nonSafeInputs_tree;

        /// <summary>
        /// Copies of the constructor's input and output strings per device key; the sort and unsort
        /// handlers rebuild all controls from these.
        /// </summary>
        private Dictionary<string, string> inputs_bckp;
        private Dictionary<string, string> relays_bckp;

        private ImageList inputImageList;
        private ImageList outputImageList;

        /// <summary>
        /// Compact configuration read by loadCfg(byte[]); its Config.sb.General_flags decides
        /// whether safe inputs are built.
        /// </summary>
        public SMXTransfer_TYP SMX;
        /// <summary>
        /// Filled by loadCfgModular1 from the unpadded bytes; its sb.General_flags plays the same
        /// role for the first modular block.
        /// </summary>
        public SMX_PARAM1_TYPNoHeader SMXmodular1;
        public SMX_PARAM2_TYP SMXmodular2;

        /// <summary>
        /// Per device key, the panel holding that device's input buttons; reassigned on every
        /// rebuild.
        /// </summary>
        private Dictionary<string, Panel> inputsPanels;
        /// <summary>
        /// Per device key, the panel holding that device's output buttons; the animation worker
        /// passes it to setInputsPanel so only the active device's panel stays visible.
        /// </summary>
        private Dictionary<string, Panel> relaysPanels;

        private List<TreeNode>[] inputsList = new List<TreeNode>[8];

        /// <summary>
        /// Full output entry text, before its brackets are stripped, to the id of the owning
        /// device; replaced on every output rebuild, and a repeated entry text keeps the last
        /// device's id.
        /// </summary>
        internal Dictionary<string, int> deviceIdByOutput;

        /// <summary>
        /// The animation worker sleeps in 300 ms steps until this is true before building
        /// StatusAnimation. The constructor sets it after loadCfg when Program.initialize is true,
        /// even when the configuration file was missing.
        /// </summary>
        public bool configurationLoaded = false;

        /// <summary>
        /// 0 keeps creation order and 1 means alphabetical; each sort handler reads the other
        /// tree's value so rebuilding one tree keeps the other tree's order.
        /// </summary>
        public int sortStateOutputs = 0;
        public int sortStateInputs = 0;

        /// <summary>
        /// Set by ResetDevice; it ends the animation frame loop and tells
        /// animationWorker_RunWorkerCompleted to start a fresh run.
        /// </summary>
        private bool _restart;
        /// <summary>
        /// Created on the server worker's thread; StopServer stops it only if it already exists.
        /// </summary>
        private ServerCore server;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Drawsize returns this width and the height below as a Size.
        /// </summary>
        private int _animationWidth;
        private int _animationHeight;

        private System.Windows.Forms.Label labelInputs;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Panel animationPanel;
        private System.Windows.Forms.PictureBox activePictureBox;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.ComponentModel.BackgroundWorker serverWorker;
        private System.ComponentModel.BackgroundWorker animationWorker;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel flowLayoutPanel1;
        private System.Windows.Forms.Panel animPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel animFlowLayoutPanel;
        private System.Windows.Forms.ComboBox devicesComboBox;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel outputsPanel;
        private System.Windows.Forms.FlowLayoutPanel encodersPanel;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TabControl tabContolInputs;
        private System.Windows.Forms.TabPage tabSafeInputs;
        private System.Windows.Forms.Button safeIbutton;
        private System.Windows.Forms.TabPage tabNonSafe;
        private System.Windows.Forms.Button nonSafeIButton;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textToProcessImageTextBox;
        private System.Windows.Forms.Button generateTestButton;
        private System.Windows.Forms.TreeView treeView_Inputs;
        private System.Windows.Forms.TreeView treeView_Outputs;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1_Inputs;
        private System.Windows.Forms.TabPage tabPage2_SafeInputs;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage3_NonSafeInputs;
        private System.Windows.Forms.TabPage tabPage4_Axis;
        private System.Windows.Forms.TabPage Backup;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.TreeView treeView_SafeInputs;
        private System.Windows.Forms.TreeView treeView_NonSafeInputs;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button button_sort_inputs;
        private System.Windows.Forms.Button button_unsort_inputs;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.Button button_unsort_outputs;
        private System.Windows.Forms.Button button_sort_outputs;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.VScrollBar vScrollBar2;
        private System.Windows.Forms.TabControl tabControl3;

        /// <summary>
        /// Expects images keyed "0", "1", … by device index, and inputs, relays and devicesIds
        /// keyed by the same device strings; every relays key must also be in devicesIds.
        /// </summary>
        public EmulatorForm(Dictionary<string, string> names, Dictionary<string, Bitmap> images, Dictionary<string, string> inputs, Dictionary<string, string> relays, bool shift, Dictionary<string, int> devicesIds)
        {
            // With null or no images the constructor returns before InitializeComponent, so the
            // form has no controls, no workers and a null CoreCycle.
            if (images == null || images.Count == 0)
                return;
            // Must exist before loadCfg, which stores configuration bytes on it, and before
            // activateInputs, which writes input bits through it.
            CoreCycle = new CoreCycle(8, this);

            // When Program.initialize is false, the arguments are stored through TestHelper;
            // otherwise the stored configuration is read once the inputs and outputs are built, as
            // loading adds to them.
            if (!Program.initialize)
            {
                TestHelper.cleanFolder();
                TestHelper.storeForTest(names, images, inputs, relays, shift, devicesIds);
            }
            ShiftProcessImage = shift;
            DevicesIds = devicesIds;

            // Fills Device.devices, whose entries become the image keys and the titles of the
            // device tree nodes below.
            Device.load(names, images);

            // These maps must exist before initializeInputs, which adds output-to-input pairs to
            // them.
            lookBackRelayInput = new Dictionary<CheckBox, CheckBox>();
            lookBackRelayInput_tree = new Dictionary<TreeNode, TreeNode>();
            graphicElements = new ConcurrentDictionary<string, AnimationElement>();
            Relays = new List<GreenDotAnimation>();
            // Both function helpers receive this form; ResetFunction resets the two together.
            Functions = new Functions(this);

            FunctionsM = new FunctionsModular(this);

            // Set before the workers start so the first frame loop does not exit at once.
            Running = true;



            // Creates every control that the steps below read.
            InitializeComponent();

            // The process-image text box and both test buttons are hidden; their click handlers
            // stay wired.
            textToProcessImageTextBox.Visible = false;
            button1.Visible = false;
            generateTestButton.Visible = false;

            // ToDictionary makes new dictionaries, so later rebuilds read the strings as they were
            // passed in even if the caller's dictionaries change afterwards.
            inputs_bckp = inputs.Keys.ToDictionary(c => c, c => inputs[c]);
            relays_bckp = relays.Keys.ToDictionary(c => c, c => relays[c]);

            inputImageList = new ImageList();
            // For index i the picture comes from images[i.ToString()] and is stored under the name
            // Device.devices[i]; a missing "i" key throws KeyNotFoundException. Device tree nodes
            // set ImageKey to that name to pick the picture.
            for (int i = 0; i < images.Count; i++)
            {
                inputImageList.Images.Add(Device.devices[i],
                        new Bitmap(images[i.ToString()]));
            }
            // "input" is a blank 5×5 image used as the icon of output leaf nodes; "SigOff" and
            // "SigOn" mark an input node's state.
            Bitmap emptyImage = new Bitmap(5, 5);
            inputImageList.Images.Add("input", emptyImage);
            inputImageList.Images.Add("SigOff", Properties.Resources.SigOff);
            inputImageList.Images.Add("SigOn", Properties.Resources.SigOn);

            // The output list repeats the device pictures and the blank "input" image but has no
            // SigOn or SigOff entries.
            outputImageList = new ImageList();
            for (int i = 0; i < images.Count; i++)
            {
                outputImageList.Images.Add(Device.devices[i],
                        new Bitmap(images[i.ToString()]));
            }
            outputImageList.Images.Add("input", emptyImage);
            // Outputs come first: initializeInputs asks relayIsLoopBack whether an input's label
            // appears in an output's text, and with no outputs built yet no input would be paired.
            relaysPanels = initializeOutputs(relays);
            inputsPanels = initializeInputs(inputs);
            // Loading runs after both builds; it adds safe and non-safe input controls and clears
            // only those groups.
            if (Program.initialize)
            {
                loadCfg();
                configurationLoaded = true;
            }
            // New input nodes start with "SigOff"; this pass derives each node's icon from its
            // checked state.
            for (int x = 0; x < inputs_tree.Count; x++)
            {
                if (inputs_tree.ElementAt(x).Value.Checked)
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }

            // Handlers are attached first, and both flags are set before starting. ReportProgress
            // and CancelAsync throw InvalidOperationException when their flag is off. The
            // animation worker starts once the window is shown (EmulatorForm_Shown), as it sizes
            // the window's controls through Invoke.
            InitializeBackgroundWorker();
            serverWorker.WorkerReportsProgress = true;
            serverWorker.WorkerSupportsCancellation = true;
            // RunWorkerAsync throws when the worker is already running, so the start is guarded by
            // IsBusy.
            if (!serverWorker.IsBusy)
                serverWorker.RunWorkerAsync();
            animationWorker.WorkerReportsProgress = true;
            animationWorker.WorkerSupportsCancellation = true;

            fillDeviceCombo();

            // Pushes every input's initial state into CoreCycle, first from the buttons and then
            // from the tree nodes; both write the same names, so the tree pass decides the final
            // bits.
            activateInputs(null, null);
            activateInputs_TreeView(null, null);
            treeView_Inputs.ExpandAll();
            treeView_SafeInputs.ExpandAll();
            treeView_NonSafeInputs.ExpandAll();
            treeView_Outputs.ExpandAll();

            // The Backup page holds the animation panel, the output panel, the device combo box
            // and the button-based safe-input tabs. Removing the page hides them, while the
            // animation worker and the loaders keep using them.
            tabControl1.TabPages.Remove(Backup);

            // Starting size; setWnidowSize later resizes the window from the animation worker.
            Size = new System.Drawing.Size(370, 510);
        }

        /// <summary>
        /// Shown is raised on the first display only; the IsBusy check keeps RunWorkerAsync from
        /// throwing if a run is still going.
        /// </summary>
        private void EmulatorForm_Shown(object sender, EventArgs e)
        {
            if (!animationWorker.IsBusy)
                animationWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Safe to call from any thread; addEncoders runs on the thread that owns encodersPanel.
        /// </summary>
        internal void drawEncoders()
        {
            if (encodersPanel.InvokeRequired)
            {
                encodersPanel.Invoke(new Action(() => { addEncoders(); }));
                return;
            }
            addEncoders();
        }

        /// <summary>
        /// Adds one tab per encoder panel of every device instance, titled "slave, axis", and moves
        /// that panel into it. The counter i addresses the page just added only while tabControl3
        /// had no pages before the call.
        /// </summary>
        private void addEncoders()
        {
            int i = 0;
            foreach (var d in Emulator.Components.Device._instances.Values)
            {
                foreach (var e in d.EncoderPanels.Values)
                {
                    tabControl3.TabPages.Add(e.SlaveString + ", "  + e.AxisString);
                    tabControl3.TabPages[i].Controls.Add(e.EncoderSinglePanel);
                    i++;
                }
            }
            setVisibilityForEncoders();
        }

        /// <summary>
        /// Same marshalling pattern as drawEncoders: the work runs on encodersPanel's thread.
        /// </summary>
        private void setVisibilityForEncoders()
        {
            if (encodersPanel.InvokeRequired)
            {
                encodersPanel.Invoke(new Action(() => { setVisibilityForEncodersFunc(); }));
                return;
            }
            setVisibilityForEncodersFunc();
        }

        /// <summary>
        /// Makes every encoder panel of every device visible, whichever device is active.
        /// </summary>
        private void setVisibilityForEncodersFunc()
        {
            foreach (var d in Emulator.Components.Device._instances.Values)
            {
                Device.Instance.Equals(d);
                foreach (var e in d.EncoderPanels.Values)
                {
                    e.EncoderSinglePanel.Visible = true;
                }
            }
        }

        private void fillDeviceCombo()
        {
            devicesComboBox.DataSource = Device.devices;
            // The handler is attached after DataSource is set, so the binding's own first
            // selection does not run changeDevice and restart the animation.
            devicesComboBox.SelectedValueChanged += changeDevice;
        }

        /// <summary>
        /// Switches the active device: the selected name becomes an id, the encoder panels are
        /// shown again and the animation worker is restarted, so the new device's picture and
        /// output panel are used.
        /// </summary>
        private void changeDevice(object sender, EventArgs e)
        {
            String deviceStr = ((ComboBox)sender).SelectedValue.ToString();
            // parseID returns -1 for a name not in Device.namesIDs, and that -1 becomes the active
            // id.
            Device.ActiveDeviceID = parseID(deviceStr);
            setVisibilityForEncoders();
            ResetDevice();
        }

        /// <summary>
        /// Reverse lookup over Device.namesIDs, whose keys are numeric strings and whose values are
        /// names. For {"2": "X"} the name "X" gives 2. An unknown name gives -1, and a matching
        /// value under a non-numeric key throws FormatException.
        /// </summary>
        private int parseID(string name)
        {
            foreach (String key in Device.namesIDs.Keys)
                if (Device.namesIDs[key].Equals(name))
                    return Int32.Parse(key);
            return -1;
        }

        /// <summary>
        /// The flag, not CancelAsync, ends the frame loop. DoWork never reads CancellationPending,
        /// but it leaves the loop once _restart is true, and animationWorker_RunWorkerCompleted
        /// then starts a new run.
        /// </summary>
        private void ResetDevice()
        {
            _restart = true;
            animationWorker.CancelAsync();

        }

        private Dictionary<string, List<GreenDotAnimation>> generateInputAnimations(Dictionary<string, string> inputs)
        {
            Dictionary<string, List<GreenDotAnimation>> animations = new Dictionary<string, List<GreenDotAnimation>>();

            foreach (string key in inputs.Keys)
            {
                List<GreenDotAnimation> inputAnimations = new List<GreenDotAnimation>();
            }

            return animations;
        }



        public string StateToString()
        {
            return "[Ticker: " + CoreCycle.getTickerInt();
        }

        /// <summary>
        /// Runs on a thread-pool thread, and its progress reports go to an empty handler. When
        /// StartServer returns, DoWork ends and serverWorker_RunWorkerCompleted runs on the UI
        /// thread.
        /// </summary>
        private void serverWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            (sender as System.ComponentModel.BackgroundWorker).ReportProgress(1);
            var worker = sender as System.ComponentModel.BackgroundWorker;
            // The server only exists from here on, so a StopServer call made earlier finds null
            // and only clears Running.
            server = new ServerCore(this);
            server.StartServer();
            worker.ReportProgress(100);
        }

        /// <summary>
        /// Clearing Running also ends the animation frame loop, so this stops drawing as well as
        /// the server.
        /// </summary>
        private void StopServer()
        {
            Running = false;
            if (server != null)
                server.StopServer();
        }

        /// <summary>
        /// Close raises the Closing event, which Form_Closing cancels after hiding the window. A
        /// normal server exit therefore hides the form rather than disposing it, and after an error
        /// or a cancellation nothing happens.
        /// </summary>
        private void serverWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                Close();
            }
        }

        private void serverWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// One animation run: size the controls for the active device, wait for the configuration,
        /// then redraw until stopped or restarted. Every step that touches controls goes through
        /// Invoke, because this runs off the UI thread.
        /// </summary>
        private void animationWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var worker = sender as System.ComponentModel.BackgroundWorker;
            worker.ReportProgress(1);

            // Cleared on every run, so a restart after a device switch begins without the previous
            // device's outlines.
            graphicElements.Clear();
            if (animationPanel.InvokeRequired)
            {
                animationPanel.Invoke(new Action(() => { setImage(); }));
            }
            else
            {
                setImage();
            }


            // The picture box takes the panel size that setImage has just computed.
            if (activePictureBox.InvokeRequired)
            {
                activePictureBox.Invoke(new Action(() => { activePictureBox.Size = animationPanel.Size; }));
            }
            else
            {
                activePictureBox.Size = animationPanel.Size;
            }


            // setInputsPanel shows only the active device's output panel and sizes it to the
            // animation panel's width.
            setInputsPanel(relaysPanels, animationPanel);
            lock (this)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() => { setWnidowSize(); }));
                }
                else
                {
                    setWnidowSize();
                }
            }
            // Frames are drawn straight into the picture box's own image, which appears on screen
            // when ProgressChanged calls Refresh.
            Bitmap image = (Bitmap)activePictureBox.Image;

            // StatusAnimation is built on the first run only. If configurationLoaded never becomes
            // true this loop keeps sleeping, and Running is not checked while it waits.
            if(StatusAnimation == null)
            {
                while (!configurationLoaded)
                {
                    Thread.Sleep(300);
                }
                StatusAnimation = new StatusAnimation(this, Device.Instance.status, 16);
            }


            // One Graphics serves the whole run; a restart creates a new one over the same image.
            Graphics graphic = System.Drawing.Graphics.FromImage(image);
            updateView(graphic);

            // After the first frame the loop draws, asks the UI thread to refresh and pauses 30
            // ms. Running turning false (StopServer) or _restart turning true (ResetDevice) ends
            // it.
            System.Threading.Thread.Sleep(100);
            while (Running && !_restart)
            {
                updateView(graphic);
                worker.ReportProgress(10);

                System.Threading.Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Scales the device picture to fit. Zoom is lowered so the width is at most 360 px, then
        /// to 450 / height if the height still passes 450 px, and finally 0.1 is subtracted. For a
        /// 600×400 image at zoom 1.0: 600 &gt; 360 gives 0.6, the 240 px height fits, and minus 0.1
        /// gives 0.5. The panel is then 300×200, animPanel 308×216 and the form 516 px high.
        /// </summary>
        private void setImage()
        {
            Bitmap image = Device.Instance.deviceImage;
            animationPanel.BackgroundImage = image;

            double zoom = Device.Instance.Zoom;

            if (image.Width * zoom > 360)
            {
                zoom = 360.0 / image.Width;
            }

            // widthFactor is taken from the height. For a 300×900 image at zoom 1.0 the width
            // fits, but 900 > 450 and 1.0 > 0.5, so zoom drops to 0.5 and then to 0.4, giving
            // 120×360.
            double widthFactor = 450.0 / image.Height;
            if ((image.Height * zoom > 450) && (zoom > widthFactor))
            {
                zoom = widthFactor;
            }
            zoom -= 0.1;
            animationPanel.Size = new System.Drawing.Size((int)(image.Width * zoom), (int)(image.Height * zoom));
            activePictureBox.Size = new System.Drawing.Size(animationPanel.Width, animationPanel.Height);
            animPanel.Size = new System.Drawing.Size(animationPanel.Width + 8, animationPanel.Height + 16);
            this.Height = animPanel.Height + 300;
        }

        /// <summary>
        /// Width is animPanel plus tabContolInputs plus 64. Height is the larger of animPanel + 200
        /// + 64 and 140, plus 80, capped at 920. With animPanel at 308×216: 216 + 200 + 64 = 480,
        /// which beats 140, so the height is 560.
        /// </summary>
        private void setWnidowSize()
        {
            panel.Height = 140;
            outputsPanel.Height = 200;
            this.Width = animPanel.Width + tabContolInputs.Width + 64;
            int max = animPanel.Height + outputsPanel.Height + 64;
            int second = panel.Height;
            this.Height = (max > second ? max : second) + 80;

            if (this.Height > 920)
                this.Height = 920;
        }

        /// <summary>
        /// ProgressChanged runs on the thread that started the worker, which is the UI thread here,
        /// so Refresh touches the control directly; an InvalidOperationException is logged instead
        /// of raised.
        /// </summary>
        private void animationWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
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
        /// Runs after DoWork has returned and IsBusy is false, so RunWorkerAsync can start the next
        /// run for the newly selected device.
        /// </summary>
        private void animationWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (_restart)
            {
                animationWorker.RunWorkerAsync();
                _restart = false;
            }
        }



        /// <summary>
        /// Clears the image to transparent, then draws every rectangle of every element as an
        /// ellipse outline with that element's Pen; elements whose Rectangles is null add nothing.
        /// The lock keeps two callers from drawing into the same Graphics at once.
        /// </summary>
        private void updateView(Graphics graphic)
        {
            try
            {
                lock (graphic)
                {
                    graphic.Clear(System.Drawing.Color.Transparent);
                    foreach (AnimationElement element in graphicElements.Values)
                    {
                        if(element.Rectangles!=null)
                            foreach (Rectangle r in element.Rectangles)
                            
                                graphic.DrawEllipse(element.Pen, r);
                            
                        
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Error("EmulatorForm.updateView() :" + ex.Message);
            }
            // The label belongs to the UI thread, so its text is set through the form's Invoke
            // when needed; StatusAnimation must already exist.
            if (statusLabel.InvokeRequired)
            {
                this.Invoke(new Action(() => { statusLabel.Text = StatusAnimation.getStateWithAlarm(); }));
            }
            else
            {
                statusLabel.Text = StatusAnimation.getStateWithAlarm();
            }
        }

        /// <summary>
        /// Makes check boxes that share a parent act like radio buttons: checking one unchecks its
        /// check-box siblings, while unchecking one changes nothing.
        /// </summary>
        private void ManageCheckGroupBox(CheckBox currentCheckBox)
        {
            if (currentCheckBox.Checked)
            {
                foreach (Control control in currentCheckBox.Parent.Controls)
                {
                    if (control is CheckBox && !currentCheckBox.Equals(control))
                    {
                        ((CheckBox)control).Checked = false;
                    }
                }
            }
        }

        # region methods for other forms to controll emulator

        /// <summary>
        /// Lets other forms re-push every input button's state into CoreCycle.
        /// </summary>
        internal void refreshInputs()
        {
            activateInputs(null, null);
        }

        /// <summary>
        /// Reads TestDirectory/CfgFileName when the file exists. Otherwise it only clears
        /// configurationLoaded and leaves any configuration loaded before in place.
        /// </summary>
        internal void loadCfg()
        {
            if (File.Exists(TestDirectory + "/" + CfgFileName))
            {
                loadCfg(File.ReadAllBytes(TestDirectory + "/" + CfgFileName));
            }
            else
            {
                configurationLoaded = false;
            }
        }
        /// <summary>
        /// A null array only clears CFGcompact and the safe and non-safe inputs and returns, which
        /// also switches setInputsValue to the modular layout. A non-null array is placed behind
        /// 500 zero bytes before being read as SMXTransfer_TYP. For example, file byte 0 sits at
        /// struct offset 500, and a 2000-byte file gives a 2500-byte buffer.
        /// </summary>
        public void loadCfg(byte[] cfg)
        {
            // The safe and non-safe inputs of a configuration loaded before give way.
            foreach (var loaded in new[] { safeInputs, nonSafeInputs })
                if (loaded != null && loaded.Count > 0)
                    loaded.Values.First().Parent.Dispose();
            // With the maps nulled, activateSafeInputs, setColor_tree and the enable helpers skip
            // these groups until a configuration builds them again.
            safeInputs = nonSafeInputs = null;
            safeInputs_tree = nonSafeInputs_tree = null;
            treeView_SafeInputs.Nodes.Clear();
            treeView_NonSafeInputs.Nodes.Clear();
            CoreCycle.CFGcompact = cfg;
            if (CoreCycle.CFGcompact != null)
            {
                byte[] cfgResized = new byte[CoreCycle.CFGcompact.Length + 500];
                CoreCycle.CFGcompact.CopyTo(cfgResized, 500);
                // Marshal.PtrToStructure reads from unmanaged memory, so the padded bytes go into
                // an HGlobal block that is freed right after the struct is read. The struct keeps
                // its own copy afterwards.
                IntPtr ptrToStruct = Marshal.AllocHGlobal(cfgResized.Length);
                Marshal.Copy(cfgResized, 0, ptrToStruct, cfgResized.Length);
                SMX = (SMXTransfer_TYP)Marshal.PtrToStructure(ptrToStruct, typeof(SMXTransfer_TYP));
                Marshal.FreeHGlobal(ptrToStruct);

                // Safe inputs get one button and one node per count in anzahl_input_bit, named
                // "FBusIn.1" upward.
                if (SMX.Config.sb.General_flags == 1)
                {
                    safeInputs = initializeSafeInputs(SMX.Config.sb.anzahl_input_bit, "FBusIn", tabSafeInputs);
                    safeInputs_tree = initializeSafeInputs_tree(SMX.Config.sb.anzahl_input_bit, "FBusIn", treeView_SafeInputs);
                }
                // Index 1962 of the padded buffer is file byte 1462. When it equals 1, the 32
                // non-safe inputs "FI.1" to "FI.32" are built.
                if (cfgResized[1962] == 1)
                {
                    nonSafeInputs = initializeSafeInputs(32, "FI", tabNonSafe);
                    nonSafeInputs_tree = initializeSafeInputs_tree(32, "FI", treeView_NonSafeInputs);
                }
                // Stores the unpadded bytes under the same name the parameterless loadCfg reads.
                TestHelper.storeCFG(CfgFileName, cfg);

                // New group nodes are expanded so their inputs show without a click.
                treeView_SafeInputs.ExpandAll();
                treeView_NonSafeInputs.ExpandAll();
            }
        }

        /// <summary>
        /// Unlike loadCfg, it leaves CFGcompact untouched, reads the bytes without padding, and
        /// neither disposes earlier safe-input panels nor clears the trees, so new groups join any
        /// existing ones.
        /// </summary>
        public void loadCfgModular1(byte[] cfg)
        {
            CoreCycle.CFGmodular1 = cfg;
            if (CoreCycle.CFGmodular1 != null)
            {
                byte[] cfgResized = new byte[CoreCycle.CFGmodular1.Length];
                CoreCycle.CFGmodular1.CopyTo(cfgResized, 0);
                IntPtr ptrToStruct = Marshal.AllocHGlobal(cfgResized.Length);
                Marshal.Copy(cfgResized, 0, ptrToStruct, cfgResized.Length);
                SMXmodular1 = (SMX_PARAM1_TYPNoHeader)Marshal.PtrToStructure(ptrToStruct, typeof(SMX_PARAM1_TYPNoHeader));
                Marshal.FreeHGlobal(ptrToStruct);

                if (SMXmodular1.sb.General_flags == 1)
                {
                    // The safe-input count is the single byte at index 13814, so it lies between 0
                    // and 255; a shorter array throws IndexOutOfRangeException.
                    safeInputs = initializeSafeInputs(cfgResized[13814], "FBusIn", tabSafeInputs);
                    safeInputs_tree = initializeSafeInputs_tree(cfgResized[13814], "FBusIn", treeView_SafeInputs);
                }
                // Byte 14194 equal to 1 adds the 32 "FI" inputs, as file byte 1462 does for the
                // compact layout.
                if (cfgResized[14194] == 1)
                {
                    nonSafeInputs = initializeSafeInputs(32, "FI", tabNonSafe);
                    nonSafeInputs_tree = initializeSafeInputs_tree(32, "FI", treeView_NonSafeInputs);
                }
                TestHelper.storeCFG(CfgModular1FileName, cfg);

                treeView_SafeInputs.ExpandAll();
                treeView_NonSafeInputs.ExpandAll();
            }
        }

        /// <summary>
        /// Only parses and stores the second modular block; it adds no controls.
        /// </summary>
        public void loadCfgModular2(byte[] cfg)
        {
            CoreCycle.CFGmodular2 = cfg;
            if (CoreCycle.CFGmodular2 != null)
            {
                byte[] cfgResized = new byte[CoreCycle.CFGmodular2.Length];
                CoreCycle.CFGmodular2.CopyTo(cfgResized, 0);
                IntPtr ptrToStruct = Marshal.AllocHGlobal(cfgResized.Length);
                Marshal.Copy(cfgResized, 0, ptrToStruct, cfgResized.Length);
                SMXmodular2 = (SMX_PARAM2_TYP)Marshal.PtrToStructure(ptrToStruct, typeof(SMX_PARAM2_TYP));
                Marshal.FreeHGlobal(ptrToStruct);
                TestHelper.storeCFG(CfgModular2FileName, cfg);
            }
        }
        #endregion
        #region methods for creating and handling controlls components
        /// <summary>
        /// Resets both function helpers that the constructor created with this form.
        /// </summary>
        private void ResetFunction(object sender, EventArgs e)
        {
            Functions.ResetFunction();
            FunctionsM.ResetFunction();
        }

        /// <summary>
        /// Writes every safe and non-safe button's state into the buffer: "FBusIn.n" names go
        /// through the "FBus" branch of setInputsValue and "FI.n" names through the "FI" branch. A
        /// group that was never built is skipped.
        /// </summary>
        private void activateSafeInputs(object sender, EventArgs e)
        {
            if (safeInputs != null)
            {
                foreach (string inputName in safeInputs.Keys)
                {
                    bool current = safeInputs[inputName].Checked;
                    setInputsValue(inputName, current);
                }
            }
            if (nonSafeInputs != null)
            {
                foreach (string inputName in nonSafeInputs.Keys)
                {
                    bool current = nonSafeInputs[inputName].Checked;
                    setInputsValue(inputName, current);
                }
            }
        }

        /// <summary>
        /// Tree counterpart used by both group setters, so changing one non-safe node re-pushes the
        /// safe nodes too.
        /// </summary>
        private void activateSafeInputs_tree(object sender, EventArgs e)
        {
            if (safeInputs_tree != null)
            {
                foreach (string inputName in safeInputs_tree.Keys)
                {
                    bool current = safeInputs_tree[inputName].Checked;
                    setInputsValue(inputName, current);
                }
            }
            if (nonSafeInputs_tree != null)
            {
                foreach (string inputName in nonSafeInputs_tree.Keys)
                {
                    bool current = nonSafeInputs_tree[inputName].Checked;
                    setInputsValue(inputName, current);
                }
            }
        }

        /// <summary>
        /// Writes every input name's button state into the buffer and rebuilds InputsToString; the
        /// arguments are not read. Each name adds "[Input n{" and then swaps its last character for
        /// "}],". Two names give ",[Input 1}],[Input 2}]", and no names give an empty string.
        /// </summary>
        private void activateInputs(object sender, EventArgs e)
        {
            string st = ",";
            int namer = 1;
            foreach (string inputName in inputs.Keys)
            {
                bool current = inputs[inputName].Checked;
                st += "[Input " + namer + "{";
                setInputsValue(inputName, current);
                namer++;
                st = st.Substring(0, st.Length - 1) + "}],";
            }
            InputsToString = st.Substring(0, st.Length - 1);
        }
        /// <summary>
        /// Same as activateInputs but reads the tree nodes. The two views are separate objects, so
        /// whichever of the two runs last sets the bits.
        /// </summary>
        private void activateInputs_TreeView(object sender, EventArgs e)
        {
            string st = ",";
            int namer = 1;
            foreach (string inputName in inputs_tree.Keys)
            {
                bool current = inputs_tree[inputName].Checked;
                st += "[Input " + namer + "{";
                setInputsValue(inputName, current);
                namer++;
                st = st.Substring(0, st.Length - 1) + "}],";
            }
            InputsToString = st.Substring(0, st.Length - 1);
        }

        /// <summary>
        /// Holds the text built by the last activateInputs or activateInputs_TreeView call.
        /// </summary>
        private string InputsToString
        {
            get;
            set;
        }
        /// <summary>
        /// Maps an input name to a byte index and a bit for CoreCycle. With CFGcompact set, a fixed
        /// table gives each 0-based "I" name and 1-based "E" name the same position, and "FI" and
        /// "FBus" names are computed. Without it, every family is computed from the number after
        /// the first dot. A name that matches nothing writes byte 0, bit 0.
        /// </summary>
        internal void setInputsValue(string name, bool value)
        {
            int deviceIndex = 0, devInputIndex = 0;
            if (CoreCycle.CFGcompact != null)
            {
                switch (name)
                {
                    // Example: "I1.03" and "E1.4" both land in byte 18, bit 3.
                    case "I0.00":
                    case "E0.1":
                        deviceIndex = 16;
                        devInputIndex = 0;
                        break;
                    case "I0.01":
                    case "E0.2":
                        deviceIndex = 16;
                        devInputIndex = 1;
                        break;
                    case "I0.02":
                    case "E0.3":
                        deviceIndex = 16;
                        devInputIndex = 2;
                        break;
                    case "I0.03":
                    case "E0.4":
                        deviceIndex = 16;
                        devInputIndex = 3;
                        break;
                    case "I0.04":
                    case "E0.5":
                        deviceIndex = 16;
                        devInputIndex = 4;
                        break;
                    case "I0.05":
                    case "E0.6":
                        deviceIndex = 16;
                        devInputIndex = 5;
                        break;
                    case "I0.06":
                    case "E0.7":
                        deviceIndex = 16;
                        devInputIndex = 6;
                        break;
                    case "I0.07":
                    case "E0.8":
                        deviceIndex = 16;
                        devInputIndex = 7;
                        break;
                    case "I0.08":
                    case "E0.9":
                        deviceIndex = 17;
                        devInputIndex = 0;
                        break;
                    case "I0.09":
                    case "E0.10":
                        deviceIndex = 17;
                        devInputIndex = 1;
                        break;
                    case "I0.10":
                    case "E0.11":
                        deviceIndex = 17;
                        devInputIndex = 2;
                        break;
                    case "I0.11":
                    case "E0.12":
                        deviceIndex = 17;
                        devInputIndex = 3;
                        break;
                    case "I0.12":
                    case "E0.13":
                        deviceIndex = 17;
                        devInputIndex = 4;
                        break;
                    case "I0.13":
                    case "E0.14":
                        deviceIndex = 17;
                        devInputIndex = 5;
                        break;
                    case "I1.00":
                    case "E1.1":
                        deviceIndex = 18;
                        devInputIndex = 0;
                        break;
                    case "I1.01":
                    case "E1.2":
                        deviceIndex = 18;
                        devInputIndex = 1;
                        break;
                    case "I1.02":
                    case "E1.3":
                        deviceIndex = 18;
                        devInputIndex = 2;
                        break;
                    case "I1.03":
                    case "E1.4":
                        deviceIndex = 18;
                        devInputIndex = 3;
                        break;
                    case "I1.04":
                    case "E1.5":
                        deviceIndex = 18;
                        devInputIndex = 4;
                        break;
                    case "I1.05":
                    case "E1.6":
                        deviceIndex = 18;
                        devInputIndex = 5;
                        break;
                    case "I1.06":
                    case "E1.7":
                        deviceIndex = 18;
                        devInputIndex = 6;
                        break;
                    case "I1.07":
                    case "E1.8":
                        deviceIndex = 18;
                        devInputIndex = 7;
                        break;
                    case "I1.08":
                    case "E1.9":
                        deviceIndex = 19;
                        devInputIndex = 0;
                        break;
                    case "I1.09":
                    case "E1.10":
                        deviceIndex = 19;
                        devInputIndex = 1;
                        break;
                    case "I1.10":
                    case "E1.11":
                        deviceIndex = 19;
                        devInputIndex = 2;
                        break;
                    case "I1.11":
                    case "E1.12":
                        deviceIndex = 19;
                        devInputIndex = 3;
                        break;
                    case "I2.00":
                    case "E2.1":
                        deviceIndex = 4;
                        devInputIndex = 0;
                        break;
                    case "I2.01":
                    case "E2.2":
                        deviceIndex = 4;
                        devInputIndex = 1;
                        break;
                    case "I2.02":
                    case "E2.3":
                        deviceIndex = 4;
                        devInputIndex = 2;
                        break;
                    case "I2.03":
                    case "E2.4":
                        deviceIndex = 4;
                        devInputIndex = 3;
                        break;
                    case "I2.04":
                    case "E2.5":
                        deviceIndex = 4;
                        devInputIndex = 4;
                        break;
                    case "I2.05":
                    case "E2.6":
                        deviceIndex = 4;
                        devInputIndex = 5;
                        break;
                    case "I2.06":
                    case "E2.7":
                        deviceIndex = 4;
                        devInputIndex = 6;
                        break;
                    case "I2.07":
                    case "E2.8":
                        deviceIndex = 4;
                        devInputIndex = 7;
                        break;
                    case "I2.08":
                    case "E2.9":
                        deviceIndex = 19;
                        devInputIndex = 4;
                        break;
                    case "I2.09":
                    case "E2.10":
                        deviceIndex = 19;
                        devInputIndex = 5;
                        break;
                    case "I2.10":
                    case "E2.11":
                        deviceIndex = 19;
                        devInputIndex = 6;
                        break;
                    case "I2.11":
                    case "E2.12":
                        deviceIndex = 19;
                        devInputIndex = 7;
                        break;
                    case "IQI1.00":
                    case "EAE1.1":
                        deviceIndex = 78;
                        devInputIndex = 0;
                        break;
                    case "IQI1.01":
                    case "EAE1.2":
                        deviceIndex = 78;
                        devInputIndex = 1;
                        break;
                    case "IQI1.02":
                    case "EAE1.3":
                        deviceIndex = 78;
                        devInputIndex = 2;
                        break;
                    case "IQI1.03":
                    case "EAE1.4":
                        deviceIndex = 78;
                        devInputIndex = 3;
                        break;
                    case "IQI1.04":
                    case "EAE1.5":
                        deviceIndex = 78;
                        devInputIndex = 4;
                        break;
                    case "IQI1.05":
                    case "EAE1.6":
                        deviceIndex = 78;
                        devInputIndex = 5;
                        break;
                    case "IQI1.06":
                    case "EAE1.7":
                        deviceIndex = 78;
                        devInputIndex = 6;
                        break;
                    case "IQI1.07":
                    case "EAE1.8":
                        deviceIndex = 78;
                        devInputIndex = 7;
                        break;
                    case "IQI1.08":
                    case "EAE1.9":
                        deviceIndex = 79;
                        devInputIndex = 0;
                        break;
                    case "IQI1.09":
                    case "EAE1.10":
                        deviceIndex = 79;
                        devInputIndex = 1;
                        break;
                    case "IQI2.00":
                    case "EAE2.1":
                        deviceIndex = 79;
                        devInputIndex = 2;
                        break;
                    case "IQI2.01":
                    case "EAE2.2":
                        deviceIndex = 79;
                        devInputIndex = 3;
                        break;
                    case "IQI2.02":
                    case "EAE2.3":
                        deviceIndex = 79;
                        devInputIndex = 4;
                        break;
                    case "IQI2.03":
                    case "EAE2.4":
                        deviceIndex = 79;
                        devInputIndex = 5;
                        break;
                    case "IQI2.04":
                    case "EAE2.5":
                        deviceIndex = 79;
                        devInputIndex = 6;
                        break;
                    case "IQI2.05":
                    case "EAE2.6":
                        deviceIndex = 79;
                        devInputIndex = 7;
                        break;
                    case "IQI2.06":
                    case "EAE2.7":
                        deviceIndex = 27;
                        devInputIndex = 0;
                        break;
                    case "IQI2.07":
                    case "EAE2.8":
                        deviceIndex = 27;
                        devInputIndex = 1;
                        break;
                    case "IQI2.08":
                    case "EAE2.9":
                        deviceIndex = 27;
                        devInputIndex = 2;
                        break;
                    case "IQI2.09":
                    case "EAE2.10":
                        deviceIndex = 27;
                        devInputIndex = 3;
                        break;
                    // Names outside the table fall back to byte 0, bit 0, unless the "FI" or
                    // "FBus" checks below replace them.
                    default:
                        deviceIndex = 0;
                        devInputIndex = 0;
                        break;

                }
                // 1-based: "FI.10" gives 9, so byte 87 + 1 = 88, bit 1. The number is the text
                // after the first dot, and Int16.Parse throws FormatException when it is not
                // numeric.
                if (name.StartsWith("FI"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 87 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // "FBusIn.17" gives 16, so byte 132 + 2 = 134, bit 0.
                if (name.StartsWith("FBus"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 -= 1;
                    deviceIndex = 132 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // CoreCycle receives the byte index, the bit 0 to 7 and the new state.
                CoreCycle.setInternalBuferValue(deviceIndex, devInputIndex, value);
            }
            else
            {
                // Modular layout: "E" names are 1-based, so "E0.10" gives 9, byte 80 + 1 = 81, bit
                // 1. E0 starts at byte 80, and E1 to E8 start at 88, 91, … 109. Each check tests
                // only the prefix, so a name such as "E10.1" also takes the "E1" branch.
                if (name.StartsWith("E0"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 80 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E1"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 88 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E2"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 91 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E3"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 94 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E4"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 97 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E5"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 100 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E6"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 103 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E7"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 106 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("E8"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 109 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // "EAE0" names are 1-based from byte 82. "EAE1" to "EAE8" add 3 instead of
                // subtracting 1, so "EAE1.5" gives 8, byte 89 + 1 = 90, bit 0.
                if (name.StartsWith("EAE0"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 82 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE1"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 89 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE2"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 92 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE3"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 95 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE4"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 98 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE5"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 101 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE6"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 104 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE7"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 107 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("EAE8"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 3;
                    deviceIndex = 110 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // "I" names are 0-based and share the E families' start bytes: "I1.10" gives byte
                // 88 + 1 = 89, bit 2, and "I0.08" gives byte 81, bit 0.
                if (name.StartsWith("I0"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 80 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I1"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 88 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I2"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 91 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I3"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 94 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I4"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 97 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I5"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 100 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I6"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 103 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I7"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 106 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("I8"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 109 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // "IQI0" is 0-based from byte 82. "IQI1" adds 4 and "IQI2" to "IQI8" add 6, so
                // "IQI1.05" gives 9, byte 90, bit 1, and "IQI2.02" gives 8, byte 93, bit 0.
                if (name.StartsWith("IQI0"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    deviceIndex = 82 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI1"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 4;
                    deviceIndex = 89 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI2"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 92 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI3"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 95 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI4"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 98 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI5"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 101 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI6"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 104 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI7"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 107 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("IQI8"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 += 6;
                    deviceIndex = 110 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // Modular "FI" names start at byte 172 and "FBus" names at byte 322, both 1-based:
                // "FI.1" is byte 172, bit 0.
                if (name.StartsWith("FI"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2--;
                    deviceIndex = 172 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                if (name.StartsWith("FBus"))
                {
                    int devInputIndex2 = Int16.Parse(name.Remove(0, name.IndexOf(".") + 1));
                    devInputIndex2 -= 1;
                    deviceIndex = 322 + (devInputIndex2 / 8);
                    devInputIndex = devInputIndex2 % 8;
                }
                // Modular positions are written through a separate CoreCycle method.
                CoreCycle.setInternalBuferValueModular(deviceIndex, devInputIndex, value);
            }
        }

        /// <summary>
        /// Packs the visibility of the Relays entries into a byte, first entry as bit 0: visible,
        /// hidden, visible gives 1 + 4 = 5. From the ninth entry on, i is 256 or more and (byte)i
        /// is 0, so only the first eight entries count.
        /// </summary>
        internal byte getRelayByte()
        {
            byte relayByte = 0;
            int i = 1;
            foreach (GreenDotAnimation relayAnim in Relays)
            {
                relayByte += (byte)(relayAnim.IsVisible ? i : 0);
                i *= 2;
            }

            return relayByte;
        }

        /// <summary>
        /// Output names in the order the outputs were created.
        /// </summary>
        internal ICollection<string> RelayNames
        {
            get { return relays.Keys; }
        }

        /// <summary>
        /// Drives an output from outside: it sets the output's button and node, and the input
        /// paired with it to the opposite state; unknown names are ignored. Setting a button's
        /// Checked raises its CheckedChanged handler, which rewrites the buffer bits as a side
        /// effect.
        /// </summary>
        internal void SetRelayValue(bool current, string name)
        {
            if (relays.ContainsKey(name))
            {
                CheckBox currentOut = relays[name];
                checkInput(currentOut, current);
                if (lookBackRelayInput.ContainsKey(currentOut))
                {
                    // Paired inputs are inverted: an output turned on turns its input off.
                    checkInput(lookBackRelayInput[currentOut], !current);
                }
            }
            if (relays_tree.ContainsKey(name))
            {
                TreeNode currentOut = relays_tree[name];
                checkInput_tree(currentOut, current);
                if (lookBackRelayInput_tree.ContainsKey(currentOut))
                {
                    checkInput_tree(lookBackRelayInput_tree[currentOut], !current);
                }
            }
        }

        #region Encoders

        /// <summary>
        /// Every encoder accessor below follows one pattern: the device index must be a key of
        /// Device._instances and the encoder index a key of that device's EncoderPanels. Otherwise
        /// getters return a fixed default (0 here) and setters do nothing.
        /// </summary>
        internal decimal getPositionStepsEncoder(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex)
                ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].getPositionStepsEncoder()
                : 0;
        }

        internal decimal getPositionSpeedEncoder(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex)
                ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].getPositionSpeedEncoder()
                : 0;
        }

        internal decimal getPositionAccelerationEncoder(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex)
                ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].getPositionAccelerationEncoder()
                : 0;
        }

        internal decimal getSpeedAccelerationEncoder(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex)
                ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].getSpeedAccelerationEncoder()
                : 0;
        }

        internal decimal getSpeedSpeedEncoder(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex)
                ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].getSpeedSpeedEncoder()
                : 0;
        }

        /// <summary>
        /// A missing encoder reads as an inactive tab.
        /// </summary>
        internal bool getActiveTabEncoder(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex)
                ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].getActiveTabEncoder()
                : false;
        }

        internal void setPositionStepsEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setPositionStepsEncoder(min, max, unit);
        }

        internal void setPositionSpeedEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setPositionSpeedEncoder(min, max, unit);
        }

        internal void setPositionAccelerationEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setPositionAccelerationEncoder(min, max, unit);
        }

        internal void setSpeedAccelerationEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setSpeedAccelerationEncoder(min, max, unit);
        }

        internal void setSpeedSpeedEncoder(int deviceIndex, int encoderIndex, int min, int max, string unit)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setSpeedSpeedEncoder(min, max, unit);
        }

        /// <summary>
        /// When no unit is given, "rps" is passed, both for the speed setter and the position
        /// setter below.
        /// </summary>
        internal void setCurrentSpeedEncoder(int deviceIndex, int encoderIndex, double speed, string unit = "rps")
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setCurrentSpeedEncoder(speed, unit);
        }

        internal void setCurrentPositionEncoder(int deviceIndex, int encoderIndex, double position, string unit = "rps")
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].setCurrentPositionEncoder(position, unit);
        }

        /// <summary>
        /// A missing encoder reads as factor 1, as getFactorSpeed does below.
        /// </summary>
        internal int getFactorPos(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorPos : 1;
        }

        internal void setFactorPos(int deviceIndex, int encoderIndex, int value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorPos = value;
        }

        internal int getFactorSpeed(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorSpeed : 1;
        }

        internal void setFactorSpeed(int deviceIndex, int encoderIndex, int value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].FactorSpeed = value;
        }

        /// <summary>
        /// A missing encoder reads as a sector length of 500.
        /// </summary>
        internal int getSectorLength(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].SectorLength : 500;
        }

        internal void setSectorLength(int deviceIndex, int encoderIndex, int value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].SectorLength = value;
        }

        /// <summary>
        /// A missing encoder reads as 0.0 here, and also for the position and relative position
        /// getters below.
        /// </summary>
        internal double getEncoderSpeed(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderSpeed : 0.0;
        }

        internal void setEncoderSpeed(int deviceIndex, int encoderIndex, double value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderSpeed = value;
        }

        internal double getEncoderPosition(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPosition : 0.0;
        }

        internal void setEncoderPosition(int deviceIndex, int encoderIndex, double value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPosition = value;
        }

        internal double getEncoderRelPosition(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderRelPosition : 0.0;
        }

        internal void setEncoderRelPosition(int deviceIndex, int encoderIndex, double value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderRelPosition = value;
        }

        /// <summary>
        /// A missing encoder reads as false, as getAlignChange does below.
        /// </summary>
        internal bool getEncoderPositionChange(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPositionChange : false;
        }

        internal void setEncoderPositionChange(int deviceIndex, int encoderIndex, bool value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].EncoderPositionChange = value;
        }

        internal bool getAlignChange(int deviceIndex, int encoderIndex)
        {
            return Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex) ? Device._instances[deviceIndex].EncoderPanels[encoderIndex].AlignChange : false;
        }

        internal void setAlignChange(int deviceIndex, int encoderIndex, bool value)
        {
            if (Device._instances.ContainsKey(deviceIndex) && Device._instances[deviceIndex].EncoderPanels.ContainsKey(encoderIndex))
                Device._instances[deviceIndex].EncoderPanels[encoderIndex].AlignChange = value;
        }

        #endregion

        /// <summary>
        /// index is 1-based, matching the "FBusIn.n" keys built by initializeSafeInputs; before a
        /// configuration builds the group nothing happens.
        /// </summary>
        internal void enableSafeInput(int index, bool enabled)
        {
            string name = "FBusIn." + index;
            if (safeInputs != null && safeInputs.ContainsKey(name))
            {
                CheckBox checkBox = safeInputs[name];
                enableInput(checkBox, enabled);
            }
        }

        /// <summary>
        /// Same as enableSafeInput for the "FI.n" keys of the non-safe group.
        /// </summary>
        internal void enableNonSafeInput(int index, bool enabled)
        {
            string name = "FI." + index;
            if (nonSafeInputs != null && nonSafeInputs.ContainsKey(name))
            {
                CheckBox checkBox = nonSafeInputs[name];
                enableInput(checkBox, enabled);
            }
        }

        /// <summary>
        /// Enabled is set on the button's thread. setColor(c) passes false, so the colour shows the
        /// checked state and a disabled button is not greyed here.
        /// </summary>
        internal void enableInput(CheckBox c, bool enabled)
        {
            if (c != null)
            {
                if (c.InvokeRequired)
                {
                    c.Invoke(new Action(() => { c.Enabled = enabled; }));
                }
                else
                {
                    c.Enabled = enabled;
                }
                setColor(c);
            }
        }

        
        /// <summary>
        /// Invoke blocks until the UI thread has set Checked, so the CheckedChanged handlers have
        /// already run before setColor colours the button.
        /// </summary>
        internal void checkInput(CheckBox c, bool checkedd)
        {
            if (c != null)
            {
                if (c.InvokeRequired)
                {
                    c.Invoke(new Action(() => { c.Checked = checkedd; }));
                }
                else
                {
                    c.Checked = checkedd;
                }
                setColor(c);
            }
        }
        private delegate void SimpleDelegate();
        /// <summary>
        /// The node is set through the form's Invoke in every case, and Invoke from the UI thread
        /// runs the delegate directly. All trees are then recoloured, not only this node.
        /// </summary>
        internal void checkInput_tree(TreeNode c, bool checkedd)
        {
            if (c != null)
            {
                SimpleDelegate d = delegate ()
                {
                    c.Checked = checkedd;
                };

                Invoke(d);
                setColor_tree();
            }
        }

        /// <summary>
        /// Expects safeInputs and safeInputs_tree to exist; before a configuration builds them, the
        /// ContainsKey calls throw NullReferenceException. After a node changes, the states of both
        /// groups are pushed on the UI thread.
        /// </summary>
        internal void SetSafeInputValue(bool current, string name)
        {
            if (safeInputs.ContainsKey(name))
            {
                CheckBox currentOut = safeInputs[name];
                checkInput(currentOut, current);
            }
            if (safeInputs_tree.ContainsKey(name))
            {
                checkInput_tree(safeInputs_tree[name], current);
                Invoke(new Action(() => { activateSafeInputs_tree(null, null); }));
            }
        }

        /// <summary>
        /// Same contract for the non-safe group; it reuses activateSafeInputs_tree, which covers
        /// both groups.
        /// </summary>
        internal void SetNonSafeInputValue(bool current, string name)
        {
            if (nonSafeInputs.ContainsKey(name))
            {
                CheckBox currentOut = nonSafeInputs[name];
                checkInput(currentOut, current);
            }
            if (nonSafeInputs_tree.ContainsKey(name))
            {
                checkInput_tree(nonSafeInputs_tree[name], current);
                Invoke(new Action(() => { activateSafeInputs_tree(null, null); }));
            }
        }

        /// <summary>
        /// Records the current process image as Base64 in the test definition under
        /// "checkProccessImage".
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string b64 = Convert.ToBase64String(CoreCycle.GetProcessImage());
            TestHelper.addStepDefinition("checkProccessImage", b64);
        }

        /// <summary>
        /// Switches the status to the SLAVE state first, then loads the pasted Base64 text as the
        /// process image; invalid Base64 throws FormatException.
        /// </summary>
        private void textToProcessImageButton_Click(object sender, EventArgs e)
        {
            StatusAnimation.changeState(OperatingState.SLAVE, null);
            byte[] processImage = Convert.FromBase64String(textToProcessImageTextBox.Text);
            CoreCycle.setProcessImage(processImage);
        }

        private void generateTestButton_Click(object sender, EventArgs e)
        {
            TestHelper.printDefinition();
            TestHelper.openTestFolder();
        }

        private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds both trees with inputs in creation order. Checked states are saved by
        /// dictionary position before the rebuild and restored by position after it. This works
        /// because the rebuild reads the same backup strings and adds names in the same order.
        /// Outputs are rebuilt first, so the new input buttons pair with the new output buttons.
        /// </summary>
        private void button_unsort_inputs_Click(object sender, EventArgs e)
        {
            sortStateInputs = 0;
            bool[] inputsTickers = new bool[inputs_tree.Count];
            bool[] outputsTickers = new bool[relays_tree.Count];



            treeView_Inputs.Nodes.Clear();
            treeView_Outputs.Nodes.Clear();
            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputsTickers[x] = inputs_tree.ElementAt(x).Value.Checked;
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                outputsTickers[x] = relays_tree.ElementAt(x).Value.Checked;
            }

            // The old tree views are detached and replaced by new ones, which get their handlers
            // and layout again below.
            splitContainer3.Panel2.Controls.Remove(treeView_Inputs);
            splitContainer4.Panel2.Controls.Remove(treeView_Outputs);



            treeView_Inputs = new TreeView();

            treeView_Outputs = new TreeView();
            // The stored pairs point at the old buttons; initializeInputs adds fresh pairs for the
            // new ones.
            lookBackRelayInput.Clear();
            lookBackRelayInput_tree.Clear();
            if (sortStateOutputs == 0)
            {
                relaysPanels = initializeOutputs(relays_bckp);
            }
            else
            {
                relaysPanels = initializeOutputs_alphabeticalSort(relays_bckp);
            }
            inputsPanels = initializeInputs(inputs_bckp);

            splitContainer3.Panel2.Controls.Add(treeView_Inputs);
            treeView_Inputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Inputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Inputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Inputs.Location = new System.Drawing.Point(0, 0);
            treeView_Inputs.Name = "treeView_Inputs";
            treeView_Inputs.Size = new System.Drawing.Size(287, 472);
            treeView_Inputs.TabIndex = 5;
            treeView_Inputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(treeViewInputs_AfterSelect);
            treeView_Inputs.MouseUp += new System.Windows.Forms.MouseEventHandler(treeView_Inputs_MouseUp);

            splitContainer4.Panel2.Controls.Add(treeView_Outputs);
            treeView_Outputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Outputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Outputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Outputs.Location = new System.Drawing.Point(0, 0);
            treeView_Outputs.Name = "treeView_Outputs";
            treeView_Outputs.Size = new System.Drawing.Size(287, 472);
            treeView_Outputs.TabIndex = 5;
            treeView_Outputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOutputs_AfterSelect);
            treeView_Outputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Outputs_MouseUp);

            // Restoring Checked on nodes does not touch the buffer; activateInputs_TreeView at the
            // end writes the restored states.
            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputs_tree.ElementAt(x).Value.Checked = inputsTickers[x];
                if (inputs_tree.ElementAt(x).Value.Checked)
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                relays_tree.ElementAt(x).Value.Checked = outputsTickers[x];
                if (relays_tree.ElementAt(x).Value.Checked)
                {
                    relays_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    relays_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }
            setColor_tree();
            activateInputs_TreeView(null, null);
            treeView_Outputs.ExpandAll();
            treeView_Inputs.ExpandAll();
        }

        /// <summary>
        /// Same rebuild as the unsort handler, but inputs are built flat, without device parent
        /// nodes, so treeView_Inputs.Sort can order all labels across devices.
        /// </summary>
        private void button_sort_inputs_Click(object sender, EventArgs e)
        {
            sortStateInputs = 1;
            bool[] inputsTickers = new bool[inputs_tree.Count];
            bool[] outputsTickers = new bool[relays_tree.Count];

            treeView_Inputs.Nodes.Clear();
            treeView_Outputs.Nodes.Clear();
            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputsTickers[x] = inputs_tree.ElementAt(x).Value.Checked;
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                outputsTickers[x] = relays_tree.ElementAt(x).Value.Checked;
            }

            splitContainer3.Panel2.Controls.Remove(treeView_Inputs);
            splitContainer4.Panel2.Controls.Remove(treeView_Outputs);



            treeView_Inputs = new TreeView();

            treeView_Outputs = new TreeView();
            lookBackRelayInput.Clear();
            lookBackRelayInput_tree.Clear();
            if (sortStateOutputs == 0)
            {
                relaysPanels = initializeOutputs(relays_bckp);
            }
            else
            {
                relaysPanels = initializeOutputs_alphabeticalSort(relays_bckp);
            }
            inputsPanels = initializeInputs_alphabeticalSort(inputs_bckp);

            splitContainer3.Panel2.Controls.Add(treeView_Inputs);
            treeView_Inputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Inputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Inputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Inputs.Location = new System.Drawing.Point(0, 0);
            treeView_Inputs.Name = "treeView_Inputs";
            treeView_Inputs.Size = new System.Drawing.Size(287, 472);
            treeView_Inputs.TabIndex = 5;
            treeView_Inputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(treeViewInputs_AfterSelect);
            treeView_Inputs.MouseUp += new System.Windows.Forms.MouseEventHandler(treeView_Inputs_MouseUp);

            splitContainer4.Panel2.Controls.Add(treeView_Outputs);
            treeView_Outputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Outputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Outputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Outputs.Location = new System.Drawing.Point(0, 0);
            treeView_Outputs.Name = "treeView_Outputs";
            treeView_Outputs.Size = new System.Drawing.Size(287, 472);
            treeView_Outputs.TabIndex = 5;
            treeView_Outputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOutputs_AfterSelect);
            treeView_Outputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Outputs_MouseUp);

            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputs_tree.ElementAt(x).Value.Checked = inputsTickers[x];
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                relays_tree.ElementAt(x).Value.Checked = outputsTickers[x];
                if (relays_tree.ElementAt(x).Value.Checked)
                {
                    relays_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    relays_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }
            // Sort orders the flat input nodes by their Text.
            treeView_Inputs.Sort();
            setColor_tree();
            activateInputs_TreeView(null, null);
            treeView_Outputs.ExpandAll();
            treeView_Inputs.ExpandAll();
        }

        /// <summary>
        /// Rebuilds outputs in creation order and inputs in the order stored in sortStateInputs,
        /// restoring checked states by position as the input handlers do.
        /// </summary>
        private void button_unsort_outputs_Click(object sender, EventArgs e)
        {
            sortStateOutputs = 0;
            bool[] inputsTickers = new bool[inputs_tree.Count];
            bool[] outputsTickers = new bool[relays_tree.Count];



            treeView_Outputs.Nodes.Clear();
            treeView_Outputs.Nodes.Clear();
            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputsTickers[x] = inputs_tree.ElementAt(x).Value.Checked;
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                outputsTickers[x] = relays_tree.ElementAt(x).Value.Checked;
            }

            splitContainer3.Panel2.Controls.Remove(treeView_Inputs);
            splitContainer4.Panel2.Controls.Remove(treeView_Outputs);



            treeView_Inputs = new TreeView();

            treeView_Outputs = new TreeView();
            lookBackRelayInput.Clear();
            lookBackRelayInput_tree.Clear();
            relaysPanels = initializeOutputs(relays_bckp);
            if (sortStateInputs == 0)
            {
                inputsPanels = initializeInputs(inputs_bckp);
            }
            else
            {
                inputsPanels = initializeInputs_alphabeticalSort(inputs_bckp);

            }

            splitContainer4.Panel2.Controls.Add(treeView_Outputs);
            treeView_Outputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Outputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Outputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Outputs.Location = new System.Drawing.Point(0, 0);
            treeView_Outputs.Name = "treeView_Outputs";
            treeView_Outputs.Size = new System.Drawing.Size(287, 472);
            treeView_Outputs.TabIndex = 5;
            treeView_Outputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOutputs_AfterSelect);
            treeView_Outputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Outputs_MouseUp);

            splitContainer3.Panel2.Controls.Add(treeView_Inputs);
            treeView_Inputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Inputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Inputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Inputs.Location = new System.Drawing.Point(0, 0);
            treeView_Inputs.Name = "treeView_Inputs";
            treeView_Inputs.Size = new System.Drawing.Size(287, 472);
            treeView_Inputs.TabIndex = 5;
            treeView_Inputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInputs_AfterSelect);
            treeView_Inputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Inputs_MouseUp);

            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputs_tree.ElementAt(x).Value.Checked = inputsTickers[x];
                if (inputs_tree.ElementAt(x).Value.Checked)
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                relays_tree.ElementAt(x).Value.Checked = outputsTickers[x];
            }
            setColor_tree();
            activateInputs_TreeView(null, null);
            treeView_Outputs.ExpandAll();
            treeView_Inputs.ExpandAll();
        }

        /// <summary>
        /// Rebuilds outputs flat and sorts them by label; inputs keep the order stored in
        /// sortStateInputs.
        /// </summary>
        private void button_sort_outputs_Click(object sender, EventArgs e)
        {
            bool[] inputsTickers = new bool[inputs_tree.Count];
            bool[] outputsTickers = new bool[relays_tree.Count];
            sortStateOutputs = 1;


            treeView_Inputs.Nodes.Clear();
            treeView_Outputs.Nodes.Clear();
            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputsTickers[x] = inputs_tree.ElementAt(x).Value.Checked;
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                outputsTickers[x] = relays_tree.ElementAt(x).Value.Checked;
            }

            splitContainer3.Panel2.Controls.Remove(treeView_Inputs);
            splitContainer4.Panel2.Controls.Remove(treeView_Outputs);



            treeView_Inputs = new TreeView();

            treeView_Outputs = new TreeView();
            lookBackRelayInput.Clear();
            lookBackRelayInput_tree.Clear();
            relaysPanels = initializeOutputs_alphabeticalSort(relays_bckp);
            if (sortStateInputs == 0)
            {
                inputsPanels = initializeInputs(inputs_bckp);
            }
            else
            {
                inputsPanels = initializeInputs_alphabeticalSort(inputs_bckp);

            }

            splitContainer4.Panel2.Controls.Add(treeView_Outputs);
            treeView_Outputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Outputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Outputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Outputs.Location = new System.Drawing.Point(0, 0);
            treeView_Outputs.Name = "treeView_Outputs";
            treeView_Outputs.Size = new System.Drawing.Size(287, 472);
            treeView_Outputs.TabIndex = 5;
            treeView_Outputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOutputs_AfterSelect);
            treeView_Outputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Outputs_MouseUp);

            splitContainer3.Panel2.Controls.Add(treeView_Inputs);
            treeView_Inputs.BackColor = System.Drawing.SystemColors.Window;
            treeView_Inputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            treeView_Inputs.Dock = System.Windows.Forms.DockStyle.Fill;
            treeView_Inputs.Location = new System.Drawing.Point(0, 0);
            treeView_Inputs.Name = "treeView_Inputs";
            treeView_Inputs.Size = new System.Drawing.Size(287, 472);
            treeView_Inputs.TabIndex = 5;
            treeView_Inputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInputs_AfterSelect);
            treeView_Inputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Inputs_MouseUp);

            for (int x = 0; x < inputs_tree.Count; x++)
            {
                inputs_tree.ElementAt(x).Value.Checked = inputsTickers[x];
                if (inputs_tree.ElementAt(x).Value.Checked)
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    inputs_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }
            for (int x = 0; x < relays_tree.Count; x++)
            {
                relays_tree.ElementAt(x).Value.Checked = outputsTickers[x];
                if (relays_tree.ElementAt(x).Value.Checked)
                {
                    relays_tree.ElementAt(x).Value.ImageKey = "SigOn";
                }
                else
                {
                    relays_tree.ElementAt(x).Value.ImageKey = "SigOff";
                }
            }
            treeView_Outputs.Sort();
            setColor_tree();
            activateInputs_TreeView(null, null);
            treeView_Outputs.ExpandAll();
            treeView_Inputs.ExpandAll();
        }

        /// <summary>
        /// Sets the small 8.25 pt font on all four trees and enables only the other size button.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            treeView_Inputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            treeView_Outputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            treeView_SafeInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            treeView_NonSafeInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            button2.Enabled = false;
            button3.Enabled = true;
        }

        /// <summary>
        /// Sets a 14 pt font on all four trees and enables only the other size button.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            treeView_Inputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            treeView_Outputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            treeView_SafeInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            treeView_NonSafeInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            button2.Enabled = true;
            button3.Enabled = false;
        }

        private void splitContainer1_Panel1_Paint_1(object sender, PaintEventArgs e)
        {

        }

        #endregion

        #region methods for initializing components
        #region initializeInputs
        /// <summary>
        /// Builds one FlowLayoutPanel of buttons and one tree branch per device key. Entries are
        /// split on ';' and read as "label[name]" or "label[a,b]", and the names after the last '['
        /// become keys. Entries that share a label are merged first, so "S1[I0.00];S1[I0.01]" gives
        /// one node "S1[I0.00,I0.01]" carrying both names. A name added twice throws
        /// ArgumentException.
        /// </summary>
        internal Dictionary<string, Panel> initializeInputs(Dictionary<string, string> inputs)
        {
            Dictionary<string, Panel> panels = new Dictionary<string, Panel>();
            List<test> duplicateList = new List<test>();
            List<test> dublikati = new List<test>();

            this.inputs = new Dictionary<string, CheckBox>();
            this.inputs_tree = new Dictionary<string, TreeNode>();
            List<string>[] inputsList = new List<string>[8];
            foreach (string key in inputs.Keys)
            {
                int currentInputsCount = 1;
                duplicateList.Clear();
                dublikati.Clear();
                int inputsInRow = Device.Instance.InputButtonsInRow;
                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.AutoSize = true;
                TreeNode thisNode = new TreeNode();
                // The device node is looked up later as treeView_Inputs.Nodes[key], so the keys
                // must be "0", "1", … in iteration order, matching the nodes' positions.
                thisNode.Text = Device.devices[Convert.ToInt16(key)];
                thisNode.ImageKey = Device.devices[Convert.ToInt16(key)];
                treeView_Inputs.Nodes.Add(thisNode);
                 
                        foreach (string str in inputs[key].Split(';'))
                        {
                            string temp = null;
                            temp = str;
                            // First pass: temp becomes the text after the last '[' without ']',
                            // and temp2 the entry with "[temp]" removed. "S1[I0.00]" yields label
                            // "S1" and name "I0.00"; an entry without brackets yields two equal
                            // parts and is not listed.
                            temp = Regex.Replace(temp.Replace("]", ""), ".*\\[", "");
                            string temp2 = str.Replace("[" + temp + "]", "");
                           
                            test t = new test();
                            t.key = temp2;
                            t.value = temp;
                        if (t.key != t.value)
                        {
                            duplicateList.Add(t);
                        }
                        }
                        // Second pass: test is a class, so t is the same object duplicateList
                        // holds, and its value grows in place. With three "S1" entries a, b and c,
                        // the first entry collects "a,b,c" while i is 0, and only that first entry
                        // goes into dublikati.
                        for (int i = 0; i < duplicateList.Count; i++)
                        {
                            for (int j = 0; j < duplicateList.Count; j++)
                            {
                                if (i != j)
                                {
                                    if (duplicateList[i].key == duplicateList[j].key)
                                    {
                                        test t = duplicateList[i];
                                        t.value = t.value + "," + duplicateList[j].value;
                                        if (!dublikati.Exists(x => x.key == duplicateList[i].key))
                                        {
                                            dublikati.Add(duplicateList[i]);
                                        }
                                    }
                                }
                            }

                        }
                        foreach (string str in inputs[key].Split(';'))
                        {
                            if (!str.Equals(""))
                            {
                                string temp = str;
                                CheckBox checkBox = new CheckBox();
                                checkBox.Appearance = Appearance.Button;
                                checkBox.AutoEllipsis = true;
                                checkBox.Name = "checkBox" + (currentInputsCount);
                                // Width is 7 px per character plus 10, clamped to 68–160:
                                // "S1[I0.00]" has 9 characters and gets 73 px.
                                int checkboxWidth = temp.Length * 7 + 10;
                                checkboxWidth = checkboxWidth < 68 ? 68 : checkboxWidth > 160 ? 160 : checkboxWidth;
                                checkBox.Size = new System.Drawing.Size(checkboxWidth, 28);
                                checkBox.TabIndex = 8;
                                checkBox.TabStop = false;
                                checkBox.Text = temp;
                                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                                checkBox.CheckedChanged += new System.EventHandler(this.checkedChangeInput);
                                panel.Controls.Add(checkBox);
                                // Gold marks an unchecked button and green a checked one, as
                                // setColor applies later.
                                checkBox.BackColor = Color.Gold;

                                TreeNode thisNode2 = new TreeNode();
                                thisNode2.Text = temp;
                                thisNode2.BackColor = Color.Gold;
                            thisNode2.ImageKey = "SigOff";

                            // Entries without '[' get a button and a node object but register no
                            // name, so no input name reaches them.
                            if (temp.Contains("["))
                            {
                                temp = Regex.Replace(temp.Replace("]", ""), ".*\\[", "");
                                string lookBackName = str.Replace("[" + temp + "]", "");
                                if (dublikati.Exists(x => x.key == lookBackName))
                                {

                                    int index3 = dublikati.FindIndex(x => x.key == lookBackName);
                                    // The first entry of a merged label takes all of the label's
                                    // names and shows them in its node text; later entries with
                                    // that label are skipped.
                                    if (dublikati[index3].used)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        dublikati[index3].used = true;
                                        temp = dublikati[index3].value;
                                        thisNode2.Text = dublikati[index3].key + "[" + dublikati[index3].value + "]";
                                    }
                                }
                                // Each comma-separated name maps to the same button and node; the
                                // node is added under its device only once.
                                if (temp.Contains(","))
                                {
                                    foreach (string ss in temp.Split(','))
                                    {
                                        this.inputs.Add(ss, checkBox);
                                        inputs_tree.Add(ss, thisNode2);
                                        if (!treeView_Inputs.Nodes[Convert.ToInt16(key)].Nodes.Contains(thisNode2))
                                        {
                                            treeView_Inputs.Nodes[Convert.ToInt16(key)].Nodes.Add(thisNode2);
                                        }
                                    }
                                }
                                else
                                {
                                    // A single-name input counts as looped back when its label
                                    // appears anywhere in a relay's text. This is a substring
                                    // match, so "K1" also matches "K10". It only finds relays
                                    // built by an earlier initializeOutputs call. A looped input
                                    // is disabled, keyed by its input name, and paired with that relay
                                    // so SetRelayValue can drive it.
                                    if (relayIsLoopBack(lookBackName))
                                    {
                                        CheckBox relayBox = getRelayForInput(lookBackName);
                                        TreeNode relayBox2 = getRelayForInput_tree(lookBackName);
                                        checkBox.Enabled = false;
                                        // Each output button can hold only one pair, so a second
                                        // input whose label matches the same output makes Add
                                        // throw ArgumentException.
                                        lookBackRelayInput.Add(relayBox, checkBox);
                                        lookBackRelayInput_tree.Add(relayBox2, thisNode2);
                                        this.inputs.Add(temp, checkBox);
                                        inputs_tree.Add(temp, thisNode2);
                                        if (!treeView_Inputs.Nodes[Convert.ToInt16(key)].Nodes.Contains(thisNode2))
                                        {
                                            treeView_Inputs.Nodes[Convert.ToInt16(key)].Nodes.Add(thisNode2);
                                        }
                                    }
                                    else
                                    {
                                        this.inputs.Add(temp, checkBox);
                                        inputs_tree.Add(temp, thisNode2);
                                        if (!treeView_Inputs.Nodes[Convert.ToInt16(key)].Nodes.Contains(thisNode2))
                                        {
                                            treeView_Inputs.Nodes[Convert.ToInt16(key)].Nodes.Add(thisNode2);
                                        }
                                    }
                                }

                            }

                            currentInputsCount++;
                            }
                        }
                        // The device panel is 100 px narrower than the hosting panel, and its
                        // maximum is another 100 px narrower: with the hosting width of 524, that
                        // is 424 px and a 324 px maximum.
                        panel.Width = this.panel.Width - 100;
                        panel.MaximumSize = new System.Drawing.Size(panel.Width - 100, 2000);
                        panels.Add(key, panel);
                        this.panel.Controls.Add(panel);
                                         
            }
            return panels;
        }

        /// <summary>
        /// Same parsing and merging as initializeInputs, but leaf nodes are added at the top level
        /// with no device nodes, so treeView_Inputs.Sort can order labels across devices.
        /// </summary>
        internal Dictionary<string, Panel> initializeInputs_alphabeticalSort(Dictionary<string, string> inputs)
        {
            Dictionary<string, Panel> panels = new Dictionary<string, Panel>();
            List<test> duplicateList = new List<test>();
            List<test> dublikati = new List<test>();

            this.inputs = new Dictionary<string, CheckBox>();
            this.inputs_tree = new Dictionary<string, TreeNode>();
            foreach (string key in inputs.Keys)
            {
                int currentInputsCount = 1;
                duplicateList.Clear();
                dublikati.Clear();
                int inputsInRow = Device.Instance.InputButtonsInRow;
                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.AutoSize = true;
                
                        foreach (string str in inputs[key].Split(';'))
                        {
                            string temp = null;
                            temp = str;
                            temp = Regex.Replace(temp.Replace("]", ""), ".*\\[", "");
                            string temp2 = str.Replace("[" + temp + "]", "");

                            test t = new test();
                            t.key = temp2;
                            t.value = temp;
                        if (t.key != t.value)
                        {
                            duplicateList.Add(t);
                        }
                        }
                        for (int i = 0; i < duplicateList.Count; i++)
                        {
                            for (int j = 0; j < duplicateList.Count; j++)
                            {
                                if (i != j)
                                {
                                    if (duplicateList[i].key == duplicateList[j].key)
                                    {
                                        test t = duplicateList[i];
                                        t.value = t.value + "," + duplicateList[j].value;
                                        if (!dublikati.Exists(x => x.key == duplicateList[i].key))
                                        {
                                            dublikati.Add(duplicateList[i]);
                                        }
                                    }
                                }
                            }

                        }
                        foreach (string str in inputs[key].Split(';'))
                        {
                            if (!str.Equals(""))
                            {
                                string temp = str;
                                CheckBox checkBox = new CheckBox();
                                checkBox.Appearance = Appearance.Button;
                                checkBox.AutoEllipsis = true;
                                checkBox.Name = "checkBox" + (currentInputsCount);
                                int checkboxWidth = temp.Length * 7 + 10;
                                checkboxWidth = checkboxWidth < 68 ? 68 : checkboxWidth > 160 ? 160 : checkboxWidth;
                                checkBox.Size = new System.Drawing.Size(checkboxWidth, 28);
                                checkBox.TabIndex = 8;
                                checkBox.TabStop = false;
                                checkBox.Text = temp;
                                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                                checkBox.CheckedChanged += new System.EventHandler(this.checkedChangeInput);
                                panel.Controls.Add(checkBox);
                                checkBox.BackColor = Color.Gold;

                                TreeNode thisNode2 = new TreeNode();
                                thisNode2.Text = temp;
                                thisNode2.BackColor = Color.Gold;
                            thisNode2.ImageKey = "SigOff";

                            if (temp.Contains("["))
                            {
                                temp = Regex.Replace(temp.Replace("]", ""), ".*\\[", "");
                                string lookBackName = str.Replace("[" + temp + "]", "");
                                if (dublikati.Exists(x => x.key == lookBackName))
                                {

                                    int index3 = dublikati.FindIndex(x => x.key == lookBackName);
                                    if (dublikati[index3].used)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        dublikati[index3].used = true;
                                        temp = dublikati[index3].value;
                                        thisNode2.Text = dublikati[index3].key + "[" + dublikati[index3].value + "]";
                                    }
                                }
                                if (temp.Contains(","))
                                {
                                    foreach (string ss in temp.Split(','))
                                    {
                                        this.inputs.Add(ss, checkBox);
                                        inputs_tree.Add(ss, thisNode2);
                                        if (!treeView_Inputs.Nodes.Contains(thisNode2))
                                        {
                                            treeView_Inputs.Nodes.Add(thisNode2);
                                        }
                                    }
                                }
                                else
                                {
                                    if (relayIsLoopBack(lookBackName))
                                    {
                                        CheckBox relayBox = getRelayForInput(lookBackName);
                                        TreeNode relayBox2 = getRelayForInput_tree(lookBackName);
                                        checkBox.Enabled = false;
                                        lookBackRelayInput.Add(relayBox, checkBox);
                                        lookBackRelayInput_tree.Add(relayBox2, thisNode2);
                                        this.inputs.Add(temp, checkBox);
                                        inputs_tree.Add(temp, thisNode2);
                                        if (!treeView_Inputs.Nodes.Contains(thisNode2))
                                        {
                                            treeView_Inputs.Nodes.Add(thisNode2);
                                        }
                                    }
                                    else
                                    {
                                        this.inputs.Add(temp, checkBox);
                                        inputs_tree.Add(temp, thisNode2);
                                        if (!treeView_Inputs.Nodes.Contains(thisNode2))
                                        {
                                            treeView_Inputs.Nodes.Add(thisNode2);
                                        }
                                    }
                                }

                            }

                            currentInputsCount++;
                            }
                        }
                        panel.Width = this.panel.Width - 100;
                        panel.MaximumSize = new System.Drawing.Size(panel.Width - 100, 2000);
                        panels.Add(key, panel);
                        this.panel.Controls.Add(panel);
                    
            }
            return panels;
        }

        /// <summary>
        /// Returns the first output button whose text contains the name as a substring, or null;
        /// initializeInputs calls it only after relayIsLoopBack has found a match.
        /// </summary>
        private CheckBox getRelayForInput(string lookBackName)
        {
            foreach (CheckBox testRelay in relays.Values)
            {
                if (testRelay.Text.Contains(lookBackName))
                {
                    return testRelay;
                }
            }
            return null;
        }

        /// <summary>
        /// Tree counterpart. Output buttons and nodes carry the same text and are added in the same
        /// order, so both searches find the same output.
        /// </summary>
        private TreeNode getRelayForInput_tree(string lookBackName)
        {
            foreach (TreeNode testRelay in relays_tree.Values)
            {
                if (testRelay.Text.Contains(lookBackName))
                {
                    return testRelay;
                }
            }
            return null;
        }

        /// <summary>
        /// Substring test across all output buttons; with no outputs built yet it returns false.
        /// </summary>
        private bool relayIsLoopBack(string namee)
        {
            if (relays != null)
            {
                foreach (CheckBox testRelay in relays.Values)
                {
                    if (testRelay.Text.Contains(namee))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same substring test over the output nodes; it returns false before outputs are built.
        /// </summary>
        private bool relayIsLoopBack_tree(string namee)
        {
            if (relays_tree != null)
            {
                foreach (TreeNode testRelay in relays_tree.Values)
                {
                    if (testRelay.Text.Contains(namee))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Builds count buttons "namePart.1" to "namePart.count", 74 px wide, in a scrolling panel
        /// on the page, and returns them keyed by that text. With count 0 the empty panel is still
        /// added.
        /// </summary>
        internal Dictionary<string, CheckBox> initializeSafeInputs(int count, string namePart, TabPage page)
        {
            Dictionary<string, CheckBox> checkBoxes = new Dictionary<string, CheckBox>();
            int currentInputsCount = 1;
            int inputsInRow = Device.Instance.InputButtonsInRow;
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.AutoSize = true;
            for (int i = 1; i <= count; i++)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Appearance = Appearance.Button;
                checkBox.AutoEllipsis = true;
                checkBox.Name = "checkBox" + (currentInputsCount);
                string text = namePart + "." + i;
                int checkboxWidth = 74;
                checkBox.Size = new System.Drawing.Size(checkboxWidth, 28);
                checkBox.TabIndex = 8;
                checkBox.TabStop = false;
                checkBox.Text = text;
                checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                checkBox.CheckedChanged += new System.EventHandler(this.safeCheckedChange);
                checkBox.Enabled = true;
                panel.Controls.Add(checkBox);
                // Passing true greys a disabled button; no other call asks for grey.
                setColor(checkBox, true);
                checkBoxes.Add(text, checkBox);
                currentInputsCount++;
            }
            panel.Width = page.Width;
            panel.MaximumSize = new System.Drawing.Size(page.Width, 540);
            panel.AutoScroll = true;
            page.Controls.Add(panel);
            return checkBoxes;
        }

        /// <summary>
        /// Adds a parent node titled with the first device name and count child nodes "namePart.1"
        /// upward beneath it. The children go under page.Nodes[0], so if the tree was not cleared
        /// first they join the earlier parent.
        /// </summary>
        internal Dictionary<string, TreeNode> initializeSafeInputs_tree(int count, string namePart, TreeView page)
        {
            Dictionary<string, CheckBox> checkBoxes = new Dictionary<string, CheckBox>();
            Dictionary<string, TreeNode> checkBoxes2 = new Dictionary<string, TreeNode>();
            int currentInputsCount = 1;
            int inputsInRow = Device.Instance.InputButtonsInRow;
            
                page.Nodes.Add(Device.devices[0]);
                for (int i = 1; i <= count; i++)
            {
                string text = namePart + "." + i;

                TreeNode thisNode = new TreeNode();
                thisNode.Text = text;
                checkBoxes2.Add(text, thisNode);
                setColor_tree();
                page.Nodes[0].Nodes.Add(thisNode);




                currentInputsCount++;
            }
            return checkBoxes2;
        }
        /// <summary>
        /// Shows the panel whose key is the active device id and hides the others, each change on
        /// the control's own thread. The parent is resized to the last matching panel's height;
        /// with no match nothing is resized.
        /// </summary>
        internal void setInputsPanel(Dictionary<string, Panel> panels, Panel byPanel)
        {
            int height = 120;
            Panel parent = null;
            foreach (string key in panels.Keys)
            {
                Panel p = panels[key];
                // The id is compared as text, so key "2" matches id 2, and the -1 from an unknown
                // device name matches no key.
                if (key.Equals(Device.ActiveDeviceID.ToString() ?? ""))
                {
                    if (p.InvokeRequired)
                    {
                        // Invoke blocks, so parent and height are set before the code below reads
                        // them.
                        p.Invoke(new Action(() => { parent = setPanelSize(p, out height, byPanel); }));
                    }
                    else
                    {
                        parent = setPanelSize(p, out height, byPanel);
                    }
                }
                else
                {
                    if (p.InvokeRequired)
                    {
                        p.Invoke(new Action(() => {p.Visible = false; }));
                    }
                    else
                    {
                        p.Visible = false;
                    }
                }
            }

            if (parent != null)
            {
                if (parent.InvokeRequired)
                {
                    parent.Invoke(new Action(() =>
                    {
                        parent.Height = height;
                        parent.ResumeLayout(false);
                    }));
                }
                else
                {
                    parent.Height = height;
                    parent.ResumeLayout(false);
                }
            }
        }

        /// <summary>
        /// Estimates rows from the total width of all buttons: ceil(count × (first button width +
        /// 6) / panel width). With five 68 px buttons in a 291 px panel, 370 / 291 rounds up to 2
        /// rows of 40 px, plus 10, giving 90, and the reported height is 106. Heights above 280 are
        /// capped with scrolling, while the reported height keeps the uncapped value. The caller
        /// must run it on the panel's thread.
        /// </summary>
        private Panel setPanelSize(Panel p, out int height, Panel byPanel)
        {
            p.Visible = true;
            p.Width = byPanel.Width - 10;
            int count = p.Controls.Count;
            // An empty panel is 1 px high and reports 1.
            if (p.Controls.Count == 0)
            {
                height = p.Height = 1;
            }
            else
            {
                int inputWidth = p.Controls[0].Width + 6;
                int inputHeight = p.Controls[0].Height + 12;
                p.Height = (((count * inputWidth) / p.Width) + ((count * inputWidth) % p.Width == 0 ? 0 : 1)) * inputHeight + 10;
                height = p.Height + 16;
            }
            if (p.Height > 280)
            {
                p.AutoScroll = true;
                p.Height = 280;
            }
            // The parent is cast to Panel, so a parent of another control type throws
            // InvalidCastException.
            return (Panel)p.Parent;
        }
        #region initializeOutputs
        /// <summary>
        /// Builds one panel and one tree branch of output buttons per device key. Only entries with
        /// '[' register names: "K1[Q0.00,Q0.01]" maps both names to one button and one node.
        /// deviceIdByOutput is keyed by the full entry text and needs DevicesIds to contain the
        /// device key.
        /// </summary>
        internal Dictionary<string, Panel> initializeOutputs(Dictionary<string, string> rels)
        {
            Dictionary<string, Panel> panels = new Dictionary<string, Panel>();

            relays = new Dictionary<string, CheckBox>();

            relays_tree = new Dictionary<string, TreeNode>();

            deviceIdByOutput = new Dictionary<string, int>();

            foreach (string key in rels.Keys)
            {
                int currentInputsCount = 1;
                int outputsInRow = 2;
                int minButtonLength = 68;
                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.AutoSize = true;
                TreeNode thisNode = new TreeNode();
                thisNode.Text = Device.devices[Convert.ToInt16(key)];
                thisNode.ImageKey = Device.devices[Convert.ToInt16(key)];
                treeView_Outputs.Nodes.Add(thisNode);
                // A null or empty string for a device still adds that device's node and an 8 px
                // panel.
                if (!string.IsNullOrEmpty(rels[key]))
                {
                    foreach (string str in rels[key].Split(';'))
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            string temp2;
                            string temp3 = null;
                            temp2 = str;
                            deviceIdByOutput[temp3 == null ? temp2 : temp3] = DevicesIds[key];
                            CheckBox checkBox = new CheckBox();
                            checkBox.AutoEllipsis = true;
                            checkBox.Appearance = Appearance.Button;
                            checkBox.Name = "checkBox" + (currentInputsCount);
                            // 8 px per character plus 10, clamped to 68–160.
                            int checkboxWidth = temp2.Length * 8 + 10;
                            checkboxWidth = checkboxWidth < minButtonLength ? minButtonLength : checkboxWidth > 160 ? 160 : checkboxWidth;
                            checkBox.Size = new System.Drawing.Size(checkboxWidth, 28);
                            checkBox.TabIndex = 8;
                            checkBox.TabStop = false;
                            checkBox.Text = temp2;
                            checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            checkBox.CheckedChanged += new System.EventHandler(this.checkedChangeRelay);
                            checkBox.Click += new System.EventHandler(this.relayClick);
                            panel.Controls.Add(checkBox);
                            checkBox.BackColor = Color.Gold;

                            TreeNode thisNode2 = new TreeNode();
                            thisNode2.Text = temp2;
                            thisNode2.BackColor = Color.Gold;
                            thisNode2.ImageKey = "input";
                            if (temp2.Contains("["))
                            {
                                temp2 = Regex.Replace(temp2.Replace("]", ""), ".*\\[", "");
                                if (temp2.Contains(","))
                                {
                                    foreach (string ss in temp2.Split(','))
                                    {
                                        relays.Add(ss, checkBox);
                                        relays_tree.Add(ss, thisNode2);
                                        if (!treeView_Outputs.Nodes[Convert.ToInt16(key)].Nodes.Contains(thisNode2))
                                        {
                                            treeView_Outputs.Nodes[Convert.ToInt16(key)].Nodes.Add(thisNode2);
                                        }
                                    }
                                }
                                else
                                {
                                    relays.Add(temp2, checkBox);
                                    relays_tree.Add(temp2, thisNode2);
                                    if (!treeView_Outputs.Nodes[Convert.ToInt16(key)].Nodes.Contains(thisNode2))
                                    {
                                        treeView_Outputs.Nodes[Convert.ToInt16(key)].Nodes.Add(thisNode2);
                                    }
                                }
                            }
                            currentInputsCount++;
                        }
                    }
                }
                // currentInputsCount starts at 1 and ends one above the number of outputs n. For n
                // = 2: 3 / 2 = 1 and 2 % 2 = 0, so one row, 36 + 8 = 44 px. For n = 3: 4 / 2 = 2
                // plus 1, three rows, 116 px. For n = 0: 8 px.
                panel.Height = (currentInputsCount / outputsInRow + ((currentInputsCount - 1) % outputsInRow == 0 ? 0 : 1)) * 36 + 8;
                panels.Add(key, panel);
                panel.MaximumSize = new System.Drawing.Size(320, 5000);
                outputsPanel.Controls.Add(panel);
            }
            return panels;
        }

        /// <summary>
        /// Same as initializeOutputs, but leaf nodes go at the top level without device nodes, so
        /// treeView_Outputs.Sort orders them across devices.
        /// </summary>
        internal Dictionary<string, Panel> initializeOutputs_alphabeticalSort(Dictionary<string, string> rels)
        {
            Dictionary<string, Panel> panels = new Dictionary<string, Panel>();

            relays = new Dictionary<string, CheckBox>();

            relays_tree = new Dictionary<string, TreeNode>();

            deviceIdByOutput = new Dictionary<string, int>();

            foreach (string key in rels.Keys)
            {
                int currentInputsCount = 1;
                int outputsInRow = 2;
                int minButtonLength = 68;
                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.AutoSize = true;
                if (!string.IsNullOrEmpty(rels[key]))
                {
                    foreach (string str in rels[key].Split(';'))
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            string temp2;
                            string temp3 = null;
                            temp2 = str;
                            deviceIdByOutput[temp3 == null ? temp2 : temp3] = DevicesIds[key];
                            CheckBox checkBox = new CheckBox();
                            checkBox.AutoEllipsis = true;
                            checkBox.Appearance = Appearance.Button;
                            checkBox.Name = "checkBox" + (currentInputsCount);
                            int checkboxWidth = temp2.Length * 8 + 10;
                            checkboxWidth = checkboxWidth < minButtonLength ? minButtonLength : checkboxWidth > 160 ? 160 : checkboxWidth;
                            checkBox.Size = new System.Drawing.Size(checkboxWidth, 28);
                            checkBox.TabIndex = 8;
                            checkBox.TabStop = false;
                            checkBox.Text = temp2;
                            checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            checkBox.CheckedChanged += new System.EventHandler(this.checkedChangeRelay);
                            checkBox.Click += new System.EventHandler(this.relayClick);
                            panel.Controls.Add(checkBox);
                            checkBox.BackColor = Color.Gold;

                            TreeNode thisNode2 = new TreeNode();
                            thisNode2.Text = temp2;
                            thisNode2.BackColor = Color.Gold;
                            thisNode2.ImageKey = "input";
                            if (temp2.Contains("["))
                            {
                                temp2 = Regex.Replace(temp2.Replace("]", ""), ".*\\[", "");
                                if (temp2.Contains(","))
                                {
                                    foreach (string ss in temp2.Split(','))
                                    {
                                        relays.Add(ss, checkBox);
                                        relays_tree.Add(ss, thisNode2);
                                        if (!treeView_Outputs.Nodes.Contains(thisNode2))
                                        {
                                            treeView_Outputs.Nodes.Add(thisNode2);
                                        }
                                    }
                                }
                                else
                                {
                                    relays.Add(temp2, checkBox);
                                    relays_tree.Add(temp2, thisNode2);
                                    if (!treeView_Outputs.Nodes.Contains(thisNode2))
                                    {
                                        treeView_Outputs.Nodes.Add(thisNode2);
                                    }
                                }
                            }
                            currentInputsCount++;
                        }
                    }
                }
                panel.Height = (currentInputsCount / outputsInRow + ((currentInputsCount - 1) % outputsInRow == 0 ? 0 : 1)) * 36 + 8;
                panels.Add(key, panel);
                panel.MaximumSize = new System.Drawing.Size(320, 5000);
                outputsPanel.Controls.Add(panel);
            }
            return panels;
        }

        /// <summary>
        /// With AutoCheck at its default, a CheckBox toggles itself before Click is raised. This
        /// second toggle makes a user click end in the state it started with, while CheckedChanged
        /// fires twice.
        /// </summary>
        private void relayClick(object sender, EventArgs e)
        {
            CheckBox current = (CheckBox)sender;
            current.Checked = !current.Checked;
        }
        #endregion
        /// <summary>
        /// A ToolTip that appears after 1 s, stays 5 s, waits 0.5 s between tips and shows even
        /// when the form is not active.
        /// </summary>
        private void addTooltip(CheckBox checkBox, string tooltip)
        {
            ToolTip t = new ToolTip();
            t.AutoPopDelay = 5000;
            t.InitialDelay = 1000;
            t.ReshowDelay = 500;
            t.ShowAlways = true;
            t.SetToolTip(checkBox, tooltip);
        }
        #endregion
        #region handling controls events;
        /// <summary>
        /// Recolours the clicked button and re-pushes every safe and non-safe button state.
        /// </summary>
        private void safeCheckedChange(Object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox current = (CheckBox)sender;
                setColor(current);
                activateSafeInputs(sender, e);
            }
        }

        /// <summary>
        /// Recolours the button, re-pushes every input state and records a "click" step with the
        /// button's text through TestHelper.
        /// </summary>
        private void checkedChangeInput(Object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox current = (CheckBox)sender;
                setColor(current);
                activateInputs(sender, e);
                TestHelper.addStepDefinition("click", ((CheckBox)sender).Text);
            }
        }

        /// <summary>
        /// Selecting a leaf node toggles it; device nodes, recognised by text equal to a device
        /// name, only get their picture back. Clearing SelectedNode lets the same node be selected,
        /// and toggled, again on the next click.
        /// </summary>
        private void treeViewInputs_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            bool isTopNode = false;
            TreeNode current = e.Node;
            for (int x = 0; x < Device.devices.Count; x++)
            {
                if (current.Text == Device.devices[x])
                {
                    isTopNode = true;
                    current.ImageKey = Device.devices[x];
                }
            }
            if (!isTopNode)
            {
                if (current.Checked)
                {
                    current.Checked = false;
                    current.ImageKey = "SigOff";
                }
                else
                {
                    current.Checked = true;
                    current.ImageKey = "SigOn";
                }
                    

                setColor_tree();
                activateInputs_TreeView(sender, e);
                treeView_Inputs.SelectedNode = null;
            }
        }

        /// <summary>
        /// Selecting an output node only sets its icon from its current state; outputs cannot be
        /// switched from the tree.
        /// </summary>
        private void treeViewOutputs_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            bool isTopNode = false;
            TreeNode current = e.Node;
            for (int x = 0; x < Device.devices.Count; x++)
            {
                if (current.Text == Device.devices[x])
                {
                    isTopNode = true;
                    current.ImageKey = Device.devices[x];
                }
            }
            if (!isTopNode)
            {
                if (current.Checked)
                {
                    current.ImageKey = "SigOff";
                }
                else
                {
                    current.ImageKey = "SigOn";
                }

                treeView_Outputs.SelectedNode = null;
            }
        }

        /// <summary>
        /// Wired to BeforeSelect: both branches set the blank "input" icon, and AfterSelect then
        /// replaces it when the selection goes ahead.
        /// </summary>
        private void treeViewOutputs_AfterSelect2(Object sender, TreeViewCancelEventArgs e)
        {
            bool isTopNode = false;
            TreeNode current = e.Node;
            for (int x = 0; x < Device.devices.Count; x++)
            {
                if (current.Text == Device.devices[x])
                {
                    isTopNode = true;
                    current.ImageKey = Device.devices[x];
                }
            }
            if (!isTopNode)
            {
                if (current.Checked)
                {
                    current.ImageKey = "input";
                }
                else
                {
                    current.ImageKey = "input";
                }


                
                treeView_Outputs.SelectedNode = null;
            }
        }

        /// <summary>
        /// Toggles the selected node, including the parent node, which is in no dictionary and
        /// changes no bit; then recolours and pushes both groups.
        /// </summary>
        private void treeView_SafeInputs_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            TreeNode current = e.Node;

            if (current.Checked)
            {
                current.Checked = false;
            }
            else
            {
                current.Checked = true;
            }
            setColor_tree();
            activateSafeInputs_tree(sender, e);
            treeView_SafeInputs.SelectedNode = null;
        }

        /// <summary>
        /// Same toggle for the non-safe tree; the push through activateSafeInputs_tree covers both
        /// groups.
        /// </summary>
        private void treeView_NonSafeInputs_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            TreeNode current = e.Node;

            if (current.Checked)
            {
                current.Checked = false;
            }
            else
            {
                current.Checked = true;
            }
            setColor_tree();
            activateSafeInputs_tree(sender, e);
            treeView_NonSafeInputs.SelectedNode = null;
        }

        private void treeView_Inputs_MouseUp(object sender, MouseEventArgs e)
        {

        }

        private void treeView_Outputs_MouseUp(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// A changed output can invert its paired input, so every input state is pushed from both
        /// views. A "checked" step is recorded only when the output turns on.
        /// </summary>
        private void checkedChangeRelay(Object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox current = (CheckBox)sender;

                setColor(current);
                setColor_tree();
                activateInputs(sender, e);
                activateInputs_TreeView(sender, e);
                if (((CheckBox)sender).Checked)
                {
                    TestHelper.addStepDefinition("checked", ((CheckBox)sender).Text);
                }
            }
        }

        /// <summary>
        /// Colours by checked state without greying disabled buttons.
        /// </summary>
        private void setColor(CheckBox sender)
        {
            setColor(sender, false);
        }

        /// <summary>
        /// Light grey with black text when greying is asked for and the button is disabled;
        /// otherwise green with white text when checked, and gold with black text when not.
        /// </summary>
        private void setColor(CheckBox sender, bool setGreyIfDisabled)
        {
            if (setGreyIfDisabled && !sender.Enabled)
            {
                sender.BackColor = Color.LightGray;
                sender.ForeColor = Color.Black;
            }
            else if (sender.Checked == true)
            {
                sender.BackColor = Color.Green;
                sender.ForeColor = Color.White;
            }
            else
            {
                sender.BackColor = Color.Gold;
                sender.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Recolours every node of all four trees from its Checked state; a node listed under
        /// several names is coloured once per name with the same result. Safe groups not yet built
        /// are skipped.
        /// </summary>
        private void setColor_tree()
        {
            foreach (string ss in inputs_tree.Keys)
            {

                if (inputs_tree[ss].Checked)
                {
                    inputs_tree[ss].BackColor = Color.Green;
                    inputs_tree[ss].ForeColor = Color.White;
                }
                else
                {
                    inputs_tree[ss].BackColor = Color.Gold;
                    inputs_tree[ss].ForeColor = Color.Black;
                }
            }

            foreach (string ss in relays_tree.Keys)
            {

                if (relays_tree[ss].Checked)
                {
                    relays_tree[ss].BackColor = Color.Green;
                    relays_tree[ss].ForeColor = Color.White;
                }
                else
                {
                    relays_tree[ss].BackColor = Color.Gold;
                    relays_tree[ss].ForeColor = Color.Black;
                }
            }

            if (safeInputs_tree != null)
            {
                foreach (string ss in safeInputs_tree.Keys)
                {

                    if (safeInputs_tree[ss].Checked)
                    {
                        safeInputs_tree[ss].BackColor = Color.Green;
                        safeInputs_tree[ss].ForeColor = Color.White;
                    }
                    else
                    {
                        safeInputs_tree[ss].BackColor = Color.Gold;
                        safeInputs_tree[ss].ForeColor = Color.Black;
                    }
                }
            }
            if (nonSafeInputs_tree != null)
            {
                foreach (string ss in nonSafeInputs_tree.Keys)
                {

                    if (nonSafeInputs_tree[ss].Checked)
                    {
                        nonSafeInputs_tree[ss].BackColor = Color.Green;
                        nonSafeInputs_tree[ss].ForeColor = Color.White;
                    }
                    else
                    {
                        nonSafeInputs_tree[ss].BackColor = Color.Gold;
                        nonSafeInputs_tree[ss].ForeColor = Color.Black;
                    }
                }
            }
        }

        /// <summary>
        /// Colours one node by Checked: green with white text, or gold with black text.
        /// </summary>
        private void setColor_tree(TreeNode sender, bool setGreyIfDisabled)
        {
            if (sender.Checked == true)
            {
                sender.BackColor = Color.Green;
                sender.ForeColor = Color.White;
            }
            else
            {
                sender.BackColor = Color.Gold;
                sender.ForeColor = Color.Black;
            }
        }


        #endregion
        #region background workers initializtion
        /// <summary>
        /// Attaching a handler twice would run it twice per event, so this runs once, from the
        /// constructor.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            serverWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.serverWorker_DoWork);
            serverWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.serverWorker_RunWorkerCompleted);
            serverWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.serverWorker_ProgressChanged);
            animationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.animationWorker_DoWork);
            animationWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.animationWorker_ProgressChanged);
            animationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.animationWorker_RunWorkerCompleted);
        }
        #endregion
        #region obtaining inputs/outputs values, manipulating CFG data
        /// <summary>
        /// One merge entry from initializeInputs: key is the label before the brackets, value the
        /// names, and used marks that the label already has its button. Being a class, the same
        /// object is shared by duplicateList and dublikati.
        /// </summary>
        private class test
        {
            public string key;
            public string value;
            public bool used;
        }
        #endregion

        /// <summary>
        /// Hides the window and cancels the close, so the form and both workers keep running;
        /// StopEmulator is what stops the core, server and frame loop. e may be null when the
        /// method is called directly.
        /// </summary>
        public void Form_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            if (e != null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Stops the core cycle, then the server, which also ends the frame loop through Running.
        /// It then resets encoder state and clears the device instances, after which the encoder
        /// getters return their defaults.
        /// </summary>
        public void StopEmulator()
        {
            if (CoreCycle != null)
                CoreCycle.stop();
            StopServer();
            EncoderPanel.reset();
            Device._instances.Clear();
        }

        internal System.Drawing.Size Drawsize()
        {
            return new System.Drawing.Size(_animationWidth, _animationHeight);
        }

        /// <summary>
        /// The track bar runs from 0 to 20, and half its value is added to 8.25 pt: a value of 20
        /// gives 18.25 pt on all four trees.
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            float drawSize = 0;
            if (trackBar1.Value > 0)
            {
                drawSize = trackBar1.Value / 2f;
            }
            else if (trackBar1.Value < 0)
            {
                drawSize = 0;
            }
            else if (trackBar1.Value == 0)
            {
                drawSize = 0;
            }
            treeView_Inputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F + drawSize);
            treeView_Outputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F + drawSize);
            treeView_SafeInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F + drawSize);
            treeView_NonSafeInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F + drawSize);
        }

        private void encodersPanel_Paint(object sender, PaintEventArgs e)
        {

        }

        private void encodersPanel_MouseDown(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Disposes the components container only when disposing is true; the base call disposes
        /// the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and wires their events. treeView_Outputs gets both
        /// BeforeSelect and AfterSelect handlers. Closing goes to Form_Closing and Shown starts the
        /// animation worker.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmulatorForm));
            this.labelInputs = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.animationPanel = new System.Windows.Forms.Panel();
            this.activePictureBox = new System.Windows.Forms.PictureBox();
            this.treeView_Inputs = new System.Windows.Forms.TreeView();
            this.serverWorker = new System.ComponentModel.BackgroundWorker();
            this.animationWorker = new System.ComponentModel.BackgroundWorker();
            this.buttonReset = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.flowLayoutPanel1 = new System.Windows.Forms.Panel();
            this.splitContainer6 = new System.Windows.Forms.SplitContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1_Inputs = new System.Windows.Forms.TabPage();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.button_unsort_inputs = new System.Windows.Forms.Button();
            this.button_sort_inputs = new System.Windows.Forms.Button();
            this.tabPage2_SafeInputs = new System.Windows.Forms.TabPage();
            this.treeView_SafeInputs = new System.Windows.Forms.TreeView();
            this.tabPage3_NonSafeInputs = new System.Windows.Forms.TabPage();
            this.treeView_NonSafeInputs = new System.Windows.Forms.TreeView();
            this.tabPage4_Axis = new System.Windows.Forms.TabPage();
            this.tabControl3 = new System.Windows.Forms.TabControl();
            this.Backup = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.animFlowLayoutPanel = new System.Windows.Forms.Panel();
            this.textToProcessImageTextBox = new System.Windows.Forms.TextBox();
            this.outputsPanel = new System.Windows.Forms.Panel();
            this.animPanel = new System.Windows.Forms.Panel();
            this.devicesComboBox = new System.Windows.Forms.ComboBox();
            this.tabContolInputs = new System.Windows.Forms.TabControl();
            this.tabSafeInputs = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.generateTestButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.statusLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tabNonSafe = new System.Windows.Forms.TabPage();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.button_unsort_outputs = new System.Windows.Forms.Button();
            this.button_sort_outputs = new System.Windows.Forms.Button();
            this.encodersPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.vScrollBar2 = new System.Windows.Forms.VScrollBar();
            this.treeView_Outputs = new System.Windows.Forms.TreeView();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.safeIbutton = new System.Windows.Forms.Button();
            this.nonSafeIButton = new System.Windows.Forms.Button();
            this.animationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.activePictureBox)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer6)).BeginInit();
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1_Inputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.tabPage2_SafeInputs.SuspendLayout();
            this.tabPage3_NonSafeInputs.SuspendLayout();
            this.tabPage4_Axis.SuspendLayout();
            this.Backup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.animFlowLayoutPanel.SuspendLayout();
            this.tabContolInputs.SuspendLayout();
            this.tabSafeInputs.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.encodersPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelInputs
            // 
            this.labelInputs.AutoSize = true;
            this.labelInputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelInputs.Location = new System.Drawing.Point(3, 3);
            this.labelInputs.Name = "labelInputs";
            this.labelInputs.Size = new System.Drawing.Size(52, 17);
            this.labelInputs.TabIndex = 3;
            this.labelInputs.Text = "Inputs";
            // 
            // panel
            // 
            this.panel.AutoScroll = true;
            this.panel.Location = new System.Drawing.Point(6, 73);
            this.panel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(524, 120);
            this.panel.TabIndex = 11;
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.LargeChange = 30;
            this.vScrollBar1.Location = new System.Drawing.Point(278, 0);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(21, 319);
            this.vScrollBar1.TabIndex = 7;
            // 
            // animationPanel
            // 
            this.animationPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.animationPanel.Controls.Add(this.activePictureBox);
            this.animationPanel.Location = new System.Drawing.Point(24, 251);
            this.animationPanel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.animationPanel.Name = "animationPanel";
            this.animationPanel.Size = new System.Drawing.Size(301, 406);
            this.animationPanel.TabIndex = 12;
            // 
            // activePictureBox
            // 
            this.activePictureBox.BackColor = System.Drawing.Color.Transparent;
            this.activePictureBox.Image = ((System.Drawing.Image)(resources.GetObject("activePictureBox.Image")));
            this.activePictureBox.Location = new System.Drawing.Point(-79, 39);
            this.activePictureBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.activePictureBox.Name = "activePictureBox";
            this.activePictureBox.Size = this.animationPanel.Size;
            this.activePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.activePictureBox.TabIndex = 0;
            this.activePictureBox.TabStop = false;
            this.activePictureBox.Visible = false;
            // 
            // treeView_Inputs
            // 
            this.treeView_Inputs.BackColor = System.Drawing.SystemColors.Window;
            this.treeView_Inputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeView_Inputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_Inputs.Location = new System.Drawing.Point(0, 0);
            this.treeView_Inputs.Name = "treeView_Inputs";
            this.treeView_Inputs.Size = new System.Drawing.Size(202, 355);
            this.treeView_Inputs.TabIndex = 5;
            this.treeView_Inputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewInputs_AfterSelect);
            this.treeView_Inputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_Inputs_MouseUp);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(165, 9);
            this.buttonReset.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(94, 25);
            this.buttonReset.TabIndex = 18;
            this.buttonReset.Text = "Function reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.ResetFunction);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(0, 0);
            this.splitter1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 471);
            this.splitter1.TabIndex = 29;
            this.splitter1.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AllowDrop = true;
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Controls.Add(this.splitContainer6);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.flowLayoutPanel1.Size = new System.Drawing.Size(412, 471);
            this.flowLayoutPanel1.TabIndex = 31;
            // 
            // splitContainer6
            // 
            this.splitContainer6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer6.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer6.Location = new System.Drawing.Point(0, 0);
            this.splitContainer6.Name = "splitContainer6";
            this.splitContainer6.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer6.Panel1.Controls.Add(this.splitContainer1);
            this.splitContainer6.Panel2.Controls.Add(this.buttonReset);
            this.splitContainer6.Panel2.Controls.Add(this.pictureBox2);
            this.splitContainer6.Panel2.Controls.Add(this.trackBar1);
            this.splitContainer6.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainer6.Panel2.Controls.Add(this.button3);
            this.splitContainer6.Panel2.Controls.Add(this.button2);
            this.splitContainer6.Size = new System.Drawing.Size(412, 471);
            this.splitContainer6.SplitterDistance = 424;
            this.splitContainer6.TabIndex = 7;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint_1);
            this.splitContainer1.Panel2.Controls.Add(this.tabControl2);
            this.splitContainer1.Size = new System.Drawing.Size(412, 424);
            this.splitContainer1.SplitterDistance = 216;
            this.splitContainer1.TabIndex = 6;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1_Inputs);
            this.tabControl1.Controls.Add(this.tabPage2_SafeInputs);
            this.tabControl1.Controls.Add(this.tabPage3_NonSafeInputs);
            this.tabControl1.Controls.Add(this.tabPage4_Axis);
            this.tabControl1.Controls.Add(this.Backup);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(216, 424);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1_Inputs
            // 
            this.tabPage1_Inputs.Controls.Add(this.splitContainer3);
            this.tabPage1_Inputs.Location = new System.Drawing.Point(4, 22);
            this.tabPage1_Inputs.Name = "tabPage1_Inputs";
            this.tabPage1_Inputs.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1_Inputs.Size = new System.Drawing.Size(208, 398);
            this.tabPage1_Inputs.TabIndex = 0;
            this.tabPage1_Inputs.Text = "Inputs";
            this.tabPage1_Inputs.UseVisualStyleBackColor = true;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.Location = new System.Drawing.Point(3, 3);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.button_unsort_inputs);
            this.splitContainer3.Panel1.Controls.Add(this.button_sort_inputs);
            this.splitContainer3.Panel2.Controls.Add(this.treeView_Inputs);
            this.splitContainer3.Size = new System.Drawing.Size(202, 392);
            this.splitContainer3.SplitterDistance = 33;
            this.splitContainer3.TabIndex = 8;
            // 
            // button_unsort_inputs
            // 
            this.button_unsort_inputs.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_unsort_inputs.BackgroundImage")));
            this.button_unsort_inputs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_unsort_inputs.Location = new System.Drawing.Point(3, 3);
            this.button_unsort_inputs.Name = "button_unsort_inputs";
            this.button_unsort_inputs.Size = new System.Drawing.Size(28, 28);
            this.button_unsort_inputs.TabIndex = 6;
            this.button_unsort_inputs.UseVisualStyleBackColor = true;
            this.button_unsort_inputs.Click += new System.EventHandler(this.button_unsort_inputs_Click);
            // 
            // button_sort_inputs
            // 
            this.button_sort_inputs.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_sort_inputs.BackgroundImage")));
            this.button_sort_inputs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_sort_inputs.Location = new System.Drawing.Point(37, 3);
            this.button_sort_inputs.Name = "button_sort_inputs";
            this.button_sort_inputs.Size = new System.Drawing.Size(28, 28);
            this.button_sort_inputs.TabIndex = 7;
            this.button_sort_inputs.UseVisualStyleBackColor = true;
            this.button_sort_inputs.Click += new System.EventHandler(this.button_sort_inputs_Click);
            // 
            // tabPage2_SafeInputs
            // 
            this.tabPage2_SafeInputs.Controls.Add(this.treeView_SafeInputs);
            this.tabPage2_SafeInputs.Location = new System.Drawing.Point(4, 22);
            this.tabPage2_SafeInputs.Name = "tabPage2_SafeInputs";
            this.tabPage2_SafeInputs.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2_SafeInputs.Size = new System.Drawing.Size(208, 398);
            this.tabPage2_SafeInputs.TabIndex = 1;
            this.tabPage2_SafeInputs.Text = "Safe inputs";
            this.tabPage2_SafeInputs.UseVisualStyleBackColor = true;
            // 
            // treeView_SafeInputs
            // 
            this.treeView_SafeInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_SafeInputs.Location = new System.Drawing.Point(3, 3);
            this.treeView_SafeInputs.Name = "treeView_SafeInputs";
            this.treeView_SafeInputs.Size = new System.Drawing.Size(202, 392);
            this.treeView_SafeInputs.TabIndex = 0;
            this.treeView_SafeInputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_SafeInputs_AfterSelect);
            // 
            // tabPage3_NonSafeInputs
            // 
            this.tabPage3_NonSafeInputs.Controls.Add(this.treeView_NonSafeInputs);
            this.tabPage3_NonSafeInputs.Location = new System.Drawing.Point(4, 22);
            this.tabPage3_NonSafeInputs.Name = "tabPage3_NonSafeInputs";
            this.tabPage3_NonSafeInputs.Size = new System.Drawing.Size(208, 398);
            this.tabPage3_NonSafeInputs.TabIndex = 2;
            this.tabPage3_NonSafeInputs.Text = "Non-Safe inputs";
            this.tabPage3_NonSafeInputs.UseVisualStyleBackColor = true;
            // 
            // treeView_NonSafeInputs
            // 
            this.treeView_NonSafeInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_NonSafeInputs.Location = new System.Drawing.Point(0, 0);
            this.treeView_NonSafeInputs.Name = "treeView_NonSafeInputs";
            this.treeView_NonSafeInputs.Size = new System.Drawing.Size(208, 398);
            this.treeView_NonSafeInputs.TabIndex = 0;
            this.treeView_NonSafeInputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_NonSafeInputs_AfterSelect);
            // 
            // tabPage4_Axis
            // 
            this.tabPage4_Axis.Controls.Add(this.tabControl3);
            this.tabPage4_Axis.Location = new System.Drawing.Point(4, 22);
            this.tabPage4_Axis.Name = "tabPage4_Axis";
            this.tabPage4_Axis.Size = new System.Drawing.Size(208, 398);
            this.tabPage4_Axis.TabIndex = 3;
            this.tabPage4_Axis.Text = "Axis";
            this.tabPage4_Axis.UseVisualStyleBackColor = true;
            // 
            // tabControl3
            // 
            this.tabControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl3.Location = new System.Drawing.Point(0, 0);
            this.tabControl3.Name = "tabControl3";
            this.tabControl3.SelectedIndex = 0;
            this.tabControl3.Size = new System.Drawing.Size(208, 398);
            this.tabControl3.TabIndex = 0;
            // 
            // Backup
            // 
            this.Backup.Controls.Add(this.splitContainer2);
            this.Backup.Location = new System.Drawing.Point(4, 22);
            this.Backup.Name = "Backup";
            this.Backup.Size = new System.Drawing.Size(208, 398);
            this.Backup.TabIndex = 4;
            this.Backup.Text = "Backup";
            this.Backup.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.animFlowLayoutPanel);
            this.splitContainer2.Panel2.Controls.Add(this.tabContolInputs);
            this.splitContainer2.Size = new System.Drawing.Size(208, 398);
            this.splitContainer2.SplitterDistance = 68;
            this.splitContainer2.TabIndex = 0;
            // 
            // animFlowLayoutPanel
            // 
            this.animFlowLayoutPanel.Controls.Add(this.textToProcessImageTextBox);
            this.animFlowLayoutPanel.Controls.Add(this.animationPanel);
            this.animFlowLayoutPanel.Controls.Add(this.outputsPanel);
            this.animFlowLayoutPanel.Controls.Add(this.animPanel);
            this.animFlowLayoutPanel.Controls.Add(this.devicesComboBox);
            this.animFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.animFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.animFlowLayoutPanel.Name = "animFlowLayoutPanel";
            this.animFlowLayoutPanel.Size = new System.Drawing.Size(68, 398);
            this.animFlowLayoutPanel.TabIndex = 3;
            // 
            // textToProcessImageTextBox
            // 
            this.textToProcessImageTextBox.Location = new System.Drawing.Point(7, 95);
            this.textToProcessImageTextBox.Name = "textToProcessImageTextBox";
            this.textToProcessImageTextBox.Size = new System.Drawing.Size(231, 20);
            this.textToProcessImageTextBox.TabIndex = 21;
            // 
            // outputsPanel
            // 
            this.outputsPanel.AutoScroll = true;
            this.outputsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.outputsPanel.Location = new System.Drawing.Point(0, 0);
            this.outputsPanel.Margin = new System.Windows.Forms.Padding(1);
            this.outputsPanel.Name = "outputsPanel";
            this.outputsPanel.Size = new System.Drawing.Size(68, 0);
            this.outputsPanel.TabIndex = 12;
            // 
            // animPanel
            // 
            this.animPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.animPanel.Location = new System.Drawing.Point(95, 174);
            this.animPanel.Name = "animPanel";
            this.animPanel.Size = new System.Drawing.Size(500, 447);
            this.animPanel.TabIndex = 0;
            // 
            // devicesComboBox
            // 
            this.devicesComboBox.BackColor = System.Drawing.SystemColors.HotTrack;
            this.devicesComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.devicesComboBox.FormattingEnabled = true;
            this.devicesComboBox.Location = new System.Drawing.Point(0, 0);
            this.devicesComboBox.Name = "devicesComboBox";
            this.devicesComboBox.Size = new System.Drawing.Size(68, 21);
            this.devicesComboBox.TabIndex = 1;
            // 
            // tabContolInputs
            // 
            this.tabContolInputs.Controls.Add(this.tabSafeInputs);
            this.tabContolInputs.Controls.Add(this.tabNonSafe);
            this.tabContolInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabContolInputs.Location = new System.Drawing.Point(0, 0);
            this.tabContolInputs.Name = "tabContolInputs";
            this.tabContolInputs.SelectedIndex = 0;
            this.tabContolInputs.Size = new System.Drawing.Size(136, 398);
            this.tabContolInputs.TabIndex = 4;
            // 
            // tabSafeInputs
            // 
            this.tabSafeInputs.Controls.Add(this.panel1);
            this.tabSafeInputs.Controls.Add(this.panel);
            this.tabSafeInputs.Controls.Add(this.panel2);
            this.tabSafeInputs.Location = new System.Drawing.Point(4, 22);
            this.tabSafeInputs.Name = "tabSafeInputs";
            this.tabSafeInputs.Padding = new System.Windows.Forms.Padding(3);
            this.tabSafeInputs.Size = new System.Drawing.Size(128, 372);
            this.tabSafeInputs.TabIndex = 0;
            this.tabSafeInputs.Text = "Safe inputs";
            this.tabSafeInputs.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.generateTestButton);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.labelInputs);
            this.panel1.Location = new System.Drawing.Point(26, 397);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(554, 28);
            this.panel1.TabIndex = 0;
            this.panel1.Visible = false;
            // 
            // generateTestButton
            // 
            this.generateTestButton.Location = new System.Drawing.Point(417, 3);
            this.generateTestButton.Name = "generateTestButton";
            this.generateTestButton.Size = new System.Drawing.Size(122, 23);
            this.generateTestButton.TabIndex = 5;
            this.generateTestButton.Text = "Generate test";
            this.generateTestButton.UseVisualStyleBackColor = true;
            this.generateTestButton.Click += new System.EventHandler(this.generateTestButton_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(167, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(244, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "Process image snapshot";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.splitter2);
            this.panel2.Controls.Add(this.statusLabel);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Location = new System.Drawing.Point(17, 253);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(500, 90);
            this.panel2.TabIndex = 4;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 87);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(500, 3);
            this.splitter2.TabIndex = 8;
            this.splitter2.TabStop = false;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusLabel.Location = new System.Drawing.Point(148, 9);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(17, 17);
            this.statusLabel.TabIndex = 7;
            this.statusLabel.Text = "0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label3.Location = new System.Drawing.Point(6, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 17);
            this.label3.TabIndex = 6;
            this.label3.Text = "Device State: ";
            // 
            // tabNonSafe
            // 
            this.tabNonSafe.Location = new System.Drawing.Point(4, 22);
            this.tabNonSafe.Name = "tabNonSafe";
            this.tabNonSafe.Padding = new System.Windows.Forms.Padding(3);
            this.tabNonSafe.Size = new System.Drawing.Size(128, 372);
            this.tabNonSafe.TabIndex = 1;
            this.tabNonSafe.Text = "Non-Safe inputs";
            this.tabNonSafe.UseVisualStyleBackColor = true;
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.Location = new System.Drawing.Point(0, 0);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(192, 424);
            this.tabControl2.TabIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.splitContainer4);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(184, 398);
            this.tabPage3.TabIndex = 0;
            this.tabPage3.Text = "Outputs";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // splitContainer4
            // 
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer4.Location = new System.Drawing.Point(3, 3);
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer4.Panel1.Controls.Add(this.button_unsort_outputs);
            this.splitContainer4.Panel1.Controls.Add(this.button_sort_outputs);
            this.splitContainer4.Panel2.Controls.Add(this.encodersPanel);
            this.splitContainer4.Panel2.Controls.Add(this.treeView_Outputs);
            this.splitContainer4.Size = new System.Drawing.Size(178, 392);
            this.splitContainer4.SplitterDistance = 34;
            this.splitContainer4.TabIndex = 0;
            // 
            // button_unsort_outputs
            // 
            this.button_unsort_outputs.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_unsort_outputs.BackgroundImage")));
            this.button_unsort_outputs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_unsort_outputs.Location = new System.Drawing.Point(4, 4);
            this.button_unsort_outputs.Name = "button_unsort_outputs";
            this.button_unsort_outputs.Size = new System.Drawing.Size(28, 28);
            this.button_unsort_outputs.TabIndex = 8;
            this.button_unsort_outputs.UseVisualStyleBackColor = true;
            this.button_unsort_outputs.Click += new System.EventHandler(this.button_unsort_outputs_Click);
            // 
            // button_sort_outputs
            // 
            this.button_sort_outputs.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_sort_outputs.BackgroundImage")));
            this.button_sort_outputs.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_sort_outputs.Location = new System.Drawing.Point(38, 4);
            this.button_sort_outputs.Name = "button_sort_outputs";
            this.button_sort_outputs.Size = new System.Drawing.Size(28, 28);
            this.button_sort_outputs.TabIndex = 9;
            this.button_sort_outputs.UseVisualStyleBackColor = true;
            this.button_sort_outputs.Click += new System.EventHandler(this.button_sort_outputs_Click);
            // 
            // encodersPanel
            // 
            this.encodersPanel.AutoScroll = true;
            this.encodersPanel.AutoScrollMargin = new System.Drawing.Size(0, 1000);
            this.encodersPanel.Controls.Add(this.vScrollBar2);
            this.encodersPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.encodersPanel.Location = new System.Drawing.Point(24, 151);
            this.encodersPanel.Name = "encodersPanel";
            this.encodersPanel.Size = new System.Drawing.Size(157, 191);
            this.encodersPanel.TabIndex = 19;
            this.encodersPanel.Visible = false;
            this.encodersPanel.WrapContents = false;
            this.encodersPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.encodersPanel_Paint);
            this.encodersPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.encodersPanel_MouseDown);
            // 
            // vScrollBar2
            // 
            this.vScrollBar2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vScrollBar2.Location = new System.Drawing.Point(0, 0);
            this.vScrollBar2.Name = "vScrollBar2";
            this.vScrollBar2.Size = new System.Drawing.Size(0, 0);
            this.vScrollBar2.TabIndex = 0;
            // 
            // treeView_Outputs
            // 
            this.treeView_Outputs.BackColor = System.Drawing.SystemColors.Window;
            this.treeView_Outputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeView_Outputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_Outputs.Location = new System.Drawing.Point(0, 0);
            this.treeView_Outputs.Name = "treeView_Outputs";
            this.treeView_Outputs.Size = new System.Drawing.Size(178, 354);
            this.treeView_Outputs.TabIndex = 6;
            this.treeView_Outputs.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewOutputs_AfterSelect2);
            this.treeView_Outputs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewOutputs_AfterSelect);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackgroundImage = Emulator.Properties.Resources.Vergrößern;
            this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox2.Location = new System.Drawing.Point(134, 9);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(23, 24);
            this.pictureBox2.TabIndex = 23;
            this.pictureBox2.TabStop = false;
            // 
            // trackBar1
            // 
            this.trackBar1.Location = new System.Drawing.Point(34, 9);
            this.trackBar1.Maximum = 20;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.RightToLeftLayout = true;
            this.trackBar1.Size = new System.Drawing.Size(104, 45);
            this.trackBar1.TabIndex = 21;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = Emulator.Properties.Resources.Verkleinern;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Location = new System.Drawing.Point(10, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(23, 24);
            this.pictureBox1.TabIndex = 22;
            this.pictureBox1.TabStop = false;
            // 
            // button3
            // 
            this.button3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button3.BackgroundImage")));
            this.button3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button3.Location = new System.Drawing.Point(557, 10);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(28, 23);
            this.button3.TabIndex = 20;
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Visible = false;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.BackgroundImage = Emulator.Properties.Resources.Verkleinern;
            this.button2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button2.Enabled = false;
            this.button2.Location = new System.Drawing.Point(522, 10);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(29, 23);
            this.button2.TabIndex = 19;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // safeIbutton
            // 
            this.safeIbutton.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.safeIbutton.Location = new System.Drawing.Point(16, 18);
            this.safeIbutton.Name = "safeIbutton";
            this.safeIbutton.Size = new System.Drawing.Size(75, 23);
            this.safeIbutton.TabIndex = 0;
            this.safeIbutton.Text = "Safe I1";
            this.safeIbutton.UseVisualStyleBackColor = true;
            // 
            // nonSafeIButton
            // 
            this.nonSafeIButton.Location = new System.Drawing.Point(16, 15);
            this.nonSafeIButton.Name = "nonSafeIButton";
            this.nonSafeIButton.Size = new System.Drawing.Size(100, 23);
            this.nonSafeIButton.TabIndex = 0;
            this.nonSafeIButton.Text = "Non-safe I1";
            this.nonSafeIButton.UseVisualStyleBackColor = true;
            // 
            // EmulatorForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(415, 471);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.splitter1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "EmulatorForm";
            this.Text = "PSC1 Simulator";
            this.TopMost = true;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.Shown += new System.EventHandler(this.EmulatorForm_Shown);
            this.animationPanel.ResumeLayout(false);
            this.animationPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.activePictureBox)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel2.ResumeLayout(false);
            this.splitContainer6.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer6)).EndInit();
            this.splitContainer6.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1_Inputs.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.tabPage2_SafeInputs.ResumeLayout(false);
            this.tabPage3_NonSafeInputs.ResumeLayout(false);
            this.tabPage4_Axis.ResumeLayout(false);
            this.Backup.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.animFlowLayoutPanel.ResumeLayout(false);
            this.animFlowLayoutPanel.PerformLayout();
            this.tabContolInputs.ResumeLayout(false);
            this.tabSafeInputs.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tabControl2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
            this.splitContainer4.ResumeLayout(false);
            this.encodersPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
