/*
 * Shows a dialog around a RowEditor that inserts, updates or just displays one table row, and
 * saves it inside a database transaction. The state constructor sets the buttons and icon for the
 * mode, and one SetVals overload then binds the editor to a grid, to a table and key, or to a
 * value collection, and resizes the form. Save goes to onAction either directly or after the
 * OnBeforeSaveCustomAction check. onAction locks the buttons, passes parameters to the IClassEdit
 * hooks and starts backgroundAction. DoWork runs the before hook, the editor apply, logging and
 * the after hook, then commits or rolls back, and RunWorkerCompleted shows any error or closes or
 * clears the form.
 */
using System;
using System.Drawing;
using Interfaces;
using Interfaces.IMsgBox;
using System.Windows.Forms;
using Common.Forms;
using System.ComponentModel;
using DataBaseSQLite;
using Common.MsgBox;
using Torsalin;
using Torsalin.Interfaces.Logging;

namespace Common
{
    /// <summary>
    /// Modal or MDI-launched editor window; the editing itself is done by MainEditor, and this
    /// class adds positioning, keyboard navigation, the transactional save and the closing guard.
    /// </summary>
    public class RowEditForm : BaseForm
    {		
        //в основном используются при реализации Пользовательских действий
        //Только явно SaveBtn
        public event EventHandler<BeforeSaveEditFormEventArgs> OnBeforeSaveCustomAction;
        /// <summary>
        /// Raised on the UI thread after a successful background save, and only when
        /// UseStandartSave is false.
        /// </summary>
        public event EventHandler<EventArgs> OnAfterSaveCustomAction;

        /// <summary>
        /// SaveBtn caption in Insert and Update modes; sOk replaces it in Readonly mode, where the
        /// button only closes the form.
        /// </summary>
        private string sSave = "Сохранить";
        private string sOk = "OK";
        
        /// <summary>
        /// Set by the state constructor and cleared in FormClosing once a close actually proceeds,
        /// so it refers to the most recently constructed form; the parameterless constructor leaves
        /// it untouched.
        /// </summary>
        public static RowEditForm Instance;
        /// <summary>
        /// Used by Load to position the form and, when it is a SimpleForm, to supply the log
        /// session; Dispose drops the reference.
        /// </summary>
        public Form CallerForm;
        /// <summary>
        /// Insert and update hooks; null when the parameterless constructor was used, in which case
        /// the whole save runs without hooks.
        /// </summary>
        private IClassEdit pointer;
        /// <summary>
        /// Error text written by DoWork before it cancels, and shown by RunWorkerCompleted.
        /// </summary>
        private string _msg;
     
        /// <summary>
        /// True sends Save straight to onAction; false routes it through OnBeforeSaveCustomAction
        /// first.
        /// </summary>
        public bool UseStandartSave = true;

        /// <summary>
        /// Leaves EditState, pointer and Instance unset, so the form keeps the designer's look and
        /// saves without hooks.
        /// </summary>
        public RowEditForm()
        {
            InitializeComponent();
            panel2.Controls.Add(MainEditor);
        }

        public RowEditForm(CommonEnums.RowEditorState State,IClassEdit ClassEd)
        {
            Instance = this;
            InitializeComponent();
            AutoSize = false;
            panel2.Controls.Add(MainEditor);
            // EditState is set before the switch because onAction, DoWork and SetVals all branch
            // on it later.
            MainEditor.RECI.EditState = State;

            pointer = ClassEd;
            // Only Insert, Update and Readonly change the look; any other state, such as Default,
            // keeps the designer's buttons and the hidden icon.
            switch (State)
            {
                case CommonEnums.RowEditorState.Insert:
                    {
                        CancelBtn.Visible = true;
                        SaveBtn.Text = sSave;
                        Icon = Icon.FromHandle(MediaResource.MediaResource.add2.GetHicon());
                        ShowIcon= true;
                        break;
                    }
                case CommonEnums.RowEditorState.Update:
                    {
                        CancelBtn.Visible = true;
                        SaveBtn.Text = sSave;
                        Icon = Icon.FromHandle(MediaResource.MediaResource.edit.GetHicon());
                        ShowIcon = true;
                        break;
                    }

                case CommonEnums.RowEditorState.Readonly:
                    {
                        SaveBtn.Text = sOk;
                        CancelBtn.Visible = false;
                        // Cancel is hidden in this mode, so the single OK button moves into its
                        // slot at the bottom right.
                        SaveBtn.Location = CancelBtn.Location;
                        Icon = Icon.FromHandle(MediaResource.MediaResource.notebook.GetHicon());
                        ShowIcon = true;
                        break;
                    }

            }
            MainEditor.TabIndex = 0;
            TextChanged += RowEditForm_TextChanged;
        }

