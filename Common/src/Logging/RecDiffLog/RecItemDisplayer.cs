/*
 * Shows one record of a change log as a row: an expand box, an icon for the kind of change, and
 * the table caption, description and operator in columns. SetInfo binds the row to a RecItemData
 * and its RecItemDisplayStatus, which hold the row's selection, collapse state, heights and value
 * editor. Because the editor and heights live in the status object and not in the control, one
 * displayer can be rebound to other records. Clicks toggle selection, and clicks on the box
 * collapse or expand the row, resize it and raise OnCollapsedChange so listeners can react to the
 * new height.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Printing;
using Interfaces;
namespace Common.Logging.RecDiffLog
{
    public class RecItemDisplayer : UserControl
    {
        public event EventHandler OnCollapsedChange;

        public event SimpleTemplateDouble<RecItem, string> OnItemHistoryRequested;
        public event SimpleTemplateDouble<RecItem, string> OnItemPreview;        
        public event SimpleTemplateDouble<RecItem, System.Collections.Hashtable> OnItemKeysPreview;

        public event SimpleTemplateDelegate<string> OnRealRecordDeleted;

        /// <summary>
        /// Stays null until SetInfo meets an Add, Edit or Remove type; for any other type the image
        /// from the previous binding is kept.
        /// </summary>
        Image m_OperationImage = null;
        /// <summary>
        /// Null means the row has no box to draw, and OnMouseClick then leaves the image alone.
        /// </summary>
        Image m_PlusMinusImage = null;

        /// <summary>
        /// Hit area of the expand box at the top-left; its right edge, 20, is also where the
        /// operation icon starts.
        /// </summary>
        RectangleF m_PlusMinusRect = new RectangleF(0, 0, 20, 20);

        /// <summary>
        /// NoWrap keeps each header text on one line inside its column.
        /// </summary>
        StringFormat FormatStringsHeader = new StringFormat(StringFormatFlags.NoWrap);
        /// <summary>
        /// Null while unbound; clicks and painting do nothing then.
        /// </summary>
        public RecItemData CurrentData = null;

        public event Action<RecItem> OnItemSelectedChanged;
        public event Action<RecItem> OnIsDisplayedChanged;
        /// <summary>
        /// Цвет элемента при задвоении записи
        /// </summary>
        public static Color ColorAddRecord = Color.FromName("Control");
        /// <summary>
        /// Цвет элемента при валяется запись
        /// </summary>
        public static Color ColorRemoveRecord = Color.FromName("Control");
        /// <summary>
        /// Цвет элемента при редактировании
        /// </summary>
        public static Color ColorEditRecord = Color.FromName("Control");

        /// <summary>
        /// Цвет элемента при задвоении записи
        /// </summary>
        public static Color ColorAddRecordSelected = Color.FromName("Highlight");
        /// <summary>
        /// Цвет элемента при валяется запись
        /// </summary>
        public static Color ColorRemoveRecordSelected = Color.FromName("Highlight");

        /// <summary>
        /// Цвет элемента при редактировании
        /// </summary>
        public static Color ColorEditRecordSelected = Color.FromName("Highlight");

        public static Size InitSize = new System.Drawing.Size(400, 20);
        public RecItemDisplayer()
        {
            InitializeComponent();
            // Detaches the designer's editor so that the only editors on the row are those SetInfo
            // attaches.
            rowView.Parent = null;
        }
        public void SetInfo(RecItemData Data,RecItemDisplayStatus DisplayStatus)
        {
            CurrentData = Data;
            // A reused row shows only the editor of the record it now holds.
            foreach (Control Old in new System.Collections.ArrayList(Controls))
                if (Old is RowEditor && Old != DisplayStatus.EditorView) Old.Parent = null;

            if (Data.ChangeVals != null)
            {
                if (DisplayStatus.EditorView == null)
                {
                    // The new editor is stored in the status object, so a later SetInfo for the
                    // same record takes the else branch and reuses it.
                    RowEditor Editor = DisplayStatus.EditorView = new RowEditor();
                    DisplayStatus.EditorView.Associate(Data.ChangeVals);
                    // Associate leaves the fields at their defaults; each shows its old or new
                    // value once set, as LoadValsByID sets an edited record's.
                    foreach (RowEdit Row in Editor.RECI.ControlCollect)
                        Row.SetValue(Row.SrcVal.Value);
                    Editor.Parent = this;
                    // The editor sits 20 pixels in, below the header band, whose height is
                    // CollapsedHeight.
                    Editor.Location = new Point(20, DisplayStatus.CollapsedHeight);
                    // The editor is shown only while the row is expanded.
                    Editor.Visible = !DisplayStatus.Collapsed;
                }
                else
                {
                    RowEditor Editor = DisplayStatus.EditorView;
                    Editor.Parent = this;
                    Editor.Location = new Point(20, DisplayStatus.CollapsedHeight);
                    Editor.Visible = !DisplayStatus.Collapsed;
                }
            }
            switch (Data.EditType)
            {
                case CommonEnums.RowEditorState.Add:
                    m_OperationImage = Common.MediaResource.MediaResource.add2;
                    break;
                case CommonEnums.RowEditorState.Edit:
                    m_OperationImage = Common.MediaResource.MediaResource.edit;
                    break;
                case CommonEnums.RowEditorState.Remove:
                    m_OperationImage = Common.MediaResource.MediaResource.__msg_error_small;
                    break;

            }
            
           
            // The box appears only when there is something to expand, either child items or
            // changed values.
            if (Data.Childs.Count > 0 || Data.ChangeVals != null)
            {
                if (DisplayStatus.Collapsed)
                {
                    m_PlusMinusImage = MediaResource.MediaResource.box_plus;
                }
                else
                {
                    m_PlusMinusImage = MediaResource.MediaResource.box_minus;
                }
            }
            else
            {
                m_PlusMinusImage = null;
            }

            // Height is assigned only when it differs, so rebinding a row of the same height does
            // not resize it.
            if (Height != DisplayStatus.CurrentHeight)
            {
                Height = DisplayStatus.CurrentHeight;
            }
        }
        /// <summary>
        /// Unbinds the row and shrinks it to one 20-pixel line; editors already on the row stay
        /// attached.
        /// </summary>
        public void Clear()
        {
            CurrentData = null;
            m_PlusMinusImage = null;
            m_OperationImage = null;
            Height = 20;

            flowChilds.Visible = false;


            Refresh();
        }

        /// <summary>
        /// OnClick has no position check, so every click toggles selection, including one on the
        /// expand box.
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            if (CurrentData != null)
            {
                CurrentData.DisplayStatus.Selected = !CurrentData.DisplayStatus.Selected;
                Refresh();
            }
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // The bounds are strict: with the box at 0..20, a click at (10, 10) toggles the row,
            // while one at x = 0 or x = 20 does not.
            if (CurrentData != null && m_PlusMinusRect.X < e.X && m_PlusMinusRect.Y < e.Y && m_PlusMinusRect.Right > e.X && m_PlusMinusRect.Bottom > e.Y)
            {
                CurrentData.DisplayStatus.Collapsed = !CurrentData.DisplayStatus.Collapsed;
                if (CurrentData.DisplayStatus.Collapsed)
                {
                    // The height is written both to the control and to the status, because SetInfo
                    // sizes a rebound row from CurrentHeight.
                    CurrentData.DisplayStatus.CurrentHeight = Height = CurrentData.DisplayStatus.CollapsedHeight;
                }
                else
                {
                    // Expanding takes the height that the status computes for the full content.
                    CurrentData.DisplayStatus.CurrentHeight = Height = CurrentData.DisplayStatus.CalculateHeight();
                }
                // A row that shows the box gets the image of its new state, drawn again at once:
                // Click repainted the row before this.
                if (m_PlusMinusImage != null)
                {
                    m_PlusMinusImage = CurrentData.DisplayStatus.Collapsed ? MediaResource.MediaResource.box_plus : MediaResource.MediaResource.box_minus;
                    Invalidate();
                }


                // Without an editor there is nothing to show or hide, and only the height changes.
                if (CurrentData.DisplayStatus.EditorView != null)
                {
                    CurrentData.DisplayStatus.EditorView.Visible = !CurrentData.DisplayStatus.Collapsed;
                }
                if (OnCollapsedChange != null)
                {
                    OnCollapsedChange(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn for an unbound row or an empty clip area.
            if (e.ClipRectangle.Width > 0 && CurrentData != null)
            {
                int h = CurrentData.DisplayStatus.CollapsedHeight;
                // The width right of the box is split into fifths. With Width 420, w = 80, so the
                // table and description columns get 160 each and the operator column gets 80.
                // These columns start after the box and an icon one header-height wide.
                int w = (this.Width - 20) / 5;
                RectangleF OperationRect = new RectangleF(m_PlusMinusRect.Right, 0, h, h);
                RectangleF TableRect = new RectangleF(OperationRect.Right, OperationRect.Y, w * 2, h);
                RectangleF DescRect = new RectangleF(TableRect.Right, OperationRect.Y, w * 2, h);
                RectangleF OperatorRect = new RectangleF(DescRect.Right, OperationRect.Y, w, h);
                // The fill covers only the clip area. Selected rows use ColorAddRecordSelected and
                // others ColorAddRecord, whatever the edit type.
                if (CurrentData.DisplayStatus.Selected)
                {
                    e.Graphics.FillRectangle(new SolidBrush(ColorAddRecordSelected), e.ClipRectangle);

                }
                else
                {
                    e.Graphics.FillRectangle(new SolidBrush(ColorAddRecord), e.ClipRectangle);

                }

                // The box is drawn only when SetInfo or OnMouseClick set an image for it.
                if (m_PlusMinusImage != null)
                {
                    e.Graphics.DrawImage(m_PlusMinusImage, m_PlusMinusRect);
                }

                e.Graphics.DrawImage(m_OperationImage, OperationRect);
                e.Graphics.DrawString(CurrentData.TableCaption, Font, Brushes.Black, TableRect, FormatStringsHeader);
                e.Graphics.DrawString(CurrentData.Description, Font, Brushes.Black, DescRect, FormatStringsHeader);
                e.Graphics.DrawString(CurrentData.Operator, Font, Brushes.Black, OperatorRect, FormatStringsHeader);

            }
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.просмотрToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.удалитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flowChilds = new System.Windows.Forms.FlowLayoutPanel();
            this.rowView = new Common.RowEditor();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.просмотрToolStripMenuItem,
            this.удалитьToolStripMenuItem,
            this.toolStripMenuItem1,
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(313, 76);
            // 
            // просмотрToolStripMenuItem
            // 
            this.просмотрToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.просмотрToolStripMenuItem.Name = "просмотрToolStripMenuItem";
            this.просмотрToolStripMenuItem.Size = new System.Drawing.Size(312, 22);
            this.просмотрToolStripMenuItem.Text = "Просмотр";
            // 
            // удалитьToolStripMenuItem
            // 
            this.удалитьToolStripMenuItem.Name = "удалитьToolStripMenuItem";
            this.удалитьToolStripMenuItem.Size = new System.Drawing.Size(312, 22);
            this.удалитьToolStripMenuItem.Text = "Удалить запись из основной таблицы";
            this.удалитьToolStripMenuItem.Visible = false;
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(309, 6);
            // 
            // просмотрИсторииЭтойЗаписиToolStripMenuItem
            // 
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Name = "просмотрИсторииЭтойЗаписиToolStripMenuItem";
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Size = new System.Drawing.Size(312, 22);
            this.просмотрИсторииЭтойЗаписиToolStripMenuItem.Text = "Просмотр истории только текущей записи";
            // 
            // flowChilds
            // 
            this.flowChilds.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowChilds.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowChilds.Location = new System.Drawing.Point(3, 64);
            this.flowChilds.Margin = new System.Windows.Forms.Padding(0);
            this.flowChilds.Name = "flowChilds";
            this.flowChilds.Size = new System.Drawing.Size(768, 364);
            this.flowChilds.TabIndex = 4;
            // 
            // rowView
            // 
            this.rowView.AutoSize = true;
            this.rowView.BackColor = System.Drawing.SystemColors.Control;
            this.rowView.Btn_SaveUpdate = null;
            this.rowView.ControlWidth = 200;
            this.rowView.HasChanges = false;
            this.rowView.LabelWidth = 240;
            this.rowView.Location = new System.Drawing.Point(15, 20);
            this.rowView.Margin = new System.Windows.Forms.Padding(0);
            this.rowView.Name = "rowView";
            this.rowView.Padding = new System.Windows.Forms.Padding(1);
            this.rowView.Size = new System.Drawing.Size(97, 44);
            this.rowView.TabIndex = 3;
            // 
            // RecItemDisplayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rowView);
            this.Controls.Add(this.flowChilds);
            this.Name = "RecItemDisplayer";
            this.Size = new System.Drawing.Size(771, 428);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem просмотрToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem удалитьToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem просмотрИсторииЭтойЗаписиToolStripMenuItem;
        /// <summary>
        /// Created by the designer but removed from the row in the constructor.
        /// </summary>
        private RowEditor rowView;
        /// <summary>
        /// Anchored to all four sides, so it resizes with the row; Clear hides it.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel flowChilds;
    }

}
