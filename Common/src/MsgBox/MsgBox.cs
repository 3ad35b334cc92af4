/*
 * Implements the program's modal message dialog. The static Show overloads fill in defaults step
 * by step: a notice type, OK or Yes/No buttons, no default button and no picture. They then build
 * a MsgBox, run it modally and return the pressed button as a MsgBoxResult. The constructor
 * chooses the title and system icon from the message type. It creates one button per set flag of
 * MsgBoxBtns, and each button's Tag holds its result. A click stores that result and closes the
 * box. Closing it any other way reports the cancel button's result instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Interfaces.IMsgBox;

namespace Common.MsgBox
{
    /// <summary>
    /// Окно сообщений программы: заголовок и значок по типу сообщения, кнопки по набору MsgBoxBtns,
    /// результат - нажатая кнопка.
    /// </summary>
    public class MsgBox : Form
    {
        public delegate MsgBoxResult MessageBoxShow(Form MsgParent, string MsgText, MsgBoxType MsgType);

        /// <summary>
        /// Stays mbrNull until Btn_Click or OnFormClosing sets it.
        /// </summary>
        private MsgBoxResult _Result = MsgBoxResult.mbrNull;

        /// <summary> Нажатая кнопка </summary>
        public MsgBoxResult Result
        {
            get { return _Result; }
        }

        public static MsgBoxResult Show(Form MsgParent, string MsgText)
        {
            return Show(MsgParent, MsgText, MsgBoxType.Уведомление);
        }

        /// <summary>
        /// Подтверждение спрашивает "Да / Нет", остальные типы показываются с кнопкой "ОК"
        /// </summary>
        public static MsgBoxResult Show(Form MsgParent, string MsgText, MsgBoxType MsgType)
        {
            // A confirmation with no button set given gets Yes and No. With the constructor's
            // rules, No becomes the Esc button and closing the box answers No.
            if (MsgType == MsgBoxType.Подтверждение)
                return Show(MsgParent, MsgText, MsgType, MsgBoxBtns.mbYes | MsgBoxBtns.mbNo);
            return Show(MsgParent, MsgText, MsgType, MsgBoxBtns.mbOk);
        }

        public static MsgBoxResult Show(Form MsgParent, string MsgText, MsgBoxType MsgType, MsgBoxBtns MsgBtns)
        {
            return Show(MsgParent, MsgText, MsgType, MsgBtns, MsgBoxBtns.mbNone, null);
        }

        /// <summary>
        /// DefaultBtn - кнопка по умолчанию (Enter), Picture - картинка вместо значка типа сообщения
        /// </summary>
        public static MsgBoxResult Show(Form MsgParent, string MsgText, MsgBoxType MsgType, MsgBoxBtns MsgBtns, MsgBoxBtns DefaultBtn, Image Picture)
        {
            using (MsgBox box = new MsgBox(MsgText, MsgType, MsgBtns))
            {
                // The default button is found by control name, which the constructor sets to the
                // flag's enum name, such as "mbYes". A value with no matching button, such as
                // mbNone, finds nothing, and the first created button stays the Enter button.
                Control[] def = box.Controls.Find(DefaultBtn.ToString(), true);
                if (def.Length > 0)
                    box.AcceptButton = (Button)def[0];
                if (Picture != null)
                    ((PictureBox)box.Controls[0]).Image = Picture;
                // The owner is used only while it still has a live window handle. Once the box
                // closes, focus is handed back to the owner through BaseForm.FocusOwner.
                if (MsgParent != null && MsgParent.IsHandleCreated && !MsgParent.IsDisposed)
                {
                    box.ShowDialog(MsgParent);
                    Forms.BaseForm.FocusOwner(MsgParent);
                }
                else
                    box.ShowDialog();
                return box.Result;
            }
        }

        /// <summary>
        /// Кнопки ставятся в порядке битов MsgBoxBtns; номер результата на единицу больше номера бита кнопки.
        /// Без кнопок показывается "ОК".
        /// </summary>
        public MsgBox(string MsgText, MsgBoxType MsgType, MsgBoxBtns MsgBtns)
        {
            Icon icon;
            switch (MsgType)
            {
                case MsgBoxType.Подтверждение:
                    Text = "Подтверждение";
                    icon = SystemIcons.Question;
                    break;
                case MsgBoxType.Ошибка:
                    Text = "Ошибка";
                    icon = SystemIcons.Error;
                    break;
                case MsgBoxType.Предупреждение:
                    Text = "Предупреждение";
                    icon = SystemIcons.Warning;
                    break;
                default:
                    Text = "Уведомление";
                    icon = SystemIcons.Information;
                    break;
            }

            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            PictureBox pic = new PictureBox();
            pic.Image = icon.ToBitmap();
            pic.Size = new Size(32, 32);
            pic.Location = new Point(10, 10);
            Controls.Add(pic);

            Label lbl = new Label();
            lbl.Name = "lblText";
            lbl.Text = MsgText;
            lbl.AutoSize = true;
            lbl.MaximumSize = new Size(500, 0);
            lbl.Location = new Point(52, 10);
            Controls.Add(lbl);

            FlowLayoutPanel pnl = new FlowLayoutPanel();
            pnl.AutoSize = true;
            pnl.FlowDirection = FlowDirection.LeftToRight;
            // The button panel sits 20 pixels below the taller of the wrapped text label and the
            // 32-pixel icon.
            pnl.Location = new Point(52, Math.Max(lbl.PreferredHeight, 32) + 20);
            Controls.Add(pnl);

            // An empty button set would leave the box with no way to answer, so it falls back to a
            // single OK.
            if (MsgBtns == MsgBoxBtns.mbNone)
                MsgBtns = MsgBoxBtns.mbOk;

            // Both arrays are indexed by bit position and must follow the MsgBoxBtns bit order.
            // The names must equal the flag names so Show can find the default button.
            string[] captions = { "ОК", "Да", "Нет", "Отмена", "Прервать", "Повтор", "Пропустить", "Продолжить", "Выход" };
            string[] names = { "mbOk", "mbYes", "mbNo", "mbCancel", "mbAbort", "mbRetry", "mbIgnore", "mbContinue", "mbExitApp" };
            Button last = null;
            for (int bit = 0; bit < captions.Length; bit++)
            {
                // Bit n is tested as flag 1 << n, and its button gets result n + 1. For example,
                // the third entry, mbNo, is bit 2, is tested as flag 4 and gets result 3.
                MsgBoxBtns btnFlag = (MsgBoxBtns)(1 << bit);
                if ((MsgBtns & btnFlag) == 0)
                    continue;
                Button btn = new Button();
                btn.Name = names[bit];
                btn.Text = captions[bit];
                btn.Tag = (MsgBoxResult)(bit + 1);
                btn.Click += Btn_Click;
                pnl.Controls.Add(btn);
                // The first created button becomes the Enter button unless Show later picks
                // another one.
                if (AcceptButton == null)
                    AcceptButton = btn;
                // Cancel always wins the Esc slot. It comes later in the loop and overwrites No,
                // while No takes the slot only if it is still empty. With neither present, the
                // last created button is used, so a lone OK is both the Enter and the Esc button.
                if (btnFlag == MsgBoxBtns.mbCancel || (btnFlag == MsgBoxBtns.mbNo && CancelButton == null))
                    CancelButton = btn;
                last = btn;
            }
            if (CancelButton == null)
                CancelButton = last;
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            // Tag holds the result assigned in the constructor.
            _Result = (MsgBoxResult)(sender as Button).Tag;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Закрытие окна без кнопки - как кнопка отмены
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Esc goes through the cancel button's Click, which has already set the result. This
            // branch covers closing from the title bar or the system menu. That closing is mapped
            // to the cancel button's result, for example No in a Yes/No box.
            if (_Result == MsgBoxResult.mbrNull && CancelButton is Button)
                _Result = (MsgBoxResult)(CancelButton as Button).Tag;
            base.OnFormClosing(e);
        }
    }
}
