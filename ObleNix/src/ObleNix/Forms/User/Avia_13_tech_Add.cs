/*
 * Dialog for adding, editing or viewing one avia_13_tech row that belongs to a parent avia_13 row.
 * The constructor builds the field set from the XML table description, binds it to FireEditor,
 * stores the parent id, resizes the window to fit the editor and attaches Enter/Escape handling to
 * the nested controls. On Save, four checks run in a fixed order: type filled, dates inside the
 * parent's period, start not after end, and counts not above the parent's. The first failure stops
 * the save and either shows a message box or adds a line to the Errors list. Only when all four
 * pass are the fields gathered into a Hashtable and written inside a transaction; closing with
 * unsaved changes asks for confirmation.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;

namespace ObleNix.Forms.User
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", 
        "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class Avia_13_tech_Add : BaseForm
    {
        /// <summary>
        /// Messages from the logic checks, shown in the Errors list box. Each text is added at most
        /// once and none is removed, so the list keeps every rule that has failed while the form is
        /// open; Errors_Change copies it into the list box.
        /// </summary>
        private readonly StringCollection ErrorList = new StringCollection();
        #region Методы

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security",
            "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", 
            "CA1707:IdentifiersShouldNotContainUnderscores")]
      public Avia_13_tech_Add(string id_main, CommonEnums.RowEditorState EditState)
        {
          // Designer setup must come first, because every later line uses FireEditor,
          // RowEditorContainer and the buttons it creates.
          this.InitializeComponent();
            this.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.add2.GetHicon());

            this.FireEditor.OnEditorEndLoad += new System.EventHandler(this.FireEditor_OnEditorEndLoad);
            this.FireEditor.RECI.EditState = EditState;
            var MyVals = new MyValCollection();
            MyDataGrid MyDataGrid1 = null;
            // Fills MyVals with the field descriptions of the avia_13_tech table, which Associate
            // then binds to the editor.
            Common.MyXML.XMLTableParser.GetInstance().FillMyValCollection("avia_13_tech", MyVals, ref MyDataGrid1);
            this.FireEditor.Associate(MyVals);

            // 2013-01-20 ускорение отображения
            this.FireEditor.Visible = false;
            this.RowEditorContainer.Controls.Add(this.FireEditor);

            // Links the row to its parent. Save writes this value, and checks 6 and 7 use it to
            // read the parent avia_13 row.
            this.FireEditor.RECI.MyVals.ByName("id_main").Value = id_main;
            // Runs after Associate and while the editor is hidden, so the form is resized to the
            // editor's final size.
            this.MakeSizes(this.FireEditor);
            this.FireEditor.Visible = true;
            // Hooks are attached after the editor holds its field controls, so Enter and Escape
            // work in each of them.
            FillAllKeyDown(this.RowEditorContainer);
            // Only these three states change the window; any other state keeps the add icon set
            // above and the designer's button caption.
            switch (EditState)
            {
                case CommonEnums.RowEditorState.Insert:
                    this.CancelBtn.Visible = true;
                    this.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.add2.GetHicon());
                    this.SaveBtn.Text = "Добавить";
                    this.ShowIcon = true;
                    break;
                case CommonEnums.RowEditorState.Update:
                    this.CancelBtn.Visible = true;
                    this.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon());
                    this.ShowIcon = true;
                    this.SaveBtn.Text = "Сохранить";
                    break;
                case CommonEnums.RowEditorState.View:
                    this.CancelBtn.Visible = false;
                    // In View the Cancel button is hidden and Save moves into its place as the
                    // single Ok button.
                    this.SaveBtn.Location = this.CancelBtn.Location;
                    this.Icon = System.Drawing.Icon.FromHandle(Common.MediaResource.MediaResource.notebook.GetHicon());
                    this.SaveBtn.Text = "Ок";
                    this.ShowIcon = true;
                    break;
            }

            // Cleared after all setup, so the prompt in FormClosing reacts only to edits the user
            // makes later.
            this.FireEditor.HasChanges = false;
        }

        
        /// <summary>
        /// Пересчитывает размеры окна с учетом размеров редактора
        /// </summary>
        /// <param name="MyEdy"></param>
        private void MakeSizes(RowEditor MyEdy)
        {
            // Changes the form size by the difference between the editor and its container; the
            // container is anchored on all four sides, so it grows with the form. For example, an
            // editor 268 high in a container 219 high makes the form 49 taller, and a smaller
            // editor shrinks it.
            this.Width += MyEdy.Width - RowEditorContainer.Width;
            this.Height += MyEdy.Height - RowEditorContainer.Height;
        }


        #endregion

        /// <summary>
        /// Рекурсивно перебирает все контроллы, содержащиеся в контейнере, и навешивает на них KeyDown события
        /// </summary>
        /// <param name="cntrls"></param>
        private void FillAllKeyDown(System.Windows.Forms.Control cntrls)
        {
            // Walks the control tree depth first, attaching Control_KeyDown to each control and
            // its children.
            foreach (Control control in cntrls.Controls)
            {
                //2013-01-22 сделал исключением текст бокс для поиска из-за того, что он многострочный, а значит, на Enter нажимать нельзя
                TextBox textBox = control as TextBox;
                // Multiline text boxes and anything inside them are left out, so Enter still
                // starts a new line there.
                if (textBox == null || !textBox.Multiline)
                {
                    control.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
                    //рекурсивно перебираем все контроллы логической группы контроллов
                    this.FillAllKeyDown(control);
                }
            }
        }
        
        /// <summary>
        /// Обработка событий клавиш: передвижение фокуса по Enter и закрытие формы по Escape
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Passes the key to the form's own KeyDown handling first, then applies Enter and
            // Escape.
            this.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Enter:
                    Control control = sender as Control;
                    // Enter moves focus to the next tab stop after the sender, searching nested
                    // controls and wrapping to the first one after the last.
                    if (control != null)
                        SelectNextControl(control, true, true, true, true);
                    break;
                case System.Windows.Forms.Keys.Escape:
                    // Escape goes through Close, so FormClosing can still ask about unsaved
                    // changes.
                    this.Close();
                    break;
            }
        }
        
        /// <summary>
        /// Runs both when the editor reports it has loaded and on the form's Load event. Every
        /// value is made nullable and every caption is reset to the form colour, so the editor
        /// itself rejects no empty field; the required-field check is left to the Save handler.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, System.EventArgs e)
        {
          
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
              if (FireEditor.RECI.MyVals.ByIndex(i) != null)
                  FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
                if (FireEditor.RECI.ControlCollect[i] != null)
                    FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;

            // Resetting the flags and captions above must not count as a user edit.
            this.FireEditor.HasChanges = false;

            // cTipVs is the only field Save requires (check 1), so its caption alone is shown in
            // blue.
            RowEdit tipVsEdit = FireEditor.RECI.MyControls["cTipVs"] as RowEdit;
            tipVsEdit.FieldCaption.ForeColor = System.Drawing.Color.Blue;

        }

        private void SaveBtn_Click(object sender, System.EventArgs e)
        {
            // Reset so the form stays open when a check or the write fails. OK is set only after a
            // commit, which lets FormClosing close the form without prompting.
            DialogResult = System.Windows.Forms.DialogResult.None;
            // Checks run in this order and the first failure ends the handler: 1 type filled, 6
            // dates within the parent's period, 4 start not after end, 7 counts within the
            // parent's.
            if (Avia_13_LogControl1())
            {
                if (Avia_13_LogControl6())
                {
                    if (Avia_13_LogControl4())
                    {
                        if (Avia_13_LogControl7())
                        {
                            Hashtable ht = new Hashtable();

                            // Every field is read before the transaction begins; only a failed
                            // update rolls it back.
                            
                            // ****************** 1. Получение идентификатора записи ******************
                            if (string.IsNullOrEmpty(System.Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                            {
                                // An empty id means a new row, so a fresh key is generated; an
                                // existing id makes UpdateItem overwrite that row.
                                ht["id"] = cGuid.Guid();
                            }
                            else
                            {
                                ht["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                            }
                            // ****************** 2. Получение идентификатора главной записи ******************
                            if (string.IsNullOrEmpty(System.Convert.ToString(FireEditor.RECI.MyVals.ByName("id_main").Value)))
                            {
                                // The parent key follows the same rule; it is normally already set
                                // from the constructor argument.
                                ht["id_main"] = cGuid.Guid();
                            }
                            else
                            {
                                ht["id_main"] = FireEditor.RECI.MyVals.ByName("id_main").Value.ToString();
                            }

                            // ****************** 3. Получение значения для поля cTipVs(гр.1) ******************
                            ht["cTipVs"] = (FireEditor.RECI.MyControls["cTipVs"] as RowEdit)
                                .GetValue();
                            // ****************** 4. Получение значения для поля dtBegTech(гр.2.1) ******************
                            object dtBegVal = (FireEditor.RECI.MyControls["dtBegTech"] as RowEdit).GetValue();
                            // The "s" format gives yyyy-MM-ddTHH:mm:ss, and replacing T with a
                            // space stores it as yyyy-MM-dd HH:mm:ss. An empty date is stored as
                            // null.
                            ht["dtBegTech"] = dtBegVal == null ? null : ((System.DateTime)dtBegVal).ToString("s").Replace('T', ' ');
                            // ****************** 5. Получение значения для поля dtEndTech (гр.2.2) ******************
                            object dtEndVal = (FireEditor.RECI.MyControls["dtEndTech"] as RowEdit).GetValue();
                            ht["dtEndTech"] = dtEndVal == null ? null : ((System.DateTime)dtEndVal).ToString("s").Replace('T', ' ');
                            // ****************** 6. Получение значения для поля nKolTech (гр.3) ******************
                            ht["nKolTech"] = (FireEditor.RECI.MyControls["nKolTech"] as RowEdit)
                                .GetValue();
                            // ****************** 7. Получение значения для поля nObTech (гр4.1) ******************
                            ht["nObTech"] = (FireEditor.RECI.MyControls["nObTech"] as RowEdit)
                                .GetValue();
                            // ****************** 8. Получение значения для поля nNalAllTech (гр.5) ******************
                            ht["nNalAllTech"] = (FireEditor.RECI.MyControls["nNalAllTech"] as RowEdit)
                                .GetValue();
                            // ****************** 9. Получение значения для поля nNalBorbaTech (гр.6) ******************
                            ht["nNalBorbaTech"] = (FireEditor.RECI.MyControls["nNalBorbaTech"] as RowEdit)
                                .GetValue();
                            // ****************** 10. Получение значения для поля nNalProchTech (гр.7) ******************
                            ht["nNalProchTech"] = (FireEditor.RECI.MyControls["nNalProchTech"] as RowEdit)
                                .GetValue();

                            // The whole row is written as one update inside a transaction opened
                            // here and ended by the rollback or commit below.
                            VDB.begin(System.Data.IsolationLevel.ReadUncommitted);
                            // UpdateItem is keyed by the id from step 1 and receives the Hashtable
                            // by reference.
                            if (!VDB.UpdateItem("avia_13_tech", ref ht, ht["id"].ToString()))
                            {
                                // On failure the decoded error text is shown and the form stays
                                // open with its data.
                                MsgBox.Show(this, VDB.DecodeException(true), Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
                                VDB.rollback();
                            }
                            else
                            {
                                VDB.commit();
                                // Setting OK before Close makes FormClosing skip the
                                // unsaved-changes prompt.
                                base.DialogResult = System.Windows.Forms.DialogResult.OK;
                                this.Close();
                            }
                        }
                        else
                        {
                            // Each failed check adds its message only once, refreshes the list box
                            // and leaves the form open.
                            if(!ErrorList.Contains("Значения гр.7, 8 и 9 должны быть меньше, чем в главной таблице."))
                                ErrorList.Add("Значения гр.7, 8 и 9 должны быть меньше, чем в главной таблице.");
                            Errors_Change();
                            return;
                        }
                    }
                    else
                    {
                        if(!ErrorList.Contains("гр.4.3 >= гр.4.2"))
                            ErrorList.Add("гр.4.3 >= гр.4.2");
                        Errors_Change();
                        return;
                    }
                }
                else
                {
                    if(!ErrorList.Contains("Значения гр.4.2 и гр.4.3 должны быть в диапазоне, заданном в главной таблице."))
                        ErrorList.Add("Значения гр.4.2 и гр.4.3 должны быть в диапазоне, заданном в главной таблице.");
                    Errors_Change();
                    return;
                }
                
            }
            else
            {
                MsgBox.Show(this,
                            "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"",
                            Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
            }
            
        }

        /// <summary>
        /// Rebuilds the list box from scratch, so it mirrors ErrorList in the same order.
        /// </summary>
        private void Errors_Change()
        {
            Errors.Items.Clear();
            for (int i = 0; i < ErrorList.Count; i++)
            {
                Errors.Items.Add(ErrorList[i]);
            }
        }

        private void Avia_13_tech_Add_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            string msg = "";

            // Only a Cancel result can stop the form from closing; the Cancel button produces this
            // result through its DialogResult.
            if (this.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                // The wording of the prompt depends on whether the Save button is enabled.
                if (this.SaveBtn.Enabled)
                {
                    msg = "Данные в форме были изменены. Закрыть форму без внесения изменений?";
                }
                else
                {
                    msg = "Данные в форме были изменены, но логический контроль не пройден. Закрыть форму без внесения изменений?";
                }
                // Without changes the form closes at once. With changes, Yes lets it close and No
                // keeps it open through e.Cancel.
                if (this.FireEditor.HasChanges)
                {
                    if (MsgBox.Show(this, msg, Interfaces.IMsgBox.MsgBoxType.Confirmation, Interfaces.IMsgBox.MsgBoxBtns.YesNo) == Interfaces.IMsgBox.MsgBoxResult.Yes)
                    {
                        base.OnClosing(e);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                return;
            }
            base.OnClosing(e);
        }

        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        #region Логический контроль !
        /// <summary>
        /// Логический контроль #1
        /// </summary>
        /// <returns></returns>
        private bool Avia_13_LogControl1()
        {
            // Check 1 passes when the type field cTipVs has a value.
            return  (FireEditor.RECI.MyControls["cTipVs"] as RowEdit)
                 .GetValue() != null;
        }

        /// <summary>
        /// Логический контроль #4
        /// </summary>
        /// <returns></returns>
        private bool Avia_13_LogControl4()
        {
            bool result = true;
            // Convert.ToDateTime turns null into DateTime.MinValue, so an empty date counts as the
            // earliest moment.
            System.DateTime dtBegTech = System.Convert.ToDateTime((FireEditor.RECI.MyControls["dtBegTech"] as RowEdit)
                 .GetValue());
            System.DateTime dtEndTech = System.Convert.ToDateTime((FireEditor.RECI.MyControls["dtEndTech"] as RowEdit)
                 .GetValue());

            // Fails only when the start is strictly later than the end; equal moments pass. A
            // filled start with an empty end (MinValue) fails, while an empty start always passes.
            if (dtBegTech.Ticks > dtEndTech.Ticks)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Логический контроль #6
        /// </summary>
        /// <returns></returns>
        private bool Avia_13_LogControl6()
        {
            bool result = true;
            System.DateTime dtBegTech = System.Convert.ToDateTime((FireEditor.RECI.MyControls["dtBegTech"] as RowEdit)
                .GetValue());
            System.DateTime dtEndTech = System.Convert.ToDateTime((FireEditor.RECI.MyControls["dtEndTech"] as RowEdit)
                .GetValue());
            // Year 1 means the date was empty (MinValue), so the range check runs only when both
            // dates are filled.
            if (dtBegTech.Year != 1 && dtEndTech.Year != 1)
            {
                string id = System.Convert.ToString(FireEditor.RECI.MyVals.ByName("id_main").Value);

               // Reads the parent row's work period. Single quotes in the id are doubled so it
               // stays one SQL string literal.
               MyDataTable dtb = DataBaseSQLite.VDB.SQLExec
                   (@"select dtBegRab, dtEndRab from avia_13 where id = '" + id.Replace("'", "''") + "'");
               // If there is no parent row or the parent start date is empty, the check passes.
               if (dtb.Rows.Count != 0 && !string.IsNullOrEmpty(dtb.GC(0, 0).ToString()))
               {
                   System.DateTime dtBegRab = System.Convert.ToDateTime(dtb.GC(0, 0));
                   System.DateTime dtEndRab = System.Convert.ToDateTime(dtb.GC(0, 1));

                   // Compares whole days only, so times are dropped. A tech start later on the
                   // parent's first day still passes, while any day before dtBegRab or after
                   // dtEndRab fails.
                   if (dtBegTech.Date < dtBegRab.Date || dtEndRab.Date < dtEndTech.Date)
                   {
                       result = false;
                   }
               }
            }



            return result;
        }

        /// <summary>
        /// Логический контроль #7
        /// </summary>
        /// <returns></returns>
        private bool Avia_13_LogControl7()
        {
            bool result = true;
            // Convert.ToInt32 gives 0 for an empty field, so empty counts never exceed the
            // parent's.
            int nNalAllTech = System.Convert.ToInt32((FireEditor.RECI.MyControls["nNalAllTech"] as RowEdit)
                 .GetValue());
            int nNalBorbaTech = System.Convert.ToInt32((FireEditor.RECI.MyControls["nNalBorbaTech"] as RowEdit)
                 .GetValue());
            int nNalProchTech = System.Convert.ToInt32((FireEditor.RECI.MyControls["nNalProchTech"] as RowEdit)
                 .GetValue());

            string id = System.Convert.ToString(FireEditor.RECI.MyVals.ByName("id_main").Value);
            MyDataTable dtb = DataBaseSQLite.VDB.SQLExec(@"select nNalAll, nNalBorba, nNalProch from avia_13 where id = '" + id.Replace("'", "''") + "'");

            // Without a parent row there is nothing to compare against, so the check passes.
            if (dtb.Rows.Count == 0)
            {
                return true;
            }
            // If the parent's nNalAll is empty, all three comparisons are skipped.
            if (!string.IsNullOrEmpty(dtb.GC(0, 0).ToString()))
            {
                int nNalAll = System.Convert.ToInt32(dtb.GC(0, 0));
                int nNalBorba = System.Convert.ToInt32(dtb.GC(0, 1));
                int nNalProch = System.Convert.ToInt32(dtb.GC(0, 2));

                // Each count may equal the parent's but not exceed it. With a parent nNalAll of 5,
                // a tech value of 5 passes and 6 fails.
                if (nNalAll < nNalAllTech || nNalBorba < nNalBorbaTech || nNalProch < nNalProchTech)
                {
                    result = false;
                }
            }


            return result;
        }
        #endregion

        private void Avia_13_tech_Add_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the avia_13 topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_13.htm");
        }
    }
}
