/*
 * Checks sign-in through logon_frm, and adding and deleting a user through users_frm and
 * profile_frm. Dialogs are answered by UiHost.When handlers in the order they open. _login returns
 * whether sign-in succeeded and sets CurrentUser.
 */
using System.Linq;
using System.Windows.Forms;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
using Sets;
using Xunit;

namespace ObleNix.Tests.CommonUI
{
    public class LoginTests : UiTest
    {
        private static void SignIn(logon_frm f, string login, string pwd)
        {
            f.Find<TextBox>("txtLogin").Text = login;
            f.Find<TextBox>("txtPwd").Text = pwd;
            f.Find<Button>("btnOk").PerformClick();
        }

        [Fact]
        public void RightPasswordSignsInWithTheUsersRoleAndAWrongOneIsRefused()
        {
            UiHost.Start();
            string error = null;
            // The wrong password makes the dialog need a second answer, which reads the error
            // label and cancels, so _login returns false.
            UiHost.When<logon_frm>(f => SignIn(f, "admin", "wrong"));
            UiHost.When<logon_frm>(f => { error = f.Find<Label>("lblError").Text; f.Find<Button>("btnCancel").PerformClick(); });
            Assert.False(UiHost.CMFC._login());
            Assert.NotEmpty(error);

            UiHost.When<logon_frm>(f => SignIn(f, "admin", "admin"));
            Assert.True(UiHost.CMFC._login());
            // The seeded admin signs in with role Admin and key 0000000001.
            Assert.Equal(ObleNixUserType.Admin, UiHost.CMFC.CurrentUser.UserState);
            Assert.Equal("admin", UiHost.CMFC.CurrentUser.Login);
            Assert.Equal("0000000001", UiHost.CMFC.CurrentUser.GUID);
        }

        [Fact]
        public void AUserAddedInItsProfileSignsInAndIsDeleted()
        {
            UiHost.Start();
            users_frm users = new users_frm();
            users.Show();
            UiHost.Pump();

            // Status index 1 makes the user an Operator, as the later sign-in shows. The password
            // is typed twice.
            UiHost.When<profile_frm>(p =>
            {
                p.tb_login.Text = "ivanov";
                p.tb_fio.Text = "Иванов И. И.";
                p.Find<TextBox>("tb_pwd").Text = "pass1";
                p.Find<TextBox>("tb_cpwd").Text = "pass1";
                p.Find<ComboBox>("cbStatus").SelectedIndex = 1;
                p.Find<Button>("OKBtn").PerformClick();
            });
            // A confirmation follows the profile, and mbYes accepts it.
            UiHost.When<MsgBox>(m => UiHost.Press(m, "mbYes"));
            users.Find<Button>("btn_add").PerformClick();
            // The password is stored encoded by GlobSet.encode, and the new user gets one report
            // list row.
            Assert.Equal(GlobSet.encode("pass1"), VDB.SQLExec("select pwd from _users where login = 'ivanov'").GC(0, 0));
            Assert.Equal(1, UiHost.Count("select count(*) from _XML_Reports r join _users u on u.id = r.id_user where u.login = 'ivanov'"));

            UiHost.When<logon_frm>(f => SignIn(f, "ivanov", "pass1"));
            Assert.True(UiHost.CMFC._login());
            Assert.Equal(ObleNixUserType.Operator, UiHost.CMFC.CurrentUser.UserState);

            // Deleting is done as an admin again, after the sign-in as the operator.
            UiHost.SignIn(ObleNixUserType.Admin);
            ListView list = users.Find<ListView>("lvUsers");
            list.Items.Cast<ListViewItem>().First(i => i.Text == "ivanov").Selected = true;
            // The delete confirmation is a plain Form answered with Yes.
            UiHost.When<Form>(m => m.PressResult(DialogResult.Yes));
            users.Find<Button>("btn_delete").PerformClick();
            // The user is deactivated rather than removed: no active row remains, and the list
            // drops the login.
            Assert.Equal(0, UiHost.Count("select count(*) from _users where login = 'ivanov' and is_active = 'true'"));
            Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.Text == "ivanov");
            users.Close();
        }
    }
}
