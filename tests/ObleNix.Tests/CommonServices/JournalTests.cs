/*
 * Checks the edit journal end to end against a fresh program database. LogSystem.AddRec writes a
 * _Journal row plus a _JournalRecDiff row for the changed field, RecItem loads single entries the
 * way the list view does, MyTablePanel lays out reloaded rows, and RecDiffForm shows journaled
 * entries and narrows them with a message-type filter. Each test that journals opens
 * ServicesEnvironment.Program first, which signs in user "0000000001", so that id is what lands in
 * cUserID. The form tests read RecDiffViewEx's private DataItems by reflection and pump the
 * message loop until the view has filled it.
 */
using System.Collections;
using System.Linq;
using Common;
using DataBaseSQLite;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class JournalTests
    {
        [Fact]
        public void AnEditIsJournaledWithTheChangedFieldsOnly()
        {
            using (ServicesEnvironment.Program())
            {
                // Every AddRec call below is tied to this session's SessionID, which the journal
                // row must carry back.
                RecordLogSession session = LogSystem.NewLogSection("Data.Session.Start");
                MyDataTable oldValues = VDB.SQLExec("select * from Appraisal where id = '0000000001'");
                // Only Name differs from the stored row; id and Code go in too, and the single
                // diff row asserted below shows that unchanged values add no diff entry.
                Hashtable newValues = new Hashtable { { "id", "0000000001" }, { "Name", "Отлично" }, { "Code", "1" } };

                // "Хорошо" is a plain descriptor rather than encoded key values; AddRec returns
                // the new journal row's id, which both queries below use.
                string id = LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID, "Хорошо", oldValues, newValues);

                MyDataTable journal = VDB.SQLExec("select * from _Journal where id = '" + id + "'");
                // An edited record is stored as operation type 2 under the "Data.Edit" template.
                Assert.Equal("2", journal.GC(0, "nOperationType").ToString());
                Assert.Equal("Appraisal", journal.GC(0, "cTableAliase").ToString());
                Assert.Equal("0000000001", journal.GC(0, "cID").ToString());
                Assert.Equal(session.SessionID, journal.GC(0, "cSessionID").ToString());
                Assert.Equal("Data.Edit", journal.GC(0, "cJournalTemplate").ToString());
                Assert.Equal("0000000001", journal.GC(0, "cUserID").ToString());

                MyDataTable diff = VDB.SQLExec("select * from _JournalRecDiff where id_journal = '" + id + "'");
                Assert.Equal(1, diff.Rows.Count);
                // With Name the only change, field id 2 is Name's; the old value comes from
                // oldValues, the new one from the Hashtable, and the value's .NET type name is
                // kept beside them.
                Assert.Equal("2", diff.GC(0, "nFieldID").ToString());
                Assert.Equal("Хорошо", diff.GC(0, "cOldValue").ToString());
                Assert.Equal("Отлично", diff.GC(0, "cNewValue").ToString());
                Assert.Equal("System.String", diff.GC(0, "cNewValueType").ToString());

                // Nothing changed: no journal row.
                int rows = VDB.SQLExec("select * from _Journal").Rows.Count;
                // New values equal to the stored ones: AddRec writes no journal row, so the count
                // of _Journal stays as it was.
                LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID, "Хорошо", oldValues,
                    new Hashtable { { "Name", "Хорошо" }, { "Code", "1" } });
                Assert.Equal(rows, VDB.SQLExec("select * from _Journal").Rows.Count);
            }
        }

        /// <summary>
        /// CommonFilters document for RecDiffForm: one multi-select parameter over RecordDifference
        /// whose choices come from _MessageType, shown by cName and returned as id, with an option
        /// for all.
        /// </summary>
        const string Filters = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Filter>
  <FilterForm table=""RecordDifference"">
    <Parameter Name=""Тип данных"" Caption=""Тип данных"" InputType=""MultiSelect"" Type=""Int32"" ColumnToDisplay=""cName"" ColumnToReturn=""id"" ShowAllOption=""true"">
      <Source Type=""Query"">select id, cName from _MessageType</Source>
    </Parameter>
  </FilterForm>