        private void RowEditForm_TextChanged(object sender, EventArgs e)
        {
            
        }


        /// <summary>
        /// Grows the form by the gap between the editor and panel1 plus a 6 px margin. Example:
        /// editor 400 wide, panel1 319, so Width += 87. Because panel1 is anchored on all sides it
        /// becomes 406 wide, and a repeat call adds 400 - 406 + 6 = 0.
        /// </summary>
        public void SizeToEditor()
        {
            Width += MainEditor.Width - panel1.Width + 6;
            Height += MainEditor.Height - panel1.Height + 6;
        }



        /// <summary>
        /// Must run after the state constructor, since it reads EditState; Default state marks the
        /// window as editing the grid's default values.
        /// </summary>
        public void SetVals(MyDataGrid eGrid)
        {
            MainEditor.Associate(eGrid);
            if (MainEditor.RECI.EditState != CommonEnums.RowEditorState.Default)
            {
                Text = MainEditor.RECI.ParentGrid.Caption;
            }                
            else
            {
                Text = MainEditor.RECI.ParentGrid.Caption+" - значения по умолчанию";
            }
          
            SizeToEditor();
        }

        /// <summary>
        /// Sizes the form before loading the row with key KeyC10, then takes the title from the XML
        /// table description.
        /// </summary>
        public void SetVals(string TableName, string KeyC10)
        {
            MainEditor.Associate(TableName);           
            SizeToEditor();
            MainEditor.LoadValsByID(KeyC10);

           Text = MyXML.XMLTableParser.GetInstance().GetTableCaption(TableName);
            
        }

        /// <summary>
        /// Binds to a prepared value collection; no title is set here.
        /// </summary>
        public void SetVals(MyValCollection col)
        {
            MainEditor.Associate(col);
            SizeToEditor();                       
        }

        /// <summary>
        /// In Readonly mode nothing is saved and the form just closes; otherwise the IsBusy check
        /// makes a repeated click during a save do nothing.
        /// </summary>
        private void onAction()
        {
            if (MainEditor.RECI.EditState == CommonEnums.RowEditorState.Readonly)
            {
                Close();
                return;
            }
            if (!backgroundAction.IsBusy)
            {
                bool isInsert = (MainEditor.RECI.EditState == CommonEnums.RowEditorState.Insert);
                string progressBarText = "";
                if (isInsert)
                {
                    progressBarText = "Добавление";
                }
                else
                {
                    progressBarText = "Изменение";
                }
                Sets.GlobSet.CMFC.setProgressBar(true, progressBarText, ProgressBarStyle.Marquee);
                // A disabled CancelBtn is also the flag that makes FormClosing refuse to close
                // while the worker runs.
                SaveBtn.Enabled = false;
                CancelBtn.Enabled = false;

                // For both the before and the after action, the XML table description may name a
                // block; when it does, the editor's parameters for that block are passed to the
                // hook object, and the true or false flag marks which phase they belong to.
                if (pointer != null)
                {
                    MyXML.XMLTableParser XMLService = MyXML.XMLTableParser.GetInstance();
                    string BlockName = null;
                    string tableName = MainEditor.getTblName();
                    pointer.setTblName(tableName);


                    if (isInsert)
                    {
                        BlockName = XMLService.getTableAction(tableName, "onBeforeInsert");
                    }
                    else
                    {
                        BlockName = XMLService.getTableAction(tableName, "onBeforeUpdate");
                    }

                    if (BlockName != null)
                    {
                        pointer.setParam(BlockName, MainEditor.getListParams(BlockName, true), true);
                    }

                    if (isInsert)
                    {
                        BlockName = XMLService.getTableAction(tableName, "onAfterInsert");
                    }
                    else
                    {
                        BlockName = XMLService.getTableAction(tableName, "onAfterUpdate");
                    }

                    if (BlockName != null)
                    {
                        pointer.setParam(BlockName, MainEditor.getListParams(BlockName, false), false);
                    }
                }
                backgroundAction.RunWorkerAsync();
            }

        }

