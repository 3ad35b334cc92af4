/*
 * Hosts one grid's filter control at a time in a single reusable window that is shown from a
 * toolbox button and hidden rather than destroyed. The constructor subscribes to the toolbox's
 * filter-button event, so a click shows and activates the form. AplFilter swaps in a grid's filter
 * control or clears the form, and sets the toolbox filter-button state to match. OnClosing turns a
 * user close into a hide and sets that state again, so the same instance can be brought back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Filter
{
    /// <summary>
    /// Форма фильтра, используемая как системная
    /// </summary>
    public class FilterForm : Form
    {
        private IContainer components;

        /// <summary>
        /// Конструктор
        /// </summary>
        public FilterForm()
        {
            InitializeComponent();

            (Sets.GlobSet.CMFC.TheToolBox as ToolBox.DToolBox).FilterButtonClicked += FilterForm_FilterButtonClicked;
        }

        /// <summary>
        /// Событие: нажата кнопка в системном тулбоксе
        /// </summary>
        void FilterForm_FilterButtonClicked(object sender, EventArgs e)
        {
            Show();
            Activate();
        }

        /// <summary>
        /// Помещает на форму контрол из аргумента (нужен контрол фильтра конкретного грида)
        /// </summary>
        public void AplFilter(FilterControl ctrl)
        {
            bool wasEmpty = Controls.Count == 0;
            // Nothing happens when ctrl is already the hosted control. An empty form always
            // enters, so a null ctrl on an empty form still runs the hide logic below.
            if ((Controls.Count > 0 && this.Controls[0] != ctrl) || wasEmpty)
            {
                if (Controls.Count > 0)
                {
                    this.Controls.Clear();
                }
                if (ctrl != null)
                {
                    this.Controls.Add(ctrl);
                    ctrl.Dock = DockStyle.Fill;

                    if (ctrl.BFC.FilteredGrid != null)
                    {
                        Text = "Фильтр - " + ctrl.BFC.FilteredGrid.Caption;
                    }

                    // Only the width is constrained, since a height of 0 sets no limit. The extra
                    // 10 pixels are added only when the form was empty: a control 200 wide gives
                    // 210 on first fill but 200 when it replaces another control.
                    MinimumSize = new Size(ctrl.MinimumSize.Width + (wasEmpty ? 10 : 0), 0);
                    // The button state is the opposite of visibility: true while the form is
                    // hidden so the user can open it, and false once the form is shown.
                    Sets.GlobSet.CMFC.TheToolBox[Interfaces.DToolBoxButton.dtbFilter] = !Visible;
                }
                else
                {
                    // Counts the visible MDI children other than this form. The filter window is
                    // hidden only when no other child is visible.
                    int count = 0;
                    for (int i = 0; i < Sets.GlobSet.CMFC.TheForm.MdiChildren.Length; i++)
                    {
                        if (Sets.GlobSet.CMFC.TheForm.MdiChildren[i].Visible && Sets.GlobSet.CMFC.TheForm.MdiChildren[i] != this)
                        {
                            count++;
                        }
                    }
                    if (count == 0)
                    {
                        Hide();
                    }
                    Sets.GlobSet.CMFC.TheToolBox[Interfaces.DToolBoxButton.dtbFilter] = false;
                }
            }
        }

        /// <inheritdoc />
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // When the MDI parent or the application closes, the form closes as usual.
            FormClosingEventArgs closingArgs = e as FormClosingEventArgs;
            if (closingArgs != null && closingArgs.CloseReason != CloseReason.UserClosing)
            {
                return;
            }
            // A close by the user is cancelled and the form is hidden instead, so this one
            // instance is reused after the user closes it.
            e.Cancel = true;
            // The button state is set to true only when a filter control is hosted, which matches
            // AplFilter leaving it false when the form is empty.
            if (Controls.Count > 0)
            {
                Sets.GlobSet.CMFC.TheToolBox[Interfaces.DToolBoxButton.dtbFilter] = true;
            }

            Hide();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FilterForm));
            this.SuspendLayout();
            // 
            // FilterForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(227, 233);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "FilterForm";
            this.ShowInTaskbar = false;
            this.Text = "Фильтр";
            this.ResumeLayout(false);
        }
    }
}
