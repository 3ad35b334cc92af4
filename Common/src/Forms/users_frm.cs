/*
 * Shows the active accounts from _users in a grouped list, one group per status value, and lets an
 * administrator add or edit an account through a profile dialog, deactivate selected accounts and
 * switch guest sign-in without a password. Load fills the list and reads the guest setting through
 * allowGuest, and selection changes then enable the edit and delete buttons. After the profile
 * dialog returns OK, showProfile only adds or replaces a list row; l_index carries the edited row
 * from the edit click into it. Deactivation runs one UPDATE inside a VDB transaction and trims the
 * list only after it succeeds. The guest setting is written to _SystemValues only from the OK
 * button.
 */
using DataBaseSQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Common;
using System.Collections;
using Interfaces;
using Sets;

namespace Common.Forms
{
    /// <summary>
    /// Lists active accounts in three groups by status and lets administrators add, edit and
    /// deactivate them and set guest sign-in without a password.
    /// </summary>
    public class users_frm : BaseForm
    {
        /// <summary>
        /// Index of the row being edited; -1 means no row is removed when the profile dialog
        /// returns OK.
        /// </summary>
        private int l_index = -1;

        /// <summary>
        /// Designer container; Dispose releases it when it was created.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button OKBtn;
        private GroupBox groupBox1;
        private Button btn_apply;
        private Label label3;
        private Button btn_add;
        private Button btn_delete;
        /// <summary>
        /// Holds three groups in a fixed order, and both load and showProfile pick a group by
        /// status index.
        /// </summary>
        private ListView lvUsers;
        
        private Common.CustomControls.ABevel aBevel1;
        private System.Windows.Forms.PictureBox ImgBox;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        /// <summary>
        /// Reflects the stored allowguest value at load and is saved back only when OK is clicked.
        /// </summary>
        private CheckBox chkAllowGuest;


        public users_frm()
        {
            InitializeComponent();
        }
        private void btn_apply_Click(object sender, EventArgs e)
        {
            // The button is enabled only while a row is selected, so SelectedItems[0] exists; with
            // several rows selected, only the first is edited.
            l_index = this.lvUsers.SelectedItems[0].Index;

            showProfile(this.lvUsers.SelectedItems[0].Text);
        }

        private void btn_add_Click(object sender, EventArgs e)
        {
            showProfile(null);
        }