        /// <summary>
        /// With a custom save and no handler attached, ze keeps DataOk and SaveAfterCheck false, so
        /// the form only sets DialogResult OK and saves nothing.
        /// </summary>
        private void SaveBtn_Click(object sender, EventArgs e)
        {
            if (UseStandartSave)
            {
                onAction();
                return;
            }

             BeforeSaveEditFormEventArgs ze = new BeforeSaveEditFormEventArgs();
            //Условие только если этот метод назначен 

            if (OnBeforeSaveCustomAction != null)
            {
                OnBeforeSaveCustomAction(this, ze);
                // DataOk with SaveAfterCheck runs the normal save; DataOk alone accepts the form
                // without saving; a failed check marks the named fields, shows the message and
                // keeps the form open.
                if (ze.DataOk)
                {
                    //Условие только если проверка успешна
                    //Условие только если требуется выполнить события перед сохранением 
                    if (ze.SaveAfterCheck)
                    {
                        onAction();
                    }
                    else
                    {
                        DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    //Если проверка не пройдена выставляем сообщения об ошибках полей
                    if (ze.BadFieldName != null)
                    {
                        foreach (String s in ze.BadFieldName)
                        {
                            MainEditor.MarkFieldBadValue(s, MainEditor.FieldMissingErrorColor);
                        }
                    }
                    if (ze.ErrorMessage != null)
                    {
                        MsgBox.MsgBox.Show(this, ze.ErrorMessage);
                    }
                    return;
                }
            }

            // Reached after a passed check or with no handler; when the standard save was started
            // it leaves the result to RunWorkerCompleted.
            if (!ze.SaveAfterCheck)
            {
                DialogResult = DialogResult.OK;
            }
        }
     
        /// <summary>
        /// Places the form 50 px right and 100 px below the focused MDI child, or else below
        /// CallerForm; with neither, the default position stays.
        /// </summary>
        private void RowEditForm_Load(object sender, EventArgs e)
        {
          
                int left = 50;
                int top = 100;
                if (Sets.GlobSet.CMFC != null && Sets.GlobSet.CMFC.MActiveMdiChild != null
                    && Sets.GlobSet.CMFC.MActiveMdiChild.ContainsFocus)
                {
                    Point temp = Sets.GlobSet.FindPosEx(Sets.GlobSet.CMFC.MActiveMdiChild as SimpleForm);
                    this.Left = temp.X + left;
                    this.Top = temp.Y + top;
                }
                else if (CallerForm != null)
                {
                    this.Left = CallerForm.Left + left;
                    this.Top = CallerForm.Top + top;
                }

                // Hooks Enter and Escape on every control that exists now, so controls added later
                // are not covered.
                FillAllKeyDown(this);

                // Правка из формы: сессия работы с данными формы (одна на форму) и снимок значений
                // полей, с которым LogSystem.LogAction сравнит сохраненные значения.
                SimpleForm caller = CallerForm as SimpleForm;
                if (caller != null)
                {
                    MainEditor.RECI.CurrentSessionID = caller.CurrentLogSession.SessionID;
                    LogSystem.AttachToEditForm(MainEditor);
                }
            
        }

        /// <summary>
        /// Adds the offsets of a control and of each ancestor that has a parent. Example: a control
        /// at (10,5) in a panel at (6,3) on a form adds (16,8).
        /// </summary>
        private void FindPos(System.Windows.Forms.Control cntrl,ref Point Pos)
        {
            if (cntrl.Parent != null)
            {
                Pos.X += cntrl.Left;
                Pos.Y += cntrl.Top;
                FindPos(cntrl.Parent, ref Pos);
            }
        }

        /// <summary>
        /// Walks the control tree depth first; a multiline TextBox gets no handler and its children
        /// are not visited. Each call attaches new handlers, so calling it twice on the same tree
        /// doubles them.
        /// </summary>
        public static void FillAllKeyDown(Control cntrls)
        {
            foreach (Control c in cntrls.Controls)
            {
                //дело в том что для мультилайн - текстбоксов нам нужно обработка enter для перехода по тексту
                if (! (c is TextBox && (c as TextBox).Multiline == true))
                {
                    c.KeyDown += new KeyEventHandler(Control_KeyDown);
                    FillAllKeyDown(c);
                }
            }
        }


        protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
		}

