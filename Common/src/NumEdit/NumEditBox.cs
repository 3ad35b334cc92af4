/*
 * A WinForms text box that limits input to a number with a comma as decimal separator, a maximum
 * count of characters before and after it, an optional leading minus sign and, for typed keys, a
 * MinValue..MaxValue range. OnKeyPress builds the text a keystroke would produce and cancels the
 * key when that text breaks the limits. OnTextChanged checks every text change, including ones set
 * from code, and reverts a failing text to bufferText, the last accepted text. IsTextOk is the
 * shared check used by the key handler, the text-change handler, the limit setters and MaxChar.
 * User32 and WinUser hold Win32 imports and message constants.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common;
using Common.NumEdit;
using Common.Win32Forms;

namespace Common.NumEdit
{
    public class NumEditBox : TextBox
    {
        /// <summary>
        /// Last accepted text; RestoreLastInput, OnTextChanged and the limit setters put it back
        /// when the current text fails validation.
        /// </summary>
        private string bufferText = "";

        /// <summary>
        /// Caret index saved alongside bufferText, restored by RestoreLastInput.
        /// </summary>
        private int bufferIndex;

        /// <summary>
        /// Set to true when accepted text contains a separator and to false when it does not;
        /// nothing else in this class reads it.
        /// </summary>
        private bool HavingPoint;

        private bool _CanNegative;

        public bool CanNagetive
        {
            get
            {
                return this._CanNegative;
            }
            set
            {
                this._CanNegative = value;
            }
        }
        /// <summary>
        /// Maximum number of characters after the comma. Setting it re-checks the current Text
        /// against the new limit, e.g. Text "1,234" with AfterPoint set to 2 fails and reverts to
        /// bufferText.
        /// </summary>
        public int AfterPoint
        {
            get
            {
                return this._AfterPoint;
            }
            set
            {
                this._AfterPoint = value;
                if (!IsTextOk(Text))
                    Text = bufferText;
                
            }
        }

        /// <summary>
        /// Maximum number of characters before the comma. As with AfterPoint, setting it
        /// re-validates Text at once.
        /// </summary>
        public int BeforePoint
        {
            get
            {
                return this._BeforePoint;
            }
            set
            {
                this._BeforePoint = value;
                if (!IsTextOk(Text))
                    Text = bufferText;
                
            }
        }

        int _AfterPoint=2;

        int _BeforePoint=10;

        /// <summary>
        /// Index of the comma in Text when the accepted text has one, else -1.
        /// </summary>
        int PointPos = -1;

        /// <summary>
        /// Inclusive bounds checked only in OnKeyPress, after the candidate text is parsed as a
        /// decimal.
        /// </summary>
        public int MaxValue = int.MaxValue;

        public int MinValue = int.MinValue;



        private const string PATTERN = @"^[0-9]?\d+(?+:,\d*)?$";


        public NumEditBox()
        {
        }

        /// <summary>
        /// Число знаков после запятой (то же, что AfterPoint)
        /// </summary>
        public int DecimalLength
        {
            get { return AfterPoint; }
            set { AfterPoint = value; }
        }

        /// <summary>
        /// Разрешены отрицательные числа (то же, что CanNagetive)
        /// </summary>
        public bool AllowNegative
        {
            get { return CanNagetive; }
            set { CanNagetive = value; }
        }

        /// <summary>
        /// Pads a non-empty initial Text with zeros to AfterPoint decimals before the handle is
        /// created: with AfterPoint 2, "5" becomes "5,00" and "5,1" becomes "5,10". A text with
        /// more decimals than AfterPoint is left as is, because the loop runs zero times.
        /// </summary>
        protected override void OnCreateControl()
        {
            string str = this.Text;
            if (str.Length != 0)
            {
                string[] ss = this.Text.Split(',');

                if (_AfterPoint != 0)
                {
                    if (ss.Length == 1)
                    {
                        str += ",";
                        
                        for (int i = 0; i < _AfterPoint; i++ )
                            str += "0";
                    }
                    else
                    {
                        for (int i = 0; i < _AfterPoint - ss[1].Length; i++ )
                            str += "0";
                    }
                }


            }
            
            Text = str;
            base.OnCreateControl();
            
        }



        /// <summary>
        /// Same acceptance logic as OnKeyPress, but run on the whole current Text for message
        /// 0x2111: dots become commas, and the text is accepted through DoIt or rolled back through
        /// RestoreLastInput. Any other message goes to base.WndProc.
        /// </summary>
        protected void WndProc666(ref Message m)
        {
            if (m.Msg == 0x2111)
            {
                if (Text.Length > 0)
                {
                    int curpos = SelectionStart;

                    if (Text.IndexOf('.') != -1)
                    {
                        // Replacing the text moves the caret, so the saved position is put back
                        // afterwards.
                        Text = Text.Replace('.', ',');
                        
                        this.SelectionStart = curpos;
                    }

                    string[] arr = this.Text.Split(',');

                    int k=0;
 
                    // A leading minus does not count toward BeforePoint, so the allowed integer
                    // length grows by one.
                    if (Text.IndexOf('-') == 0) k = 1; else k = 0;

                    

                    if (arr.Length == 1)
                    {
                        if (IsTextOk(this.Text) && arr[0].Length <= _BeforePoint+k)
                        {
                            HavingPoint = false;
                            PointPos = -1;
                            DoIt();
                            
                        }
                        else
                            RestoreLastInput();
 
                    }
                    else
                        if (arr.Length >= 2)
                        {
                            if (IsTextOk(this.Text) && arr[1].Length <= _AfterPoint && AfterPoint != 0 && arr[0].Length <= _BeforePoint + k)
                            {
                                HavingPoint = true;
                                PointPos = Text.IndexOf(',');
                                DoIt();
                            }
                            else
                                RestoreLastInput();
                        }
               

                  
                }
                else
                {
                    bufferText = "";
                    bufferIndex = 0; 
                }

             
            }
            else
            {
                base.WndProc(ref m); //все что не Windows Message, передаём родителю
            }
        }

        /// <summary>
        /// Sets both limits from a "total,decimals" string: "12,2" gives BeforePoint 10 and
        /// AfterPoint 2, "8" gives BeforePoint 8 and AfterPoint 0, and null or empty gives 10 and
        /// 0. Non-numeric parts make Convert.ToInt32 throw.
        /// </summary>
        public void MaxChar(string cMax)
        {
            if (!String.IsNullOrEmpty(cMax))
            {
                string[] ss = cMax.Split(',');
                
                if (ss.Length == 1)
                    BeforePoint = Convert.ToInt32(ss[0]);
                
                if (ss.Length >= 2)
                {
                    BeforePoint = Convert.ToInt32(ss[0]) - Convert.ToInt32(ss[1]);
                    AfterPoint = Convert.ToInt32(ss[1]);
                }
                else
                    AfterPoint = 0;

                // Each limit setter above has already re-validated, so this is a final check with
                // both limits in place.
                if (!IsTextOk(Text))
                    Text = bufferText;
            }
            else
            {
                BeforePoint = 10;
                AfterPoint = 0;
            }
        }


        /// <summary>
        /// Empty text, and a lone "-" when negatives are allowed, count as valid. Otherwise a
        /// leading minus is stripped (or the text rejected if negatives are off), the rest must
        /// match PATTERN, and the parts split on commas are compared with the limits. With
        /// BeforePoint 10 and AfterPoint 2, "123,45" splits into "123" and "45", both within range,
        /// so it returns true.
        /// </summary>
        private bool IsTextOk(string text)
        {
            if (text.Length >= 1)
            {
                if (text[0] == '-')
                {
                    if (_CanNegative)
                    { text = text.Substring(1); }
                    else
                    { return false; }
                }

                if (!String.IsNullOrEmpty(text))
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(text, PATTERN))
                    {
                        // RemoveEmptyEntries drops an empty part, so "12," yields only "12" and is
                        // checked on its integer part alone.
                        string[] words = text.Split(new char[] { ',' } 
                                                    , StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 1)
                        {
                            if (words[0].Length <= BeforePoint && words[1].Length <= AfterPoint)
                                return true;
                            else
                                return false;
                        }
                        else
                        {

                            if (words[0].Length <= BeforePoint)
                                return true;
                            else
                                return false;
                        }
                    }
                    else
                        return false;
                }
                else
                    return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Records the current text as last accepted. It also records the caret as a character
        /// index (SelectionStart), so RestoreLastInput can put the caret back.
        /// </summary>
        private void DoIt()
        {
            if (bufferText.Length != this.Text.Length)
                bufferText = this.Text;
            else
                bufferText = this.Text;

            bufferIndex = SelectionStart;
        }
        /// <summary>
        /// Catches changes that bypass OnKeyPress, such as pasted or assigned text. The base
        /// handler runs first, so TextChanged subscribers still see the rejected text before it is
        /// reverted.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!IsTextOk(this.Text))
                Text = bufferText;
        }




        /// <summary>
        /// Runs before the key reaches the text, so a key can be rejected by setting e.Handled.
        /// Each branch predicts the resulting text in buf and validates it.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {

            base.OnKeyPress(e);


            if (Char.IsControl(e.KeyChar))
            {
                // For control character 22 the current text is saved as bufferText, so
                // OnTextChanged can revert to it if the result fails IsTextOk.
                if (e.KeyChar == (char)22)
                {
                    bufferText = this.Text;
                }
                
                return;
            }
            else
            {
                if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '.' && e.KeyChar != ',')
                {
                    e.Handled = true;
                    
                    return;
                }

                if (e.KeyChar == '.' || e.KeyChar == ',')
                {
                    if (AfterPoint == 0)
                    { 
                        e.Handled = true;
                        return;
                    }
                }


                if (this.Text.Length > 0)
                {
                    int curpos = SelectionStart;
                    string buf = this.Text;

                    

                    // A selection is replaced by the typed character, so it is removed from the
                    // candidate first.
                    if (SelectionLength > 0)
                    {
                        buf = buf.Remove(SelectionStart, SelectionLength);
                    }

                

                    if (e.KeyChar == '.')
                        e.KeyChar = ',';

                    buf = buf.Insert(SelectionStart, e.KeyChar.ToString());



                    // Overtype behaviour: the character after the caret is dropped from buf, and
                    // selecting it makes the real text box replace it too. For example, with "123"
                    // and the caret at 1, typing '5' gives "1523", then "153".
                    if (buf.Length > SelectionStart + 1)
                    {
                        buf = buf.Remove(SelectionStart+1, 1);
                        SelectionLength = 1;
                    }


                    if (buf.IndexOf('.') != -1)
                    {
                        buf = buf.Replace('.', ',');

                        this.SelectionStart = curpos;
                    }

                   

                    decimal value=0;

                    // Text that does not parse, such as a lone "-", skips the range check and goes
                    // on to the length checks.
                    if (Decimal.TryParse(buf, out value))
                    {
                        if (value > Convert.ToDecimal(MaxValue) 
                            || value < Convert.ToDecimal(MinValue))
                        { e.Handled = true; return;}

                    }


                    string[] arr = buf.Split(',');

                    
                    int k = 0;

                    if (buf.IndexOf('-') == 0) k = 1; else k = 0;
                        


                    if (arr.Length == 1)
                    {
                        if (IsTextOk(buf) && arr[0].Length <= _BeforePoint + k )
                        {
                            HavingPoint = false;
                            PointPos = -1;
                            
                            // DoIt then overwrites bufferText with the current Text, which this
                            // keystroke has not yet changed.
                            bufferText = buf;
                            DoIt();
                        }
                        else
                        {
                            e.Handled = true;
                           
                        }

                    }
                    else
                        if (arr.Length >=2)
                        {
                            if (IsTextOk(buf) && arr[1].Length <= _AfterPoint && (AfterPoint != 0) && arr[0].Length <= _BeforePoint + k)
                            {
                                HavingPoint = true;
                                PointPos = Text.IndexOf(',');
                                bufferText = buf;
                                DoIt();

                            }
                            else
                            {
                                e.Handled = true;
                               
                            } 
                        }
                }
                else
                {
                    // With an empty box the key is not length-checked here; OnTextChanged still
                    // validates the result.
                    bufferText = "";
                    bufferIndex = 0;
                }

            
            }
           
        }

        /// <summary>
        /// Text is assigned only when it differs, so an unchanged text raises no extra TextChanged.
        /// </summary>
        private void RestoreLastInput()
        {
            
            if (Text != bufferText)
            {
                Text = bufferText;
            }
            
            this.SelectionStart = bufferIndex;
        }

      
    }

    class User32
    {
        [DllImport("User32.dll", EntryPoint = "GetCaretPos")]
        public static extern bool GetCaretPos(out POINT lpPoint);
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The private constructor stops instances being created; the members are static.
        /// </summary>
        private User32()
        {
        }
    }

    class WinUser
    {
        public const int EM_CHARFROMPOS = 0x00D7;
        public const int WM_USER = 0x0400;

        private WinUser()
        {
        }
    }
}
