/*
 * Holds the form's control fields and the code that builds and lays out the per-device input and
 * output checkbox panels, along with shutdown and worker wiring. initializeInputs and
 * initializeOutputs parse semicolon-separated definitions into gold toggle buttons, one
 * FlowLayoutPanel per device, and setInputsPanel later shows only the active device's panel,
 * sizing it with setPanelSize. Every checkbox change recolours the button and sends all input
 * states again through activateInputs. Closing the window only hides it; StopEmulator stops
 * CoreCycle and the server and clears device state.
 */
using Emulator.Animations;
using Emulator.Components;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Emulator
{
    public partial class EmulatorForm : Form
    {
        #region members
        /// <summary>
        /// Created on the server worker thread in serverWorker_DoWork; StopServer skips it while it
        /// is null.
        /// </summary>
        private ServerCore server;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelInputs;
        private System.Windows.Forms.Panel panel;
        private Panel animationPanel;
        private PictureBox activePictureBox;
        private VScrollBar vScrollBar1;
        private BackgroundWorker serverWorker;
        private BackgroundWorker animationWorker;
        private Button buttonReset;
        private Splitter splitter1;
        private Panel flowLayoutPanel1;

        private Panel animFlowLayoutPanel;
        private Panel contPanel;
        private FlowLayoutPanel flowLayoutPanel2;
        private Panel panel1;

        private Panel animPanel;
        private ComboBox devicesComboBox;
        private Panel panel2;
        private Label label5;

        private Panel outputsPanel;

        private FlowLayoutPanel encodersPanel;

        private Label statusLabel;
        private Label label3;
        #endregion

        /// <summary>
        /// Hides the window and cancels the close, so the form and its workers stay alive; the
        /// Close in serverWorker_RunWorkerCompleted therefore only hides it. With a null argument
        /// the window is still hidden.
        /// </summary>
        public void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            if (e != null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Stops CoreCycle, then the server, which also clears Running and ends the animation loop;
        /// then resets the encoder panels and empties Device._instances, after which the encoder
        /// accessors return their defaults.
        /// </summary>
        public void StopEmulator()
        {
            if (CoreCycle != null)
            {
                CoreCycle.stop();
            }
            StopServer();
            EncoderPanel.reset();
            Device._instances.Clear();
        }

        /// <summary>
        /// Returns the two animation size fields as one Size.
        /// </summary>
        internal Size Drawsize()
        {
            return new Size(this._animationWidth, this._animationHeight);
        }

        /// <summary>
        /// For each device key, splits the definition on ';' and adds one gold toggle button per
        /// non-empty entry to a new FlowLayoutPanel inside panel. An entry "A+B[X]" shows "A" and
        /// is keyed "X"; an entry without '+' is keyed by its own text. A name that repeats, within
        /// one device or across devices, makes Dictionary.Add throw ArgumentException.
        /// </summary>
        internal Dictionary<string, Panel> initializeInputs(Dictionary<string, string> inputs)
        {
            Dictionary<string, Panel> res = new Dictionary<string, Panel>();
            this.inputs = new Dictionary<string, CheckBox>();
            foreach (string key in inputs.Keys)
            {

                int index = 1;
                int w = 68;
                int h = 28;
                FlowLayoutPanel fl = new FlowLayoutPanel();
                string[] aux = inputs[key].Split(';');
                foreach (string input in aux)
                {
                    if (!string.IsNullOrEmpty(input))
                    {
                        string inp;
                        string ext = null;
                        if (input.Contains("+"))
                        {
                            inp = input.Split('+')[0];
                            ext = input.Split('+')[1];
                        }
                        else
                        {
                            inp = input;
                        }
                        CheckBox tmp = new CheckBox();
                        tmp.Appearance = Appearance.Button;
                        tmp.Name = "checkBox" + index.ToString();


                        // Button width is 7 per character plus 10, kept between 68 and 160: 5
                        // characters give 45 and become 68, 25 characters give 185 and become 160.
                        int temSize = (inp.Length * 7) + 10;
                        temSize = temSize < w ? w : (temSize > 160 ? 160 : temSize);

                        tmp.Size = new Size(temSize, h);
                        tmp.TabIndex = 8;
                        tmp.TabStop = false;
                        tmp.Text = inp;
                        tmp.TextAlign = ContentAlignment.MiddleCenter;

                        tmp.CheckedChanged += new System.EventHandler(this.checkedChange);

                        fl.Controls.Add(tmp);

                        tmp.BackColor = System.Drawing.Color.Gold;


                        if (ext == null)
                        {
                            this.inputs.Add(inp, tmp);
                        }
                        else
                        {
                            // The key is the text after the last '[' with every ']' removed;
                            // without a '[', LastIndexOf returns -1, so the whole text after '+'
                            // is used.
                            int ind = ext.LastIndexOf('[') + 1;
                            string inpName = ext.Substring(ind).Replace("]", "");
                            this.inputs.Add(inpName, tmp);
                            addTooltip(tmp, ext);
                        }
                        index++;
                    }
                }
                fl.Width = this.panel.Width - 100;
                fl.MaximumSize = new Size(panel.Width - 100, 2000);
                res.Add(key, fl);
                this.panel.Controls.Add(fl);
            }
            // Caps the input area at 280 pixels high; content that does not fit is reached with
            // the panel's AutoScroll.
            this.panel.Height = this.panel.Height > 280 ? 280 : this.panel.Height;

            return res;
        }

        /// <summary>
        /// Shows and sizes the panel whose key equals the active device id as text, hides the
        /// others, and marshals each change to the UI thread. The visible panel's parent then gets
        /// the computed height. byPanel only supplies the width, so for inputs the width follows
        /// contPanel while the height is set on panel.
        /// </summary>
        internal void setInputsPanel(Dictionary<string, Panel> panels, Panel byPanel)
        {
            // If no key matches, par stays null and no parent height is changed.
            int height = 120;
            Panel par = null;
            foreach (string key in panels.Keys)
            {
                Panel aux = panels[key];
                if (key.Equals(Device.ActiveDeviceID.ToString() ?? ""))
                {
                    if (aux.InvokeRequired)
                    {
                        aux.Invoke((Action)(() =>
                        {
                            par = setPanelSize(aux, out height,byPanel);
                        }));
                    }
                    else
                    {
                        par = setPanelSize(aux, out height, byPanel);
                    }
                }
                else
                {
                    
                    if (aux.InvokeRequired)
                    {
                        aux.Invoke((Action)(() =>
                        {
                            aux.Visible = false; ;
                        }));
                    }
                    else
                    {
                        aux.Visible = false;
                    }
                }
                
            }
            if (par != null)
            {
                if (par.InvokeRequired)
                {
                    par.Invoke((Action)(() =>
                    {
                        par.Height = height;
                        par.ResumeLayout(false);

                    }));
                }
                else
                {
                    par.Height = height;
                    par.ResumeLayout(false);
                }
            }

        }

        /// <summary>
        /// Lays controls out in rows, taking every control to be the size of the first plus
        /// spacing: rows = ceiling(count*w / width), height = rows*h + 10, and the parent gets 16
        /// more. Example: 10 buttons of 68x28 in a 760-wide panel give w=74 and h=40; 740/760
        /// rounds up to 1 row, so height 50 and parent 66. An empty panel is 1 high, and heights
        /// over 280 are capped with scrolling.
        /// </summary>
        private Panel setPanelSize(Panel aux,out int height, Panel byPanel)
        {
            aux.Visible = true;
            aux.Width = byPanel.Width - 10;
            int total = aux.Controls.Count;
            if (aux.Controls.Count == 0)
            {
                aux.Height = height = 1;
            }
            else
            {
                int w = aux.Controls[0].Width + 6;
                int h = aux.Controls[0].Height + 12;
                aux.Height = ((total * w) / aux.Width + ((total * w) % aux.Width == 0 ? 0 : 1)) * h + 10;
                height = aux.Height + 16;
            }

            if (aux.Height > 280)
            {
                aux.AutoScroll = true;
                aux.Height = 280;
            }
            return (Panel)aux.Parent;
        }

        /// <summary>
        /// Builds output buttons like initializeInputs, with a few differences: it adds a Click
        /// handler, records each output's device id in deviceIdByOutput and skips an empty
        /// definition. It also keeps the first checkbox for a repeated name instead of throwing.
        /// Every device key that has outputs must be in DevicesIds, or a KeyNotFoundException is
        /// thrown.
        /// </summary>
        internal Dictionary<string, Panel> initializeOutputs(Dictionary<string, string> rels)
        {
            Dictionary<string, Panel> res = new Dictionary<string, Panel>();
            this.relays = new Dictionary<string, CheckBox>();
            this.deviceIdByOutput = new Dictionary<string, int>();
            foreach (string key in rels.Keys)
            {
                int index = 1;
                int Cols = 2;
                FlowLayoutPanel fl = new FlowLayoutPanel();

                if (!String.IsNullOrEmpty(rels[key]))
                {
                    string[] aux = rels[key].Split(';');
                    foreach (string relay in aux)
                    {
                        if (!string.IsNullOrEmpty(relay))
                        {

                            string rel;
                            string ext = null;
                            if (relay.Contains("+"))
                            {
                                rel = relay.Split('+')[0];
                                ext = relay.Split('+')[1];
                            }
                            else
                            {
                                rel = relay;
                            }
                            this.deviceIdByOutput[ext == null ? rel : ext] = this.DevicesIds[key];

                            CheckBox tmp = new CheckBox();
                            tmp.Appearance = Appearance.Button;
                            tmp.Name = "checkBox" + index.ToString();

                            int temSize = (rel.Length * 7) + 10;
                            temSize = temSize < 68 ? 68 : (temSize > 160 ? 160 : temSize);

                            tmp.Size = new Size(temSize, 28);
                            tmp.TabIndex = 8;
                            tmp.TabStop = false;
                            tmp.Text = rel;
                            tmp.TextAlign = ContentAlignment.MiddleCenter;

                            tmp.CheckedChanged += new System.EventHandler(this.checkedChange);
                            tmp.Click += new System.EventHandler(this.relayClick);

                            fl.Controls.Add(tmp);

                            tmp.BackColor = System.Drawing.Color.Gold;
                            if (ext == null)
                            {
                                if (!this.relays.ContainsKey(rel))
                                {
                                    this.relays.Add(rel, tmp);
                                }
                            }
                            else
                            {
                                int ind = ext.LastIndexOf('[') + 1;
                                string inpName = ext.Substring(ind).Replace("]", "");
                                if (!this.relays.ContainsKey(inpName))
                                {
                                    this.relays.Add(inpName, tmp);
                                }
                                addTooltip(tmp, ext);
                            }
                            index++;
                        }
                    }
                }
                // Allows 36 pixels per row of two buttons plus 8. index ends one past the button
                // count, so 4 outputs give index 5 and (2+0)*36+8=80.
                fl.Height = ((index / Cols) + (((index - 1) % Cols) == 0 ? 0 : 1)) * 36 + 8;
                res.Add(key, fl);
                fl.Width = 440;
                fl.MaximumSize = new Size(440, 2800);
                outputsPanel.Controls.Add(fl);
            }
            return res;
        }


        private void relayClick(object sender, System.EventArgs e)
        {
            ((CheckBox)sender).Checked = !((CheckBox)sender).Checked;
        }

        /// <summary>
        /// Each call creates its own ToolTip, shown after 1 second and kept for 5 seconds.
        /// </summary>
        private void addTooltip(CheckBox checkBox, string tooltip)
        {
            ToolTip tp = new ToolTip();
            tp.AutoPopDelay = 5000;
            tp.InitialDelay = 1000;
            tp.ReshowDelay = 500;
            tp.ShowAlways = true;
            tp.SetToolTip((Control)checkBox, tooltip);
        }

        /// <summary>
        /// Green with white text when checked, gold with black text when not; any change, to an
        /// input or an output, then sends every input state again.
        /// </summary>
        private void checkedChange(object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                if (((CheckBox)sender).Checked)
                {
                    ((CheckBox)sender).BackColor = Color.Green;
                    ((CheckBox)sender).ForeColor = Color.White;
                }
                else
                {
                    ((CheckBox)sender).BackColor = System.Drawing.Color.Gold;
                    ((CheckBox)sender).ForeColor = Color.Black;
                }
                activateInputs(sender, e);
            }
        }

        /// <summary>
        /// Set by ResetDevice and cleared in animationWorker_RunWorkerCompleted once a new run has
        /// started; the animation loop stops while it is true.
        /// </summary>
        private bool restart = false;

        #region BackgrounWorker

        /// <summary>
        /// Must run before the constructor starts the workers, since only these subscriptions
        /// connect them to the form's handlers.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            serverWorker.DoWork += new DoWorkEventHandler(serverWorker_DoWork);
            serverWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(serverWorker_RunWorkerCompleted);
            serverWorker.ProgressChanged += new ProgressChangedEventHandler(serverWorker_ProgressChanged);

            animationWorker.DoWork += new DoWorkEventHandler(animationWorker_DoWork);
            animationWorker.ProgressChanged += new ProgressChangedEventHandler(animationWorker_ProgressChanged);
            animationWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(animationWorker_RunWorkerCompleted);
        }
        #endregion

        internal static string CfgFileName = "last.cfg2";
    }  
}
