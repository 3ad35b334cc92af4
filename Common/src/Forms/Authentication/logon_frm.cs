using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Forms.Authentication;
using DataBaseSQLite;
using Sets;

namespace Common.Forms
{
    /// <summary>
    /// Вход в программу: логин и пароль проверяются по активным записям _users (пароль хранится как
    /// GlobSet.encode), роль - поле status (0 - администратор, 1 - оператор, 2 - гость). "Запомнить меня"
    /// сохраняет логин и кодированный пароль (KeptLoginInfo) в ini, и при следующем входе окно не
    /// показывается. Вход гостем - если он разрешен (users_frm.allowGuest).
    /// </summary>
    public class logon_frm : Form
    {
        private const string IniSection = "app";
        private const string IniNode = "KeptLogin";

        /// <summary> последний успешный вход (для saveRememberMe) </summary>
        private static KeptLoginInfo _LastLogin;

        private int _State = 2;
        private string _FIO;
        private string _Uid;
        private string _Login;

        private Label lblLogin;
        private Label lblPwd;
        private TextBox txtLogin;
        private TextBox txtPwd;
        private CheckBox chkRemember;
        private Label lblError;
        private Button btnOk;
        private Button btnCancel;
        private Button btnGuest;

        public logon_frm()
        {
            InitializeComponent();
            btnGuest.Visible = users_frm.allowGuest();
            KeptLoginInfo kept = ReadKept();
            if (kept != null)
                txtLogin.Text = kept.Login;
        }

        #region Результат входа

        /// <summary> роль: 0 - администратор, 1 - оператор, 2 - гость </summary>
        public int getState() { return _State; }
        public string getFIO() { return _FIO; }
        public string getUid() { return _Uid; }
        public string getLogin() { return _Login; }
        /// <summary> параметр входа (не используется: вход без выбора параметра) </summary>
        public string getOptId() { return null; }
        public string getOptName() { return null; }

        #endregion

        #region Запомненный вход

        /// <summary>
        /// Если вход запомнен и запомненные логин и пароль подходят, входит без окна и возвращает true
        /// </summary>
        public bool forceRememberMe()
        {
            KeptLoginInfo kept = ReadKept();
            if (kept == null || string.IsNullOrEmpty(kept.EncodedPassword))
                return false;
            if (!CheckUser(kept.Login, kept.EncodedPassword))
                return false;
            DialogResult = DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Сохраняет (true) или забывает (false) логин и пароль последнего входа
        /// </summary>
        public static void saveRememberMe(bool RememberLogin, bool RememberPassword)
        {
            XMLIniFile ini = new XMLIniFile("ini");
            ini.writeString(IniSection, IniNode, "Login", RememberLogin && _LastLogin != null ? _LastLogin.Login : string.Empty);
            ini.writeString(IniSection, IniNode, "Pwd", RememberPassword && _LastLogin != null ? _LastLogin.EncodedPassword : string.Empty);
        }

        private static KeptLoginInfo ReadKept()
        {
            XMLIniFile ini = new XMLIniFile("ini");
            string login = ini.readString(IniSection, IniNode, "Login");
            if (string.IsNullOrEmpty(login))
                return null;
            return new KeptLoginInfo() { Login = login, EncodedPassword = ini.readString(IniSection, IniNode, "Pwd") };
        }

        #endregion

        /// <summary>
        /// Ищет активного пользователя с логином login и кодированным паролем encodedPwd
        /// </summary>
        private bool CheckUser(string login, string encodedPwd)
        {
            MyDataTable dt = VDB.SQLExec("_users", new string[] { "login", "is_active" }, new object[] { login, "true" });
            if (dt == null || dt.Rows.Count == 0 || Convert.ToString(dt.Rows[0]["pwd"]) != encodedPwd)
                return false;
            _Uid = Convert.ToString(dt.Rows[0]["id"]);
            _Login = Convert.ToString(dt.Rows[0]["login"]);
            _FIO = Convert.ToString(dt.Rows[0]["fio"]);
            _State = Convert.ToInt32(dt.Rows[0]["status"]);
            _LastLogin = new KeptLoginInfo() { Login = _Login, EncodedPassword = encodedPwd };
            return true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!CheckUser(txtLogin.Text.Trim(), GlobSet.encode(txtPwd.Text)))
            {
                lblError.Text = "Неверное имя пользователя или пароль";
                txtPwd.SelectAll();
                txtPwd.Focus();
                return;
            }
            saveRememberMe(true, chkRemember.Checked);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnGuest_Click(object sender, EventArgs e)
        {
            _State = 2;
            _Login = "guest";
            _FIO = "Гость";
            _Uid = string.Empty;
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (txtLogin.Text.Length > 0)
                txtPwd.Focus();
        }

        private void InitializeComponent()
        {
            this.lblLogin = new Label();
            this.lblPwd = new Label();
            this.txtLogin = new TextBox();
            this.txtPwd = new TextBox();
            this.chkRemember = new CheckBox();
            this.lblError = new Label();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnGuest = new Button();
            this.SuspendLayout();
            // 
            // lblLogin
            // 
            this.lblLogin.Location = new Point(12, 15);
            this.lblLogin.Size = new Size(100, 20);
            this.lblLogin.Text = "Пользователь:";
            // 
            // lblPwd
            // 
            this.lblPwd.Location = new Point(12, 45);
            this.lblPwd.Size = new Size(100, 20);
            this.lblPwd.Text = "Пароль:";
            // 
            // txtLogin
            // 
            this.txtLogin.Location = new Point(115, 12);
            this.txtLogin.Name = "txtLogin";
            this.txtLogin.Size = new Size(180, 20);
            this.txtLogin.TabIndex = 0;
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new Point(115, 42);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new Size(180, 20);
            this.txtPwd.TabIndex = 1;
            // 
            // chkRemember
            // 
            this.chkRemember.Location = new Point(115, 68);
            this.chkRemember.Name = "chkRemember";
            this.chkRemember.Size = new Size(180, 20);
            this.chkRemember.TabIndex = 2;
            this.chkRemember.Text = "Запомнить меня";
            // 
            // lblError
            // 
            this.lblError.ForeColor = Color.Red;
            this.lblError.Location = new Point(12, 92);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(283, 18);
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(139, 115);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "Вход";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 115);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Отмена";
            // 
            // btnGuest
            // 
            this.btnGuest.Location = new Point(12, 115);
            this.btnGuest.Name = "btnGuest";
            this.btnGuest.Size = new Size(100, 25);
            this.btnGuest.TabIndex = 5;
            this.btnGuest.Text = "Войти гостем";
            this.btnGuest.Click += new EventHandler(this.btnGuest_Click);
            // 
            // logon_frm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(307, 152);
            this.Controls.AddRange(new Control[] { lblLogin, lblPwd, txtLogin, txtPwd, chkRemember, lblError, btnOk, btnCancel, btnGuest });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "logon_frm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Вход в программу";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
