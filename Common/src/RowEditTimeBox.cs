/*
 * Edits a duration or time of day as hours and minutes in an embedded time editor, and passes it
 * in and out mostly as a count of minutes in string form. The SetValue overloads split minutes,
 * DateTime or TimeSpan input into hours and minutes and push them into the editor through
 * ApplyTime. GetValue turns them back into total minutes. The editor's change event sets
 * HasChanged, clears the yellow insert highlight and is raised again to this control's
 * subscribers. ReadOnly swaps the editor for a borderless read-only TextBox that is kept in the
 * editor's Tag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;

namespace Common
{
    public partial class RowEditTimeBox : RowEdit
    {

        /// <summary>
        /// Raised from timeEditBox1_OnValueChanged with this control as sender.
        /// </summary>
        public override event EventHandler OnValueChanged;

        public RowEditTimeBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            this.InitializeComponent();

            // The parameterless constructor does not make this subscription.
            this.timeEditBox1.OnValueChanged += this.timeEditBox1_OnValueChanged;
        }

        public override bool ReadOnly
        {
            get
            {
                // Read-only state is read from the editor's visibility, so hiding the editor any
                // other way also reports read-only.
                return !this.timeEditBox1.Visible;
            }
            set
            {
                Control Cn = this.timeEditBox1;
                if (value)
                {
                    TextBox Txt = new TextBox();
                    // The Tag holds the replacement box so the false branch can find and dispose
                    // of it.
                    Cn.Tag = Txt;
                    Point P = Cn.Location;
                    P = new Point(P.X, P.Y);
                    // Shifts the box right by its own left margin and down by the row height minus
                    // the editor height, for example 24 - 20 = 4 with the designer sizes.
                    P.Offset(Txt.Margin.Left, this.Height - Cn.Height);
                    Txt.Location = P;
                    Txt.Size = Cn.Size;
                    Txt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    Cn.Visible = false;
                    Txt.ReadOnly = true;
                    Txt.Text = Cn.Text;
                    Txt.Parent = Cn.Parent;
                    // The chained assignment gives both the box and the main panel the disabled
                    // colour.
                    Txt.BackColor = this.MainPanel.BackColor = Common.Properties.Settings.Default.ColorDisabledRowEdit;
                    Txt.BorderStyle = BorderStyle.None;
                }
                else
                {
                    // Does nothing unless an earlier set to true created a replacement box.
                    TextBox Txt = Cn.Tag as TextBox;
                    if (Txt != null)
                    {
                        Txt.Hide();
                        Txt.Dispose();
                        Cn.Visible = true;
                    }
                }
            }
        }
        public RowEditTimeBox()
        {
            this.InitializeComponent();
        }
        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            this.timeEditBox1.TabIndex = NewTabIndex;
        }

        public override void MaxChar(string nMaxC)
        {
            base.MaxChar(nMaxC);
            // Only the part before the first colon is used, so "99:59" sets the maximum hour to
            // 99. Text with no colon is parsed whole, and int.Parse throws if it is not numeric.
            string[] Ar = nMaxC.Split(':');
            this.timeEditBox1.timeEdit1.MaxHourValue = int.Parse(Ar[0]);
        }

        public override void SetValue(object[] vVal)
        {
            // Null becomes "0", which sets 0:00. Blank text gives an empty string, which skips the
            // update below.
            String S = (vVal[0] != null) ? Convert.ToString(vVal[0]).Trim() : "0";

            if(vVal[1]!=null)
            {
                // The width of the hour part sets the number of hour digits and the maximum hour,
                // for example "999:59" gives 3 digits and a maximum of 999.
                string[] HoursDef = Convert.ToString(vVal[1]).Split(':');
                if (HoursDef != null && HoursDef.Length > 1)
                {
                    this.timeEditBox1.timeEdit1.HourCharsLength = HoursDef[0].Length;
                    this.timeEditBox1.timeEdit1.TimeValue.Hours.MaxVal =Convert.ToInt32(Math.Pow(10, HoursDef[0].Length) - 1);

                }
            }

            if (vVal[0] is DateTime)
            {
                this.timeEditBox1.TimeValue.Hours.Value = ((DateTime)vVal[0]).Hour;
                this.timeEditBox1.TimeValue.Mins.Value = ((DateTime)vVal[0]).Minute;
                this.timeEditBox1.ApplyTime();
            }

            else
            {
                if (!String.IsNullOrEmpty(S))
                {
                    // The value is in minutes, for example 135 gives R = 15 and G = 2. Text that
                    // is not an integer throws.
                    int V = Convert.ToInt32(S);
                    int R = V % 60;
                    int G = Convert.ToInt32((V - R) / 60);
                    this.timeEditBox1.TimeValue.Hours.Value = G;
                    this.timeEditBox1.TimeValue.Mins.Value = R;
                    this.timeEditBox1.ApplyTime();
                    // A positive value preset while inserting is marked yellow until the user
                    // edits it.
                    if (this.RECIe.EditState == Interfaces.CommonEnums.RowEditorState.Insert && V > 0)
                    {
                        this.timeEditBox1.BackColor = Color.Yellow;
                    }
                }

                

            }
            
            // Clears any change flag set while loading, so a loaded value does not count as a user
            // edit.
            this.HasChanged = false;
        }
        


        private void RowEditTextBox_Load(object sender, EventArgs e)
        {
            // The padded panel shows the editor's cursor, so its border reads as part of the
            // field.
            this.WhitePnl.Cursor = this.timeEditBox1.Cursor;
        }

        private void WhitePnl_Click(object sender, EventArgs e)
        {
            // A click on the padding passes focus to the editor.
            this.timeEditBox1.Focus();
        }

        public override object GetValue()
        {
            int Mins = this.timeEditBox1.TimeValue.Mins.Value;
            // For example, 2 hours 15 minutes returns "135".
            return Convert.ToString(this.timeEditBox1.TimeValue.Hours.Value * 60 + Mins);
        }
        public override object GetValue(Type ExpectedType)
        {
            if (ExpectedType == typeof(DateTime))
            {
                return this.timeEditBox1.DateValue;
            }
            int Mins = this.timeEditBox1.TimeValue.Mins.Value; ;
            return Convert.ToString(this.timeEditBox1.TimeValue.Hours.Value * 60 + Mins);
        }

        public override bool SetValue(object obj)
        {
            int Value = 0;
            if (obj is DateTime)
            {
                // The date is dropped and the time of day goes through the TimeSpan branch below.
                // Any whole days in a TimeSpan are ignored.
                obj = ((DateTime)obj).TimeOfDay;
                
            }

            if (obj is TimeSpan)
            {
                this.timeEditBox1.TimeValue.Hours.Value=((TimeSpan)obj).Hours;
                this.timeEditBox1.TimeValue.Mins.Value = ((TimeSpan)obj).Minutes;

                this.timeEditBox1.ApplyTime();
                if (this.RECIe.EditState == Interfaces.CommonEnums.RowEditorState.Insert && Value > 0)
                {
                    this.timeEditBox1.BackColor = Color.Yellow;
                }
                return true;
            }
            String S2 = Convert.ToString(obj);
            if (!String.IsNullOrEmpty(S2))
            {
                // Parsing as decimal accepts text like "90.0". The conversion to int rounds to the
                // nearest value, with ties going to even, so "90.5" becomes 90.
                Value = Convert.ToInt32(Convert.ToDecimal(S2));
                int Mins = Value % 60;
                int Hours = Convert.ToInt32((Value - Mins) / 60);
                this.timeEditBox1.TimeValue.Hours.Value = Hours;
                this.timeEditBox1.TimeValue.Mins.Value = Mins;
                this.timeEditBox1.ApplyTime();
                if (this.RECIe.EditState == Interfaces.CommonEnums.RowEditorState.Insert && Value > 0)
                {
                    this.timeEditBox1.BackColor = Color.Yellow;
                }
                return true;

            }
            // Null or empty input leaves the editor unchanged.
            return false;
        }

        private void MydateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            
            this.HasChanged = true;
            

        }

        private void timeEditBox1_OnValueChanged(object sender, EventArgs e)
        {
            this.HasChanged = true;
            // Any edit removes the yellow insert highlight.
            this.timeEditBox1.BackColor=Color.White;
            if (this.OnValueChanged != null)
            {
                this.OnValueChanged(this, e);
            }
        }

    }
}