        /// <summary>
        /// Static, so every hooked control on any form shares it. Enter moves focus to the next tab
        /// stop, including nested controls and wrapping past the end; Escape closes the nearest
        /// parent Form, which still passes the FormClosing guard.
        /// </summary>
        private static void Control_KeyDown(Object sender, KeyEventArgs e)
        {
            Control cntr = null;


            switch (e.KeyCode)
            {
                case Keys.Return:
                    {

                        cntr = sender as Control;
                        //поиск ближайшего хозяина-формы
                        for (; cntr != null; cntr = cntr.Parent)
                        {
                            if (cntr is Form)
                            {
                                break;
                            }
                        }

                        if (cntr != null)
                        {
                            cntr.SelectNextControl(sender as Control, true, true, true, true);
                        }
                        break;
                    }
                case Keys.Escape:
                    {
                        e.Handled = true;
                        cntr = sender as Control;

                        //поиск ближайшего хозяина-формы
                        for (; cntr != null; cntr = cntr.Parent)
                        {
                            if (cntr is Form)
                            {
                                ((cntr as Form)).Close();
                                break;
                            }
                        }
                        break;
                    }

            }

            // Pending window messages are processed after every hooked key press, whatever the
            // key.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs on the worker thread; e.Cancel = true makes RunWorkerCompleted see Cancelled, and
        /// every failure path first rolls back the transaction.
        /// </summary>
        private void backgroundAction_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isInsert=MainEditor.RECI.EditState==CommonEnums.RowEditorState.Insert;
            bool resultOk=true;


            System.Collections.Hashtable htable = new System.Collections.Hashtable();
            // dEdit is the current date as month.day.two-digit year, and id is left empty;
            // VDB.SetAdditionalFields gets the table by ref.
            htable.Add("dEdit", DateTime.Now.ToString("MM.dd.yy"));
            htable.Add("id", "");
            VDB.SetAdditionalFields(ref htable);
            try
            {
                VDB.begin();
                // Default-value editing skips both hooks; a refusing before hook rolls back and
                // takes its message from the hook object.
                if (pointer != null && MainEditor.RECI.EditState != CommonEnums.RowEditorState.Default)
                {
                    if (isInsert)
                    {
                        resultOk = pointer.onBeforeInsert();
                    }
                    else
                    {
                        resultOk = pointer.onBeforeUpdate();
                    }

                    if (!resultOk)
                    {
                        VDB.rollback();
                        e.Cancel = true;
                        _msg = pointer.getMessage();
                        return;
                    }
                }

                // The last insert id is read straight after applying, so onAfterInsert gets the id
                // of the row just written.
                resultOk = MainEditor.Apl();
                string LastInsertID = MainEditor.getLastInsertId();

                //И в обоих случаях ID последнего добавленного кортежа обновляется
                if (CallerForm != null &&
                    CallerForm is SimpleForm &&
                    ((CallerForm as SimpleForm).CurrentLogSession != null))
                {
                    (CallerForm as SimpleForm).CurrentLogSession.ActionID = MainEditor.LogActionID;
                    // Logging runs whether Apl succeeded or not; the extra fields are cleared
                    // before LogAction and are cleared again in RunWorkerCompleted.
                    VDB.ClearAdditionalFields();
                    LogSystem.LogAction(MainEditor, (CallerForm as SimpleForm).CurrentLogSession);
                }



                if (!resultOk)
                {
                            // The error is fetched before the rollback. The decoded description is
                            // used when available and the raw exception text otherwise, wrapped in
                            // an insert or update message.
                            Exception e1 = VDB.getLastError();

                            VDB.rollback();
                            string text = e1.Message;
                            string errDescr = text;


                            errDescr= VDB.DecodeException(false);

                            if (errDescr==null)
                            {
                                errDescr = text;
                            }                          

                            string msgStr = "";
                            if (isInsert)
                            {
                                msgStr = "добавлении";
                            }
                            else
                            {
                                msgStr = "изменении";
                            }
                            e.Cancel = true;
                            _msg = "При " + msgStr + " информации возникла ошибка:\n\"" + errDescr + "\"";
                    return;
                }

                if (pointer != null && MainEditor.RECI.EditState != CommonEnums.RowEditorState.Default)
                {                                    
                    // resultOk is always true here, because a failed apply has already returned.
                    pointer.setLastResult(resultOk);
                    if (isInsert)
                    {
                        resultOk = pointer.onAfterInsert(LastInsertID);
                    }
                    else
                    {
                        resultOk = pointer.onAfterUpdate();
                    }
                }

                // Only the after hook can make this false; commit is reached only when the before
                // hook, the apply and the after hook all succeeded.
                if (!resultOk)
                {
                    VDB.rollback();
                    e.Cancel = true;
                    _msg = pointer.getMessage();
                    return;
                }
                VDB.commit();
            }
            catch (Exception ex) 
            {
                // Any exception, including one from begin, rolls back and cancels; the hook
                // message, if any, becomes the error text.
                VDB.rollback();
                e.Cancel = true;
                _msg = pointer != null ? pointer.getMessage() : null;
                //Разработчику на всякий случай отладочная инфо
                Torsalin.ReferenceCollector.RC.Get<ILog>().Error(ex);
            }
        }


