/*
 * Builds and drives the on-screen controls for one axis of a device: a titled panel with a Speed
 * tab and a Position tab for entering targets, plus two read-only boxes that show the current
 * speed and position. The constructor creates and lays out every control, starts the panel hidden,
 * and wires the two tab buttons so that a click asks the shared CoreCycle to apply the new speed
 * or position target for this device and axis. Other code then works through the getters and
 * setters, which read entered values, report which tab is active, set field ranges and unit
 * captions, and write current readings back. Most of these helpers go through Control.Invoke, so
 * they run on the UI thread and block the caller until it is done, and they lock on the control
 * being touched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using Emulator.Components;

namespace Emulator {
    //***************************************************************
    // клас где се съдържа всичко за информацията за един енкодер
    //***************************************************************
    internal class EncoderPanel {
        // Бутон за старт на мотора
        private Button encoderPositionStart;
        // Поле за ставане на ускоренето
        private NumericUpDownRpm1 encoderPositionAcceleration;
        // Лейбъл с текст ускорение на позиционен енкодер
        private Label encoderPositionAccelerationLabel;
        // Лейбъл с текст за желана скорост на позиционен енкодер
        private Label encoderPositionSpeedLabel;
        // Лейбъл с текст за желана позиция на позиционен енкодер
        private Label encoderPositionStepsLabel;
        // Поле за ставане на скоростта
        private NumericUpDownRpm1 encoderPositionSpeed;
        // Бутон за старт на мотора по скорост
        private Button encoderSpeedStart;
        // Лейбъл с текст ускорение на скоростен енкодер
        private Label encoderSpeedAccelerationLabel;
        // Лейбъл с текст за желана скорост на скоростен енкодер
        private Label encoderSpeedSpeedLabel;
        // Поле за ставане на ускоренето
        private NumericUpDownRpm1 encoderSpeedAcceleration;
        // Поле за ставане на скоростта
        private NumericUpDownRpm1 encoderSpeedSpeed;
        // Лейбъл с текст енкодер номер един
        private Label labelEncoder1;
        // Поле за ставане на желаната позиция
        private NumericUpDownRpm1 encoder1PositionSteps;
        // Панел на енкодер
        internal Panel EncoderSinglePanel { get; private set; }
        
        // Таб контрола на енкодер
        private TabControl encoderTabControl;
        // Таб на скорост на енкодер
        private TabPage encoredSpeedTab;
        // Таб на позиция на енкодер
        private TabPage encoderPositionTab;
        // Множител за позиционен енкодер
        internal int FactorPos { get; set; }
        // Множител за скоростен енкодер
        internal int FactorSpeed { get; set; }

        // Текуща скорост на енкодер
        private TextBox encoderCurSpeed;
        // Текуща позиция на енкодер
        private TextBox encoderCurPosition;
        internal int SectorLength { get; set; }
        internal double EncoderSpeed { get; set; }
        internal double EncoderPosition { get; set; }
        internal double EncoderRelPosition { get; set; }
        internal bool EncoderPositionChange { get; set; }
        internal bool AlignChange { get; set; }
        // Лейбъл за текущо състояние на единицата
        private Label label1;
        // Лейбъл за текущо състояние на Енкодера
        private Label label2;
        /// <summary>
        /// Shared cycle object that receives the device and axis numbers whenever one of the two
        /// apply buttons is clicked.
        /// </summary>
        private CoreCycle CoreCycle;
        /// <summary>
        /// Axis number given by the creator. It is shown as-is in the title and in AxisString, but
        /// passed to CoreCycle minus one.
        /// </summary>
        private int Index;
        /// <summary>
        /// Device number. It is passed unchanged to CoreCycle and used as the key for the device
        /// lookup in SlaveString.
        /// </summary>
        private int DeviceIndex;

        /// <summary>
        /// Every control is built here in one pass. The Invoke-based helpers below need window
        /// handles, which WinForms creates only once the panel sits in a form that has been shown.
        /// Calling them earlier makes Invoke throw InvalidOperationException.
        /// </summary>
        internal EncoderPanel(CoreCycle coreCycle, int deviceIndex, int nextIndex) {

            CoreCycle = coreCycle;
            Index = nextIndex;
            DeviceIndex = deviceIndex;


            EncoderSinglePanel = new Panel();
            // Layout of the outer panel is suspended while children are added and sized, and
            // resumed at the end of the constructor, so positions are computed once instead of
            // after every change.
            this.EncoderSinglePanel.SuspendLayout();
            this.labelEncoder1 = new System.Windows.Forms.Label();
            this.encoderTabControl = new System.Windows.Forms.TabControl();

            this.encoredSpeedTab = new System.Windows.Forms.TabPage();

            this.encoderSpeedStart = new System.Windows.Forms.Button();
            this.encoderSpeedAccelerationLabel = new System.Windows.Forms.Label();
            this.encoderSpeedSpeedLabel = new System.Windows.Forms.Label();
            this.encoderSpeedAcceleration = new NumericUpDownRpm1();
            this.encoderSpeedSpeed = new NumericUpDownRpm1();
            this.encoderPositionTab = new System.Windows.Forms.TabPage();

            this.encoderPositionStart = new System.Windows.Forms.Button();
            this.encoderPositionAccelerationLabel = new System.Windows.Forms.Label();
            this.encoderPositionSpeedLabel = new System.Windows.Forms.Label();
            this.encoderPositionStepsLabel = new System.Windows.Forms.Label();
            this.encoderPositionAcceleration = new NumericUpDownRpm1();
            this.encoderPositionSpeed = new NumericUpDownRpm1();
            this.encoder1PositionSteps = new NumericUpDownRpm1();
            this.encoderCurSpeed = new System.Windows.Forms.TextBox();
            this.encoderCurPosition = new System.Windows.Forms.TextBox();

            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            //
            // EncoderSinglePanel
            //
            this.EncoderSinglePanel.Visible = false;

            
            //
            // encoderTabControl
            //
            this.encoderTabControl.SuspendLayout();
            // Both tab pages pause layout before their children are added. Each NumericUpDownRpm1
            // is cast to ISupportInitialize so that its settings are applied as a batch at the
            // matching EndInit calls further down.
            this.encoredSpeedTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.encoderSpeedAcceleration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.encoderSpeedSpeed)).BeginInit();
            this.encoderPositionTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.encoderPositionAcceleration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.encoderPositionSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.encoder1PositionSteps)).BeginInit();
            //
            // labelEncoder1
            //
            this.labelEncoder1.AutoSize = true;
            this.labelEncoder1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            // The negative x places the title slightly left of the panel's inner edge.
            this.labelEncoder1.Location = new System.Drawing.Point(-4, 0);
            this.labelEncoder1.Name = "labelEncoder1";
            this.labelEncoder1.Size = new System.Drawing.Size(94, 20);
            this.labelEncoder1.TabIndex = 7;
            // The title uses the raw Index, so a panel built with nextIndex 3 shows "Axis 3" while
            // its buttons send axis 2 to CoreCycle.
            this.labelEncoder1.Text = "Axis " + Index.ToString();
            // 
            // EncoderSinglePanel
            // 
            this.EncoderSinglePanel.Controls.Add(this.labelEncoder1);
            //
            // encoderTabControl
            //
            this.encoderTabControl.Controls.Add(this.encoredSpeedTab);
            // The order of adding sets the tab indices: Speed is 0 and Position is 1.
            // getActiveTabEncoder relies on Speed being at index 0.
            this.encoderTabControl.Controls.Add(this.encoderPositionTab);
            
            this.encoderTabControl.Location = new System.Drawing.Point(2, 121);
            this.encoderTabControl.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderTabControl.Name = "encoder1TabControl";
            // Starting on index 0 makes the Speed tab the active one, so getActiveTabEncoder
            // returns true until the user switches tabs.
            this.encoderTabControl.SelectedIndex = 0;
            this.encoderTabControl.Size = new System.Drawing.Size(269, 226);
            this.encoderTabControl.TabIndex = 19;
            //
            // encoredSpeedTab
            //
            this.encoredSpeedTab.Controls.Add(this.encoderSpeedStart);
            // The Speed tab holds only a speed field, an acceleration field, their captions and
            // the Apply button. It has no steps field, unlike the Position tab.
            this.encoredSpeedTab.Controls.Add(this.encoderSpeedAccelerationLabel);
            this.encoredSpeedTab.Controls.Add(this.encoderSpeedSpeedLabel);
            this.encoredSpeedTab.Controls.Add(this.encoderSpeedAcceleration);
            this.encoredSpeedTab.Controls.Add(this.encoderSpeedSpeed);
            this.encoredSpeedTab.Location = new System.Drawing.Point(4, 25);
            this.encoredSpeedTab.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoredSpeedTab.Name = "encored1SpeedTab";
            this.encoredSpeedTab.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoredSpeedTab.Size = new System.Drawing.Size(261, 197);
            this.encoredSpeedTab.TabIndex = 0;
            this.encoredSpeedTab.Text = "Speed";
            this.encoredSpeedTab.UseVisualStyleBackColor = true;
            //
            // encoderSpeedStart
            //
            this.encoderSpeedStart.Location = new System.Drawing.Point(93, 134);
            this.encoderSpeedStart.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderSpeedStart.Name = "encoder1SpeedStart";
            this.encoderSpeedStart.Size = new System.Drawing.Size(75, 31);
            this.encoderSpeedStart.TabIndex = 8;
            this.encoderSpeedStart.Text = "Apply";
            this.encoderSpeedStart.UseVisualStyleBackColor = true;
            //
            // encoder1SpeedAccelerationLabel
            //
            this.encoderSpeedAccelerationLabel.AutoSize = true;
            // Captions start as a single word. setNumericUpDown keeps only the first
            // space-separated word and then appends a unit, so a caption with a space in its base
            // text would lose its later words.
            this.encoderSpeedAccelerationLabel.Location = new System.Drawing.Point(113, 79);
            this.encoderSpeedAccelerationLabel.Name = "encoder1SpeedAccelerationLabel";
            this.encoderSpeedAccelerationLabel.Size = new System.Drawing.Size(86, 17);
            this.encoderSpeedAccelerationLabel.TabIndex = 3;
            this.encoderSpeedAccelerationLabel.Text = "Acceleration";
            //
            // encoder1SpeedSpeedLabel
            //
            this.encoderSpeedSpeedLabel.AutoSize = true;
            this.encoderSpeedSpeedLabel.Location = new System.Drawing.Point(113, 31);
            this.encoderSpeedSpeedLabel.Name = "encoder1SpeedSpeedLabel";
            this.encoderSpeedSpeedLabel.Size = new System.Drawing.Size(49, 17);
            this.encoderSpeedSpeedLabel.TabIndex = 2;
            this.encoderSpeedSpeedLabel.Text = "Speed";
            //
            // encoder1SpeedAcceleration
            //
            this.encoderSpeedAcceleration.Location = new System.Drawing.Point(24, 74);
            this.encoderSpeedAcceleration.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderSpeedAcceleration.Name = "encoder1SpeedAcceleration";
            this.encoderSpeedAcceleration.Size = new System.Drawing.Size(84, 22);
            this.encoderSpeedAcceleration.TabIndex = 1;
            //
            // encoder1SpeedSpeed
            //
            this.encoderSpeedSpeed.Location = new System.Drawing.Point(24, 27);
            this.encoderSpeedSpeed.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderSpeedSpeed.Name = "encoder1SpeedSpeed";
            this.encoderSpeedSpeed.Size = new System.Drawing.Size(84, 22);
            this.encoderSpeedSpeed.TabIndex = 0;
            //
            // encoderPositionTab
            //
            this.encoderPositionTab.Controls.Add(this.encoderPositionStart);
            this.encoderPositionTab.Controls.Add(this.encoderPositionAccelerationLabel);
            this.encoderPositionTab.Controls.Add(this.encoderPositionSpeedLabel);
            this.encoderPositionTab.Controls.Add(this.encoderPositionStepsLabel);
            this.encoderPositionTab.Controls.Add(this.encoderPositionAcceleration);
            this.encoderPositionTab.Controls.Add(this.encoderPositionSpeed);
            this.encoderPositionTab.Controls.Add(this.encoder1PositionSteps);
            this.encoderPositionTab.Location = new System.Drawing.Point(4, 25);
            this.encoderPositionTab.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderPositionTab.Name = "encoder1PositionTab";
            this.encoderPositionTab.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderPositionTab.Size = new System.Drawing.Size(261, 197);
            this.encoderPositionTab.TabIndex = 1;
            this.encoderPositionTab.Text = "Position";
            this.encoderPositionTab.UseVisualStyleBackColor = true;
            //
            // encoderPositionStart
            //
            this.encoderPositionStart.Location = new System.Drawing.Point(91, 149);
            this.encoderPositionStart.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderPositionStart.Name = "encoder1PositionStart";
            this.encoderPositionStart.Size = new System.Drawing.Size(75, 23);
            this.encoderPositionStart.TabIndex = 14;
            this.encoderPositionStart.Text = "Start";
            this.encoderPositionStart.UseVisualStyleBackColor = true;
            //
            // encoder1PositionAccelerationLabel
            //
            this.encoderPositionAccelerationLabel.AutoSize = true;
            this.encoderPositionAccelerationLabel.Location = new System.Drawing.Point(116, 117);
            this.encoderPositionAccelerationLabel.Name = "encoder1PositionAccelerationLabel";
            this.encoderPositionAccelerationLabel.Size = new System.Drawing.Size(86, 17);
            this.encoderPositionAccelerationLabel.TabIndex = 13;
            this.encoderPositionAccelerationLabel.Text = "Acceleration";
            //
            // encoder1PositionSpeedLabel
            //
            this.encoderPositionSpeedLabel.AutoSize = true;
            this.encoderPositionSpeedLabel.Location = new System.Drawing.Point(116, 66);
            this.encoderPositionSpeedLabel.Name = "encoder1PositionSpeedLabel";
            this.encoderPositionSpeedLabel.Size = new System.Drawing.Size(49, 17);
            this.encoderPositionSpeedLabel.TabIndex = 12;
            this.encoderPositionSpeedLabel.Text = "Speed";
            //
            // encoder1PositionStepsLabel
            //
            this.encoderPositionStepsLabel.AutoSize = true;
            this.encoderPositionStepsLabel.Location = new System.Drawing.Point(116, 20);
            this.encoderPositionStepsLabel.Name = "encoder1PositionStepsLabel";
            this.encoderPositionStepsLabel.Size = new System.Drawing.Size(44, 17);
            this.encoderPositionStepsLabel.TabIndex = 10;
            this.encoderPositionStepsLabel.Text = "Steps";
            //
            // encoder1PositionAcceleration
            //
            this.encoderPositionAcceleration.Location = new System.Drawing.Point(31, 112);
            this.encoderPositionAcceleration.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderPositionAcceleration.Name = "encoder1PositionAcceleration";
            this.encoderPositionAcceleration.Size = new System.Drawing.Size(79, 22);
            this.encoderPositionAcceleration.TabIndex = 11;
            //
            // encoder1PositionSpeed
            //
            this.encoderPositionSpeed.Location = new System.Drawing.Point(31, 62);
            this.encoderPositionSpeed.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderPositionSpeed.Name = "encoder1PositionSpeed";
            this.encoderPositionSpeed.Size = new System.Drawing.Size(79, 22);
            this.encoderPositionSpeed.TabIndex = 9;
            //
            // encoder1PositionSteps
            //
            this.encoder1PositionSteps.Location = new System.Drawing.Point(31, 15);
            this.encoder1PositionSteps.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoder1PositionSteps.Name = "encoder1PositionSteps";
            this.encoder1PositionSteps.Size = new System.Drawing.Size(79, 22);
            this.encoder1PositionSteps.TabIndex = 8;
            //
            // encoder1CurSpeed
            //
            this.encoderCurSpeed.Enabled = false;
            // Both current-value boxes are disabled, so the user cannot type into them. Their text
            // changes only through setCurrentSpeedEncoder and setCurrentPositionEncoder.
            this.encoderCurSpeed.Location = new System.Drawing.Point(4, 31);
            this.encoderCurSpeed.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderCurSpeed.Name = "encoder1CurSpeed";
            this.encoderCurSpeed.Size = new System.Drawing.Size(149, 22);
            this.encoderCurSpeed.TabIndex = 21;
            // The initial "0" has no unit suffix. getEncoderSpeed still parses it, since it reads
            // only the text before the first space, and returns 0 before any reading has been
            // written.
            this.encoderCurSpeed.Text = "0";
            //
            // encoder1CurPosition
            //
            this.encoderCurPosition.Enabled = false;
            this.encoderCurPosition.Location = new System.Drawing.Point(4, 75);
            this.encoderCurPosition.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.encoderCurPosition.Name = "encoder1CurPosition";
            this.encoderCurPosition.Size = new System.Drawing.Size(149, 22);
            this.encoderCurPosition.TabIndex = 22;
            this.encoderCurPosition.Text = "0";

            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(160, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 17);
            this.label1.TabIndex = 25;
            this.label1.Text = "Current speed";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(160, 78);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 17);
            this.label2.TabIndex = 26;
            this.label2.Text = "Current position";


            // Adds the two current-value boxes, their captions and the tab control to the panel
            // that callers place on their form through EncoderSinglePanel.
            this.EncoderSinglePanel.Controls.Add(this.encoderCurPosition);
            this.EncoderSinglePanel.Controls.Add(this.encoderCurSpeed);
            this.EncoderSinglePanel.Controls.Add(this.label1);
            this.EncoderSinglePanel.Controls.Add(this.encoderTabControl);
            this.EncoderSinglePanel.Controls.Add(this.label2);
            this.EncoderSinglePanel.Location = new System.Drawing.Point(7, 7);
            this.EncoderSinglePanel.Name = "encoderSinglePanel";
            this.EncoderSinglePanel.Size = new System.Drawing.Size(274, 357);
            this.EncoderSinglePanel.TabIndex = 29;

            // Layout is resumed from the inner controls outward. PerformLayout on each tab and on
            // the panel then applies the AutoSize captions that were added while layout was
            // suspended.
            this.encoderTabControl.ResumeLayout(false);
            this.encoredSpeedTab.ResumeLayout(false);
            this.encoredSpeedTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.encoderSpeedAcceleration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.encoderSpeedSpeed)).EndInit();
            this.encoderPositionTab.ResumeLayout(false);
            this.encoderPositionTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.encoderPositionAcceleration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.encoderPositionSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.encoder1PositionSteps)).EndInit();
            this.EncoderSinglePanel.ResumeLayout(false);
            this.EncoderSinglePanel.PerformLayout();

            // Handlers are attached once per panel, after the controls are fully built, so a click
            // cannot reach CoreCycle before the panel exists.
            this.encoderSpeedStart.Click += this.encoderSpeedStart_Action;
            this.encoderPositionStart.Click += this.encoderPositionStart_Action;

        }

        /// <summary>
        /// Returns the same Index used for the title, not the value minus one sent to CoreCycle.
        /// </summary>
        internal int getIndex() {
            return Index;
        }

        //*************************************************
        // При натискане на бутона старт за позиция енкодер
        //*************************************************
        internal void encoderPositionStart_Action(object sender, EventArgs e) {
            // CoreCycle receives the axis as Index - 1, for example 0 for the panel titled "Axis
            // 1". The target values themselves are not passed here. CoreCycle reads them through
            // this panel's getters.
            CoreCycle.UpdateTargetPosition(DeviceIndex, Index - 1);
        }
        //**************************
        //Енейбъл бутона за енкодер
        //**************************
        internal void EnablePositionStartEncoder() {
            // Invoke runs the change on the UI thread and waits for it, so this is callable from a
            // worker thread. The lock serializes callers that lock the same button.
            lock (encoderPositionStart) {
                encoderPositionStart.Invoke(new Action(() => { encoderPositionStart.Enabled = true; }));
            }
        }
        //*************************************************
        // При натискане на бутона старт за скорост енкодер
        //*************************************************
        internal void encoderSpeedStart_Action(object sender, EventArgs e) {
            // Same device and axis mapping as the position button, for example DeviceIndex 2 and
            // "Axis 4" arrive as (2, 3).
            CoreCycle.UpdateTargetSpeed(DeviceIndex, Index - 1);
        }

        //*************************************************
        // Връща текущата скорост на енкодера от полето
        //*************************************************
        internal decimal getEncoderSpeed() {
            // The box holds text such as "12.5 rps" written by setCurrentSpeedEncoder, so only the
            // part before the first space is parsed. AllowExponent is needed because
            // double.ToString can produce exponent form. For example, 0.00001 is written as "1E-05
            // rps" and parses back to 0.00001. Both the write and the parse use the current
            // culture. Text without a leading number raises FormatException to the caller.
            return decimal.Parse(encoderCurSpeed.Text.Split(' ')[0], System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent);
        }

        //*************************************************
        // Връща желаната позиция на енкодера
        //*************************************************
        internal decimal getPositionStepsEncoder() {
            // Returns the value currently shown in the Steps field of the Position tab, read on
            // the UI thread.
            return getNumericUpDownValue(encoder1PositionSteps);
        }

        /// <summary>
        /// Shared reader for all five numeric fields. The Value property is read inside Invoke, so
        /// the call waits for the UI thread and returns that thread's current value even when
        /// called from another thread.
        /// </summary>
        private decimal getNumericUpDownValue(NumericUpDownRpm1 NumericUpDown) {
            decimal val;
            lock (NumericUpDown) {
                // val is captured by the lambda. Because Invoke is synchronous, the assignment
                // inside it has happened by the time the return runs. The 0 only remains if the
                // delegate assigns nothing.
                val = 0;
                NumericUpDown.Invoke(new Action(() => {
                    val = NumericUpDown.Value;
                }));
                // The return sits inside the lock, so the lock is held for the whole UI-thread
                // round trip. Exceptions from Invoke are not caught here and reach the caller.
                return val;
            }
        }

        //**********************************************
        // Връща стойността за скоростта на позиционния енкодер
        //**********************************************
        internal decimal getPositionSpeedEncoder() {
            // Speed entered on the Position tab, distinct from the speed entered on the Speed tab.
            return getNumericUpDownValue(encoderPositionSpeed);
        }

        //*************************************************
        // Връща стойността за ускоренето на позиционния енкодер
        //*************************************************
        internal decimal getPositionAccelerationEncoder() {
            // Acceleration entered on the Position tab.
            return getNumericUpDownValue(encoderPositionAcceleration);
        }

        //*************************************************
        // Връща стойността за ускоренето на енкодера
        //*************************************************
        internal decimal getSpeedAccelerationEncoder() {
            // Acceleration entered on the Speed tab.
            return getNumericUpDownValue(encoderSpeedAcceleration);
        }

        //*************************************************
        // Връща стойността за скоростта на енкодера
        //*************************************************
        internal decimal getSpeedSpeedEncoder() {
            // Speed entered on the Speed tab.
            return getNumericUpDownValue(encoderSpeedSpeed);
        }

        //*************************************************
        // Връща флег дали таб скоросто или позиция са избрани за енкодера
        // ако е false е избран таб позиция
        //*************************************************
        internal bool getActiveTabEncoder() {
            // The selected index is read on the UI thread through Invoke. The local variable keeps
            // the result after the lock is released.
            int tabIndex = 0;
            lock (encoderTabControl) {
                encoderTabControl.Invoke(new Action(() => {
                    tabIndex = encoderTabControl.SelectedIndex;
                }));
            }
            // True means the Speed tab (index 0) is selected, and false means the Position tab.
            // Any other index would also give false, but only two tabs are added.
            return (tabIndex == 0 ? true : false);
        }

        //*********************************************************
        //Устанавя по подразбиране стойности в полетата за позиция енкодер
        //********************************************************
        internal void setPositionStepsEncoder(int min, int max, string unit) {
            // All five range setters forward to setNumericUpDown with their own field and caption,
            // so each call sets both the allowed range and the unit shown in that caption.
            setNumericUpDown(encoder1PositionSteps, min, max, encoderPositionStepsLabel, unit);
        }

        //********************************************************
        // Устанавя по подразбиране стойности в полетата за скорост енкодер
        //********************************************************
        internal void setPositionSpeedEncoder(int min, int max, string unit) {
            // Sets the range and unit caption for the Position tab speed field.
            setNumericUpDown(encoderPositionSpeed, min, max, encoderPositionSpeedLabel, unit);
        }

        //********************************************************
        // Устанавя по подразбиране стойности в полетата за ускорение енкодер
        //********************************************************
        internal void setPositionAccelerationEncoder(int min, int max, string unit) {
            // Sets the range and unit caption for the Position tab acceleration field.
            setNumericUpDown(encoderPositionAcceleration, min, max, encoderPositionAccelerationLabel, unit);
        }

        //********************************************************
        // Устанавя по подразбиране стойности в полетата за ускорение енкодер
        //********************************************************
        internal void setSpeedAccelerationEncoder(int min, int max, string unit) {
            // Sets the range and unit caption for the Speed tab acceleration field.
            setNumericUpDown(encoderSpeedAcceleration, min, max, encoderSpeedAccelerationLabel, unit);
        }

        //********************************************************
        // Устанавя по подразбиране стойности в полетата за скорост енкодер
        //********************************************************
        internal void setSpeedSpeedEncoder(int min, int max, string unit) {
            // Sets the range and unit caption for the Speed tab speed field.
            setNumericUpDown(encoderSpeedSpeed, min, max, encoderSpeedSpeedLabel, unit);
        }

        //********************************************************
        // Устанавя текущата скорост върху полето
        //********************************************************
        internal void setCurrentSpeedEncoder(double speed, string unit = "rps") {
            // Writes "value unit", for example 3.5 with the default unit gives "3.5 rps".
            // getEncoderSpeed depends on this single-space layout when it reads the value back.
            setTextForField(encoderCurSpeed, speed.ToString() + " " + unit);
        }

        //********************************************************
        // Устанавя текущата позиция върху полето
        //********************************************************
        internal void setCurrentPositionEncoder(double position, string unit = "rps") {
            // Same format as the speed box, so a position of 120 with unit "deg" shows "120 deg".
            // When no unit is given, the default "rps" is appended.
            setTextForField(encoderCurPosition, position.ToString() + " " + unit);
        }

        //***********************************************
        // Пише зададената стойност в полето
        //**********************************************
        private void setTextForField(TextBox textBox, string text) {
            // Lock and Invoke make the write safe to request from a worker thread. Any failure,
            // such as a handle that does not exist yet, is logged and swallowed, so the caller
            // gets no signal and the old text stays.
            lock (textBox) {
                try {
                    textBox.Invoke(new Action(() => {
                        textBox.Text = text;
                    }));
                } catch (Exception e) {
                    Logger.Error(e.Message);
                }
            }
        }

        //********************************************************
        // Устанавя по подразбиране стойности в полетата за всички номер енкодер
        //********************************************************
        private void setNumericUpDown (NumericUpDownRpm1 nudr, int min, int max, Label label,string unit) {
            // Range and caption are set in two separate Invoke calls under two separate locks. An
            // exception in the first skips the second, and both are only logged.
            try {
                lock (nudr) {
                    nudr.Invoke(new Action(() => {
                        // NumericUpDown adjusts Value when a new bound excludes it. For example,
                        // with Value 0, setting Minimum to 10 raises Value to 10. If min is
                        // greater than the current Maximum, Maximum is pulled up to min before max
                        // is applied.
                        nudr.Minimum = min;
                        nudr.Maximum = max;
                    }));
                }
                lock (label) {
                    label.Invoke(new Action(() => {
                        // Keeps the caption's first word and adds the unit in brackets. For
                        // example, "Speed" with "rpm" becomes "Speed [rpm]". A later call with
                        // "rps" splits "Speed [rpm]" back to "Speed" and gives "Speed [rps]", so
                        // repeated calls replace the unit instead of stacking it.
                        label.Text = label.Text.Split(' ')[0] + " [" + unit + "]";
                    }));
                }
            } catch (Exception e) {
                Logger.Error(e.Message);
            }
        }

        // Name of the device this axis belongs to, for the tab title.
        internal string SlaveString {
            // Looks up this panel's DeviceIndex in Device._instances. It returns that device's
            // deviceName, or an empty string when no device is registered under that number.
            get {
                Device device;
                return Device._instances.TryGetValue(DeviceIndex, out device) ? device.deviceName : "";
            }
        }

        internal string AxisString {
            // Uses the raw Index, matching the panel title, not the value minus one that is sent
            // to CoreCycle.
            get { return "Axis " + Index; }
        }

        internal static void reset() {
        }
    }
}