        private void showProfile(string login)
        {
            profile_frm form = new profile_frm();
            // Non-administrators get a read-only dialog, matching the "view" caption set on the
            // edit button at load.
            form.Editable = GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.ADMIN;

            bool isNew = false;

            if (login != null)
            {
                form.Text = "Редактировать настройки пользователя";

                // The login is matched in SQL with its single quotes doubled, so a login like
                // o'neil becomes 'o''neil'.
                MyDataTable dt = VDB.SQLExec("select id from _users where login='" + login.Replace("'", "''") + "'");
                // An unknown login leaves UID null, while a new account gets an empty UID; the
                // profile dialog receives these as two different values.
                if (dt != null && dt.Count() > 0) form.UID = dt.Rows[0][0].ToString(); else form.UID = null;
                isNew = false;
            }
            else
            {
                form.Text = "Новый пользователь";
                form.UID = "";
                isNew = true;
            }

            // The dialog is placed 100 pixels right of and below this form's top-left corner
            // instead of using its own start position.
            form.StartPosition = FormStartPosition.Manual;
            form.Left = this.Left + 100; form.Top = this.Top + 100;

            // On any result other than OK the list is left as it was; this method itself writes
            // nothing to the database.
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (isNew)
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = form.tb_login.Text;
                    item.SubItems.Add(form.tb_fio.Text);
                    // Status selects the group by index, so it must be 0, 1 or 2 to match the
                    // administrators, operators and guests groups.
                    item.Group = lvUsers.Groups[form.Status];
                    lvUsers.Items.Add(item);
                }
                else
                {
                    // Editing replaces the old row with a new one at the end of the list, not at
                    // the row's original position.
                    if (l_index != -1)
                        this.lvUsers.Items.RemoveAt(l_index);

                    // The replacement row takes the login, full name and group from the dialog, so
                    // a changed status moves the account to another group.
                    ListViewItem item = new ListViewItem();
                    item.Text = form.tb_login.Text;
                    item.SubItems.Add(form.tb_fio.Text);
                    item.Group = lvUsers.Groups[form.Status];
                    lvUsers.Items.Add(item);

                }
            
            }
        }

        private void users_frm_Load(object sender, EventArgs e)
        {
            // Updates are suspended while rows are added and resumed by EndUpdate after all three
            // queries.
            lvUsers.BeginUpdate();
            lvUsers.Items.Clear();

            MyDataTable dt = null;

            // Status values 0, 1 and 2 fill the groups in designer order: administrators,
            // operators, guests.
            for (int n = 0; n < 3; n++)
            {
                // Only accounts whose is_active text is 'true' are listed, so deactivated accounts
                // never reappear after a reload.
                dt = VDB.SQLExec("select login,fio from _users where is_active = 'true' AND status=" + n.ToString() + "  order by login");

                if (dt != null && dt.Count() > 0)
                {
                    int uCount = dt.Count();
                    for (int i = 0; i < uCount; i++)
                    {
                        var item = new ListViewItem();
                        item.Text = dt.Rows[i]["login"].ToString();
                        item.SubItems.Add(dt.Rows[i]["fio"].ToString());
                        item.Group = lvUsers.Groups[n];
                        lvUsers.Items.Add(item);
                    }
                }
            }
            lvUsers.EndUpdate();

            // Read before the rights check below, so non-administrators still see the current
            // setting, only disabled.
            this.chkAllowGuest.Checked = allowGuest();

            // Only an administrator may add, deactivate or change guest sign-in; other users can
            // only view a profile.
            btn_add.Enabled = this.btn_delete.Enabled = this.chkAllowGuest.Enabled = GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.ADMIN;
            // Non-administrators keep the edit button for opening a profile, but its caption
            // changes to "view".
            if (GlobSet.CMFC.CurrentUser.UserState != ObleNixUserType.ADMIN) btn_apply.Text = "Просмотр"; 
        }

        private void onHelpRequested(object sender, HelpEventArgs hlpevent)
        {
        }

        private void lvUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvUsers.SelectedItems.Count > 0)
            {
                // Selecting a row enables deactivation only for an administrator, so the selection
                // change keeps the rule set at load.
                btn_delete.Enabled = (GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.ADMIN);
                btn_apply.Enabled = true;
            }
            else
            {
                // With nothing selected, both row actions are unavailable whatever the user's
                // rights.
                btn_delete.Enabled = false;
                btn_apply.Enabled = false;
            }
        }

        private void btn_delete_Click(object sender, EventArgs e)
        {
            // All selected rows are handled together, so several accounts can be deactivated in
            // one step.
            int n = lvUsers.SelectedItems.Count;

            if (n == 0)
            {
                MessageBox.Show(this, "Необходимо выделить учетные записи, которые будут удалены.", 
                    "Информация", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            string LogiesStr = "";
            bool isFirst = true;

            // Keeps each login exactly as shown in the list, untrimmed, so rows can be found again
            // after the update.
            string[] arr = new string[n];

            // Starts as null; concatenating null with a string yields the string alone, so the
            // first login gives "'a'" and later ones append ",'b'". For a, b, c, d the list
            // becomes 'a','b','c','d'.
            string cond = null;

            for (int i = 0; i < n; i++)
            {
                string s = lvUsers.SelectedItems[i].Text;
                // The built-in administrator login is checked case-insensitively, and one such
                // login among the selected ones cancels the whole deletion.
                if (s.ToLower() == "администратор")
                {
                    MessageBox.Show(this, "Нельзя удалить учетную запись Администратора.",
                        "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Single quotes are doubled so each login can sit inside a quoted SQL literal.
                string quoted = s.Replace("'", "''");
                if (isFirst) cond += "'" + quoted + "'"; else cond += ",'" + quoted + "'";


                // Only the first three logins are named in the confirmation; with more, ", ..." is
                // appended and the total count shows the rest.
                if (i < 3)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        LogiesStr = '\u0022' + s.Trim() + '\u0022';
                    }
                    else LogiesStr += ", " + '\u0022' + s.Trim() + '\u0022';
                }
                
                arr[i]=s;
            }

            // For four selected logins a, b, c, d the message reads "a", "b", "c", ... followed by
            // a total of 4.
            if (n > 3) LogiesStr += ", ...";

            if (MessageBox.Show(this, "Вы действительно хотите удалить: " + LogiesStr + " ?" + "\n\nВсего: " + n.ToString(),
            "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // One IN condition covers every selected login, so all of them are updated by a
                // single statement.
                string Condition = "login in(" + cond + ")";

                // The update, the list changes and the commit or rollback all happen inside this
                // one transaction.
                VDB.begin();
                // Deactivation keeps the row: is_active becomes 'false' and the login is cut to 24
                // characters plus a "deleted" suffix with the current time, so the old login no
                // longer matches and can be reused.
                VDB.SQLExec(String.Format("update _users set is_active='false', login = substring(login,1,24) || 'deleted{0}' where {1}", DateTime.Now.ToString(), Condition));

                // List rows are removed and the transaction committed only when the update reports
                // no error; otherwise nothing is removed from the list.
                if (VDB.isError() == false)
                {
                    lvUsers.BeginUpdate();
                    for (int i = 0; i < n; i++)
                    {
                        // The count is taken again for each login because the previous pass
                        // removed a row.
                        int c = lvUsers.Items.Count;
                        // Each stored login removes only its first matching row, then the search
                        // moves on to the next login.
                        for (int j = 0; j < c; j++)
                        {
                            // Items[j].Index equals j here, and the break leaves the loop at once,
                            // so the stale count c is never reached after the removal.
                            if (lvUsers.Items[j].Text == arr[i]) { lvUsers.Items.RemoveAt(lvUsers.Items[j].Index); break; }
                        }
                    }
                    lvUsers.EndUpdate();
                    // Committed only after the list matches the database.
                    VDB.commit();
                    
                }
                else VDB.rollback();
            }
        }

        /// <summary>
        /// OKBtn has DialogResult OK, so the form closes after this handler runs, and closing by
        /// any other means does not save the checkbox.
        /// </summary>
        private void OKBtn_Click(object sender, EventArgs e)
        {
            // Column names map to values for the update: name stays allowguest and value becomes
            // the text "true" or "false".
            Hashtable ht = new Hashtable();
            ht.Add("name", "allowguest");
            if (chkAllowGuest.Checked == true) ht.Add("value", "true");
            else ht.Add("value", "false");

            VDB.ClearAdditionalFields();
            // The setting is updated where the row already exists; it is saved only when this form
            // is closed with OK.
            VDB.UpdateItemWhere("_SystemValues", ref ht, "name='allowguest'");
        }

        /// <summary>
        /// Static so other code can read the setting without opening this form.
        /// </summary>
        public static bool allowGuest()
        {
            // Only the first returned row is read, so a duplicate allowguest row does not change
            // the result.
            MyDataTable dt = VDB.SQLExec("select value from _SystemValues where name='allowguest'");

            // Guest sign-in counts as allowed only when the stored value is "true" in any letter
            // case; a missing row or any other value means not allowed.
            return (dt != null && dt.Count() > 0 && dt.Rows[0][0].ToString().ToLower() == "true" ? true : false);
        }

        /// <summary>
        /// Wired to HelpRequested; it does nothing and does not mark the event handled.
        /// </summary>
        private void users_frm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {

        }

        /// <summary>
        /// Wired to HelpButtonClicked and leaves e.Cancel unchanged, so the help button behaves as
        /// the framework does by default.
        /// </summary>
        private void users_frm_HelpRequested(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Администраторы", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Операторы", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Гости", System.Windows.Forms.HorizontalAlignment.Left);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(users_frm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkAllowGuest = new System.Windows.Forms.CheckBox();
            this.aBevel1 = new Common.CustomControls.ABevel();
            this.ImgBox = new System.Windows.Forms.PictureBox();
            this.lvUsers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.btn_delete = new System.Windows.Forms.Button();
            this.btn_add = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.btn_apply = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.chkAllowGuest);
            this.groupBox1.Controls.Add(this.aBevel1);
            this.groupBox1.Controls.Add(this.ImgBox);
            this.groupBox1.Controls.Add(this.lvUsers);
            this.groupBox1.Controls.Add(this.btn_delete);
            this.groupBox1.Controls.Add(this.btn_add);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btn_apply);
            this.groupBox1.Location = new System.Drawing.Point(11, 11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 356);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Параметры:";
            // 
            // chkAllowGuest
            // 
            this.chkAllowGuest.AutoSize = true;
            this.chkAllowGuest.Location = new System.Drawing.Point(15, 332);
            this.chkAllowGuest.Name = "chkAllowGuest";
            this.chkAllowGuest.Size = new System.Drawing.Size(272, 17);
            this.chkAllowGuest.TabIndex = 23;
            this.chkAllowGuest.Text = "Разрешить вход в систему \"Гостям\" без пароля";
            this.chkAllowGuest.UseVisualStyleBackColor = true;
            // 
            // aBevel1
            // 
            this.aBevel1.Location = new System.Drawing.Point(6, 75);
            this.aBevel1.Name = "aBevel1";
            this.aBevel1.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
            this.aBevel1.Size = new System.Drawing.Size(308, 10);
            this.aBevel1.TabIndex = 22;
            // 
            // ImgBox
            // 
            this.ImgBox.Image = global::Common.MediaResource.MediaResource.users32;
            this.ImgBox.Location = new System.Drawing.Point(15, 19);
            this.ImgBox.Name = "ImgBox";
            this.ImgBox.Size = new System.Drawing.Size(50, 50);
            this.ImgBox.TabIndex = 21;
            this.ImgBox.TabStop = false;
            // 
            // lvUsers
            // 
            this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            listViewGroup1.Header = "Администраторы";
            listViewGroup1.Name = "gAdmin";
            listViewGroup2.Header = "Операторы";
            listViewGroup2.Name = "gOp";
            listViewGroup3.Header = "Гости";
            listViewGroup3.Name = "gGuest";
            this.lvUsers.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3});
            this.lvUsers.Location = new System.Drawing.Point(6, 91);
            this.lvUsers.Name = "lvUsers";
            this.lvUsers.Size = new System.Drawing.Size(308, 204);
            this.lvUsers.TabIndex = 17;
            this.lvUsers.UseCompatibleStateImageBehavior = false;
            this.lvUsers.View = System.Windows.Forms.View.Details;
            this.lvUsers.SelectedIndexChanged += new System.EventHandler(this.lvUsers_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Логин";
            this.columnHeader1.Width = 123;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "ФИО";
            this.columnHeader2.Width = 126;
            // 
            // btn_delete
            // 
            this.btn_delete.Enabled = false;
            this.btn_delete.Location = new System.Drawing.Point(216, 301);
            this.btn_delete.Name = "btn_delete";
            this.btn_delete.Size = new System.Drawing.Size(98, 25);
            this.btn_delete.TabIndex = 14;
            this.btn_delete.Text = "Удалить";
            this.btn_delete.UseVisualStyleBackColor = true;
            this.btn_delete.Click += new System.EventHandler(this.btn_delete_Click);
            // 
            // btn_add
            // 
            this.btn_add.Location = new System.Drawing.Point(8, 301);
            this.btn_add.Name = "btn_add";
            this.btn_add.Size = new System.Drawing.Size(98, 25);
            this.btn_add.TabIndex = 8;
            this.btn_add.Text = "Добавить";
            this.btn_add.UseVisualStyleBackColor = true;
            this.btn_add.Click += new System.EventHandler(this.btn_add_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.Brown;
            this.label3.Location = new System.Drawing.Point(83, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(147, 26);
            this.label3.TabIndex = 11;
            this.label3.Text = "Список пользователей\r\nимеющих доступ к системе\r\n";
            // 
            // btn_apply
            // 
            this.btn_apply.Enabled = false;
            this.btn_apply.Location = new System.Drawing.Point(112, 301);
            this.btn_apply.Name = "btn_apply";
            this.btn_apply.Size = new System.Drawing.Size(98, 25);
            this.btn_apply.TabIndex = 7;
            this.btn_apply.Text = "Изменить";
            this.btn_apply.UseVisualStyleBackColor = true;
            this.btn_apply.Click += new System.EventHandler(this.btn_apply_Click);
            // 
            // OKBtn
            // 
            this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKBtn.AutoEllipsis = true;
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.OKBtn.Image = global::Common.MediaResource.MediaResource.yes16x16_24_bit;
            this.OKBtn.Location = new System.Drawing.Point(231, 375);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(100, 28);
            this.OKBtn.TabIndex = 9;
            this.OKBtn.Text = "OK";
            this.OKBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.OKBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // users_frm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(342, 412);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "users_frm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройка пользователей";
            this.Load += new System.EventHandler(this.users_frm_Load);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.users_frm_HelpRequested);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.users_frm_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
