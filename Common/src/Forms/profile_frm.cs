/*
 * Shows and saves one row of the _users table in a modal dialog. The caller sets UID and Editable
 * before the form loads, and profile_frm_Load reads them to pick the guest, new-account or
 * existing-account layout and to fill the boxes from the row. OKBtn_Click checks login, name and
 * password, builds a column-to-value Hashtable, asks for confirmation and writes it through VDB.
 * For a new account it then copies one system report template to the new id. The success and
 * cancel fields carry the save outcome from OKBtn_Click into profile_frm_FormClosing, which keeps
 * the dialog open when the write fails.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using DataBaseSQLite;
using Sets;
using Interfaces;

using IMsgBox = Interfaces.IMsgBox;
namespace Common.Forms
{
	/// <summary>
	/// Dialog for one user account. UID selects the mode: null shows the guest view, an empty
	/// string creates a new account, any other value loads that id from _users.
	/// </summary>
	public class profile_frm : BaseForm
	{
        #region Vocab
        internal static class Vacab
        {
            /// <summary>
            /// Text of the Yes/No question OKBtn_Click asks before anything is written.
            /// </summary>
            public static string changeUserProfileConfirm = "Вы действительно желаете сохранить изменения?";
            public static string infoSavedSuccess = "Информация успешно сохранена.";
        }
        #endregion

        /// <summary>
        /// Outcome of the last OK attempt. OKBtn_Click sets it from validation and from the update
        /// result, and profile_frm_FormClosing reads it while cancel is false.
        /// </summary>
        private bool success;
        /// <summary>
        /// Set to false by OKBtn_Click only after validation has passed. Only while it is false
        /// does profile_frm_FormClosing look at success.
        /// </summary>
        private bool cancel = true;
        /// <summary>
        /// Default role index 2, which is "Гость" in the cbStatus item list.
        /// </summary>
        private int _status = 2;
        /// <summary>
        /// Besides choosing the mode, it is compared with GlobSet.CMFC.CurrentUser.GUID to decide
        /// whether the password boxes stay enabled for restricted users.
        /// </summary>
        private string user_id;
        /// <summary>
        /// When true, the role is picked from cbStatus and written on save. When false, it is only
        /// shown in l_status, and no status column is written for an existing account.
        /// </summary>
        private bool isEditable;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tb_pwd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.TextBox tb_cpwd;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label l_dt;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label l_status;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox TextED;
		private Common.CustomControls.ABevel aBevel1;
		public  System.Windows.Forms.TextBox tb_fio;
		private System.Windows.Forms.PictureBox ImgBox;
		private System.Windows.Forms.ComboBox cbStatus;
		public  System.Windows.Forms.TextBox tb_login;

		public profile_frm()
		{
			InitializeComponent();
			success = true;
		}

		/// <summary>
		/// Read by profile_frm_Load, so it must be set before the form is shown.
		/// </summary>
		public string UID
		{
			get
			{
				return user_id;
			}
			set
			{
				user_id = value;
			}
		}
		public bool Editable
		{
			get
			{
				return isEditable;
			}
			set
			{
				isEditable = value;
			}
		}
		/// <summary>
		/// Stays 2 unless OKBtn_Click runs in editable mode.
		/// </summary>
		public int Status
		{
			get
			{
				return _status;
			}
		}
		private void profile_frm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Runs only after OK passed its checks. If saving failed, the close is cancelled so the
			// dialog stays open. The flag is then reset so a later close goes through.
			if (!cancel)
			{
				if (!success)
				{
					e.Cancel = true;
				}
				else if (cancel)
				{
                    Common.MsgBox.MsgBox.Show(this, Vacab.infoSavedSuccess, Interfaces.IMsgBox.MsgBoxType.Info);
				}
				// Because of this reset, a close blocked by a failed save leaves cancel true, so
				// pressing Cancel afterwards closes without a check.
				cancel = true;
			}

		}

        private void profile_frm_Load(object sender, System.EventArgs e)
		{
			// The new-account branch below makes both the combo and the label visible.
			if (isEditable)
			{
				cbStatus.Visible = true;
				l_status.Visible = false;
			}
			else
			{
				cbStatus.Visible = false;
				l_status.Visible = true;
			}
			// Only an initial value: the guest branch, the Администратор check and the user-state
			// check below can each disable the box again.
			tb_login.Enabled = isEditable;

			if (user_id == null)
			{
				tb_login.Text = "Гость";
				tb_login.Enabled = false;
				tb_fio.Enabled = false;
				l_status.Text = "Гостевая учетная запись";
				l_dt.Text = System.DateTime.Now.ToString("dd.MM.yyyy г.");
				tb_pwd.Visible = false;
				tb_cpwd.Visible = false;
				label8.Visible = false;
				label2.Visible = false;
				CancelBtn.Visible = false;
				// With Cancel hidden, OK takes its place at the right edge.
				OKBtn.Left = CancelBtn.Left;
			}
			else if (user_id == string.Empty)
			{
				cbStatus.Visible = true;
				// Index 2 is "Гость". The role is stored as the item index: 0 Администратор, 1
				// Оператор, 2 Гость.
				cbStatus.SelectedIndex = 2;
				l_status.Visible = true;
				tb_login.Focus();
				// A new account has no last-login time (label6) to show.
				l_dt.Text = "";
			}
			else
			{
				// Single quotes are doubled so the id stays inside the SQL string literal.
				DataBaseSQLite.MyDataTable _tb = VDB.SQLExec("select fio,login,status,dt from _users where id='" + user_id.Replace("'", "''") + "'");
				tb_login.Text = _tb.Rows[0]["login"].ToString();
				//если администратор, то запрещаем ему менять свой логин
				if (tb_login.Text.ToLower() == "администратор")
				{
					tb_login.Enabled = false;
					cbStatus.Enabled = false;
				}
				tb_fio.Text = _tb.Rows[0]["fio"].ToString();
				if (isEditable)
				{
					// The stored status is used directly as the combo index, so it must stay
					// within 0..2 and follow the item order. No status (null) selects 2, Гость, as the
					// read-only branch below shows it.
					if (_tb.Rows[0]["status"] != DBNull.Value)
						cbStatus.SelectedIndex = Convert.ToInt32(_tb.Rows[0]["status"]);
					else
						cbStatus.SelectedIndex = 2;
				}
				else
				{
					if (_tb.Rows[0]["status"] != DBNull.Value)
						l_status.Text = GlobSet.getStatusByInt(Convert.ToInt32(_tb.Rows[0]["status"]));
					else
						l_status.Text = GlobSet.getStatusByInt(2);
				}
				
				// The dt column is shown as its stored text with no formatting, unlike the guest
				// branch, which formats the current date.
				l_dt.Text = _tb.Rows[0]["dt"].ToString();
				// Blank boxes mean the password is kept, because OKBtn_Click only re-sets it when
				// tb_pwd holds non-blank text.
				tb_pwd.Text = "";
				tb_cpwd.Text = "";
			}
			// For these user states the login, full name and role are read-only. The password
			// stays editable only when the dialog shows the current user's own account.
			if (GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.Consultant_ACT||
				GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.Guest ||
				GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.Unauthorized)
			{
				tb_login.Enabled = false;
				tb_fio.Enabled = false;
				cbStatus.Enabled = false;
				if (user_id != GlobSet.CMFC.CurrentUser.GUID)
				{
					tb_pwd.Enabled = false;
					tb_cpwd.Enabled = false;
				}
			}

		}

		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			// Reset first so an earlier failed attempt does not block this one. The No branch
			// below closes with this value still true.
			success = true;
			// The guest view saves nothing. Setting DialogResult closes the modal dialog, and
			// cancel is still true, so FormClosing makes no check.
			if (user_id == null) { DialogResult = DialogResult.OK; return; }
            
			// When the login box is disabled (the Администратор account, restricted user states,
			// or non-editable mode), neither empty fields nor login clashes are checked.
			if (tb_login.Enabled)
			{
				if (tb_login.Text == string.Empty || tb_fio.Text == string.Empty)
				{
					tb_login.Focus();
					MessageBox.Show(this, "Логин и ФИО пользователя должны быть заданы.", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					success = false;
					return;
				}
				//проверка на существование пользователя под таким же логином
				DataBaseSQLite.MyDataTable _tb = VDB.SQLExec("select id from _users where login='" + tb_login.Text.Replace("'", "''") + "'");
				// Finding the account's own id is not a clash. This lets an existing user keep
				// their login.
				if (_tb != null && _tb.Count() > 0 && _tb.Rows[0][0].ToString() != user_id)
				{
					tb_login.SelectAll();
					tb_login.Focus();
					MessageBox.Show(this, "Пользователь под таким логином уже зарегистрирован, введите другое имя.", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					success = false;
					return;
				}
			}
			
			System.Collections.Hashtable ht = new System.Collections.Hashtable();
			// Taken before the password checks and the confirmation, so Status reflects the choice
			// even if the user then answers No or a check fails.
			if (isEditable) _status = cbStatus.SelectedIndex;
			// A new row gets status and is_active. An existing row gets status only in editable
			// mode; otherwise its role is left untouched.
			if (user_id == String.Empty)
			{
				ht.Add("status", _status);
				ht.Add("is_active", "true");
			}
			else if (isEditable)
				ht.Add("status", _status);
			// A new account always needs a password. An existing one changes it only when
			// something non-blank is typed; blank leaves the stored password as is.
			if (user_id == String.Empty || tb_pwd.Text.Trim() != String.Empty)
			{
				// The length is taken before trimming, so "ab c" (4 chars) passes.
				if (tb_pwd.Text.Length < 4)
				{
					tb_pwd.Focus();
					MessageBox.Show(this, "Пароль должен быть длиннее 3-х символов", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					success = false;
					return;
				}
				if (tb_cpwd.Text == String.Empty)
				{
					tb_cpwd.Focus();
					MessageBox.Show(this, "Необходимо ввести подтверждение пароля.", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					success = false;
					return;
				}
				if (tb_cpwd.Text != tb_pwd.Text)
				{
					tb_cpwd.Focus();
					MessageBox.Show(this, "Введенный пароль не совпадает с подтвержденным паролем.", "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					success = false;
					return;
				}
				// Only the encoded form from GlobSet.encode goes into the row.
				ht.Add("pwd", GlobSet.encode(tb_pwd.Text));
			}

			// Validation is over, so from here on profile_frm_FormClosing uses success to decide
			// whether a close may proceed.
			cancel = false;
			bool reportsCopied = false;
            switch(Common.MsgBox.MsgBox.Show(this, Vacab.changeUserProfileConfirm, IMsgBox.MsgBoxType.YesNo, IMsgBox.MsgBoxBtns.YesNo))
            {
                case IMsgBox.MsgBoxResult.Yes:
                {
                    // Login and name are written on every confirmed save, even when their boxes
                    // are disabled, taking the text loaded at start.
                    ht.Add("login", tb_login.Text);
                    ht.Add("fio", tb_fio.Text);

                    System.Collections.Hashtable htADD = new System.Collections.Hashtable();
                    htADD.Add("id", user_id);
                    // The extra fields are set just for this update and cleared right after it, so
                    // later VDB calls don't pick them up.
                    VDB.SetAdditionalFields(ref htADD);
                    // The same call serves new and existing accounts. For a new one user_id is
                    // empty, so the filter is id=''. Its result is what FormClosing checks when
                    // Close() runs below.
                    success = VDB.UpdateItemWhere("_users", ref ht, "id='" + user_id.Replace("'", "''") + "'");
                    VDB.ClearAdditionalFields();
                    if (success && user_id == "")
                    {
                        // The new row's id is read back by login. The duplicate check above keeps
                        // that lookup to one account when the login box is enabled.
                        MyDataTable tbl_id = VDB.SQLExec("SELECT id FROM _users WHERE login='" + tb_login.Text.Replace("'", "''") + "'");
                        // Only the first matching template row is copied to the new user.
                        MyDataTable tbl_xml = VDB.SQLExec("SELECT xml FROM _XML_Reports where substr(id_user,1,6)='system'");
                        // With no template row, nothing is inserted and reportsCopied stays false.
                        if (tbl_xml.Rows.Count != 0)
                        {
                            Hashtable ht2 = new Hashtable();
                            ht2.Add("id_user", tbl_id.GCstring(0, "id"));
                            ht2.Add("xml", tbl_xml.GCstring(0, "xml"));
                            reportsCopied = VDB.InsertInto("_XML_Reports",ref ht2);
                        }
                    }
                    DialogResult = DialogResult.OK;
                    // Close() raises FormClosing at once, so a failed update keeps the form open
                    // here.
                    Close();
                }
                    break;
                case IMsgBox.MsgBoxResult.No:
                {
                    // success is still true from the start of this method, so FormClosing lets
                    // this close through without anything being saved.
                    Close();
                }
                    break;
            }

			// After this point success is true only when a template was copied.
			if (reportsCopied && success)
			{
				success = true;
			}
			else
				success = false;
		}

		private void profile_frm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(profile_frm));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cbStatus = new System.Windows.Forms.ComboBox();
			this.TextED = new System.Windows.Forms.TextBox();
			this.aBevel1 = new Common.CustomControls.ABevel();
			this.ImgBox = new System.Windows.Forms.PictureBox();
			this.tb_login = new System.Windows.Forms.TextBox();
			this.tb_cpwd = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.l_dt = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.l_status = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tb_pwd = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tb_fio = new System.Windows.Forms.TextBox();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImgBox)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cbStatus);
			this.groupBox3.Controls.Add(this.TextED);
			this.groupBox3.Controls.Add(this.aBevel1);
			this.groupBox3.Controls.Add(this.ImgBox);
			this.groupBox3.Controls.Add(this.tb_login);
			this.groupBox3.Controls.Add(this.tb_cpwd);
			this.groupBox3.Controls.Add(this.label8);
			this.groupBox3.Controls.Add(this.l_dt);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.l_status);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.tb_pwd);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Controls.Add(this.tb_fio);
			this.groupBox3.Location = new System.Drawing.Point(11, 11);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(320, 356);
			this.groupBox3.TabIndex = 11;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Персональные данные:";
			// 
			// cbStatus
			// 
			this.cbStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStatus.FormattingEnabled = true;
			this.cbStatus.Items.AddRange(new object[] {
            "Администратор",
            "Оператор",
            "Гость"});
			this.cbStatus.Location = new System.Drawing.Point(128, 173);
			this.cbStatus.Name = "cbStatus";
			this.cbStatus.Size = new System.Drawing.Size(134, 21);
			this.cbStatus.TabIndex = 2;
			this.cbStatus.Visible = false;
			// 
			// TextED
			// 
			this.TextED.BackColor = System.Drawing.SystemColors.Control;
			this.TextED.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.TextED.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.TextED.ForeColor = System.Drawing.Color.Brown;
			this.TextED.Location = new System.Drawing.Point(82, 26);
			this.TextED.Multiline = true;
			this.TextED.Name = "TextED";
			this.TextED.ReadOnly = true;
			this.TextED.Size = new System.Drawing.Size(200, 34);
			this.TextED.TabIndex = 21;
			this.TextED.TabStop = false;
			this.TextED.Text = "Персональные данные пользователя.";
			//
			// aBevel1
			//
			this.aBevel1.Location = new System.Drawing.Point(25, 86);
			this.aBevel1.Name = "aBevel1";
			this.aBevel1.Orient = Common.CustomControls.BevelOrient.TopHorizontal;
			this.aBevel1.Size = new System.Drawing.Size(272, 10);
			this.aBevel1.TabIndex = 20;
			// 
			// ImgBox
			// 
			this.ImgBox.Image = ((System.Drawing.Image)(resources.GetObject("ImgBox.Image")));
			this.ImgBox.Location = new System.Drawing.Point(26, 24);
			this.ImgBox.Name = "ImgBox";
			this.ImgBox.Size = new System.Drawing.Size(50, 50);
			this.ImgBox.TabIndex = 19;
			this.ImgBox.TabStop = false;
			// 
			// tb_login
			// 
			this.tb_login.Enabled = false;
			this.tb_login.Location = new System.Drawing.Point(128, 105);
			this.tb_login.MaxLength = 40;
			this.tb_login.Name = "tb_login";
			this.tb_login.Size = new System.Drawing.Size(134, 20);
			this.tb_login.TabIndex = 0;
			// 
			// tb_cpwd
			// 
			this.tb_cpwd.Location = new System.Drawing.Point(128, 293);
			this.tb_cpwd.MaxLength = 32;
			this.tb_cpwd.Name = "tb_cpwd";
			this.tb_cpwd.PasswordChar = '*';
			this.tb_cpwd.Size = new System.Drawing.Size(134, 20);
			this.tb_cpwd.TabIndex = 4;
			this.tb_cpwd.UseSystemPasswordChar = true;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(34, 293);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 26);
			this.label8.TabIndex = 17;
			this.label8.Text = "Подтверждение\r\nпароля:";
			// 
			// l_dt
			// 
			this.l_dt.AutoSize = true;
			this.l_dt.Location = new System.Drawing.Point(125, 226);
			this.l_dt.Name = "l_dt";
			this.l_dt.Size = new System.Drawing.Size(35, 13);
			this.l_dt.TabIndex = 15;
			this.l_dt.Text = "label7";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(34, 203);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(191, 13);
			this.label6.TabIndex = 14;
			this.label6.Text = "Время последнего входа в систему:";
			// 
			// l_status
			// 
			this.l_status.AutoSize = true;
			this.l_status.Location = new System.Drawing.Point(125, 176);
			this.l_status.Name = "l_status";
			this.l_status.Size = new System.Drawing.Size(35, 13);
			this.l_status.TabIndex = 13;
			this.l_status.Text = "label5";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(34, 176);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(44, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Статус:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(34, 142);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(37, 13);
			this.label4.TabIndex = 11;
			this.label4.Text = "ФИО:";
			// 
			// tb_pwd
			// 
			this.tb_pwd.Location = new System.Drawing.Point(128, 256);
			this.tb_pwd.MaxLength = 32;
			this.tb_pwd.Name = "tb_pwd";
			this.tb_pwd.PasswordChar = '*';
			this.tb_pwd.Size = new System.Drawing.Size(134, 20);
			this.tb_pwd.TabIndex = 3;
			this.tb_pwd.UseSystemPasswordChar = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(34, 256);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 13);
			this.label2.TabIndex = 9;
			this.label2.Text = "Пароль:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(34, 105);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Логин:";
			// 
			// tb_fio
			// 
			this.tb_fio.Location = new System.Drawing.Point(128, 142);
			this.tb_fio.MaxLength = 50;
			this.tb_fio.Name = "tb_fio";
			this.tb_fio.Size = new System.Drawing.Size(134, 20);
			this.tb_fio.TabIndex = 1;
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.CancelBtn.AutoEllipsis = true;
			this.CancelBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CancelBtn.Image = global::Common.MediaResource.MediaResource.cancel;
			this.CancelBtn.Location = new System.Drawing.Point(231, 375);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(100, 28);
			this.CancelBtn.TabIndex = 13;
			this.CancelBtn.Text = "Отмена";
			this.CancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.CancelBtn.UseVisualStyleBackColor = true;
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.OKBtn.AutoEllipsis = true;
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.OKBtn.Image = global::Common.MediaResource.MediaResource.yes16x16_24_bit;
			this.OKBtn.Location = new System.Drawing.Point(124, 375);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(100, 28);
			this.OKBtn.TabIndex = 12;
			this.OKBtn.Text = "OK";
			this.OKBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.OKBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// profile_frm
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this.OKBtn;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(342, 412);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.groupBox3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "profile_frm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TabText = "Мой профиль";
			this.Text = "Мой профиль";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.profile_frm_FormClosing);
			this.Load += new System.EventHandler(this.profile_frm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.profile_frm_HelpRequested);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ImgBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
