/*
 * A filter bar control. It owns a BaseFilterComponent (BFC) that loads filter definitions by name
 * and reports each new element through a callback. That callback places the element in a flow
 * panel beside a refresh button docked on the right. Each added element and its child controls get
 * focus handlers that darken the bar while focus is inside it. MakeSize grows the bar to the
 * bottom of the last added element. A small holder class at the end wraps one element in a
 * ToolStripControlHost.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Filter.FilterElements;

namespace Common.Filter.filterBarComp
{
    public class filterBarComponent : UserControl
    {
        /// <summary>
        /// Pixel gap left under the last element when MakeSize computes the height.
        /// </summary>
        private static Int32 ButtomSpace = 3;

        public BaseFilterComponent BFC;
        public FlowLayoutPanel MainPanel
        {
            get
            {
                return MainFlow_pnl;
            }
        }

        private FilterElementBase _LastElement;
        /// <summary>
        /// Only swaps the button image; values other than Refresh and Stop leave it unchanged.
        /// </summary>
        public void SwitchFilterBarButton(FilterBarButtonEnum Button)
        {
            switch (Button)
            {
                case FilterBarButtonEnum.Refresh:
                    this.Update_btn.Image = global::Common.Properties.Resources.refresh;
                    break;
                case FilterBarButtonEnum.Stop:
                    this.Update_btn.Image = global::Common.Properties.Resources.stop;
                    break;
            }
        }


        public void LoadAlternateFilter(string p_filterXmlFileName, string p_filterName)
        {
            // Loads from the given XML file only when the name differs, so repeating the current
            // name does nothing. The name is set on BFC directly rather than through FilterName,
            // whose setter calls the LoadFilter overload without a file argument.
            if (this.BFC.FilterName != p_filterName)
            {
                this.BFC.FilterName = p_filterName;
                this.BFC.LoadFilter(p_filterXmlFileName, p_filterName,FilterTypes.TableFilter);
            }
        }

        public void AddFilterElement(Filter.FilterElements.FilterElementBase Element)
        {
            // The minimum size is cleared and dynamic autosize is turned on so the element shrinks
            // to its content in the flow panel.
            Element.MinimumSize = new Size(0, 0);
            
            Element.pnlSep.Visible = true; 
            Element.DoDinamikAutosize = true;
            Element.MinimizeTheSize();
            MainFlow_pnl.Controls.Add(Element);
            // Kept for MakeSize, which measures the bar's height from this element's bottom edge.
            this._LastElement = Element;

            ScanForGotAndLostFocus(Element);
        }

        private void ScanForGotAndLostFocus(Control ctrl)
        {
            // Hooks this control and, recursively, every child it has now; controls added to it
            // later get no handlers.
            ctrl.GotFocus += new EventHandler(ctrl_GotFocus);
            ctrl.LostFocus += new EventHandler(ctrl_LostFocus);
            foreach (Control Ctrl in ctrl.Controls)
            {
                ScanForGotAndLostFocus(Ctrl);
            }
        }

        void ctrl_LostFocus(object sender, EventArgs e)
        {
            // Moving focus between controls inside the bar keeps the dark color; it is reset only
            // once focus has left the whole bar.
            if (!ContainsFocus)
            {
                BackColor = MainFlow_pnl.BackColor = SystemColors.Control;
            }
        }

        void ctrl_GotFocus(object sender, EventArgs e)
        {
            // The refresh button keeps the normal color so it stands out against the darkened bar.
            BackColor = MainFlow_pnl.BackColor = Color.FromKnownColor(KnownColor.ControlDark);
            Update_btn.BackColor = SystemColors.Control;
            Refresh();
        }

        public void AddCustomControl(Control Ctrl)
        {
            // Unlike AddFilterElement, this neither updates LastElement nor hooks focus events.
            MainFlow_pnl.Controls.Add(Ctrl);
           
        }
        
        public void IncludeControlBeforeRefreshButton(Control ctrl)
        {

            ctrl.Parent = this;
            ctrl.Dock = DockStyle.Right;
            // WinForms docks controls from the back of the z-order first, so sending the button
            // panel to the back keeps it at the far right, with ctrl docked just to its left.
            Btn_pnl.SendToBack();
        }

        public void ShowControls()
        {
            this.MainFlow_pnl.Show();
        }

        public void HideControls()
        {
            this.MainFlow_pnl.Hide();
        }

        public void HideControlsExcept(string[] filters)
        {
           // Everything is hidden first, then each control whose Name equals any entry in filters
           // is shown again, so an empty array leaves all controls hidden.
           for(int i = 0; i < MainFlow_pnl.Controls.Count; i++)
           {
               MainFlow_pnl.Controls[i].Hide();
           }

           for (int j = 0; j < filters.Length; j++)
           {
               for (int i = 0; i < MainFlow_pnl.Controls.Count; i++)
               {
                   if (filters[j] == MainFlow_pnl.Controls[i].Name.ToString())
                   {
                       MainFlow_pnl.Controls[i].Show();
                   }
               }
           }

        }

        public void SetValInComboFilter(string filterName, object filterVal)
        {
            for (int i = 0; i < MainFlow_pnl.Controls.Count; i++)
            {
                if (MainFlow_pnl.Controls[i].Name.ToString() == filterName)
                {
                    // Each control with the given name is treated as a FilterElementCombo: the
                    // value is set as a one-item array and the show-all choice is turned off.
                    FilterElementCombo fae = MainFlow_pnl.Controls[i] as FilterElementCombo;
                    fae.TrySetObjects(new object[] { filterVal });
                    fae.ShowAllOption = false;
                }
            }
        }

        public void ShowAllControls()
        {
            for (int i = 0; i < MainFlow_pnl.Controls.Count; i++)
            {
                MainFlow_pnl.Controls[i].Show();
            }
        }

        public object GetValByFilterName(string filterName)
        {
            for (int i = 0; i < MainFlow_pnl.Controls.Count; i++)
            {
                if (MainFlow_pnl.Controls[i].Name.ToString() == filterName)
                {
                    object val = MainFlow_pnl.Controls[i] as FilterElementCombo;
                    // Returns the Value of the first control with a matching name, or null when
                    // none matches.
                    return ((FilterElementCombo)val).Value;
                }
            }
            
            return null;
        }
       
        public void ClearControls()
        {
            MainFlow_pnl.Controls.Clear();
            // Cleared so that MakeSize falls back to the flow panel's own height.
            _LastElement = null;
        }

       
        
        public void DetachFromBFC()
        {
            BFC.OnElementAdded -= new FilterElementAddedDelegate(BFC_OnElementAdded);
        }

        public filterBarComponent()
        {
            #region Инициализация
            BFC = new BaseFilterComponent(new FilterElementAddedDelegate(BFC_OnElementAdded));
            // When BFC cleans the filter, the bar drops all its element controls but leaves
            // LastElement as it was.
            BFC.FilterCleaning += new FilterCleaningDelegate(BFC_FilterCleaning);

            InitializeComponent();

            ToolTip ttRef = new ToolTip();
            ttRef.SetToolTip(Update_btn, "Обновить данные (F5)");
            
            this.DoubleBuffered = true;
            this.BackColor = Color.Transparent;
            #endregion
        }

        void BFC_FilterCleaning(object sender, object Param)
        {
            MainFlow_pnl.Controls.Clear();
        }

        //Метод для динамического вырастания формы по размеру элементов
        public void MakeSize()
        {
            // Nothing is resized while the bar is hidden.
            if (this.Visible)
            {
                {
                    // With the designer sizes, a 383-wide bar minus the 25-wide button panel gives
                    // a 358-wide flow panel. A last element with Top 2 and Height 21 then gives a
                    // height of 2 + 21 + 3 = 26.
                    MainFlow_pnl.Width = (this.Width - Btn_pnl.Width);
                    if (_LastElement != null)
                    {
                        this.Height = (_LastElement.Top + _LastElement.Height + ButtomSpace);
                    }
                    else
                    {
                        this.Height = MainFlow_pnl.Height;
                    }
                    // The flow panel is then stretched to the bar's new height.
                    MainFlow_pnl.Height = Height;
                }
            }
        }



        public Common.Filter.FilterElements.FilterElementBase LastElement
        {
            get { return _LastElement; }
        }
        public Common.Filter.FilterElements.FilterElementBase this[int index]
        {
            get
            {
                // Returns null when index is past the end or when the control there is not a
                // FilterElementBase.
                if (MainFlow_pnl.Controls.Count > index)
                {
                    return MainFlow_pnl.Controls[index] as Common.Filter.FilterElements.FilterElementBase;
                }

                return null;
            }
        }
        private void Update_btn_Click(object sender, EventArgs e)
        {
            BFC.UpdateFilterManual();
        }

        void BFC_OnElementAdded(object sender, FilterElementBase NewElement)
        {
            this.AddFilterElement(NewElement);
        }

        public string FilterName
        {
            get
            {
                return BFC.FilterName;
            }
            set
            {
                // Setting the current name again skips the reload.
                if (BFC.FilterName != value)
                {
                    BFC.FilterName = value;
                    BFC.LoadFilter(value, FilterTypes.TableFilter);
                }
            }
        }
        
        /*Moved From Designer*/
        private System.ComponentModel.IContainer components = null;
        private FlowLayoutPanel MainFlow_pnl;
        private Panel Btn_pnl;
        public Button Update_btn;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // BFC clears the bar's controls: only when disposed, not from the finalizer's thread
            if (disposing)
                BFC.Dispose();
            _LastElement = null;
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MainFlow_pnl = new System.Windows.Forms.FlowLayoutPanel();
            this.Btn_pnl = new System.Windows.Forms.Panel();
            this.Update_btn = new System.Windows.Forms.Button();
            this.Btn_pnl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainFlow_pnl
            // 
            this.MainFlow_pnl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MainFlow_pnl.BackColor = System.Drawing.SystemColors.Control;
            this.MainFlow_pnl.Dock = System.Windows.Forms.DockStyle.Top;
            this.MainFlow_pnl.Location = new System.Drawing.Point(0, 0);
            this.MainFlow_pnl.Name = "MainFlow_pnl";
            this.MainFlow_pnl.Size = new System.Drawing.Size(358, 25);
            this.MainFlow_pnl.TabIndex = 1;
            // 
            // Btn_pnl
            // 
            this.Btn_pnl.Controls.Add(this.Update_btn);
            this.Btn_pnl.Dock = System.Windows.Forms.DockStyle.Right;
            this.Btn_pnl.Location = new System.Drawing.Point(358, 0);
            this.Btn_pnl.Name = "Btn_pnl";
            this.Btn_pnl.Size = new System.Drawing.Size(25, 25);
            this.Btn_pnl.TabIndex = 2;
            // 
            // Update_btn
            // 
            this.Update_btn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Update_btn.Image = global::Common.Properties.Resources.refresh;
            this.Update_btn.Location = new System.Drawing.Point(1, 1);
            this.Update_btn.MaximumSize = new System.Drawing.Size(23, 23);
            this.Update_btn.Name = "Update_btn";
            this.Update_btn.Size = new System.Drawing.Size(23, 23);
            this.Update_btn.TabIndex = 0;
            this.Update_btn.UseVisualStyleBackColor = true;
            this.Update_btn.Click += new System.EventHandler(this.Update_btn_Click);
            // 
            // filterBarComponent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MainFlow_pnl);
            this.Controls.Add(this.Btn_pnl);
            this.Name = "filterBarComponent";
            this.Size = new System.Drawing.Size(383, 25);
            this.Btn_pnl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
    public class filterBarCompElementConteiner
    {

        private ToolStripControlHost _HostToolStripItem;
        private Filter.FilterElements.FilterElementBase _HostedControl;
        public Filter.FilterElements.FilterElementBase HostedControl
        {
            get
            {
                return _HostedControl;
            }
            set
            {
                // Only the stored reference changes; HostToolStripItem keeps hosting the element
                // passed to the constructor.
                _HostedControl = value;
            }
        }
        public ToolStripControlHost HostToolStripItem
        {
            get
            {
                return _HostToolStripItem;
            }
        }
        public filterBarCompElementConteiner(System.Type HostedControlType, Filter.FilterElements.FilterElementBase RealElement)
        {
            // The element itself becomes the hosted control, so it can sit in a ToolStrip.
            _HostToolStripItem = new ToolStripControlHost(RealElement);
            _HostedControl = RealElement;
        }
    }

}