        /// <summary>
        /// Runs on the UI thread. On a cancel it shows the hook's message and _msg, then unlocks
        /// the buttons and keeps the form open for a retry.
        /// </summary>
        private void backgroundAction_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            VDB.ClearAdditionalFields();
            if (e.Cancelled)
            {
                Sets.GlobSet.CMFC.setProgressBar(false,"",ProgressBarStyle.Marquee);
                if (pointer != null)
                {
                    string s = pointer.getMessage();
                    if (s != null)
                    {
                        MsgBox.MsgBox.Show(this, s, MsgBoxType.Error);
                    }
                }
                if (_msg != null)
                {
                    MsgBox.MsgBox.Show(this, _msg, MsgBoxType.Error);
                }
                SaveBtn.Enabled = true;
                CancelBtn.Enabled = true;
                return;
            }

            if (!UseStandartSave && OnAfterSaveCustomAction != null)
            {
                OnAfterSaveCustomAction(this, new EventArgs());
            }

            SaveBtn.Enabled = true;
            CancelBtn.Enabled = true;
            // Without a parent grid, or when the grid allows it, the form closes with OK;
            // otherwise it stays open and clears each field whose lower-case name is not in
            // DontClearAfterAdding, ready for the next row.
            if (MainEditor.RECI.ParentGrid == null || !
                MainEditor.RECI.ParentGrid.DontCloseAfterAdding)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                foreach (RowEdit re in MainEditor.RECI.ControlCollect)
                {
                    if (MainEditor.RECI.ParentGrid.DontClearAfterAdding == null ||
                        !MainEditor.RECI.ParentGrid.DontClearAfterAdding.Contains(re.Name.ToLower()))
                    {
                    re.ClearRecord();
                    }
                }
            }
            Sets.GlobSet.CMFC.setProgressBar(false, "", ProgressBarStyle.Marquee);
        }
        /// <summary>
        /// Refuses any close, whether from Escape, the window button or code, while a save runs;
        /// Instance is cleared only when the close goes ahead.
        /// </summary>
        private void RowEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!CancelBtn.Enabled)
            {
                e.Cancel = true;
                MsgBox.MsgBox.Show(this, "Необходимо дождаться завершения операции с данными.", MsgBoxType.Warning);
            }
            if (!e.Cancel)
            {
                Instance = null;
            }
        }
      

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
        }

        /// <summary>
        /// In a modal dialog the button's designer DialogResult of Cancel already closes the form,
        /// so the close is done by hand only for a non-dialog window.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e)
        {

            if (!ShowedAsDialog)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
        #region OtherCode

        /// <summary>
        /// Disposes the editor together with the components and drops the caller reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                MainEditor.Dispose();
                CallerForm = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the buttons and panels and gives the editor SaveBtn as its save button; the
        /// constructors then add MainEditor to panel2.
        /// </summary>
        private void InitializeComponent()
        {
            this.SaveBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.MainEditor = new Common.RowEditor();
            this.backgroundAction = new System.ComponentModel.BackgroundWorker();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // SaveBtn
            // 
            this.SaveBtn.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveBtn.Image = global::Common.MediaResource.MediaResource.yes16x16_24_bit;
            this.SaveBtn.Location = new System.Drawing.Point(104, 209);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(100, 28);
            this.SaveBtn.TabIndex = 1000;
            this.SaveBtn.Tag = "           ";
            this.SaveBtn.Text = "Сохранить";
            this.SaveBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.SaveBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CancelBtn.Image = global::Common.MediaResource.MediaResource.cancel;
            this.CancelBtn.Location = new System.Drawing.Point(210, 209);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(100, 28);
            this.CancelBtn.TabIndex = 1001;
            this.CancelBtn.Tag = "           ";
            this.CancelBtn.Text = "Отмена";
            this.CancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // MainEditor
            // 
            this.MainEditor.AutoSize = true;
            this.MainEditor.BackColor = System.Drawing.SystemColors.Control;
            this.MainEditor.Btn_SaveUpdate = this.SaveBtn;
            this.MainEditor.ControlWidth = 200;
            this.MainEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainEditor.LabelWidth = 230;
            this.MainEditor.Location = new System.Drawing.Point(0, 0);
            this.MainEditor.Name = "MainEditor";
            this.MainEditor.Padding = new System.Windows.Forms.Padding(1, 1, 1, 0);
            this.MainEditor.Size = new System.Drawing.Size(311, 263);
            this.MainEditor.TabIndex = 4;
            // 
            // backgroundAction
            // 
            this.backgroundAction.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundAction_DoWork);
            this.backgroundAction.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundAction_RunWorkerCompleted);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)
                ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                   | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Location = new System.Drawing.Point(6, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(319, 204);
            this.panel1.TabIndex = 5;
            // 
            // panel2
            // 
            this.panel2.AutoSize = true;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(317, 200);
            this.panel2.TabIndex = 0;
            // 
            // RowEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(325, 247);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.SaveBtn);
            this.Controls.Add(this.CancelBtn);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 32);
            this.Name = "RowEditForm";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.RowEditForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RowEditForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components;
        private Button SaveBtn;
        /// <summary>
        /// Runs backgroundAction_DoWork off the UI thread and reports to
        /// backgroundAction_RunWorkerCompleted; IsBusy stops overlapping saves.
        /// </summary>
        private BackgroundWorker backgroundAction;
        public RowEditor MainEditor;
        public Button CancelBtn;
        private Panel panel1;
        private Panel panel2;

    }

    /// <summary>
    /// Filled by an OnBeforeSaveCustomAction handler; fields left unset stay false or null, which
    /// SaveBtn_Click treats as a failed check.
    /// </summary>
    public class BeforeSaveEditFormEventArgs : EventArgs
    {
        public bool DataOk;
        /// <summary>
        /// Each name is passed to MarkFieldBadValue with the missing-field color; null marks
        /// nothing.
        /// </summary>
        public string[] BadFieldName;
        public string ErrorMessage;
        /// <summary>
        /// Read only when DataOk is true: true runs the standard transactional save, false only
        /// accepts the dialog.
        /// </summary>
        public Boolean SaveAfterCheck;

    }
}
