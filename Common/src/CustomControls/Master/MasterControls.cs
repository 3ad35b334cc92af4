using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Interfaces.Master;

namespace Common.CustomControls.Master
{
    /// <summary>
    /// Что показывается слева в окне мастера: ничего или список шагов для перехода
    /// </summary>
    public enum FillLeftType
    {
        None,
        PageSelector
    }

    /// <summary>
    /// Шаг (кадр) мастера: заголовок, номер, состояние кнопок мастера и свои дополнительные кнопки
    /// </summary>
    public class BaseFrame : UserControl
    {
        private List<Button> _CustomButtons = new List<Button>();

        public string Title { get; set; }
        /// <summary> номер шага, с 1 </summary>
        public int PageNumber { get; set; }
        /// <summary> шаг последний, хотя за ним в последовательности есть другие </summary>
        public bool NowLast { get; set; }

        public bool btnNextEnabled { get; set; }
        public bool btnPrevEnabled { get; set; }
        public bool btnFinishEnabled { get; set; }
        public bool btnCancelEnabled { get; set; }

        /// <summary> дополнительные кнопки шага, добавляются в панель кнопок мастера </summary>
        public List<Button> CustomButtons
        {
            get { return _CustomButtons; }
        }

        public BaseFrame()
        {
            btnNextEnabled = btnPrevEnabled = btnCancelEnabled = true;
        }
    }

    /// <summary>
    /// Панель кнопок мастера: Назад, Далее, Готово, Отмена и дополнительные кнопки шага
    /// </summary>
    public class ButtonController : UserControl
    {
        public enum ButtonsType
        {
            PrevButton,
            NextButton,
            FinishButton,
            CancelButton
        }

        private Button btnPrev;
        private Button btnNext;
        private Button btnFinish;
        private Button btnCancel;
        private FlowLayoutPanel pnlCustom;
        private List<Button> _Custom = new List<Button>();

        public event EventHandler NextPrev_click;
        public event EventHandler Cancel_click;
        public event EventHandler Finish_click;

        public ButtonController()
        {
            btnCancel = MakeButton("Отмена", ButtonsType.CancelButton, delegate (object s, EventArgs e) { if (Cancel_click != null) Cancel_click(s, e); });
            btnFinish = MakeButton("Готово", ButtonsType.FinishButton, delegate (object s, EventArgs e) { if (Finish_click != null) Finish_click(s, e); });
            btnNext = MakeButton("Далее >", ButtonsType.NextButton, delegate (object s, EventArgs e) { if (NextPrev_click != null) NextPrev_click(s, e); });
            btnPrev = MakeButton("< Назад", ButtonsType.PrevButton, delegate (object s, EventArgs e) { if (NextPrev_click != null) NextPrev_click(s, e); });
            pnlCustom = new FlowLayoutPanel();
            pnlCustom.Dock = DockStyle.Fill;
            Controls.Add(pnlCustom);
            pnlCustom.BringToFront();
            Height = 28;
        }

        private Button MakeButton(string text, ButtonsType type, EventHandler onClick)
        {
            Button btn = new Button();
            btn.Text = text;
            btn.Tag = type;
            btn.Dock = DockStyle.Right;
            btn.Width = 90;
            btn.Click += onClick;
            Controls.Add(btn);
            return btn;
        }

        public bool btnNextEnabled { get { return btnNext.Enabled; } set { btnNext.Enabled = value; } }
        public bool btnPrevEnabled { get { return btnPrev.Enabled; } set { btnPrev.Enabled = value; } }
        public bool btnFinishEnabled { get { return btnFinish.Enabled; } set { btnFinish.Enabled = value; } }
        public bool btnCancelEnabled { get { return btnCancel.Enabled; } set { btnCancel.Enabled = value; } }

        /// <summary> текст кнопки "Далее"; пусто - текст по умолчанию </summary>
        public string btnNextText
        {
            get { return btnNext.Text; }
            set { btnNext.Text = string.IsNullOrEmpty(value) ? "Далее >" : value; }
        }

        public void AddCustomButton(Button btn)
        {
            _Custom.Add(btn);
            pnlCustom.Controls.Add(btn);
        }

        public void RemoveCustomButton()
        {
            foreach (Button btn in _Custom)
                pnlCustom.Controls.Remove(btn);
            _Custom.Clear();
        }
    }

    /// <summary>
    /// Список шагов мастера; выбор шага сообщает его имя (идентификатор для GetFreeFrame)
    /// </summary>
    public class FrameSelector : UserControl
    {
        private IPageController PageColl;
        private ListBox lstFrames;

        public event Action<string> OnSetActiveFrame;

        public FrameSelector(IPageController pageColl)
        {
            PageColl = pageColl;
            lstFrames = new ListBox();
            lstFrames.Dock = DockStyle.Fill;
            lstFrames.IntegralHeight = false;
            lstFrames.SelectedIndexChanged += lstFrames_SelectedIndexChanged;
            Controls.Add(lstFrames);
            PageColl.OnCurrentFrameSequenceChanged += PageColl_OnCurrentFrameSequenceChanged;
            FillList();
        }

        private void PageColl_OnCurrentFrameSequenceChanged(object sender, EventArgs e)
        {
            FillList();
        }

        private void FillList()
        {
            lstFrames.Items.Clear();
            foreach (KeyValuePair<int, UserControl> kv in PageColl.CurrentFrameSequence)
                lstFrames.Items.Add(new FrameItem(kv.Value));
        }

        private void lstFrames_SelectedIndexChanged(object sender, EventArgs e)
        {
            FrameItem item = lstFrames.SelectedItem as FrameItem;
            if (item != null && OnSetActiveFrame != null)
                OnSetActiveFrame(item.Frame.Name);
        }

        /// <summary> отписка от контроллера шагов перед закрытием мастера </summary>
        public void PrepareToDispose()
        {
            PageColl.OnCurrentFrameSequenceChanged -= PageColl_OnCurrentFrameSequenceChanged;
        }

        private class FrameItem
        {
            public UserControl Frame;
            public FrameItem(UserControl frame) { Frame = frame; }
            public override string ToString()
            {
                BaseFrame bf = Frame as BaseFrame;
                return bf != null && !string.IsNullOrEmpty(bf.Title) ? bf.PageNumber + ". " + bf.Title : Frame.Name;
            }
        }
    }
}