</Filter>";

        [Fact]
        public void RecDiffFormShowsTheJournaledEdit()
        {
            // Program swaps the shipped CommonFilters.xml for Filters; the other XMLS files stay
            // the program's own.
            using (System.Windows.Forms.Form host = ServicesEnvironment.Program("CommonFilters", Filters))
            {
                RecordLogSession session = LogSystem.NewLogSection("Data.Session.Start");
                MyDataTable oldValues = VDB.SQLExec("select * from Appraisal where id = '0000000001'");
                // EncodeKeyValuesForLogStore gives the entry a text the list can turn back into
                // the row's key, unlike the plain descriptor of the first test.
                LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID,
                    LogSystem.EncodeKeyValuesForLogStore("Appraisal", "0000000001"), oldValues, new Hashtable { { "Name", "Отлично" }, { "Code", "1" } });

                var form = new Common.Logging.RecDiffLog.RecDiffForm { MdiParent = host };
                form.Show();
                // DataItems is private to RecDiffViewEx, so reflection reads the list the view
                // fills.
                var items = (System.Collections.Generic.IList<Common.Logging.RecDiffLog.RecItemData>)typeof(Common.Logging.RecDiffLog.RecDiffViewEx)
                    .GetField("DataItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form.recDiffView1);
                // The view fills its list while the message loop runs; Pump drives it until an
                // item arrives, and the Assert fails if none does.
                Assert.True(NetCoreTests.Pump(() => items.Count > 0));
                Assert.Equal("0000000001", items[0].cID);
                Assert.Equal(Interfaces.CommonEnums.RowEditorState.Modify, items[0].EditType);
            }
        }

        /// <summary>
        /// Entries loaded one RecItem each, as RecDiffView loads its list: an edit shows its
        /// changed field, a technique added to a unit (a child table that no foreign key links to
        /// its parent) is loaded, and an entry whose text holds no key values (journaled with a
        /// plain descriptor) is taken out of the set and left without cID, so the list goes on
        /// to the next entry and does not show it.
        /// </summary>
        [Fact]
        public void RecItemsLoadAnEditAndAChildTablesAddAndLeaveOutAnEntryThatFailsToLoad()
        {
            using (ServicesEnvironment.Program())
            {
                RecordLogSession session = LogSystem.NewLogSection("Data.Session.Start");
                MyDataTable oldValues = VDB.SQLExec("select * from Appraisal where id = '0000000001'");
                // Journaled with the plain descriptor "Хорошо", which holds no key values, so this
                // entry is the one that fails to load.
                string plain = LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID, "Хорошо", oldValues, new Hashtable { { "Name", "Отлично" } });
                string edit = LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID,
                    LogSystem.EncodeKeyValuesForLogStore("Appraisal", "0000000001"), oldValues, new Hashtable { { "Name", "Отлично" } });
                // The child row's key is given as both id and id_main, since no foreign key ties
                // avia_13_tech to its parent unit.
                string add = LogSystem.AddRec(LogAboutEditing.AddedRecord, "avia_13_tech", "V000000001", session.SessionID,
                    LogSystem.EncodeKeyValuesForLogStore("avia_13_tech", new Hashtable { { "id", "V000000001" }, { "id_main", "U000000001" } }));
                var items = new System.Collections.Generic.Dictionary<string, Common.Logging.RecDiffLog.RecItem>();
                foreach (string id in new[] { plain, edit, add })
                {
                    // LoadByID must take the id out of this set whether or not the entry loads; an
                    // emptied set is what lets the list move on.
                    var ids = new System.Collections.Specialized.StringCollection { id };
                    items[id] = new Common.Logging.RecDiffLog.RecItem();
                    items[id].LoadByID(id, ids, null);
                    Assert.Empty(ids);
                }
                Assert.Null(items[plain].cID);
                Assert.Equal("0000000001", items[edit].cID);
                // The loaded item holds one RowEdit per field: Name shows the old value and
                // Name_NewVal the new one.
                RowEdit[] fields = ObleNix.Tests.CommonUI.UiHost.All(items[edit]).OfType<RowEdit>().ToArray();
                Assert.Equal("Хорошо", ObleNix.Tests.CommonUI.UiHost.FirstOf<System.Windows.Forms.TextBox>(fields.Single(f => f.Name == "Name")).Text);
                Assert.Equal("Отлично", ObleNix.Tests.CommonUI.UiHost.FirstOf<System.Windows.Forms.TextBox>(fields.Single(f => f.Name == "Name_NewVal")).Text);
                Assert.Equal("V000000001", items[add].cID);
            }
        }

        [Fact]
        public void AListEmptiedAndLoadedAgainHoldsOnlyItsNewRows()
        {
            // as RecDiffView loads its list: emptied, rows added while the layout waits, laid out at the end
            using (var form = new System.Windows.Forms.Form())
            {
                var list = new Common.Logging.RecDiffLog.MyTablePanel();
                form.Controls.Add(list);
                form.Show();
                // Rows are added while layout is suspended and ResumeLayout(true) lays them out at
                // once: 20 and 35 stack to 55.
                list.SuspendLayout();
                list.AddControl(new System.Windows.Forms.Control { Height = 20 });
                list.AddControl(new System.Windows.Forms.Control { Height = 35 });
                list.ResumeLayout(true);
                Assert.Equal(55, list.Height);
                list.ClearControls();
                list.SuspendLayout();
                var row = new System.Windows.Forms.Control { Height = 40 };
                list.AddControl(row);
                list.ResumeLayout(true);
                // After ClearControls only the 40-high row counts, so the rows of the first load
                // add nothing to the height.
                Assert.Equal(40, list.Height);
                // the rows of the earlier load are let go
                Hashtable known = (Hashtable)typeof(Common.Logging.RecDiffLog.MyTablePanel).GetField("RowsHash", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
                Assert.Equal(new object[] { row }, known.Keys.Cast<object>());
            }
        }

        [Fact]
        public void RecDiffFormWhoseFilterIsTheTypeAloneShowsThatTypesEdit()
        {
            // the program's filter with no base condition: a type chosen is the whole filter
            using (System.Windows.Forms.Form host = ServicesEnvironment.Program("CommonFilters", Filters.Replace(@"ColumnToReturn=""id""", @"ColumnToReturn=""id"" ReturnValueName=""nMessageType""")))
            {
                RecordLogSession session = LogSystem.NewLogSection("Data.Session.Start");
                LogSystem.AddRec(LogAboutEditing.EditedRecord, "Appraisal", "0000000001", session.SessionID,
                    LogSystem.EncodeKeyValuesForLogStore("Appraisal", "0000000001"), VDB.SQLExec("select * from Appraisal where id = '0000000001'"), new Hashtable { { "Name", "Отлично" } });
                // A second edit in another table, so the type filter has an entry to leave out.
                LogSystem.AddRec(LogAboutEditing.EditedRecord, "education", "0000000001", session.SessionID,
                    LogSystem.EncodeKeyValuesForLogStore("education", "0000000001"), VDB.SQLExec("select * from education where id = '0000000001'"), new Hashtable { { "cName", "Высшее профессиональное" } });

                var form = new Common.Logging.RecDiffLog.RecDiffForm { MdiParent = host };
                form.Show();
                var items = (System.Collections.Generic.IList<Common.Logging.RecDiffLog.RecItemData>)typeof(Common.Logging.RecDiffLog.RecDiffViewEx)
                    .GetField("DataItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form.recDiffView1);
                Assert.True(NetCoreTests.Pump(() => items.Count == 2));
                System.Windows.Forms.ComboBox type = ObleNix.Tests.CommonUI.UiHost.All(form).OfType<Common.Filter.FilterElements.FilterElementCombo>().Single().ComboElement;
                // Counting from the first entry, pressing Down as many times as FindString's index
                // of "Оценки" selects it; an index of -1 would make Enumerable.Repeat throw. The
                // keys go through xdotool, so the combo gets real input.
                ObleNix.Tests.App.UserInput.Keys(type, Enumerable.Repeat("Down", type.FindString("Оценки")).ToArray());
                // After the choice the list reloads and holds the Appraisal edit alone.
                Assert.True(NetCoreTests.Pump(() => type.Text == "Оценки" && items.Count == 1 && items[0].TableName == "Appraisal"));
            }
        }
    }
}
