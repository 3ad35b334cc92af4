/*
 * Edits one coordinate held as a float in decimal degrees, shown either as a decimal number or as
 * degrees, minutes and seconds depending on Format. CoordinateMask turns a short mask string into
 * the control's Mask, the degree limit CoordType and the padding width iPadLen, which Format and
 * resetText later read. Setting Value or Format rebuilds Text through resetText. Every text change
 * passes through OnTextChanged, which clamps the parts and parses them back into the value field.
 * GMSToDec3 and DecToGMS_W_Ap_3 convert between the two notations.
 */
namespace Common.Editor.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Common.Editor.RCtrls.EditSubControls;
    using Interfaces;

    public class CoordinateTextBox: AdvMaskedTextBox
    {
        private float value;

        public float Value
        {
            get { return value; }

            set
            {
                this.value = value;
                // Assigning Text runs OnTextChanged, which parses the shown text back into value,
                // so the stored number ends at the displayed precision; for example, 12.3456 under
                // "000.00" becomes 12.35.
                resetText();
            }
        }

        private CoordinatesFormatEnum format = CoordinatesFormatEnum.Gms; 

        public CoordinatesFormatEnum Format
        {
            get { return format; }
            set
            {
                format = value;
                // Re-applies the stored mask so Mask and iPadLen match the new notation before the
                // value is reformatted.
                CoordinateMask = mask;
                resetText();
            }
        }

        /// <summary>
        /// Shirota caps degrees at 89 and any other value caps them at 179; CoordinateMask
        /// overwrites this field.
        /// </summary>
        public CoordinateType CoordType = CoordinateType.Dolgota;

        /// <summary>
        /// A first character X selects Dolgota and three degree digits, and Y selects Shirota and
        /// two. A '4' as third character selects four decimals in Decimal format or a seconds field
        /// in Gms format. iPadLen becomes the mask length, e.g. 10 for "000°00΄00˝", except that a
        /// bare "X" in Gms gives "000.00" with 7. Any other first character changes nothing but the
        /// stored string.
        /// </summary>
        public string CoordinateMask
        {
            get { return mask;}
            set
            {
                mask = value;
                if (Format == CoordinatesFormatEnum.Decimal)
                {
                    if (value.Substring(0, 1) == "X")
                    {
                        CoordType = CoordinateType.Dolgota;
                        iPadLen = 6;
                        if (mask.Length>1)
                        {
                            if (mask[2] == '4')
                            {
                                Mask = "000.0000";
                                iPadLen = 8;
                            }
                            else Mask = "000.00";
                        }
                        else Mask = "000.00";
                    }
                    else if (mask.Substring(0, 1) == "Y")
                    {
                        CoordType = CoordinateType.Shirota;
                        iPadLen = 5;
                        if (mask.Length > 1)
                        {
                            if (mask[2] == '4')
                            {
                                Mask = "00.0000";
                                iPadLen = 7;
                            }
                            else Mask = "00.00";
                        }
                        else Mask = "00.00";
                    }
                }
                else if (Format == CoordinatesFormatEnum.Gms)
                {
                    if (mask.Substring(0, 1) == "X")
                    {
                        iPadLen = 7;
                        CoordType = CoordinateType.Dolgota;
                        if (mask.Length > 1)
                        {
                            if (mask[2] == '4')
                            {
                                Mask = "000°00΄00˝";
                                iPadLen = 10;
                            }
                            else
                            {
                                Mask = "000°00΄";
                            }
                        }
                        else Mask = "000.00";
                    }
                    else if (mask.Substring(0, 1) == "Y")
                    {
                        iPadLen = 6;
                        CoordType = CoordinateType.Shirota;
                        if (mask.Length > 1)
                        {
                            if (mask[2] == '4')
                            {
                                iPadLen = 9;
                                Mask = "00°00΄00˝";
                            }
                            else Mask = "00°00΄";
                        }
                        else Mask = "00°00΄";
                    }
                }
            }
        }

        public CoordinateTextBox()
        {
            // Overwrite mode makes a typed digit replace the character at the caret, so the
            // fixed-width text keeps its length.
            InsertKeyMode = InsertKeyMode.Overwrite;
            TextChanged += new EventHandler(CoordinateTextBox_TextChanged);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        void CoordinateTextBox_TextChanged(object sender, EventArgs e)
        {
            
        }

        protected override void OnTextChanged(EventArgs e)
        {
            
            // Blanks become zeros, and assigning Text re-enters this method with the filled text,
            // which does the parsing; this call only schedules the caret move and returns.
            if (Text.Contains(" "))
            {
                int sel = Text.LastIndexOf(' ');
                Text = Text.Replace(' ', '0');
                if (IsHandleCreated && !IsDisposed)
                {
                    // Queued with BeginInvoke so the caret moves after the current event returns,
                    // landing just after the last blank.
                    BeginInvoke(new Action(() => { SelectionStart = Math.Min(sel + 1, Text.Length - 1); }));
                }
                return;
            }
            // All separators become dots and '_' prompts become zeros, e.g. "045°30΄15˝" splits to
            // {"045","30","15"}; missing parts are then filled with "00".
            string[] coord =
                Text.Replace(',', '.').Replace('°', '.').Replace("΄", ".").Replace("˝", ".").Replace('_', ' ').Replace(' ', '0').Split(new char[] {'.'},
                                                                                                        StringSplitOptions
                                                                                                            .
                                                                                                            RemoveEmptyEntries);

            if (coord.Length < 3)
            {
                Array.Resize(ref coord, 3);
                if (coord[0] == null) coord[0] = "00";
                if (coord[1] == null) coord[1] = "00";
                if (coord[2] == null) coord[2] = "00";
            }
            if (Format != CoordinatesFormatEnum.Decimal)
            {
                // Minutes or seconds above 59 are clamped. PadRight reads a lone digit as tens, so
                // "7" counts as 70. Assigning Text re-enters this method on the clamped text
                // before the caret is restored.
                if (int.Parse(coord[1].Trim().PadRight(2, '0')) > 59)
                {
                    int sel = SelectionStart;
                    Text = coord[0] + "°59'59\"";
                    coord[1] = "59";
                    coord[2] = "59";
                    SelectionStart = sel;
                }
                if (int.Parse(coord[2].Trim().PadRight(2, '0')) > 59)
                {
                    int sel = SelectionStart;
                    Text = coord[0] + "°" + coord[1] + "'59\"";
                    coord[2] = "59";
                    SelectionStart = sel;
                }
            }
            // Degrees are capped at 89 for Shirota and 179 otherwise; for example, 95 becomes "89"
            // plus the two-digit minute and second parts.
            if (CoordType == CoordinateType.Shirota)
            {
                if(int.Parse(coord[0].Trim().PadRight(2, '0'))>89)
                {
                    Text = "89" + coord[1].PadLeft(2,'0') + coord[2].PadLeft(2, '0');
                coord[0]="89";
                    SelectionStart = 2;
                }
            }
            else 
            {
                if(int.Parse(coord[0].Trim().PadRight(2, '0'))>179)
                {
                    Text = "179" + coord[1].PadLeft(2,'0') + coord[2].PadLeft(2, '0');
                coord[0]="179";
                    SelectionStart =3;
                }
            }

            if (Format == CoordinatesFormatEnum.Decimal)
            {
                // Decimal value joins the parts with a dot and parses them with the invariant
                // culture, so the result does not depend on the machine's decimal separator.
                value = float.Parse(coord[0] + "." + coord[1], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // For "045", "30", "15" this gives 45 + (30 + 15/60)/60 ≈ 45.5042.
                value = Convert.ToSingle(GMSToDec3(coord[0] + "." + coord[1] + "." + coord[2]));
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// In Decimal format the mask doubles as a numeric format string, so 12.5 with "000.00"
        /// gives "012.50". Gms text is zero-padded to iPadLen, so "5°30΄00˝" becomes "005°30΄00˝"
        /// at width 10.
        /// </summary>
        private void resetText()
        {
            if (Format == CoordinatesFormatEnum.Decimal)
            {
                Text = value.ToString(Mask).PadLeft(iPadLen,'0');
                return;
            }
            
            Text = DecToGMS_W_Ap_3(value, CoordType).PadLeft(iPadLen, '0');
        }

        /// <summary>
        /// Degrees truncate toward zero, the fraction is taken as an absolute value, and seconds
        /// are rounded: 12.5 gives "12°30΄00˝" and -12.5 gives "-12°30΄00˝".
        /// </summary>
        public static string DecToGMS_W_Ap_3(double Dec, CoordinateType CoordType)
        {
            double MinDec = Math.Abs(Dec%1);

            MinDec = MinDec*60;

            double SecDec = (MinDec%1)*60;

            int Grad = (int) Dec;

            int Min = (int) MinDec;

            int Sec = Int32.Parse(MinRound(SecDec));

            // Rounded seconds of 60 carry upward. For example, 10.99999 gives 59 minutes and 59.96
            // seconds, which becomes "11°00΄00˝". Degrees reaching 90 (Shirota) or 180 (Dolgota)
            // wrap to 0.
            if (Sec >= 60)
            {
                Sec = 0;
                Min++;
                if (Min >= 60)
                {
                    Min = 0;
                    Grad++;
                    if (Grad >= 90 && CoordType == CoordinateType.Shirota) Grad = 0;
                    if (Grad >= 180 && CoordType == CoordinateType.Dolgota) Grad = 0;
                }
            }

            return Grad.ToString() + '°' + Min.ToString("00") + '΄' + Sec.ToString("00") + '˝';
        }

        /// <summary>
        /// Rounds half away from zero and zero-pads values below 10, e.g. 7.6 gives "08" and 59.5
        /// gives "60".
        /// </summary>
        private static string MinRound(double Val)
        {
            Val = Math.Round(Val, 0, MidpointRounding.AwayFromZero);
            if (Val >= 10)
                return Convert.ToString(Val);
            else
                return '0' + Convert.ToString(Val);
        }

        #region Верхний блок основной конвертации

        /// <summary>
        /// Expects three dot-separated fields after separator replacement, since parts[2] is read
        /// directly. Blank minutes or seconds count as zero, and unparsable degrees give NaN.
        /// </summary>
        public static double GMSToDec3(string coord)
        {
            coord = coord.Trim();
            coord = coord.Replace(',', '.');
            coord = coord.Replace('°', '.');
            coord = coord.Replace('′', '.');
            coord = coord.Replace("ʺ", "");

            string[] parts = coord.Split('.');

            double minutes = 0.0;

            double seconds = 0.0;

            double degrees = 0.0;

            if (parts[2].Trim() != "")
            {
                // Seconds fold into minutes before the second division, e.g. "10.15.36" gives 10 +
                // (15 + 0.6)/60 = 10.26.
                seconds = double.Parse(parts[2])/60;
            }

            if (parts[1].Trim() != "")
            {
                minutes = (double.Parse(parts[1]) + seconds)/60;
            }

            bool isDegree = double.TryParse(parts[0], out degrees);

            if (isDegree)
            {
                return ((double) degrees) + minutes;                    
            }
            else
            {
                return double.NaN;
            }
        }

        #endregion

        private string mask;
        /// <summary>
        /// Width that resetText pads to with leading zeros; it stays 0 until CoordinateMask sets
        /// it.
        /// </summary>
        private int iPadLen = 0;
    }
}
