/*
 * Edits one row of the table and checks it against fifteen consistency rules as values change.
 * Construction runs a setup step that lets every value be empty, colours the captions and attaches
 * table_28_1_LogControl3 to each edit. That handler reads eighteen fields into a decimal array by
 * fixed position and evaluates each rule. It then highlights the captions of failing rules through
 * UslPart1, keeps the bw list in step with them and enables SaveBtn only while bw is empty. OnSave
 * gathers every column into a Hashtable keyed by column name, gives a new row a GUID and passes it
 * to SaveAndClose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common;
using ObleNix.Properties;
using Reporting;

namespace ObleNix.Forms.User
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class table_28_1_Add : SellaBex_Add
    {
        /// <summary>
        /// Both arguments go straight to the base constructor, and this class does not branch on
        /// EditState anywhere, so adding and editing a row get the same setup, validation and save
        /// path.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_28_1_Add(table_28_1 table_28_1, Interfaces.CommonEnums.RowEditorState EditState)
            : base(table_28_1, EditState)
        {
            // The handler is called directly once, after the base constructor has built the
            // editor, so the setup below runs before the form is shown. It reads neither sender
            // nor e, so null is accepted.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        /// <summary>
        /// The signature matches an event handler, so the method could also be attached to an
        /// editor event. If it ran a second time on the same form, each edit would get
        /// table_28_1_LogControl3 attached again and the rule check would run twice per change.
        /// Setup is therefore kept to a single call from the constructor.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is allowed to be empty, so a field left blank is not rejected by the
            // editor. The consistency rules below decide what is accepted.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                // Indices run from 0 to Count minus 1, so each value in MyVals is reached once.
                // The flag is set before any user input arrives.
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            // All captions take the form's text colour, then Year and terId are shown in blue to
            // set them apart from the statistic fields.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["terId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            // Every edit runs the rule check on each value change. This is wired once per
            // construction, so each handler is attached a single time.
            foreach (System.Collections.Generic.KeyValuePair<string, RowEdit> item in Edits)
                item.Value.OnValueChanged += table_28_1_LogControl3;
        }
        /// <summary>
        /// Collects every column into one record keyed by column name and passes it to
        /// SaveAndClose. A column missing from this list is not written.
        /// </summary>
        protected override void OnSave()
        {
            // Keys are column names as strings. Assigning through the Hashtable indexer replaces
            // an existing key rather than throwing, so a column name written twice keeps only the
            // later value.
            System.Collections.Hashtable records = new System.Collections.Hashtable();
            // A record with no id is new and gets a fresh GUID. An existing id is kept, so saving
            // again updates the same row instead of adding another.
            if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                records["id"] = DataBaseSQLite.cGuid.Guid();
            else
                records["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            // Year and terId are read like any other field. Values are read through
            // CheckIsRowEditAndGetValue rather than from MyVals.
            records["Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Year");
            // Each string is used twice, as the control name to read and as the record key to
            // write. A renamed column must change in both places on its line, or the record gets
            // the wrong key or the lookup misses.
            records["terId"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "terId");
            // The saved value is whatever CheckIsRowEditAndGetValue returns for the control, not
            // the decimal the rule check built. What is written therefore does not depend on
            // whether validation has run.
            records["AllFireCount"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "AllFireCount");
            // The Avg5Year columns are saved here, but none of the fifteen rules reads them. No
            // consistency check covers them, and editing one alone does not start a rule check.
            records["AllFireCountAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "AllFireCountAvg5Year");
            // Columns come in pairs, a value followed by its Avg5Year counterpart. Keeping that
            // order makes a missing partner easy to spot when a column is added.
            records["AllFireAreaAvg"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "AllFireAreaAvg");
            records["AllFireAreaAvgAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "AllFireAreaAvgAvg5Year");
            // CrownFireCount is read by rules 1 and 9, and CrownFireAreaAvg by rule 9.
            records["CrownFireCount"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "CrownFireCount");
            records["CrownFireCountAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "CrownFireCountAvg5Year");
            records["CrownFireAreaAvg"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "CrownFireAreaAvg");
            records["CrownFireAreaAvgAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "CrownFireAreaAvgAvg5Year");
            // UndergroundFireCount is read by rules 1 and 10, and UndergroundFireAreaAvg by rule
            // 10.
            records["UndergroundFireCount"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "UndergroundFireCount");
            records["UndergroundFireCountAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "UndergroundFireCountAvg5Year");
            records["UndergroundFireAreaAvg"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "UndergroundFireAreaAvg");
            records["UndergroundFireAreaAvgAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "UndergroundFireAreaAvgAvg5Year");
            // BigFireCount and BigFireAreaAvg are paired only with each other, in rule 11. No rule
            // compares BigFireCount with AllFireCount.
            records["BigFireCount"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "BigFireCount");
            records["BigFireCountAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "BigFireCountAvg5Year");
            records["BigFireAreaAvg"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "BigFireAreaAvg");
            records["BigFireAreaAvgAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "BigFireAreaAvgAvg5Year");
            // The OneFire columns are saved but no rule reads them.
            records["OneFireAreaAvg"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "OneFireAreaAvg");
            records["OneFireAreaAvgAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "OneFireAreaAvgAvg5Year");
            records["OneFireAreaCoverAvg"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "OneFireAreaCoverAvg");
            records["OneFireAreaCoverAvgAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "OneFireAreaCoverAvgAvg5Year");
            // None of the PercDetect columns is read by any rule, so no range check on them is
            // made on this form.
            records["PercDetectByLar"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByLar");
            records["PercDetectByLarAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByLarAvg5Year");
            records["PercDetectByGroundPatrool"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByGroundPatrool");
            records["PercDetectByGroundPatroolAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByGroundPatroolAvg5Year");
            records["PercDetectBySpace"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectBySpace");
            records["PercDetectBySpaceAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectBySpaceAvg5Year");
            records["PercDetectByVideo"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByVideo");
            records["PercDetectByVideoAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByVideoAvg5Year");
            records["PercDetectByObservPoint"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByObservPoint");
            records["PercDetectByObservPointAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByObservPointAvg5Year");
            records["PercDetectByOtherMethods"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByOtherMethods");
            records["PercDetectByOtherMethodsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByOtherMethodsAvg5Year");
            // The four liquidated counts are each compared with AllFireCount in rules 2 to 5. Each
            // is also paired with its Area column in rules 12 to 15.
            records["LiquidatedWithPdps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithPdps");
            records["LiquidatedWithPdpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithPdpsAvg5Year");
            records["LiquidatedWithPdpsArea"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithPdpsArea");
            records["LiquidatedWithPdpsAreaAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithPdpsAreaAvg5Year");
            records["LiquidatedWithLps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithLps");
            records["LiquidatedWithLpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithLpsAvg5Year");
            records["LiquidatedWithLpsArea"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithLpsArea");
            records["LiquidatedWithLpsAreaAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedWithLpsAreaAvg5Year");
            records["LiquidatedSelfPdps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfPdps");
            records["LiquidatedSelfPdpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfPdpsAvg5Year");
            records["LiquidatedSelfPdpsArea"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfPdpsArea");
            records["LiquidatedSelfPdpsAreaAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfPdpsAreaAvg5Year");
            records["LiquidatedSelfLps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfLps");
            records["LiquidatedSelfLpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfLpsAvg5Year");
            records["LiquidatedSelfLpsArea"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfLpsArea");
            records["LiquidatedSelfLpsAreaAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "LiquidatedSelfLpsAreaAvg5Year");
            // The Worked columns are saved without any rule check.
            records["WorkedPdps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "WorkedPdps");
            records["WorkedPdpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "WorkedPdpsAvg5Year");
            records["WorkedLps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "WorkedLps");
            records["WorkedLpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "WorkedLpsAvg5Year");
            // FiresForEachPdps and FiresForEachLps are read by rules 6 and 7, which keep them no
            // greater than AllFireCount.
            records["FiresForEachPdps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "FiresForEachPdps");
            records["FiresForEachPdpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "FiresForEachPdpsAvg5Year");
            records["FiresForEachLps"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "FiresForEachLps");
            records["FiresForEachLpsAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "FiresForEachLpsAvg5Year");
            // OnSave does not consult bw or re-run the rules. Saving with failing rules is held
            // back only by SaveBtn being disabled, so a save started some other way would write
            // the record unchecked.
            SaveAndClose(records);
        }

        /// <summary>
        /// Colours the captions of the fields that take part in rule number tip, which counts 1 to
        /// 15 and matches fl_USLn and USL_n. Any other number changes nothing. Rules 1 to 8 all
        /// include AllFireCount, so its caption turns pink when any of them fails.
        /// </summary>
        void UslPart1(int tip, System.Drawing.Color newColor)
        {
            // Each case sets two or three captions through one chained assignment. C# assigns
            // right to left, so the colour passes to each BackColor in turn.
            switch (tip)
            {
                // Rule 1 reads AllFireCount, CrownFireCount and UndergroundFireCount, so all three
                // captions are marked when it fails.
                case 1:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["CrownFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["UndergroundFireCount"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 2 to 7 each mark AllFireCount together with the one field it was compared
                // against.
                case 2:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedWithPdps"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 3:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedWithLps"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 4:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedSelfPdps"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 5:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedSelfLps"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 6 and 7 mark the two FiresForEach fields, which sit at array indices 7 and
                // 8.
                case 6:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["FiresForEachPdps"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 7:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["FiresForEachLps"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Case 8 belongs to the zero or non-zero pairing of AllFireCount with
                // AllFireAreaAvg, not to an ordering rule.
                case 8:
                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["AllFireAreaAvg"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // From case 9 on, AllFireCount is not involved. Each case marks a count and its
                // matching area field.
                case 9:
                    (FireEditor.RECI.MyControls["CrownFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["CrownFireAreaAvg"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 10:
                    (FireEditor.RECI.MyControls["UndergroundFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["UndergroundFireAreaAvg"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Case 11 marks BigFireCount and BigFireAreaAvg, matching the rule that reads
                // indices 12 and 13.
                case 11:
                    (FireEditor.RECI.MyControls["BigFireCount"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["BigFireAreaAvg"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 12 to 15 mark a liquidated count and its Area field, matching the rule
                // pairs at indices 3 with 14, 4 with 15, 5 with 16 and 6 with 17.
                case 12:
                    (FireEditor.RECI.MyControls["LiquidatedWithPdps"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedWithPdpsArea"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 13:
                    (FireEditor.RECI.MyControls["LiquidatedWithLps"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedWithLpsArea"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 14:
                    (FireEditor.RECI.MyControls["LiquidatedSelfPdps"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedSelfPdpsArea"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 15:
                    (FireEditor.RECI.MyControls["LiquidatedSelfLps"] as RowEdit).FieldCaption.BackColor =
                    (FireEditor.RECI.MyControls["LiquidatedSelfLpsArea"] as RowEdit).FieldCaption.BackColor = newColor;
                    // The last case ends the switch, and a tip outside 1 to 15 falls through every
                    // case.
                    break;
            }
        }

        #region События редактора

        /// <summary>
        /// Recomputes all 15 consistency rules from the current field values, marks the captions of
        /// fields in failing rules, keeps bw in step with those rules, and enables saving only
        /// when nothing fails.
        /// </summary>
        void table_28_1_LogControl3(object sender, System.EventArgs e)
        {
            {
                // Validation runs only when one of the 18 fields the rules read reports a change.
                // Edits to other fields, such as the five-year averages, leave the highlights, the
                // error list and the save button as they are. A new rule that reads another field
                // needs that field added here as well.
                if ((FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["CrownFireCount"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["UndergroundFireCount"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedWithPdps"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedWithLps"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedSelfPdps"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedSelfLps"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["FiresForEachPdps"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["FiresForEachLps"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["AllFireAreaAvg"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["CrownFireAreaAvg"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["UndergroundFireAreaAvg"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["BigFireCount"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["BigFireAreaAvg"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedWithPdpsArea"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedWithLpsArea"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedSelfPdpsArea"] as RowEdit).HasChanged ||
                    (FireEditor.RECI.MyControls["LiquidatedSelfLpsArea"] as RowEdit).HasChanged)
                {
                    // The flags start false and turn true only when their rule holds, so any rule
                    // not evaluated counts as failing.
                    decimal[] SummN;
                    // Worked example: AllFireCount 5, CrownFireCount 3 and UndergroundFireCount 4
                    // give 5 >= 7 false. Rule 1 then stays false, its three captions turn pink,
                    // its message goes into bw and SaveBtn is disabled. Changing
                    // UndergroundFireCount to 2 gives 5 >= 5, which passes and removes the
                    // message.
                    bool fl_USL1 = false;
                    bool fl_USL2 = false;
                    bool fl_USL3 = false;
                    bool fl_USL4 = false;
                    bool fl_USL5 = false;
                    bool fl_USL6 = false;
                    bool fl_USL7 = false;
                    bool fl_USL8 = false;
                    bool fl_USL9 = false;
                    bool fl_USL10 = false;
                    bool fl_USL11 = false;
                    bool fl_USL12 = false;
                    bool fl_USL13 = false;
                    bool fl_USL14 = false;
                    // Fifteen flags, one per rule. The number in each name is the tip later passed
                    // to UslPart1 and matches the USL_n message text.
                    bool fl_USL15 = false;

                    // The argument order fixes SummN's indices, and every rule below reads them by
                    // position: 0 AllFireCount, 1 CrownFireCount, 2 UndergroundFireCount, 3
                    // LiquidatedWithPdps, 4 LiquidatedWithLps, 5 LiquidatedSelfPdps, 6
                    // LiquidatedSelfLps, 7 FiresForEachPdps, 8 FiresForEachLps, 9 AllFireAreaAvg,
                    // 10 CrownFireAreaAvg, 11 UndergroundFireAreaAvg, 12 BigFireCount, 13
                    // BigFireAreaAvg, 14 to 17 the four Liquidated...Area fields. Inserting or
                    // reordering an argument shifts every index after it, so the rules, UslPart1
                    // and this list must change together.
                    IsArrayOfNumbersOk(out SummN,
                        (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["CrownFireCount"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["UndergroundFireCount"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedWithPdps"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedWithLps"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedSelfPdps"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedSelfLps"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["FiresForEachPdps"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["FiresForEachLps"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["AllFireAreaAvg"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["CrownFireAreaAvg"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["UndergroundFireAreaAvg"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["BigFireCount"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["BigFireAreaAvg"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedWithPdpsArea"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedWithLpsArea"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedSelfPdpsArea"] as RowEdit).GetValue(),
                        (FireEditor.RECI.MyControls["LiquidatedSelfLpsArea"] as RowEdit).GetValue()
                        );
                    // Crown plus underground fires may not exceed all fires. For example, 10 >= 4
                    // + 5 passes, while 10 >= 4 + 7 = 11 fails.
                    if (SummN[0] >= (SummN[1] + SummN[2])) fl_USL1 = true;
                    // Rules 2 to 7 each keep one subtotal, a liquidated count or fires per unit,
                    // no greater than AllFireCount. Equality passes.
                    if (SummN[0] >= SummN[3]) fl_USL2 = true;
                    // Rule 3 example: AllFireCount 10 with LiquidatedWithLps 12 gives 10 >= 12
                    // false and fails. With 10 and 10 it passes.
                    if (SummN[0] >= SummN[4]) fl_USL3 = true;
                    if (SummN[0] >= SummN[5]) fl_USL4 = true;
                    if (SummN[0] >= SummN[6]) fl_USL5 = true;
                    // Rules 6 and 7 compare AllFireCount with indices 7 and 8, the two
                    // FiresForEach fields.
                    if (SummN[0] >= SummN[7]) fl_USL6 = true;
                    if (SummN[0] >= SummN[8]) fl_USL7 = true;
                    // Rules 8 to 15 require a count and its area to be both zero or both non-zero.
                    // For example, count 0 with area 0 passes, count 3 with area 12.5 passes, and
                    // count 3 with area 0 fails.
                    if ((SummN[0] == 0 && SummN[9] == 0) || (SummN[0] != 0 && SummN[9] != 0)) fl_USL8 = true;
                    // Rule 9 pairs CrownFireCount at index 1 with CrownFireAreaAvg at index 10.
                    // For example, a count of 2 with an area of 0 fails.
                    if ((SummN[1] == 0 && SummN[10] == 0) || (SummN[1] != 0 && SummN[10] != 0)) fl_USL9 = true;
                    // Rule 10 pairs UndergroundFireCount at index 2 with UndergroundFireAreaAvg at
                    // index 11.
                    if ((SummN[2] == 0 && SummN[11] == 0) || (SummN[2] != 0 && SummN[11] != 0)) fl_USL10 = true;
                    if ((SummN[2] == 0 && SummN[11] == 0) || (SummN[2] != 0 && SummN[11] != 0)) fl_USL10 = true;
                    // Rule 11 pairs BigFireCount (index 12) with BigFireAreaAvg (index 13), not
                    // with AllFireCount.
                    if ((SummN[12] == 0 && SummN[13] == 0) || (SummN[12] != 0 && SummN[13] != 0)) fl_USL11 = true;
                    // Rules 12 to 15 pair a liquidated count with its area. For example,
                    // LiquidatedWithPdps 2 with LiquidatedWithPdpsArea 0 fails rule 12, while 0
                    // and 0 passes.
                    if ((SummN[3] == 0 && SummN[14] == 0) || (SummN[3] != 0 && SummN[14] != 0)) fl_USL12 = true;
                    if ((SummN[4] == 0 && SummN[15] == 0) || (SummN[4] != 0 && SummN[15] != 0)) fl_USL13 = true;
                    if ((SummN[5] == 0 && SummN[16] == 0) || (SummN[5] != 0 && SummN[16] != 0)) fl_USL14 = true;
                    if ((SummN[6] == 0 && SummN[17] == 0) || (SummN[6] != 0 && SummN[17] != 0)) fl_USL15 = true;

                    (FireEditor.RECI.MyControls["AllFireCount"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["CrownFireCount"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["UndergroundFireCount"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedWithPdps"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedWithLps"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedSelfPdps"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedSelfLps"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["FiresForEachPdps"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["FiresForEachLps"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["AllFireAreaAvg"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["CrownFireAreaAvg"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["UndergroundFireAreaAvg"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["BigFireCount"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["BigFireAreaAvg"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedWithPdpsArea"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedWithLpsArea"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedSelfPdpsArea"] as RowEdit).FieldCaption.BackColor =
                   (FireEditor.RECI.MyControls["LiquidatedSelfLpsArea"] as RowEdit).FieldCaption.BackColor = System.Drawing.Color.FromName("Control");
                    // A passing rule maps to the system Control colour and a failing one to
                    // LightPink.
                    System.Drawing.Color c_USL1 = fl_USL1 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    // Only the failing branch of each colour is used later, because UslPart1 is
                    // called just for failing rules.
                    System.Drawing.Color c_USL2 = fl_USL2 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL3 = fl_USL3 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL4 = fl_USL4 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL5 = fl_USL5 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL6 = fl_USL6 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL7 = fl_USL7 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL8 = fl_USL8 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL9 = fl_USL9 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL10 = fl_USL10 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL11 = fl_USL11 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL12 = fl_USL12 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL13 = fl_USL13 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL14 = fl_USL14 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    System.Drawing.Color c_USL15 = fl_USL15 ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                    // Only failing rules call UslPart1, so a caption shared with a passing rule is
                    // never reset here. c_USLn therefore always holds LightPink when it is used.
                    if (!fl_USL1) UslPart1(1, c_USL1);
                    // Several rules share captions. If rules 1 and 9 both fail, CrownFireCount is
                    // set pink twice. Even if only one of them fails, it stays pink until the
                    // reset at the start of the next run.
                    if (!fl_USL2) UslPart1(2, c_USL2);
                    if (!fl_USL3) UslPart1(3, c_USL3);
                    if (!fl_USL4) UslPart1(4, c_USL4);
                    if (!fl_USL5) UslPart1(5, c_USL5);
                    if (!fl_USL6) UslPart1(6, c_USL6);
                    if (!fl_USL7) UslPart1(7, c_USL7);
                    if (!fl_USL8) UslPart1(8, c_USL8);
                    // Calls run in rule order, but the order does not change the outcome because
                    // every call assigns the same LightPink.
                    if (!fl_USL9) UslPart1(9, c_USL9);
                    if (!fl_USL10) UslPart1(10, c_USL10);
                    if (!fl_USL11) UslPart1(11, c_USL11);
                    if (!fl_USL12) UslPart1(12, c_USL12);
                    if (!fl_USL13) UslPart1(13, c_USL13);
                    if (!fl_USL14) UslPart1(14, c_USL14);
                    if (!fl_USL15) UslPart1(15, c_USL15);
                    //имя проверки USL и описание
                    string USL_1 = "гр.1.1 >= гр.1.3 + гр.1.5";
                    // A failing rule is added only if it is not already listed, so repeated edits
                    // never add duplicates. A passing rule is removed, which does nothing if it
                    // was never listed.
                    if (!fl_USL1 && !bw.Contains(USL_1)) bw.Add(USL_1); else if (fl_USL1) bw.Remove(USL_1);
                    // Errors_Change runs after every update, so the shown list follows each rule
                    // as it changes.
                    Errors_Change();
                    // bw entries are found by their text, so each rule needs a distinct message.
                    // Two rules with the same text would share one entry, and a passing rule would
                    // remove the other's message.
                    string USL_2 = "гр.1.1 >= гр.4.1";
                    if (!fl_USL2 && !bw.Contains(USL_2)) bw.Add(USL_2); else if (fl_USL2) bw.Remove(USL_2);
                    Errors_Change();
                    // Each message is declared just before its own add or remove, so a rule's
                    // flag, text and bw update stay next to each other.
                    string USL_3 = "гр.1.1 >= гр.4.3";
                    if (!fl_USL3 && !bw.Contains(USL_3)) bw.Add(USL_3); else if (fl_USL3) bw.Remove(USL_3);
                    Errors_Change();
                    string USL_4 = "гр.1.1 >= гр.5.1";
                    if (!fl_USL4 && !bw.Contains(USL_4)) bw.Add(USL_4); else if (fl_USL4) bw.Remove(USL_4);
                    Errors_Change();
                    // Rules 2 to 7 report as the ordering form of the check, and their texts match
                    // the comparisons made on indices 3 to 8.
                    string USL_5 = "гр.1.1 >= гр.5.3";
                    if (!fl_USL5 && !bw.Contains(USL_5)) bw.Add(USL_5); else if (fl_USL5) bw.Remove(USL_5);
                    Errors_Change();
                    string USL_6 = "гр.1.1 >= гр.7.1";
                    if (!fl_USL6 && !bw.Contains(USL_6)) bw.Add(USL_6); else if (fl_USL6) bw.Remove(USL_6);
                    Errors_Change();
                    string USL_7 = "гр.1.1 >= гр.7.2";
                    if (!fl_USL7 && !bw.Contains(USL_7)) bw.Add(USL_7); else if (fl_USL7) bw.Remove(USL_7);
                    Errors_Change();
                    // From rule 8 on the messages describe the zero or non-zero pairings. Their
                    // order here follows the flag numbers, not the array indices.
                    string USL_8 = "если гр.1.1 не равно 0, то гр.1.2 не равно 0 и наоборот";
                    if (!fl_USL8 && !bw.Contains(USL_8)) bw.Add(USL_8); else if (fl_USL8) bw.Remove(USL_8);
                    Errors_Change();
                    string USL_9 = "если гр.1.3 не равно 0, то гр.1.4 не равно 0 и наоборот";
                    if (!fl_USL9 && !bw.Contains(USL_9)) bw.Add(USL_9); else if (fl_USL9) bw.Remove(USL_9);
                    Errors_Change();
                    string USL_10 = "если гр.1.5 не равно 0, то гр.1.6 не равно 0 и наоборот";
                    if (!fl_USL10 && !bw.Contains(USL_10)) bw.Add(USL_10); else if (fl_USL10) bw.Remove(USL_10);
                    Errors_Change();
                    // Rule 11's message belongs to the BigFireCount and BigFireAreaAvg pairing at
                    // indices 12 and 13.
                    string USL_11 = "если гр.1.7 не равно 0, то гр.1.8 не равно 0 и наоборот";
                    if (!fl_USL11 && !bw.Contains(USL_11)) bw.Add(USL_11); else if (fl_USL11) bw.Remove(USL_11);
                    Errors_Change();
                    // Rules 12 to 15 report the liquidated count and area pairings in the same
                    // order as their flags.
                    string USL_12 = "если гр.4.1 не равно 0, то гр.4.2 не равно 0 и наоборот";
                    if (!fl_USL12 && !bw.Contains(USL_12)) bw.Add(USL_12); else if (fl_USL12) bw.Remove(USL_12);
                    Errors_Change();
                    string USL_13 = "если гр.4.3 не равно 0, то гр.4.4 не равно 0 и наоборот";
                    if (!fl_USL13 && !bw.Contains(USL_13)) bw.Add(USL_13); else if (fl_USL13) bw.Remove(USL_13);
                    Errors_Change();
                    string USL_14 = "если гр.5.1 не равно 0, то гр.5.2 не равно 0 и наоборот";
                    if (!fl_USL14 && !bw.Contains(USL_14)) bw.Add(USL_14); else if (fl_USL14) bw.Remove(USL_14);
                    Errors_Change();
                    // Once this last update is done, bw holds exactly one entry for each failing
                    // rule among the fifteen and none for passing ones, given that it started from
                    // earlier runs of this method.
                    string USL_15 = "если гр.5.3 не равно 0, то гр.5.4 не равно 0 и наоборот";
                    if (!fl_USL15 && !bw.Contains(USL_15)) bw.Add(USL_15); else if (fl_USL15) bw.Remove(USL_15);
                    // After this call the shown list reflects all fifteen rules.
                    Errors_Change();

                    // Saving is possible only while bw is empty, so every failing rule blocks
                    // it.
                    SaveBtn.Enabled = bw.Count == 0;
                    // bw is not changed between the previous call and this one, so this last
                    // refresh comes after the save button state has been set.
                    Errors_Change();
                }
            }
        }

        #endregion


    }
}
