/*
 * A modal WinForms dialog that adds, edits or views one table row through a RowEditor bound to a
 * grid of the parent SimpleForm. The constructor resolves the table alias, fills a value
 * collection from the XML table description, associates the editor, locks any year field to the
 * configured current year, sizes the window to the editor and sets the button captions by edit
 * state. Outside code drives validation through Require, which keeps failing rule messages in bw,
 * lists them in Errors and enables Save only while that list is empty. Saving goes through the
 * editor's Apl in OnSave or through SaveAndClose with a value hash, and both paths log into the
 * parent form's log session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MediaResource;
using Common.MsgBox;
using Common.MyXML;
using Common.Properties;
using DataBaseSQLite;
using Interfaces;
using Interfaces.IMsgBox;
using Microsoft.Win32;
using Sets;
using System.Collections.Specialized;

namespace ObleNix.Forms.User
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class SellaBex_Add : BaseForm
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox Errors;
        public System.Windows.Forms.Button CancelBtn;
        public Common.RowEditor FireEditor;
        public System.Windows.Forms.Button SaveBtn;
        private System.Windows.Forms.Panel RowEditorContainer;
        private System.Windows.Forms.SplitContainer splitContainer1;

        /// <summary>
        /// The lambda runs only on the first read of Edits, so the map reflects MyControls as it
        /// stands at that moment and later changes to MyControls are not seen; entries that are not
        /// RowEdit map to null because of the as cast.
        /// </summary>
        private Lazy<IDictionary<string, RowEdit>> lazyEdits;

        /// <summary>
        /// Maps each control key to its RowEdit, and is used by Require and
        /// AddHandlerToElementChange to reach fields by name.
        /// </summary>
        internal IDictionary<string, RowEdit> Edits
        {
            get { return lazyEdits.Value; }
        }

        /// <summary>
        /// The parent form, which supplies the grids, the log session and the form name used to
        /// pick a help page.
        /// </summary>
        private SimpleForm fForm;

        /// <summary>
        /// Passes a null alias, so the alias of the parent's head grid is used.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public SellaBex_Add(SimpleForm SellaBex, CommonEnums.RowEditorState EditState)
            : this(SellaBex, EditState, null)
        {
        }

        /// <summary>
        /// Messages of the Require rules that currently fail, in the order they first failed;
        /// Errors_Change copies them into the Errors list.
        /// </summary>
        protected StringCollection bw = new StringCollection();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private Dictionary<Expression, bool> requireResult = new Dictionary<Expression, bool>();

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public SellaBex_Add(SimpleForm SellaBex, CommonEnums.RowEditorState EditState, string aliaseName)
        {
            fForm = SellaBex;
            this.InitializeComponent();
            // Deferred because FireEditor.Associate, a few lines below, has not yet run at this
            // point.
            this.lazyEdits = new Lazy<IDictionary<string, RowEdit>>(() => this.FireEditor.RECI.MyControls.Cast<DictionaryEntry>().ToDictionary(x => x.Key.ToString(), x => x.Value as RowEdit));
            // The handler clears HasChanges once the editor finishes loading, so values loaded by
            // the editor do not count as user edits.
            this.FireEditor.OnEditorEndLoad += new EventHandler(FireEditor_OnEditorEndLoad);
            base.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.add2.GetHicon());
            this.FireEditor.RECI.EditState = EditState;
            this.SaveBtn.Click += new EventHandler(SaveBtn_Click);
            MyValCollection myValCollection = new MyValCollection();
            // A given aliaseName wins, otherwise the head grid's alias is used; the same alias
            // then selects the grid in AllMyDataGrids and the caption from XMLTableParser.
            this.FireEditor.RECI.EditAliase = (aliaseName ?? SellaBex.HeadGrid.AliaseName);
            MyDataGrid srcGrid = (MyDataGrid)SellaBex.AllMyDataGrids[this.FireEditor.RECI.EditAliase];
            // srcGrid is passed by ref, so the grid handed to Associate is whatever the parser
            // leaves in it.
            XMLTableParser.GetInstance().FillMyValCollection(this.FireEditor.RECI.EditAliase, myValCollection, ref srcGrid);
            this.FireEditor.Associate(srcGrid, myValCollection);
            this.Text = XMLTableParser.GetInstance().GetTableCaption(this.FireEditor.RECI.EditAliase);
            // Each of the three spellings is checked on its own; a field found under that key gets
            // SystemSet.CurrentYear, becomes read-only, and its hint gains a note that the value
            // is changed from the settings.
            if ((this.FireEditor.RECI.MyControls["nYear"] is RowEdit))
            {
                (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).SetValue(SystemSet.CurrentYear);
                (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).ReadOnly = true;
                (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).myHint += " (значение меняется из настроек)";
            }
            if ((this.FireEditor.RECI.MyControls["Year"] is RowEdit))
            {
                (this.FireEditor.RECI.MyControls["Year"] as RowEdit).SetValue(SystemSet.CurrentYear);
                (this.FireEditor.RECI.MyControls["Year"] as RowEdit).ReadOnly = true;
                (this.FireEditor.RECI.MyControls["Year"] as RowEdit).myHint += " (значение меняется из настроек)";
            }
            if ((this.FireEditor.RECI.MyControls["year"] is RowEdit))
            {
                (this.FireEditor.RECI.MyControls["year"] as RowEdit).SetValue(SystemSet.CurrentYear);
                (this.FireEditor.RECI.MyControls["year"] as RowEdit).ReadOnly = true;
                (this.FireEditor.RECI.MyControls["year"] as RowEdit).myHint += " (значение меняется из настроек)";
            }

            // The editor stays hidden while it is re-added and measured, because MakeSizes grows
            // the form from the editor's current size.
            this.FireEditor.Visible = false;
            this.RowEditorContainer.Controls.Add(this.FireEditor);
            this.MakeSizes(this.FireEditor);
            this.FireEditor.Visible = true;
            this.FillAllKeyDown(this.RowEditorContainer);
            // Insert and Edit differ only in icon and Save caption; View hides Cancel and moves
            // Save into its place with the caption "Ок".
            switch (EditState)
            {
                case CommonEnums.RowEditorState.Insert:
                    this.CancelBtn.Visible = true;
                    base.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.add2.GetHicon());
                    this.SaveBtn.Text = "Добавить";
                    base.ShowIcon = true;
                    break;
                case CommonEnums.RowEditorState.Edit:
                    this.CancelBtn.Visible = true;
                    base.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
                    base.ShowIcon = true;
                    this.SaveBtn.Text = "Сохранить";
                    break;
                case CommonEnums.RowEditorState.View:
                    this.CancelBtn.Visible = false;
                    this.SaveBtn.Location = this.CancelBtn.Location;
                    base.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.notebook.GetHicon());
                    this.SaveBtn.Text = "Ок";
                    base.ShowIcon = true;
                    break;
            }
            // Cleared last so that the year values and setup above do not trigger the
            // unsaved-changes prompt in OnClosing.
            this.FireEditor.HasChanges = false;
        }

        /// <summary>
        /// Every RowEdit in Edits gets the handler on OnValueChanged; this is also a first read of
        /// Edits, which fixes the map's contents.
        /// </summary>
        public void AddHandlerToElementChange(EventHandler handler)
        {
            foreach (var item in Edits)
            {
                item.Value.OnValueChanged += handler;
            }
        }

        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            FireEditor.HasChanges = false;
        }

        /// <summary>
        /// Evaluates one rule and does nothing before the window handle exists, since BeginInvoke
        /// needs it. errorString is the rule's key: for example, with bw empty a failing rule adds
        /// its message and disables Save, and a later passing call removes it, unmarks badFields
        /// and enables Save again.
        /// </summary>
        internal void Require(Expression<Func<bool>> expression, string errorString, params string[] badFields)
        {
            if (!base.IsHandleCreated)
                return;

            // The expression is compiled again on every call.
            if (!(bool)expression.Compile().DynamicInvoke())
            {
                // The pink marking is posted through BeginInvoke; every name in badFields must be
                // a key of Edits.
                this.BeginInvoke(new Action(() => badFields.ToList().ForEach(x =>
                {
                    Edits[x].MarkBadValue(Color.LightPink);
                })));

                // A rule that keeps failing re-marks its fields but adds its message only once.
                if (!bw.Contains(errorString))
                {
                    bw.Add(errorString);
                    Errors_Change();
                }
            }
            else
            {
                // Fields are unmarked only when this rule's message is currently listed.
                if (bw.Contains(errorString))
                {
                    badFields.ToList().ForEach(x => Edits[x].UnMarkBadValue());
                    bw.Remove(errorString);
                    Errors_Change();
                }
            }

            // Recomputed on every call, so Save is enabled exactly when bw holds no message.
            SaveBtn.Enabled = bw.Count == 0;
        }

        /// <summary>
        /// Only a Cancel result is questioned; the wording depends on SaveBtn.Enabled, where a
        /// disabled button means some Require rule is failing. Answering Yes lets the close go
        /// ahead, and No sets e.Cancel to keep the form open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            String DialogMessage = "";
            if (this.DialogResult == DialogResult.Cancel)
            {
                if (SaveBtn.Enabled)
                    DialogMessage = "Данные в форме были изменены. Закрыть форму без внесения изменений?";
                else DialogMessage = "Данные в форме были изменены, но логический контроль не пройден. Закрыть форму без внесения изменений?";

                if (this.FireEditor.HasChanges)
                {
                    if (MsgBox.Show(this, DialogMessage, MsgBoxType.YesNo, MsgBoxBtns.YesNo) == MsgBoxResult.Yes)
                    {
                        base.OnClosing(e);
                        return;
                    }
                    e.Cancel = true;
                    return;
                }
            }
            else
                base.OnClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
        }

        private void SaveBtn_Click(object sender, System.EventArgs e)
        {
            // Clears any earlier result, so only a successful OnSave sets OK and closes the form.
            DialogResult = DialogResult.None;
            OnSave();
        }

        /// <summary>
        /// Apl writes the editor's values; on success, the editor's action id goes into the
        /// parent's log session before LogAction records it. On failure, the last database error is
        /// parsed into the editor, shown in a message box and the transaction is rolled back,
        /// leaving the form open.
        /// </summary>
        protected virtual void OnSave()
        {
            if (FireEditor.Apl())
            {
                fForm.CurrentLogSession.ActionID = FireEditor.LogActionID;
                LogSystem.LogAction(FireEditor, fForm.CurrentLogSession);
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
            else
            {
                FireEditor.ParseException(FireEditor, VDB.getLastError());
                MsgBox.Show(this, VDB.DecodeException(true), MsgBoxType.Error);
                VDB.rollback();
            }
        }

        /// <summary>
        /// hash must contain "id". DateTime values are rewritten with the "s" pattern and the T
        /// replaced by a space, giving year-month-day hours:minutes:seconds; values that are not
        /// DateTime stay as they are in hash.
        /// </summary>
        protected void SaveAndClose(System.Collections.Hashtable hash)
        {
            foreach (DictionaryEntry item in this.FireEditor.RECI.MyControls)
            {
                RowEdit item1 = item.Value as RowEdit;
                if (item1 != null)
                {
                    MyColumnTypes columnType = item1.SrcVal.ColumnType;
                    if (columnType == MyColumnTypes.DateTime || columnType == MyColumnTypes.TimeSpan)
                    {
                        object value = item1.GetValue();
                        if ((value as DateTime? ?? (value as DateTime?)) != null)
                        {
                            hash[item1.SrcVal.Name] = (value as DateTime?).Value.ToString("s").Replace('T', ' ');
                        }
                    }
                }
            }
            // Для журнала: запись до сохранения (нет - добавление)
            string id = hash["id"].ToString();
            // The row is read before the transaction; an empty result means the id is new, which
            // selects AddedRecord rather than EditedRecord below.
            MyDataTable oldValues = VDB.SQLExec(this.FireEditor.RECI.EditAliase, new[] { "id" }, new object[] { id });
            VDB.begin(System.Data.IsolationLevel.ReadUncommitted);
            // On failure, the transaction is rolled back and the method returns with the form
            // still open.
            if (!VDB.UpdateItem(this.FireEditor.RECI.EditAliase, ref hash, id))
            {
                FireEditor.ParseException(FireEditor, VDB.getLastError());
                MsgBox.Show(this, VDB.DecodeException(true), MsgBoxType.Error);
                VDB.rollback();
                return;
            }
            // Новые значения - как записаны (VDB очищает hash), тех же типов, что и прежние
            Hashtable newValues = new Hashtable();
            // Read back inside the transaction, and Rows[0] assumes the updated row is found under
            // the same id.
            MyDataTable saved = VDB.SQLExec(this.FireEditor.RECI.EditAliase, new[] { "id" }, new object[] { id });
            foreach (System.Data.DataColumn column in saved.Columns)
                newValues[column.ColumnName] = saved.Rows[0][column];
            // Запись в журнал в сессии работы с данными формы (открыта при загрузке формы)
            LogSystem.AddRec(oldValues.Rows.Count > 0 ? LogAboutEditing.EditedRecord : LogAboutEditing.AddedRecord, this.FireEditor.RECI.EditAliase, id,
                fForm.CurrentLogSession.SessionID, LogSystem.EncodeKeyValuesForLogStore(this.FireEditor.RECI.EditAliase, new Hashtable(newValues)), oldValues, newValues);
            VDB.commit();
            base.DialogResult = System.Windows.Forms.DialogResult.OK;
            base.Close();
            return;
        }

        /// <summary>
        /// The form grows by the size difference between editor and container, plus scroll bar
        /// thickness and 5 px. For example, an editor 300 high in a 154-high container with a 17 px
        /// scroll bar adds 146 + 17 + 5 = 168. A form that reaches the working area is shrunk by
        /// one button size, once per axis.
        /// </summary>
        protected void MakeSizes(RowEditor MyEdy)
        {
            base.Height = base.Height + (MyEdy.Height - this.RowEditorContainer.Height) + SystemInformation.HorizontalScrollBarHeight + 5;

            splitContainer1.SplitterDistance = MyEdy.Height + SystemInformation.HorizontalScrollBarHeight + 5;

            base.Width = base.Width + (MyEdy.Width - this.RowEditorContainer.Width) + SystemInformation.VerticalScrollBarWidth + 5;
            if (base.Height >= SystemInformation.WorkingArea.Height)
            {
                base.Height -= SaveBtn.Height;
            }
            if (base.Width >= SystemInformation.WorkingArea.Width)
            {
                base.Width -= SaveBtn.Width;
            }
        }

        /// <summary>
        /// Recurses through all nested controls; a multiline TextBox is skipped together with its
        /// children, so Enter still inserts a line break there.
        /// </summary>
        protected void FillAllKeyDown(Control cntrls)
        {
            foreach (Control cntrl in cntrls.Controls)
            {
                TextBox textBox = cntrl as TextBox;
                if (textBox != null)
                {
                    TextBox textBox1 = textBox;
                    if (textBox1.Multiline)
                    {
                        continue;
                    }
                }
                cntrl.KeyDown += new KeyEventHandler(Control_KeyDown);
                this.FillAllKeyDown(cntrl);
            }
        }

        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            // Forwards the key to the form's own KeyDown handling before Enter or Escape is acted
            // on.
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        Control control = sender as Control;
                        if (control != null)
                        {
                            Control control1 = control;
                            // Moves to the next control in tab order, including nested controls
                            // and wrapping past the last.
                            base.SelectNextControl(control1, true, true, true, true);
                            return;
                        }
                        return;
                    }
                case Keys.Escape:
                    {
                        // Same as the Cancel button, so OnClosing's confirmation applies.
                        DialogResult = DialogResult.Cancel;
                        return;
                    }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        protected void Errors_Change()
        {
            // Rebuilt from bw each time, so the list always mirrors the current failing rules.
            Errors.Items.Clear();
            for (int i = 0; i < bw.Count; i++)
            {
                Errors.Items.Add(bw[i]);
            }
        }

        /// <summary>
        /// Each value goes through Convert.ToString and decimal.TryParse with the current culture;
        /// a null becomes an empty string and fails. The first failure returns false with ret only
        /// partly filled.
        /// </summary>
        protected bool IsArrayOfNumbersOk(out decimal[] ret, params object[] vals)
        {
            ret = new decimal[vals.Length];
            int i = 0;

            foreach (var item in vals)
            {
                decimal j;
                if (decimal.TryParse(Convert.ToString(item), out j))
                {
                    ret[i++] = j;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SellaBex_Add));
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.Errors = new System.Windows.Forms.ListBox();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.FireEditor = new Common.RowEditor();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.RowEditorContainer = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1.SuspendLayout();
            this.RowEditorContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(546, 23);
            this.panel1.TabIndex = 20;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(3, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(128, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Логический контроль";
            // 
            // Errors
            // 
            this.Errors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Errors.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Errors.FormattingEnabled = true;
            this.Errors.HorizontalScrollbar = true;
            this.Errors.ItemHeight = 14;
            this.Errors.Location = new System.Drawing.Point(0, 26);
            this.Errors.Name = "Errors";
            this.Errors.Size = new System.Drawing.Size(546, 102);
            this.Errors.TabIndex = 19;
            this.Errors.TabStop = false;
            this.Errors.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.Errors.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.Errors_MeasureItem);
            this.Errors.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Errors_DrawItem);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CancelBtn.Image = ((System.Drawing.Image)(resources.GetObject("CancelBtn.Image")));
            this.CancelBtn.Location = new System.Drawing.Point(449, 319);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(100, 27);
            this.CancelBtn.TabIndex = 18;
            this.CancelBtn.Tag = "           ";
            this.CancelBtn.Text = "Отмена";
            this.CancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // FireEditor
            // 
            this.FireEditor.AutoSize = true;
            this.FireEditor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.FireEditor.BackColor = System.Drawing.SystemColors.Control;
            this.FireEditor.Btn_SaveUpdate = null;
            this.FireEditor.ControlWidth = 200;
            this.FireEditor.HasChanges = false;
            this.FireEditor.LabelWidth = 240;
            this.FireEditor.Location = new System.Drawing.Point(2, 3);
            this.FireEditor.MinimumSize = new System.Drawing.Size(10, 10);
            this.FireEditor.Name = "FireEditor";
            this.FireEditor.Padding = new System.Windows.Forms.Padding(1);
            this.FireEditor.Size = new System.Drawing.Size(10, 10);
            this.FireEditor.TabIndex = 9;
            // 
            // SaveBtn
            // 
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveBtn.Image = ((System.Drawing.Image)(resources.GetObject("SaveBtn.Image")));
            this.SaveBtn.Location = new System.Drawing.Point(343, 319);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(100, 27);
            this.SaveBtn.TabIndex = 17;
            this.SaveBtn.Tag = "           ";
            this.SaveBtn.Text = "Добавить";
            this.SaveBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SaveBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.SaveBtn.UseVisualStyleBackColor = true;
            // 
            // RowEditorContainer
            // 
            this.RowEditorContainer.AutoScroll = true;
            this.RowEditorContainer.Controls.Add(this.FireEditor);
            this.RowEditorContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RowEditorContainer.Location = new System.Drawing.Point(0, 0);
            this.RowEditorContainer.Name = "RowEditorContainer";
            this.RowEditorContainer.Size = new System.Drawing.Size(546, 154);
            this.RowEditorContainer.TabIndex = 16;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.RowEditorContainer);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.Errors);
            this.splitContainer1.Panel2MinSize = 0;
            this.splitContainer1.Size = new System.Drawing.Size(546, 310);
            this.splitContainer1.SplitterDistance = 154;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 21;
            // 
            // SellaBex_Add
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(554, 358);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.SaveBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 0);
            this.ModalMode = true;
            this.Name = "SellaBex_Add";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SellaBex_Add_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SellaBex_Add_HelpRequested);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.RowEditorContainer.ResumeLayout(false);
            this.RowEditorContainer.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void Errors_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 is passed when there is nothing to draw, hence the check.
            if (Errors.Items.Count > e.Index && e.Index != -1)
            {
                e.DrawBackground();
                e.DrawFocusRectangle();
                // The text is drawn inside e.Bounds, whose height MeasureItem set to the wrapped
                // text height.
                e.Graphics.DrawString(Errors.Items[e.Index].ToString(), e.Font, new SolidBrush(e.ForeColor), e.Bounds);
            }
        }

        private void Errors_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            if (Errors.Items.Count > e.Index && e.Index != -1)
            {
                // Measured wrapped at the list width, so long messages get rows tall enough for
                // all their lines.
                e.ItemHeight = (int)e.Graphics.MeasureString(Errors.Items[e.Index].ToString(), Errors.Font, Errors.Width).Height;
            }
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void SellaBex_Add_Load(object sender, EventArgs e)
        {
            // Cleared again here, once the form has finished loading.
            FireEditor.HasChanges = false;
            // Журнал, как у RowEditForm: сессия работы с данными формы (одна на форму) и снимок
            // значений полей, с которым LogSystem.LogAction сравнит сохраненные значения
            FireEditor.RECI.CurrentSessionID = fForm.CurrentLogSession.SessionID;
            LogSystem.AttachToEditForm(FireEditor);
        }

        private void SellaBex_Add_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Forms whose lowercased name is in this list open a help page of their own name plus
            // ".htm"; all others open the general data page.
            string[] strArrays = new string[] { "avia_1", "avia_2_1", "avia_2_2", "avia_3", "avia_4", "avia_6", "avia_7", "avia_8", "avia_13", "avia_15", "table_2", "table_4", "table_6", "table_10" };
            bool flag = true;
            string[] strArrays1 = strArrays;
            for (int i = 0; i < (int)strArrays1.Length; i++)
            {
                if (this.fForm.Name.ToLower() == strArrays1[i])
                {
                    flag = false;
                }
            }
            if (flag)
            {
                Help.ShowHelp(this, "Help.chm", "menu_data.htm");
            }
            else
            {
                Help.ShowHelp(this, "Help.chm", string.Concat(this.fForm.Name.ToLower(), ".htm"));
            }
        }

        /// <summary>
        /// Collapses and disables the error panel and resizes the form to the editor; Require still
        /// updates bw and the Save button.
        /// </summary>
        public void SetDisableLogicConrol()
        {
            this.splitContainer1.Panel2.Enabled = false;
            this.splitContainer1.Panel2Collapsed = true;
            this.MakeSizes(this.FireEditor);
        }
    }
}
