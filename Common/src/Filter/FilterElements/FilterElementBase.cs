/*
 * A WinForms user control that forms one row of a filter panel: a caption label, an optional "use
 * it" checkbox, and a right-docked panel that holds the element's input controls. LoadFromXml or
 * LoadFromXmlReportNames copies settings from an XML node into fields and the checkbox and
 * computes a minimum size, and OnCreateControl then shifts the caption and control panel if the
 * checkbox is in use. Ticking the checkbox, the popup menu's refresh, and F5 all end in
 * UpdateFilter on the owning BaseFilterComponent, each with its own change source. The static
 * ParseString and the date helpers turn XML text into numbered relation placeholders and dates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common;
using System.Drawing.Drawing2D;
using System.Xml;
using Torsalin.Common.Querying.Filters;
using Torsalin.Common.Querying;
using System.Data.SQLite;
using Common.CustomControls;
using System.Drawing.Text;
using Common.Dumper;
using System.ServiceModel;

namespace Common.Filter.FilterElements
{
    public partial class FilterElementBase : UserControl
    {
        /// <summary>
        /// Owning filter component. UpdateTheFilter and the checkbox handler check it for null
        /// before calling UpdateFilter.
        /// </summary>
        public BaseFilterComponent _bfk;
        protected FilterType m_Type;
        protected string m_ReturnColumn;
        protected Type m_ReturnType;
        /// <summary>
        /// Set from the "CanBeNull" attribute; only the exact lowercase text "true" makes it true.
        /// </summary>
        public bool CanBeNull;
        /// <summary>
        /// Created in the constructor; its OnRefresh event runs UpdateTheFilter. LoadFromXml turns
        /// refresh off for FilterTypes.Filter.
        /// </summary>
        public PoupUpMn SysMenu;
        /// <summary>
        /// Whether the checkbox is shown; the layout for it is applied in OnCreateControl.
        /// </summary>
        private bool _SwitchUse;
        /// <summary>
        /// Whether the element is switched on; the checkbox handler keeps it equal to the checkbox
        /// state.
        /// </summary>
        private bool _SwitchUseState;

        protected string DoCustomFormatKey;
        /// <summary>
        /// Read from "CustomSwitchFormat" only when SwitchUse is set, and exposed through
        /// SwitchUseKey.
        /// </summary>
        protected string DoCustomSwitchFormatKey;
        public ParsedRelationString ParsedRelObj;
        public string LinkLabelString { get; set; }
        public XmlNode BaseNode { get; set; }

        protected bool _IsReady;

        //Тогда если размер фильтра автоподбираемый
        private bool _DoDinamikAutosize;

        public bool IsFaulted { get; set; }
        public bool UseColorStates = true;
        public Color FilterUseColor = Color.Yellow;

        /// <summary>
        /// Set to a one-item array holding ReturnType when the XML node has a Type attribute.
        /// </summary>
        public Type[] InputTypes;


        public virtual event EventHandler ElementChanged;
        public virtual event EventHandler ElementGotFocus;

        public FilterElementBase()
        {
            // InitializeComponent runs first because the following lines use lblCaption and other
            // designer controls.
            InitializeComponent();
            SysMenu = new PoupUpMn();
            SysMenu.OnRefresh += new PoupUpMn.DeligateClick(SysMenu_OnRefresh);
            _IsReady = true;
            lblCaption.Text = Caption;

            lblCaption.SizeChanged += new EventHandler(lblCaption_SizeChanged);
        }

        private void lblCaption_SizeChanged(object sender, EventArgs e)
        {
        }

        void SysMenu_OnRefresh()
        {
 	        UpdateTheFilter();
        }
        public void UpdateTheFilter()
        {
            if (_bfk != null)
                _bfk.UpdateFilter(FilterChangeSourceEnum.FromCode);
        }
        private void mi_Click(object sender, EventArgs e)
        {
            _bfk.UpdateFilter(FilterChangeSourceEnum.ButtonOrF5); 
        }

        /// <summary>
        /// The setter only stores the flag; the caption and panel are moved in OnCreateControl, so
        /// set it before the control is created.
        /// </summary>
        public bool SwitchUse
        {
            get { return _SwitchUse; }
            set { _SwitchUse = value; }
        }

        /// <summary>
        /// The caption has no field of its own; it reads and writes lblCaption.Text.
        /// </summary>
        public string Caption
        {
            get { return lblCaption.Text; }
            set
            {
                lblCaption.Text = value;
            }
        }

        public bool IsReady
        {
            get
            {
                return _IsReady;
            }
        }

        protected BaseFilterComponent FilterComponent
        {
            get
            {
                return _bfk;
            }
        }

        /// <summary>
        /// When the switch is used, the caption moves right of the checkbox, and the control panel
        /// moves right and narrows by the checkbox width so its right edge stays put. With the
        /// designer's sizes and a 15 px checkbox, the panel goes from Left 137, Width 195 to Left
        /// 152, Width 180. Child controls are enabled to match the stored switch state.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (SwitchUse)
            {
                lblCaption.Left = cbx_UseIt.Left + cbx_UseIt.Width;
                pnlCtrls.Left += cbx_UseIt.Width;
                pnlCtrls.Width -= cbx_UseIt.Width;

                foreach (Control c in pnlCtrls.Controls)
                {
                    c.Enabled = _SwitchUseState;
                }
            }
            else
            {
                // 3 matches the control's left padding.
                lblCaption.Left = 3;
                cbx_UseIt.Visible = false;
            }

        }

        /// <summary>
        /// The setter only stores the value; it does not change the checkbox or enable or disable
        /// child controls.
        /// </summary>
        public bool SwitchUseState
        {
            get
            {
                return _SwitchUseState;
            }
            set
            {
                _SwitchUseState = value;
            }
        }

        public string SwitchUseKey { get { return DoCustomSwitchFormatKey; } }

        public FilterType Type 
        {
            get 
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        public string ReturnColumn
        {
            get
            {
                return m_ReturnColumn;
            }
            set
            {
                m_ReturnColumn = value;
            }
        }

        public Type ReturnType
        {
            get
            {
                return m_ReturnType;
            }
            set
            {
                m_ReturnType = value;
            }
        }

        /// <summary>
        /// The setter reapplies the layout even when the value is unchanged. If off, the caption
        /// gets a fixed width up to the control panel's left edge and is anchored on all sides so
        /// it stretches with the control. If on, it sizes to its text and stays anchored top-left.
        /// </summary>
        public bool DoDinamikAutosize 
        {
            get
            {
                return _DoDinamikAutosize;
            }
            set
            {
                if (value != _DoDinamikAutosize)
                {
                    _DoDinamikAutosize = value;
                }

                if (!_DoDinamikAutosize)
                {
                    lblCaption.AutoSizeByText = false;
                    lblCaption.Width = pnlCtrls.Left;
                    lblCaption.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                }
                else
                {
                    lblCaption.AutoSizeByText = true;
                    lblCaption.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                }
            }
        }

        public virtual Object Value
        {
            get
            {
                throw new Exception("Не определено");
            }
        }

        /// <summary>
        /// The base returns success with all out values null.
        /// </summary>
        public virtual bool TryGetObjects(bool bForStore, out object[] objects, out string[] paramnames, out string cmdstring)
        {
            objects = null;
            paramnames = null;
            cmdstring= null;
            return true;
        }

        public virtual bool TrySetObjects(object[] objects)
        {
            return true;
        }

        public virtual string ToString(FilterToStringOptions Opts, string SubParameters)
        {
            return null;
        }

        /// <summary>
        /// Each attribute is optional, and a missing one leaves the current value. Type is prefixed
        /// with "System.", so "Int32" gives System.Int32; Type.GetType returns null for a name it
        /// cannot resolve.
        /// </summary>
        public virtual void LoadFromXml(XmlNode node, FilterTypes fType, Reporting.ReportStruct rs = new Reporting.ReportStruct())
        {
            BaseNode = node;
            if (node.Attributes["Type"] != null)
            {
                ReturnType = System.Type.GetType("System." + node.Attributes["Type"].Value);
                InputTypes = new Type[] { ReturnType };
            }
            if (node.Attributes["Name"] != null)
                this.Name = node.Attributes["Name"].Value;

            if (node.Attributes["ReturnValueName"] != null)
                ReturnColumn = node.Attributes["ReturnValueName"].Value;

            if (node.Attributes["CanBeNull"] != null)
                CanBeNull = node.Attributes["CanBeNull"].Value == "true";

            if (node.Attributes["CustomFormat"] != null)
                DoCustomFormatKey = node.Attributes["CustomFormat"].Value;

            if (node.Attributes["Caption"] != null)
            {
                lblCaption.Text = node.Attributes["Caption"].Value;
                Caption = lblCaption.Text;
            }

            if (node.Attributes["SwitchUse"] != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and throws
                // FormatException for other text. If SwitchUse is given without SwitchUseState,
                // the earlier state is kept.
                _SwitchUse = Convert.ToBoolean(node.Attributes["SwitchUse"].Value);
                if (node.Attributes["SwitchUseState"] != null)
                    _SwitchUseState = Convert.ToBoolean(node.Attributes["SwitchUseState"].Value);
            }
            else
                _SwitchUseState = true;

            cbx_UseIt.Visible = _SwitchUse;
            // If Checked changes, CheckedChanged fires, which enables or disables the child
            // controls and calls UpdateFilter when an owner is set.
            cbx_UseIt.Checked = _SwitchUseState;

            if (_SwitchUse)
            {
                if (node.Attributes["CustomSwitchFormat"] != null)
                    DoCustomSwitchFormatKey = node.Attributes["CustomSwitchFormat"].Value;
            }

            int b = 0;
            if(cbx_UseIt.Visible)
                b = cbx_UseIt.Width;
            // Minimum width is the checkbox width if it is visible, plus the caption's right edge,
            // the control panel and 2 px. With a visible 15 px checkbox, caption at 3 with width
            // 39, and a 195 px panel, this gives 254; the height stays the same.
            MinimumSize = new Size(b + lblCaption.Left + lblCaption.Width + pnlCtrls.Width + 2, Height);

            //Для всех элементов фильтра выпадающим меню, кроме Фильтра, добавляем функциональность "обновить"
            if(fType == FilterTypes.Filter)
                SysMenu.IsRefreshExist = false;
        }

        public virtual void ParentChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// If the text does not parse as a date, each space-separated token is read as a number
        /// followed by a unit letter (Y, M or D, any case) and added in turn to a running date that
        /// starts at baseDT. "-1m 5d" gives baseDT minus one month plus five days. "F" resets to 1
        /// January of the running year, so order matters: "f 2m" gives 1 March, but "2m f" gives 1
        /// January. Tokens ending in other letters are ignored, and a number that does not parse
        /// throws FormatException.
        /// </summary>
        protected DateTime GetDateTimeFromNode(string s, DateTime baseDT)
        {
            //Попытаемся распарсить как стандартную дату
            DateTime dt;
            if (DateTime.TryParse(s, out dt))
                return dt;

            //Не вышло... значит это специфический  формат
            DateTime mod = baseDT;
            string []modArr = s.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            // Empty or all-space input gives the current time, not baseDT.
            if(modArr.Length == 0)
            {
                mod = DateTime.Now;
            }
            for (int i = 0; i < modArr.Length; i++)
            {
                switch (modArr[i][modArr[i].Length - 1])
                {
                    case 'Y':
                    case 'y':
                        mod = mod.AddYears(int.Parse(modArr[i].Substring(0, modArr[i].Length - 1)));
                        break;
                    case 'M':
                    case 'm':
                        mod = mod.AddMonths(int.Parse(modArr[i].Substring(0, modArr[i].Length - 1)));
                        break;
                    case 'D':
                    case 'd':
                        mod = mod.AddDays(int.Parse(modArr[i].Substring(0, modArr[i].Length - 1)));
                        break;
                    case 'F':
                    case 'f':
                        mod = new DateTime(mod.Year, 1, 1);
                        break;
                }
            }

            return mod;
        }

        /// <summary>
        /// If one string parses as a date, the other is taken relative to it, and d1 is tried
        /// first. If neither parses, both are taken relative to the current time, which is read
        /// separately for each.
        /// </summary>
        protected DateTime[] GetDateTimePair(string d1, string d2)
        {
            DateTime dt1, dt2;
            if (DateTime.TryParse(d1, out dt1))
                dt2 = GetDateTimeFromNode(d2, dt1);
            else if (DateTime.TryParse(d2, out dt2))
                dt1 = GetDateTimeFromNode(d1, dt2);
            else
            {
                dt1 = GetDateTimeFromNode(d1, DateTime.Now);
                dt2 = GetDateTimeFromNode(d2, DateTime.Now);
            }

            return new DateTime[] { dt1, dt2 };
        }

        /// <summary>
        /// Occurrences of GetCurrent[x], then GetSetting[x], then GetParent[x] are replaced with
        /// {0}, {1} and so on, and one SimpleRel is added per replacement, so the position in
        /// Relations equals the placeholder number. "a=GetSetting[S] and b=GetCurrent[C]" becomes
        /// "a={1} and b={0}". A null input returns an empty result with ParsedString unset.
        /// </summary>
        public static ParsedRelationString ParseString(string valuestring)
        {
            ParsedRelationString prs = new ParsedRelationString();

            if (valuestring == null)
                return prs;

            int ind = 0;
            int count = 0;

            while ((ind = valuestring.IndexOf("GetCurrent[")) >= 0)
            {
                // A missing closing bracket throws.
                int end = valuestring.IndexOf(']', ind + 1);
                if (end > ind)
                {
                    string mod = valuestring.Substring(ind + "GetCurrent[".Length, end - ind - "GetCurrent[".Length);
                    string subpar = null;
                    // After "]." the subparameter takes digits and Char.IsSymbol characters up to
                    // the first other character. If none match, subpar stays null, and only the
                    // bracketed part is replaced, which leaves the dot in the text.
                    if (end + 1 < valuestring.Length && valuestring[end + 1] == '.')    //Пременная еще содержит и подпараметры
                    {
                        for (int i = end + 2; i < valuestring.Length; i++)
                        {
                            if (Char.IsNumber(valuestring[i]) || Char.IsSymbol(valuestring[i]))
                                subpar += valuestring[i];
                            else
                                break;
                        }
                    }
                    SimpleRel _sr;
                    prs.Relations.Add(_sr = new SimpleRel(RelationFunction.GetCurrent, mod) { SubParameterString = subpar });
                    // Replace swaps every identical occurrence, so a repeated reference gets one
                    // placeholder and one relation.
                    if (subpar == null)
                        valuestring = valuestring.Replace("GetCurrent[" + mod + "]", "{" + count.ToString() + "}");
                    else
                        valuestring = valuestring.Replace("GetCurrent[" + mod + "]." + subpar, "{" + count.ToString() + "}");
                }
                else throw new Exception("Error! Bad Sql string in xml");

                count++;
            }
            while ((ind = valuestring.IndexOf("GetSetting[")) >= 0)
            {
                int end = valuestring.IndexOf(']', ind + 1);
                if (end > ind)
                {
                    string mod = valuestring.Substring(ind + "GetSetting[".Length, end - ind - "GetSetting[".Length);
                    
                    prs.Relations.Add(new SimpleRel(RelationFunction.GetSetting, mod));
                    valuestring = valuestring.Replace("GetSetting[" + mod + "]", "{" + count.ToString() + "}");
                }
                else throw new Exception("Error! Bad Sql string in xml");

                count++;
            }
            while ((ind = valuestring.IndexOf("GetParent[")) >= 0)
            {
                int end = valuestring.IndexOf(']', ind + 1);
                if (end > ind)
                {
                    string mod = valuestring.Substring(ind + "GetParent[".Length, end - ind - "GetParent[".Length);
                    
                    prs.Relations.Add(new SimpleRel(RelationFunction.GetParent, mod));
                    valuestring = valuestring.Replace("GetParent[" + mod + "]", "{" + count.ToString() + "}");
                }
                else throw new Exception("Error! Bad Sql string in xml");

                count++;
            }

            prs.ParsedString = valuestring;

            return prs;
        }

        /// <summary>
        /// Enables the panel's child controls to match the checkbox, stores the state, and asks the
        /// owner to refresh as an automatic change.
        /// </summary>
        private void cbx_UseIt_CheckedChanged(object sender, EventArgs e)
        {
            foreach (Control c in pnlCtrls.Controls)
                c.Enabled = cbx_UseIt.Checked;
            _SwitchUseState = cbx_UseIt.Checked;

            if (_bfk != null)
                _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        public virtual FilterDescriptor ToFilterDescriptor()
        {
            return null;
        }

        /// <summary>
        /// Only the ReportName caption is read. Attributes is null for nodes that are not elements,
        /// so it is checked first.
        /// </summary>
        public virtual void LoadFromXmlReportNames(XmlNode node, FilterTypes fType, Reporting.ReportStruct rs = new Reporting.ReportStruct()) 
        {
            BaseNode = node;
            if (node.Attributes != null && node.Attributes["ReportName"] != null)
            {
                lblCaption.Text = node.Attributes["ReportName"].Value;
                Caption = lblCaption.Text;
            }

            // The state is always reset to off, so a visible checkbox ends unchecked and its
            // controls end disabled.
            _SwitchUseState = false;

            cbx_UseIt.Visible = _SwitchUse;
            cbx_UseIt.Checked = _SwitchUseState;

            int b = 0;
            if (cbx_UseIt.Visible)
                b = cbx_UseIt.Width;
            MinimumSize = new Size(b + lblCaption.Left + lblCaption.Width + pnlCtrls.Width + 2, Height);
            if (fType == FilterTypes.Filter)
                SysMenu.IsRefreshExist = false;
        }

        /// <summary>
        /// The caption is made at least 50 px wide. A 39 px caption at Left 3 with a 195 px panel
        /// and a 10 px separator gives a width of 50 + 3 + 195 + 10 = 258; the separator counts
        /// even when hidden.
        /// </summary>
        public void MinimizeTheSize()
        {
            if (lblCaption.Width < 50)
                lblCaption.Width = 50;
            this.Width = lblCaption.Width + lblCaption.Left + pnlCtrls.Width + pnlSep.Width;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
       {
            base.OnPaint(e);
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            // F5 pressed anywhere inside the control refreshes the filter, and the key is still
            // passed to the base class, so it is not consumed.
            if (keyData == Keys.F5)
            {
                _bfk.UpdateFilter(FilterChangeSourceEnum.ButtonOrF5);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
