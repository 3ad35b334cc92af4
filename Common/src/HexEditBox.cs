/*
 * Shows a byte array in this read-only monospaced box as rows of two-digit uppercase hex values,
 * eight bytes per row. An optional LinkedBox, attached with LinkDisplay, receives the same bytes
 * as characters. Both boxes use identical line breaks, so row n of one matches row n of the other.
 * LinkDisplay has to be called before LoadData, or only the hex side is filled.
 */
using System.Text;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Шестнадцатеричный просмотр массива байт (по 8 байт в строке); связанный LinkedBox
    /// показывает те же строки как текст.
    /// </summary>
    public class HexEditBox : RichTextBox
    {
        public const int BytesPerLine = 8;
        private LinkedBox _linked;

        public HexEditBox()
        {
            ReadOnly = true;
            WordWrap = false;
            Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f);
        }

        public void LinkDisplay(LinkedBox p_linked)
        {
            _linked = p_linked;
        }

        public void LoadData(byte[] Data)
        {
            StringBuilder hex = new StringBuilder();
            StringBuilder ascii = new StringBuilder();
            for (int i = 0; i < Data.Length; i++)
            {
                // A newline instead of a space goes before every eighth byte. For example, ten
                // bytes give "00 01 02 03 04 05 06 07\n08 09", and the text side breaks after its
                // eighth character.
                if (i > 0 && i % BytesPerLine == 0)
                {
                    hex.Append('\n');
                    ascii.Append('\n');
                }
                else if (i > 0)
                    hex.Append(' ');
                hex.Append(Data[i].ToString("X2"));
                // Bytes 32 to 126 appear as their own characters. Control bytes and values of 127
                // and above appear as a dot, so each row has exactly one character per byte.
                ascii.Append(Data[i] >= 32 && Data[i] < 127 ? (char)Data[i] : '.');
            }
            Text = hex.ToString();
            if (_linked != null)
                _linked.Text = ascii.ToString();
        }
    }

    /// <summary>
    /// Текстовая часть просмотра HexEditBox.
    /// </summary>
    public class LinkedBox : RichTextBox
    {
        public LinkedBox()
        {
            ReadOnly = true;
            WordWrap = false;
            Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f);
        }
    }
}
