/*
 * Walks the users dialog from the main menu. Each UiHost.When handler is queued before the action
 * that opens its form, and it runs when that form appears. Nested handlers cover the profile
 * dialog and its confirmation box. The first profile handler presses OK with empty fields and
 * expects the refusal. The next handler fills in a new user, and a later one edits it. Results are
 * checked against the _users table directly, both while the users form is open and after it is
 * closed.
 */
using System.Linq;
using System.Windows.Forms;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using ObleNix.Tests.CommonServices;
using ObleNix.Tests.CommonUI;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class UsersTests
    {
        /// <summary>
        /// Сервис → Пользователи: the administrator adds an operator (login, name, role and
        /// password typed; OK with the login still empty is refused with its message and the dialog
        /// stays open) and then changes its name, role (to guest) and password.
        /// </summary>
        [Fact]
        public void TheAdministratorAddsAUserAndChangesItsNameRoleAndPassword()
        {
            using (main_frm frm = AppEnvironment.Start())
            {
                UiHost.When<users_frm>(users =>
                {
                    // This handler is used up by the first appearance of the profile dialog. The
                    // one queued after it runs when the dialog's loop resumes after the refusal.
                    UiHost.When<profile_frm>(p =>
                    {
                        // the fields of a new user are open to the administrator
                        Assert.True(p.tb_login.Enabled && p.tb_fio.Enabled && p.Find<ComboBox>("cbStatus").Enabled);
                        using (var driver = new DialogDriver())
                        {
                            p.Find<Button>("OKBtn").PerformClick();
                            // The driver collects the refusal message. Single also proves that
                            // exactly one message was shown.
                            Assert.Equal("Логин и ФИО пользователя должны быть заданы.", driver.Messages.Single());
                        }
                    });
                    // the refused dialog stays open when its own loop runs again
                    UiHost.When<profile_frm>(p =>
                    {
                        UserInput.Type(p.tb_login, "oper1");
                        UserInput.Type(p.tb_fio, "Petrov");
                        // Up moves the role selection one entry. The count query below expects
                        // status 1 afterwards.
                        UserInput.Keys(p.Find<ComboBox>("cbStatus"), "Up");
                        UserInput.Type(p.Find<TextBox>("tb_pwd"), "pass1");
                        UserInput.Type(p.Find<TextBox>("tb_cpwd"), "pass1");
                        // OK raises a confirmation box, and this handler answers it with Yes.
                        UiHost.When<MsgBox>(m => UiHost.Press(m, "mbYes"));
                        p.Find<Button>("OKBtn").PerformClick();
                    });
                    // The add button opens the profile dialog that the handlers above are waiting
                    // for.
                    users.Find<Button>("btn_add").PerformClick();
                    Assert.Equal(1, UiHost.Count("select count(*) from _users where login = 'oper1' and fio = 'Petrov' and status = 1"));
                    // No list row has empty text, so the refreshed list shows the new login.
                    Assert.DoesNotContain(users.Find<ListView>("lvUsers").Items.Cast<ListViewItem>(), i => i.Text == "");

                    // Selecting the row makes the apply button open this user's profile, where the
                    // next queued handler edits it.
                    users.Find<ListView>("lvUsers").Items.Cast<ListViewItem>().First(i => i.Text == "oper1").Selected = true;
                    UiHost.When<profile_frm>(p =>
                    {
                        // End moves the caret to the end of the name, so typing "a" appends a
                        // letter to it. The later assertion expects the old name with "a" added.
                        UserInput.Keys(p.tb_fio, "End");
                        UserInput.Type(p.tb_fio, "a");
                        // Down moves the role one entry, which must give status 2.
                        UserInput.Keys(p.Find<ComboBox>("cbStatus"), "Down");
                        UserInput.Type(p.Find<TextBox>("tb_pwd"), "pass2");
                        UserInput.Type(p.Find<TextBox>("tb_cpwd"), "pass2");
                        UiHost.When<MsgBox>(m => UiHost.Press(m, "mbYes"));
                        p.Find<Button>("OKBtn").PerformClick();
                    });
                    users.Find<Button>("btn_apply").PerformClick();
                    users.Close();
                });
                UserInput.Menu(frm, "usersMenu");
                MyDataTable user = VDB.SQLExec("select fio, status, pwd from _users where login = 'oper1'");
                Assert.Equal("Petrova", user.GCstring(0, "fio"));
                Assert.Equal("2", user.GCstring(0, "status"));
                // The stored password is compared with GlobSet.encode of the same plain text, not
                // with the text itself.
                Assert.Equal(GlobSet.encode("pass2"), user.GCstring(0, "pwd"));
            }
        }
    }
}
