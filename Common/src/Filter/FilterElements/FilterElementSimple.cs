/*
 * Turns one XML filter definition into an input control, and the user's entry into query
 * conditions. LoadFromXml reads type, operator and mask attributes, then LoadControls places
 * either an ExtDataTimeBox or a borderless MaskedTextBox in pnlCtrls and stores it in m_ctrl,
 * which later methods cast according to ReturnType. TryGetObjects yields a parameterized condition
 * with values, ToFilterDescriptor wraps those values, and ToString builds a condition with the
 * value written as a quoted literal. Control events raise ElementChanged or ElementGotFocus and
 * ask _bfk to refresh the filter or check dependent elements. FilterElementContainer instead hosts
 * one arbitrary control in the same panel.
 */
namespace Common.Filter.FilterElements
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Xml;
	using DataBaseSQLite;
	using Common.Reporting;

	/// <summary>
	/// Summary description for FilterElementSimple.
	/// </summary>
	public class FilterElementSimple : FilterElementBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the ExtDataTimeBox for DateTime filters and the MaskedTextBox otherwise; only
		/// LoadControls sets it.
		/// </summary>
		protected Control m_ctrl;
        /// <summary>
        /// Used by ToString; integer filters replace it with the '&lt;' or '&gt;' typed in the
        /// entry.
        /// </summary>
        public string CompareOperator = "=";
        /// <summary>
        /// When false, ToString treats text equal to the mask's literal characters as empty and
        /// strips those characters from the value.
        /// </summary>
        public bool UseMaskWithoutValue = true;


	    public FilterElementSimple()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		protected string Mask { get; set; }


		public override event EventHandler ElementChanged;

        public override event EventHandler ElementGotFocus;

        /// <summary>
        /// Text saved when the box got focus, compared on focus loss to decide whether to refresh.
        /// </summary>
        private string last_txt_value;

		public override void LoadFromXml(XmlNode node, FilterTypes fType, ReportStruct rs)
		{
			base.LoadFromXml(node, fType, new ReportStruct());
			// A DateTime element returns early, so the operator, mask and UseMaskWithoutValue
			// attributes are only read for other types. Its default value is the current time in
			// the current culture's "g" format.
			if (node.Attributes["Type"] != null && node.Attributes["Type"].Value == "DateTime")
			{
				ReturnType = typeof (DateTime);
				if (node.Attributes["Value"] != null)
					ParsedRelObj = ParseString(node.Attributes["Value"].Value);
				else
					ParsedRelObj = ParseString(DateTime.Now.ToString("g", CultureInfo.CurrentCulture.DateTimeFormat));
				LoadControls();
				return;
			}
            if (node.Attributes["CompareOperator"] != null)
                CompareOperator = node.Attributes["CompareOperator"].Value;
			Type = FilterType.Single;
            if (node.Attributes["Mask"] != null)
			{
				Mask = node.Attributes["Mask"].Value;
			}
            if (node.Attributes["UseMaskWithoutValue"] != null)
            {
                // bool.Parse accepts only true or false, in any letter case, and throws otherwise.
                UseMaskWithoutValue = bool.Parse(node.Attributes["UseMaskWithoutValue"].Value);
            }
			if (node.Attributes["Value"] != null) ParsedRelObj = ParseString(node.Attributes["Value"].Value);
            else ParsedRelObj = ParseString("");
			
			LoadControls();
		}

		/// <summary>
		/// Needs ReturnType and Mask already set, which LoadFromXml does before calling it.
		/// </summary>
		public void LoadControls()
		{
			if (ReturnType == typeof (DateTime))
			{
				var dtp = new ExtDataTimeBox(false) {ContextMenu = SysMenu, TimeType = TimeEditType.Date, Width = 86};
			    pnlCtrls.Controls.Add(dtp);
				dtp.Dock = DockStyle.Fill;
				Type = FilterType.Single;
				m_ctrl = dtp;
				dtp.DateValueChanged += dtp_ValueChanged;
			    dtp.WeShowUserhange += dtp_WeShowUserhange;
			}
			else
			{
				// The text box sits borderless inside a panel of the same colour, offset by 3
				// pixels, so the panel acts as its margin.
				var txt = new MaskedTextBox();
				var pnl = new Panel();
                pnl.BackColor = txt.BackColor;
				pnl.BorderStyle = BorderStyle.None;
				txt.BorderStyle = BorderStyle.None;
				txt.Height = pnlCtrls.Height;
				txt.ContextMenu = SysMenu;
				pnl.Controls.Add(txt);
				txt.Top = 3;
                txt.Left = 3;
				pnl.Height = pnlCtrls.Height;
				txt.Width = 195;
				pnl.Width = txt.Width;
				pnlCtrls.Controls.Add(pnl);
				pnl.Dock = DockStyle.Fill;
				// An empty Mask leaves the box unmasked, accepting free text.
				if (!string.IsNullOrEmpty(Mask))
				{
					txt.Mask = this.Mask;
				}
				m_ctrl = txt;
				txt.TextChanged += txt_TextChanged;
				txt.GotFocus += txt_GotFocus;
				txt.LostFocus += txt_LostFocus;
			}
		}

		/// <summary>
		/// Refreshes only when an owning filter exists and its TheFilterType is non-zero.
		/// </summary>
		private void dtp_WeShowUserhange(object sender, EventArgs e)
		{
            if (_bfk != null && _bfk.TheFilterType != 0)
		    {
                _bfk.UpdateFilter(FilterChangeSourceEnum.ButtonOrF5);
            }
		}

		void txt_GotFocus(object sender, EventArgs e)
		{
            if (sender is MaskedTextBox) last_txt_value = (sender as MaskedTextBox).Text;
		    if (ElementGotFocus != null) ElementGotFocus(this, e);
		    
		}

		/// <summary>
		/// Refreshes only if the text differs from the one saved on focus and the owner is not in
		/// manual update mode.
		/// </summary>
		void txt_LostFocus(object sender, EventArgs e)
		{
		    if (sender is MaskedTextBox && last_txt_value != (sender as MaskedTextBox).Text && !_bfk.ManualUpdate)
		        _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
		}

        /// <summary>
        /// Each keystroke notifies listeners and lets the owner re-check dependent elements; the
        /// refresh itself waits for focus loss.
        /// </summary>
        void txt_TextChanged(object sender, EventArgs e){
            if (ElementChanged != null) ElementChanged(this, e);
            _bfk.CheckFilterDependenceWhenElementChanged(this); 
        }
		
		void dtp_ValueChanged(object sender, EventArgs e)
		{
		    if (ElementChanged != null) ElementChanged(this, e);
			// A change made while the popup is showing raises ElementChanged and the dependence
			// check, but no refresh.
			if (!((ExtDataTimeBox)sender).IsPopupShowed &&_bfk != null && _bfk.TheFilterType != 0)
				_bfk.UpdateFilter(FilterChangeSourceEnum.ButtonOrF5);
            if (_bfk != null)
                _bfk.CheckFilterDependenceWhenElementChanged(this);
		}

        
		/// <summary>
		/// Returns true with no condition when there is no column, or when a non-store call sees an
		/// empty non-date entry. It returns false when the entry could not be read.
		/// </summary>
		public override bool TryGetObjects(bool bForStore, out object[] objects, out string[] paramnames, out string cmdstring)
        {
            bool res=false;
            if (ReturnColumn == "") 
            {
                objects = null;
                paramnames = null;
                cmdstring = "";
                return true;
            }
			string cop = "";
			string val = m_ctrl.Text.Replace(" ", "");
	        objects = null;
			paramnames = null;
			cmdstring = "";
            if (!bForStore && val == "" && ReturnType != typeof(DateTime))
                return true;

            if (ReturnType == typeof(Int32))
            {
                int rowi = 0;

                // Only '<' and '>' may precede the first digit, and any other character makes the
                // method return false. The operator depends on where those signs appear anywhere
                // in the text; for example, "<>15" gives rowi 2 and "Col <> @Col" with value 15.
                for (int i = 0; i < val.Length; i++)
                {
                    if (val[i] >= '0' && val[i] <= '9') { rowi = i; break; }
                    if (val[i] != '<' && val[i] != '>') return false; 
                }
                
                int beg = val.IndexOf('<');
                int end = val.IndexOf('>');
                if (beg >= 0 && end >= 0) cop = " <> ";
                else if (beg >= 0) cop = " < ";
                else if (end >= 0) cop = " > ";
                else cop = " = ";

                Int32 intval = 0;
				// Text with no digit at all fails to parse, so the result is false while objects
				// still holds 0.
				res = Int32.TryParse(val.Substring(rowi), out intval);
				objects = new object[] { intval };
				paramnames = new string[] { "@" + ReturnColumn };
                cmdstring = ReturnColumn + cop + "@" + ReturnColumn;
                // CanBeNull widens the match to rows where the column is NULL, e.g. "((Col = @Col)
                // or Col IS NULL)".
                if (CanBeNull)
                {
                    cmdstring = "((" + cmdstring + ") or " + ReturnColumn + " IS NULL)";
                }
                return res;
            }
			if (ReturnType == typeof (String))
			{
				// A masked string loses its spaces, while an unmasked one is passed exactly as
				// typed; the comparison here is always equality.
				objects = new object[] {string.IsNullOrEmpty(Mask) ? m_ctrl.Text : val};
				paramnames = new string[] {"@"+ReturnColumn};
				cmdstring = ReturnColumn + " = @" + ReturnColumn;
				return true;
			}
			if (ReturnType == typeof (DateTime))
			{
                var isCustom = false;
                // A custom formatter may return the whole condition and set isCustom, in which
                // case no parameter objects are produced.
                if (DoCustomFormatKey != null)
                {
					var clsEd = Sets.GlobSet.ClassEd;
                    cmdstring = clsEd.onCustomFormat(DoCustomFormatKey, ReturnColumn, ((ExtDataTimeBox)m_ctrl).DateValue, ref isCustom);
                }
                
                if(!isCustom)
                {
                    objects = new object[] { ((ExtDataTimeBox)m_ctrl).DateValue };
                    paramnames = new string[] { "@" + ReturnColumn };
                    cmdstring = ReturnColumn + " = @" + ReturnColumn;
                }
			    return true;
			}
			objects = null;
			paramnames = null;
			cmdstring = "";
			return false;
		}

		/// <summary>
		/// Only objects[0] is used; a null array changes nothing and still returns true.
		/// </summary>
		public override bool TrySetObjects(object[] objects)
		{
			if (objects != null)
			{
				if (m_ReturnType == typeof (DateTime))
				{
					((ExtDataTimeBox)m_ctrl).DateValue = (DateTime) objects[0];
				}
				else if(m_ReturnType == typeof(String))
				{
					m_ctrl.Text = (objects[0].ToString());
				}
				else
				{
				    m_ctrl.Text = (objects[0].ToString());
				}
			}
			return true;
		}

		public override Torsalin.Common.Querying.Filters.FilterDescriptor ToFilterDescriptor()
		{
			object[] objects;
			string[] paranames;
			string cmdstring;

			// An Equal descriptor is built from the values TryGetObjects returns; a failed read,
			// an empty entry or a custom date condition gives null.
			if (TryGetObjects(false, out objects, out paranames, out cmdstring))
			{
				if (objects != null)
					return new Torsalin.Common.Querying.Filters.FilterDescriptor(ReturnColumn,
                        Torsalin.Common.Querying.Filters.FilterCondition.Equal) { Values = objects };
				return null;
			}
			return null;
		}

		/// <summary>
		/// ValueAndName produces a condition with the value inlined as a quoted literal. Any other
		/// option returns just the displayed value, with dates written as MM.dd.yyyy.
		/// </summary>
		public override string ToString(FilterToStringOptions opts, string SubParameters)
        {
            if (opts == FilterToStringOptions.ValueAndName)
            {
                if (ReturnColumn == "") return null;

                string tempStr;
                // A custom formatter's result is returned directly. Without a custom formatter,
                // the string built by the switch is what the DateTime branch further down returns,
                // so the operator, quoting and CanBeNull wrapping below are not applied to dates.
                if (ReturnType == typeof(DateTime))
                {
                    var isCustom = false;
                    if (DoCustomFormatKey != null)
                    {
						tempStr = Sets.GlobSet.ClassEd.onCustomFormat(DoCustomFormatKey, ReturnColumn, ((ExtDataTimeBox)m_ctrl).DateValue, ref isCustom);
                    }
                    else tempStr = "";

                    DateTime temp_time = ((ExtDataTimeBox)m_ctrl).DateValue;

                    if(!isCustom)
                        switch (((ExtDataTimeBox)m_ctrl).TimeType)
                        {
                            // Combines the date with the box's hour and minute, with seconds
                            // zeroed.
                            case TimeEditType.DateTime:
                                temp_time = new DateTime(temp_time.Year, temp_time.Month, temp_time.Day, ((ExtDataTimeBox)m_ctrl).TimeValue.Hours.Value,
                                    ((ExtDataTimeBox)m_ctrl).TimeValue.Mins.Value, 0);
                                tempStr = temp_time.ToString("MM.dd.yyyy HH:mm:ss");
                                break;
                            case TimeEditType.Date:
                                temp_time = new DateTime(temp_time.Year, temp_time.Month, temp_time.Day, ((ExtDataTimeBox)m_ctrl).TimeValue.Hours.Value,
                                    ((ExtDataTimeBox)m_ctrl).TimeValue.Mins.Value, 0);
                                // A day is matched as a range from 0:00:00 to 23:59:59 on that
                                // date, written month first.
                                tempStr = String.Format("{0} >= '{1} 0:00:00' and {0} <= '{1} 23:59:59'", Name, temp_time.ToString("MM.dd.yyyy"));
                                break;
                            // Gives only hours and minutes with zero seconds, unpadded, e.g.
                            // "9:5:00".
                            case TimeEditType.Time:
                                tempStr = String.Format("{0}:{1}:00", ((ExtDataTimeBox)m_ctrl).TimeValue.Hours.Value, ((ExtDataTimeBox)m_ctrl as ExtDataTimeBox).TimeValue.Mins.Value);
                                break;
                        }
                    else
                        return tempStr;
                }
                else
                {
                    if (m_ctrl is MaskedTextBox)
                    {
                        // Digits of a "000 000 00 00" entry are joined, e.g. "123 456 78 90"
                        // becomes "1234567890".
                        if ((m_ctrl as MaskedTextBox).Mask == "000 000 00 00")
                        {
                            string numbersOnly = String.Empty;
                            string mt = m_ctrl.Text;
                            for (int i = 0; i < mt.Length; i++)
                            {
                                char chas = mt[i];
                                if (chas != ' ')
                                {
                                    numbersOnly += chas.ToString();
                                }
                            }
                            tempStr = numbersOnly;
                        }
                        else if ((m_ctrl as MaskedTextBox).Mask == "0000000000" || (m_ctrl as MaskedTextBox).Mask == "000")
                        {
                            tempStr = m_ctrl.Text.Replace(" ", "");
                        }
                        else
                            tempStr = m_ctrl.Text;
                    }
                    else
                        tempStr = m_ctrl.Text;
                }

                if (UseMaskWithoutValue)
                {
                    if (tempStr.Trim() == "") return "";
                }
                else
                {
                    // The mask's literal characters are its text with every '0' and '#' blanked
                    // and trimmed. For example, mask "00-00" gives "-", so an entry of only "-"
                    // counts as empty and "12-34" becomes "1234".
                    if ((m_ctrl as MaskedTextBox).MaskedTextProvider == null) return "";
                    else if (tempStr.Trim() == (m_ctrl as MaskedTextBox).MaskedTextProvider.Mask.Replace("0", " ").Replace("#", " ").Trim()) return "";
                    else tempStr = tempStr.Trim().Replace((m_ctrl as MaskedTextBox).MaskedTextProvider.Mask.Replace("0", " ").Replace("#", " ").Trim(), "");
                }
                
                string op = CompareOperator;
                // Integer entries take the operator from '<' and '>' instead of CompareOperator
                // and keep the text from the first digit, e.g. ">10" gives "Col > '10'".
                if (ReturnType == typeof(int))
                {
                    int beg = tempStr.IndexOf('<');
                    int end = tempStr.IndexOf('>');
                    if (beg >= 0 && end >= 0) op = "<>";
                    else if (beg >= 0) op = "<";
                    else if (end >= 0) op = ">";
                    else op = "=";

                    // rowi stays -1 when there is no digit, and the entry then gives no condition.
                    int rowi = -1;
                    for (int i = 0; i < tempStr.Length; i++)
                    {
                        if (tempStr[i] >= '0' && tempStr[i] <= '9') { rowi = i; break; }
                    }

                    if (rowi < 0) return "";
                    tempStr = tempStr.Substring(rowi);
                }

                else 
                    if (ReturnType == typeof(DateTime))
                    {
                        var isCust = false;
                        if (DoCustomFormatKey != null)
                        {
							tempStr = Sets.GlobSet.ClassEd.onCustomFormat(DoCustomFormatKey, ReturnColumn, ((ExtDataTimeBox)m_ctrl).DateValue, ref isCust);
                        }
                        return tempStr;
                    }
                    else
                        if (ReturnType == typeof(String))
                        {
                            // A like operator wraps the value in % wildcards, so "ab" matches any
                            // text containing it.
                            if (op.ToLower() == "like") tempStr = "%" + tempStr + "%";
                        }


                // Single quotes are doubled so the value stays inside its literal, e.g. O'Neil
                // becomes 'O''Neil' (SQLite has no N'' literals).
                var res = ReturnColumn + " " + op + " '" + tempStr.Replace("'", "''") + "'";

                // Rows with a NULL column also match when CanBeNull is set.
                if (CanBeNull) res = "((" + res + ") or " + ReturnColumn + " IS NULL)";

                return res;
            }
            else
            {
                if (ReturnType != typeof(DateTime))
                {
                    return m_ctrl.Text;
                }
                else
                {
                    return ((ExtDataTimeBox)m_ctrl).DateValue.ToString("MM.dd.yyyy");
                }
            }
		}

		/// <summary>
		/// Fills the control from ParsedRelObj. With DoDinamikAutosize, it sizes pnlCtrls to the
		/// measured mask text plus 15 pixels, or to 150 for dates.
		/// </summary>
		public override void ParentChanged(object sender, EventArgs e)
		{
            string valStr = FilterComponent.CompileString(ParsedRelObj);
            if (DoDinamikAutosize && m_ctrl is MaskedTextBox && !string.IsNullOrEmpty((m_ctrl as MaskedTextBox).Mask))
			{
				Graphics g = CreateGraphics();
				var nWidth = (int)g.MeasureString((m_ctrl as MaskedTextBox).Mask, Font).Width;
				pnlCtrls.Width = nWidth + 15;
				
                MinimizeTheSize();
				g.Dispose();
			}
			if (ReturnType == typeof(DateTime))
			{
                if (DoDinamikAutosize)
                {
                    pnlCtrls.Width = 150;
                    MinimizeTheSize();
                }
			        ((ExtDataTimeBox)m_ctrl).DateValue = DateTime.Parse(valStr, DateTimeFormatInfo.CurrentInfo);
			}
            else if (ReturnType == typeof(Int32))
            {
                // For integer filters, a non-blank string passed as sender overrides the stored
                // value.
                var valStrg = sender as String;
                if (!String.IsNullOrWhiteSpace(valStrg))
                {
                    m_ctrl.Text = valStrg;
                }
                else
                    m_ctrl.Text = valStr;
            }
			else
            {
                m_ctrl.Text = valStr;
            }
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // FilterElementSimple
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "FilterElementSimple";
            this.ResumeLayout(false);
		}
		#endregion
	}

	/// <summary>
	/// Hosts one externally created control instead of a generated editor, hiding every other child
	/// of the base element.
	/// </summary>
	class FilterElementContainer : FilterElementBase
	{
		public FilterElementContainer(Control ctrl)
		{
			AddControl(ctrl);
			foreach (Control ctl in Controls)
			{
				if (ctl != pnlCtrls)
				{
					ctl.Visible = false;
				}
			}
			pnlCtrls.Dock = DockStyle.Fill;
			// Only a control narrower than the element shrinks it: the minimum becomes the
			// control's size, and the size becomes that plus margins, e.g. 100×20 with margins of
			// 3 gives 106×26.
			if(ctrl.Size.Width<Size.Width)
			{
                MinimumSize = ctrl.Size;
				Size = new Size(ctrl.Size.Width + ctrl.Margin.Left + ctrl.Margin.Right,
					            ctrl.Size.Height + ctrl.Margin.Top + ctrl.Margin.Bottom);
			}
		}

		public Control ContainedControl
		{
			get
			{
				if (pnlCtrls.Controls.Count > 0)
					return pnlCtrls.Controls[0];
				return null;
			}
		}

		public void AddControl(Control Ctrl)
		{
			// Clearing first keeps at most one control in pnlCtrls, which ContainedControl
			// returns, or null when there is none.
			pnlCtrls.Controls.Clear();
			pnlCtrls.Controls.Add(Ctrl);
		}
	}
}
