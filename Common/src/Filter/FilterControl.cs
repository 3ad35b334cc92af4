/*
 * Hosts the filter elements of a BaseFilterComponent in a scrolling flow panel, with a button
 * panel that triggers the filter update. Each constructor creates the component and passes it
 * BFC_OnElementAdded, so every element the component creates is placed in flowPanel and can raise
 * the control's minimum width. The main button, or InvokeChange, calls UpdateFilter with
 * ButtonOrF5. OnResize re-widths every element after each size change. The button's caption and
 * image come either from a preset ButtonType or from ButtonText and ButtonImage, which mark the
 * type as Custom.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Filter.FilterElements;

namespace Common.Filter
{
    public class FilterControl : UserControl, IDisposable
    {
        /// <summary>
        /// Assigned by both constructors, which the BFC setter relies on, because it detaches the
        /// handler from the current component before swapping. After a swap, elements from the old
        /// component no longer land in this panel.
        /// </summary>
        private BaseFilterComponent _BFC;
        public BaseFilterComponent BFC
        {
            get { return _BFC; }
            set
            {
                _BFC.OnElementAdded -= new FilterElementAddedDelegate(BFC_OnElementAdded);
                _BFC = value;
                value.OnElementAdded += new FilterElementAddedDelegate(BFC_OnElementAdded);
            }
        }
        public System.Collections.ObjectModel.Collection<Button> AdditionalButtons = new System.Collections.ObjectModel.Collection<Button>();
        public FilterControl()
        {
            InitializeComponent();
            // The handler goes in through the component's constructor rather than by subscribing
            // afterwards. Unlike the named constructor, this one sets ParentControl and does not
            // call MakeSize.
            this._BFC = new BaseFilterComponent(new FilterElementAddedDelegate(this.BFC_OnElementAdded));
            this._BFC.ManualUpdate = true;
            this._BFC.ParentControl = this;
            
        }

        public FilterControl(string FilterName)
        {
            InitializeComponent();
            this._BFC = new BaseFilterComponent(FilterName, new FilterElementAddedDelegate(this.BFC_OnElementAdded), FilterTypes.ReportFilter);
            this._BFC.ManualUpdate = true;
            MakeSize();
        }

        /// <summary>
        /// Turns on AutoSize for flowPanel and refreshes it before copying its size, so the control
        /// takes the panel's grown size. Relation handler calls are built only after that.
        /// </summary>
        protected void MakeSize()
        {
            this.flowPanel.AutoSize = true;
            this.flowPanel.Refresh();
            this.Size = this.flowPanel.Size;
            this._BFC.BuildRelationHandlerCalls();
        }

        /// <summary>
        /// Each element is stretched to the panel's current width and its separator is hidden. The
        /// control's minimum width only ever grows, and its minimum height is reset to 0. For
        /// example, a minimum of 200 and an element minimum of 250 become 250x0.
        /// </summary>
        private void BFC_OnElementAdded(object sender, FilterElementBase NewElement)
        {
            this.flowPanel.Controls.Add(NewElement);
            NewElement.Width = flowPanel.Width;
            NewElement.Refresh();
            NewElement.DoDinamikAutosize = false;
            NewElement.pnlSep.Visible = false;
            if (this.MinimumSize.Width < NewElement.MinimumSize.Width)
                this.MinimumSize = new Size(NewElement.MinimumSize.Width, 0);
        }

        [Category("Filter control"), Description("Разрешена смена фильтра?"), Browsable(true)]
        public bool FilterButtonEnabled
        {
            // Mirrors the button's Enabled state and has no other effect. InvokeChange still runs
            // while this is false.
            get { return btnRefresh.Enabled; }
            set { btnRefresh.Enabled = value; }
        }

        public void InvokeChange()
        {
            // Calls the click handler directly with null arguments, which that handler never
            // reads.
            btnRefresh_Click(null, null);
        }

        [Category("Filter control"), Description("Картинка на кнопке"), Browsable(true)]
        public Image ButtonImage
        {
            get { return btnRefresh.Image; }
            set
            {
                btnRefresh.Image = value;
                // Custom has no case in the ButtonType switch, so the image set here is kept.
                ButtonType = FilterButtonType.Custom;
            }
        }
        [Category("Filter control"), Description("Надпись на кнопке"), Browsable(true)]
        public string ButtonText
        {
            get { return btnRefresh.Text; }
            set
            {
                btnRefresh.Text = value;
                ButtonType = FilterButtonType.Custom;
            }
        }

        /// <summary>
        /// The initializer does not run the setter, so the designer's bottom docking stays until
        /// FilterFaceStyle is assigned.
        /// </summary>
        ShowFilterStyle m_showfilterstyle = ShowFilterStyle.ButtonIsUp;
        [Category("Filter control"), Description("Тип отображения фильтра"), Browsable(true)]
        public ShowFilterStyle FilterFaceStyle
        {
            get { return m_showfilterstyle; }
            set
            {
                m_showfilterstyle = value;
                switch (value)
                {
                    case ShowFilterStyle.ButtonIsUp:
                        this.pnlButton.Dock = DockStyle.Top;
                        // Puts the list below the docked button panel. With Height 337 and a 33 px
                        // button panel, flowPanel becomes 304 tall.
                        this.flowPanel.Location = new Point(0, this.pnlButton.Bottom);
                        this.flowPanel.Size = new Size(this.Width, this.Height - this.pnlButton.Height);
                        break;
                    case ShowFilterStyle.ButtonIsUnder:
                        this.pnlButton.Dock = DockStyle.Bottom;
                        this.flowPanel.Location = new Point(0,0);
                        // After bottom docking, pnlButton.Top equals the height left for the list.
                        this.flowPanel.Size = new Size(this.Width, this.pnlButton.Top);
                        break;
                }
            }
        }

        FilterButtonType m_buttontype = FilterButtonType.Refresh;
        [Category("Filter control"), Description("Тип кнопки"), Browsable(true)]
        public FilterButtonType ButtonType
        {
            get { return m_buttontype; }
            set
            {
                // Custom, or any value not listed, leaves the text and image as they are and only
                // stores the value.
                switch (value)
                {
                    case FilterButtonType.Preview:
                        this.btnRefresh.Text = "Просмотр";
                        this.btnRefresh.Image = Common.MediaResource.MediaResource.printer_view;
                        break;
                    case FilterButtonType.Print:
                        this.btnRefresh.Text = "Печать";
                        this.btnRefresh.Image = Common.MediaResource.MediaResource.printer;
                        break;
                    case FilterButtonType.Save:
                        this.btnRefresh.Text = "Сохранить";
                        this.btnRefresh.Image = Common.MediaResource.MediaResource.save16x16;
                        break;
                    case FilterButtonType.Refresh:
                        this.btnRefresh.Text = "Обновить";
                        this.btnRefresh.Image = Common.MediaResource.MediaResource.refresh;
                        break;
                    case FilterButtonType.Cancel:
                        this.btnRefresh.Text = "Отменить";
                        this.btnRefresh.Image = Common.MediaResource.MediaResource.cancel;
                        break;
                }
                m_buttontype = value;
            }
        }
        void btnRefresh_Click(object sender, EventArgs e)
        {
            _BFC.UpdateFilter(FilterChangeSourceEnum.ButtonOrF5);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // First pass: the width for report elements is the larger of 300 and 7 px per
            // character of the longest ReportName. A 50-character name gives 350. Every panel
            // control is cast to FilterElementBase, so the panel must hold only those.
            int WidthMax = 300;
            foreach (var t in this.flowPanel.Controls)
            {
                var prnt = (((FilterElementBase)t).BaseNode);
                if (prnt != null)
                {
                    var el = ((System.Xml.XmlElement)prnt);
                    
                    if (el.Name == "ReportInReportSet")
                    {
                        int R = el.Attributes["ReportName"].Value.Length * 7;
                        WidthMax = R > WidthMax ? R : WidthMax;
                    }
                }
            }

            // Second pass: report elements get the shared WidthMax. All others, including those
            // without a BaseNode, get the control width less 23.
            foreach (Control elem in flowPanel.Controls)
            {
                var prnt = (((FilterElementBase)elem).BaseNode);
                if (prnt != null)
                {
                    if (((System.Xml.XmlElement)prnt).Name == "ReportInReportSet") elem.Width = WidthMax; else elem.Width = this.Width - 23;
                }
                else
                    elem.Width = this.Width - 23;
            }
        }

        public void AddCustomButton(Button btn)
        {
            this.pnlButton.Controls.Add(btn);
            btn.Size = this.btnRefresh.Size;
            // Each call shifts the main button left by half of its width plus four right margins
            // of the new button. With width 100 and margin 3, that is (100+12)/2 = 56 px. Index 0
            // is btnRefresh, so every later button is re-placed to its right at Right + 3*i +
            // 100*(i-1).
            this.btnRefresh.Left -= (this.btnRefresh.Width + btn.Margin.Right * 4) / 2;
            for (int i = 1; i < this.pnlButton.Controls.Count; i++)
            {
                this.pnlButton.Controls[i].Location = new Point(this.btnRefresh.Right + this.btnRefresh.Margin.Right * i + this.btnRefresh.Width * (i - 1), this.btnRefresh.Top);
            }

            this.AdditionalButtons.Add(btn);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only when disposing explicitly and the container
            // exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        System.ComponentModel.IContainer components;
        protected FlowLayoutPanel flowPanel;
        private Panel pnlButton;
        private Button btnRefresh;

        #region Windows Form Designer generated code

        /// <summary>
        /// Anchors the list on all four sides with scrolling, docks the button panel at the bottom
        /// and anchors the button to that panel's bottom edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.pnlButton = new System.Windows.Forms.Panel();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.pnlButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowPanel
            // 
            this.flowPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowPanel.AutoScroll = true;
            this.flowPanel.Location = new System.Drawing.Point(0, 0);
            this.flowPanel.Name = "flowPanel";
            this.flowPanel.Size = new System.Drawing.Size(396, 301);
            this.flowPanel.TabIndex = 0;
            // 
            // pnlButton
            // 
            this.pnlButton.Controls.Add(this.btnRefresh);
            this.pnlButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButton.Location = new System.Drawing.Point(0, 304);
            this.pnlButton.Name = "pnlButton";
            this.pnlButton.Size = new System.Drawing.Size(396, 33);
            this.pnlButton.TabIndex = 0;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRefresh.Image = global::Common.MediaResource.MediaResource.refresh;
            this.btnRefresh.Location = new System.Drawing.Point(158, 3);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(100, 28);
            this.btnRefresh.TabIndex = 0;
            this.btnRefresh.Text = "Обновить";
            this.btnRefresh.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnRefresh.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // FilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlButton);
            this.Controls.Add(this.flowPanel);
            this.Name = "FilterControl";
            this.Size = new System.Drawing.Size(396, 337);
            this.pnlButton.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
