/*
 * A Windows Forms user control that puts a TimeEdit field inside a focus-aware panel and docks a
 * pair of up/down buttons to its right. Most properties pass straight through to the inner
 * TimeEdit, so this control keeps little state of its own beyond whether the buttons are shown.
 * Button clicks become simulated Up/Down keys on the editor. The editor's date change is raised
 * again as OnValueChanged, and its Enter is raised again as a Return KeyDown on this control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Common
{
    public class TimeEditBox : UserControl
    {
        private IContainer components;
        private Button IncBtn;
        private Button DecBtn;
        private PanelWithFocus panel2;
        public Panel BtnConteiner;
        public TimeEdit timeEdit1;

        #region Design

        /// <summary>
        /// Starts true to match BtnConteiner, which is visible after InitializeComponent.
        /// </summary>
        private bool _ShowUpDown = true;

        [Browsable(true)]
        public bool ShowUpDown
        {
            get
            {
                return _ShowUpDown;
            }
            set
            {
                // Visibility is touched only on a real change.
                if (value != _ShowUpDown)
                {
                    _ShowUpDown = value;
                    BtnConteiner.Visible = _ShowUpDown;
                }
            }
        }

        [Browsable(true)]
        public int MaxHourValue
        {
            get
            {
                return timeEdit1.MaxHourValue;
            }

            set
            {
                timeEdit1.MaxHourValue = value;
            }
        }

        /// <summary>
        /// Both get and set go to the inner editor, so the menu shows over the text area.
        /// </summary>
        public override ContextMenu ContextMenu
        {
            get
            {
                return timeEdit1.ContextMenu;
            }
            set
            {           
                timeEdit1.ContextMenu = value;
            }
        }

        [Browsable(true)]
        public TimeEditType TimeType
        {
            get
            {
                return timeEdit1.TimeType;
            }
            set
            {
                timeEdit1.TimeType = value;
            }
        }

        [Browsable(true)]
        public TimeStruct TimeValue
        {
            get
            {
                return timeEdit1.TimeValue;
            }
            set
            {
                timeEdit1.TimeValue = value;
            }
        }
        
        [Browsable(true)]
        public DateTime DateValue
        {
            get
            {
                return timeEdit1.DateValue;
            }
            set
            {
                timeEdit1.DateValue = value;
            }
        }

        #endregion 

        #region Event stuff

        /// <summary>
        /// Raised with null EventArgs, so handlers must read DateValue or TimeValue for the new
        /// value.
        /// </summary>
        public event EventHandler OnValueChanged;


        #endregion

        #region Constructor-Distructor

        public TimeEditBox()
        {
            InitializeComponent();

            // InitializeComponent leaves DependControl null, so it must be assigned here before
            // the next line subscribes to its VisibleChanged.
            panel2.DependControl = this.timeEdit1;
            panel2.DependControl.VisibleChanged += new EventHandler(DependControl_VisibleChanged);
            panel2.TabStop = true;

            timeEdit1.OnTheDateTimeChanged += new DateChangedDelegate(timeEdit1_OnTheDateTimeChanged);
        }

        /// <summary>
        /// When the editor is hidden, focus moves to the panel, and the panel is repainted either
        /// way.
        /// </summary>
        private void DependControl_VisibleChanged(object sender, EventArgs e)
        {
            if (panel2.DependControl.Visible == false)
            {
                panel2.Focus();
            }
            panel2.Refresh();
        }

        /// <summary>
        /// Builds the text from the hour and minute parts only, so "07" and "30" give "07:30".
        /// </summary>
        public void ApplyTime()
        {

            this.timeEdit1.Text = 
                this.timeEdit1.TimeValue.Hours.TheText + ":" + 
                this.timeEdit1.TimeValue.Mins.TheText;
        }

        #endregion

        #region event handling

        /// <summary>
        /// The buttons are not tab stops, and clicking one hands focus back to the editor so that
        /// DoKeys acts on the focused field.
        /// </summary>
        private void IncBtn_Enter(object sender, EventArgs e)
        {
            this.timeEdit1.Focus();
        }

        private void DecBtn_Enter(object sender, EventArgs e)
        {
            this.timeEdit1.Focus();
        }

        /// <summary>
        /// Decrements by simulating the Down key, so the editor's own key handling decides which
        /// part changes and how it wraps.
        /// </summary>
        private void DecBtn_Click(object sender, EventArgs e)
        {
            this.timeEdit1.DoKeys(Keys.Down);
        }

        private void IncBtn_Click(object sender, EventArgs e)
        {            
            this.timeEdit1.DoKeys(Keys.Up);
        }

        /// <summary>
        /// Integer division splits the height, so a height of 15 gives each button 7 pixels and
        /// leaves 1 pixel over.
        /// </summary>
        private void TimeEditBox_Resize(object sender, EventArgs e)
        {
            this.IncBtn.Height = this.Height / 2;
            this.DecBtn.Height = this.IncBtn.Height;
        }

        /// <summary>
        /// This tests the box's own Visible flag, not the editor's.
        /// </summary>
        private void timeEdit1_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
            {
                panel2.Focus();
            }
        }

        /// <summary>
        /// Assigning BackColor also recolours the editor through the override below.
        /// </summary>
        private void TimeEditBox_EnabledChanged(object sender, EventArgs e)
        {
            if (Enabled)
            {
                timeEdit1.BackColor = Color.White;
                BackColor = Color.White;

            }
            else
            {
                timeEdit1.BackColor = SystemColors.ButtonFace;
                BackColor = SystemColors.ButtonFace;
            }            
        }

        private void timeEdit1_OnEnterDown(object sender, EventArgs e)
        {
            // Host forms can catch Enter in this control's KeyDown without knowing about the inner
            // editor.
            KeyEventArgs re = new KeyEventArgs(Keys.Return);
            this.OnKeyDown(re);
        }

        private void timeEdit1_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Keeps the editor's background in step with the box on every assignment, including the
        /// one in InitializeComponent.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                timeEdit1.BackColor = value;
            }
        }


        private void timeEdit1_OnTheDateTimeChanged(object Sender, DateTime newDate)
        {
             if (OnValueChanged != null) OnValueChanged(this, null);
        }
 
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BtnConteiner = new System.Windows.Forms.Panel();
            this.DecBtn = new System.Windows.Forms.Button();
            this.IncBtn = new System.Windows.Forms.Button();
            this.panel2 = new Common.PanelWithFocus();
            this.timeEdit1 = new Common.TimeEdit();
            this.BtnConteiner.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // BtnConteiner
            // 
            this.BtnConteiner.BackColor = System.Drawing.SystemColors.Control;
            this.BtnConteiner.Controls.Add(this.DecBtn);
            this.BtnConteiner.Controls.Add(this.IncBtn);
            this.BtnConteiner.Dock = System.Windows.Forms.DockStyle.Right;
            this.BtnConteiner.Location = new System.Drawing.Point(162, 0);
            this.BtnConteiner.Name = "BtnConteiner";
            this.BtnConteiner.Size = new System.Drawing.Size(16, 14);
            this.BtnConteiner.TabIndex = 3;
            // 
            // DecBtn
            // 
            this.DecBtn.BackColor = System.Drawing.SystemColors.Control;
            this.DecBtn.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.DecBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.DecBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DecBtn.Image = global::Common.MediaResource.MediaResource.DecImg;
            this.DecBtn.Location = new System.Drawing.Point(0, 7);
            this.DecBtn.Name = "DecBtn";
            this.DecBtn.Size = new System.Drawing.Size(16, 7);
            this.DecBtn.TabIndex = 1;
            this.DecBtn.TabStop = false;
            this.DecBtn.UseVisualStyleBackColor = false;
            this.DecBtn.Click += new System.EventHandler(this.DecBtn_Click);
            this.DecBtn.Enter += new System.EventHandler(this.DecBtn_Enter);
            // 
            // IncBtn
            // 
            this.IncBtn.BackColor = System.Drawing.SystemColors.Control;
            this.IncBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.IncBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.IncBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.IncBtn.Image = global::Common.MediaResource.MediaResource.mSpinUp;
            this.IncBtn.Location = new System.Drawing.Point(0, 0);
            this.IncBtn.Name = "IncBtn";
            this.IncBtn.Size = new System.Drawing.Size(16, 7);
            this.IncBtn.TabIndex = 0;
            this.IncBtn.TabStop = false;
            this.IncBtn.UseVisualStyleBackColor = false;
            this.IncBtn.Click += new System.EventHandler(this.IncBtn_Click);
            this.IncBtn.Enter += new System.EventHandler(this.IncBtn_Enter);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.timeEdit1);
            this.panel2.DependControl = null;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(5, 3, 5, 5);
            this.panel2.Size = new System.Drawing.Size(162, 14);
            this.panel2.TabIndex = 5;
            this.panel2.TabStop = true;
            // 
            // timeEdit1
            // 
            this.timeEdit1.BackColor = System.Drawing.Color.White;
            this.timeEdit1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.timeEdit1.DateValue = new System.DateTime(2007, 3, 10, 0, 0, 0, 0);
            this.timeEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeEdit1.HourCharsLength = 2;
            this.timeEdit1.Location = new System.Drawing.Point(5, 3);
            this.timeEdit1.MaxHourValue = 23;
            this.timeEdit1.Name = "timeEdit1";
            this.timeEdit1.ReadOnly = true;
            this.timeEdit1.Size = new System.Drawing.Size(152, 13);
            this.timeEdit1.SpecialStringDate = Common.SpecialStringDateEnum.NotUsed;
            this.timeEdit1.TabIndex = 4;
            this.timeEdit1.Text = "00:00";
            this.timeEdit1.TimeType = Common.TimeEditType.Time;
            this.timeEdit1.OnEnterDown += new System.EventHandler(this.timeEdit1_OnEnterDown);
            this.timeEdit1.VisibleChanged += new System.EventHandler(this.timeEdit1_VisibleChanged);
            // 
            // TimeEditBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.BtnConteiner);
            this.Name = "TimeEditBox";
            this.Size = new System.Drawing.Size(178, 14);
            this.EnabledChanged += new System.EventHandler(this.TimeEditBox_EnabledChanged);
            this.Resize += new System.EventHandler(this.TimeEditBox_Resize);
            this.BtnConteiner.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion 

        #region Methods

        /// <summary>
        /// The components container is released only on an explicit dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
