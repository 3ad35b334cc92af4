/*
 * Two record editors built on SellaBex_Add read their control values into a Hashtable and hand it
 * to SaveAndClose. Each editor runs its setup handler once from its constructor. The setup makes
 * every value nullable, resets caption colours and paints the key captions blue. On save, each
 * editor keeps the record's existing id or creates one with cGuid.Guid(), then copies each named
 * control's value under the same key. KeyYearIndicators_Add saves without checks.
 * table_13_2012_Add also reacts to edits: it checks the year range, gates the Save button and
 * enables RefurbishmentInfo only for ParachuteProp ids loaded from the database for the entered
 * year.
 */
using Common;
using Common.Forms;
using DataBaseSQLite;
using Interfaces;
using ObleNix.Forms.User;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using Reporting;

namespace ObleNix.Forms.User {
    /// <summary>
    /// Editor for one KeyYearIndicators row. No value is required here: the setup leaves every
    /// field nullable, and OnSave copies the fields without checking any of them.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class KeyYearIndicators_Add : SellaBex_Add {
        private IContainer components;

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public KeyYearIndicators_Add(KeyYearIndicators KeyYearIndicators, CommonEnums.RowEditorState EditState)
            : base(KeyYearIndicators, EditState) {
            // The setup handler is called directly, with null event arguments, so it runs exactly
            // once while the form is being built. Neither argument is read.
            this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }

        /// <summary>
        /// Marks every value nullable and gives every caption the form's fore colour. It then
        /// paints only the Year and TerId captions blue, which flags them visually without
        /// enforcing them.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e) {
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++) {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++) {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
        }

        protected override void OnSave() {
            Hashtable HT = new Hashtable();
            // Convert.ToString turns null and DBNull into an empty string, so a missing id, a
            // DBNull id and an empty id all get a new one. This is what makes the same save path
            // work for both a new record and an edited one.
            if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value))) {
                HT["id"] = cGuid.Guid();
            }
            else {
                HT["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            }
            // Each key must name a RowEdit control. If it does not, the as-cast yields null and
            // the GetValue call throws before anything is saved.
            HT["TerId"] = (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
            HT["Year"] = (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
            HT["nObslPl"] = (FireEditor.RECI.MyControls["nObslPl"] as RowEdit).GetValue();
            HT["nVoznKol"] = (FireEditor.RECI.MyControls["nVoznKol"] as RowEdit).GetValue();
            HT["nVoznKolAss"] = (FireEditor.RECI.MyControls["nVoznKolAss"] as RowEdit).GetValue();
            HT["nVoznPl"] = (FireEditor.RECI.MyControls["nVoznPl"] as RowEdit).GetValue();
            HT["nVoznPokr"] = (FireEditor.RECI.MyControls["nVoznPokr"] as RowEdit).GetValue();
            HT["TotalFiresAreaByOneMillionHectare"] = (FireEditor.RECI.MyControls["TotalFiresAreaByOneMillionHectare"] as RowEdit).GetValue();
            HT["nObnKol"] = (FireEditor.RECI.MyControls["nObnKol"] as RowEdit).GetValue();
            HT["nObnPercent"] = (FireEditor.RECI.MyControls["nObnPercent"] as RowEdit).GetValue();
            HT["nObn5GaKol"] = (FireEditor.RECI.MyControls["nObn5GaKol"] as RowEdit).GetValue();
            HT["nObn5GaPercent"] = (FireEditor.RECI.MyControls["nObn5GaPercent"] as RowEdit).GetValue();
            HT["nLikvKol"] = (FireEditor.RECI.MyControls["nLikvKol"] as RowEdit).GetValue();
            HT["nLikvPercent"] = (FireEditor.RECI.MyControls["nLikvPercent"] as RowEdit).GetValue();
            HT["nLikvWithPdpsKol"] = (FireEditor.RECI.MyControls["nLikvWithPdpsKol"] as RowEdit).GetValue();
            HT["nLikvWithPdpsPercent"] = (FireEditor.RECI.MyControls["nLikvWithPdpsPercent"] as RowEdit).GetValue();
            HT["nLikvSelfPdpsKol"] = (FireEditor.RECI.MyControls["nLikvSelfPdpsKol"] as RowEdit).GetValue();
            HT["nLikvSelfPdpsPercent"] = (FireEditor.RECI.MyControls["nLikvSelfPdpsPercent"] as RowEdit).GetValue();
            HT["FlightHourTotal"] = (FireEditor.RECI.MyControls["FlightHourTotal"] as RowEdit).GetValue();
            HT["FlightHourMonitoring"] = (FireEditor.RECI.MyControls["FlightHourMonitoring"] as RowEdit).GetValue();
            HT["FlightHourFireFighting"] = (FireEditor.RECI.MyControls["FlightHourFireFighting"] as RowEdit).GetValue();
            HT["JumpCount"] = (FireEditor.RECI.MyControls["JumpCount"] as RowEdit).GetValue();
            HT["JumpForFightingCount"] = (FireEditor.RECI.MyControls["JumpForFightingCount"] as RowEdit).GetValue();
            HT["DescentCount"] = (FireEditor.RECI.MyControls["DescentCount"] as RowEdit).GetValue();
            HT["DescentForFightingCount"] = (FireEditor.RECI.MyControls["DescentForFightingCount"] as RowEdit).GetValue();
            HT["nRasKr"] = (FireEditor.RECI.MyControls["nRasKr"] as RowEdit).GetValue();
            HT["nFactKr"] = (FireEditor.RECI.MyControls["nFactKr"] as RowEdit).GetValue();
            HT["likvSameDayFiresCount"] = (FireEditor.RECI.MyControls["likvSameDayFiresCount"] as RowEdit).GetValue();
            HT["likvSameDayFiresPercent"] = (FireEditor.RECI.MyControls["likvSameDayFiresPercent"] as RowEdit).GetValue();
            HT["likvNextDayFiresCount"] = (FireEditor.RECI.MyControls["likvNextDayFiresCount"] as RowEdit).GetValue();
            HT["likvNextDayFiresPercent"] = (FireEditor.RECI.MyControls["likvNextDayFiresPercent"] as RowEdit).GetValue();
            HT["PpsFactCount"] = (FireEditor.RECI.MyControls["PpsFactCount"] as RowEdit).GetValue();
            HT["PdpsFactCount"] = (FireEditor.RECI.MyControls["PdpsFactCount"] as RowEdit).GetValue();
            HT["PdpsStandardCount"] = (FireEditor.RECI.MyControls["PdpsStandardCount"] as RowEdit).GetValue();
            HT["PdpsCountFactByStandardPercent"] = (FireEditor.RECI.MyControls["PdpsCountFactByStandardPercent"] as RowEdit).GetValue();
            HT["FiresCountBeforePatrolStart"] = (FireEditor.RECI.MyControls["FiresCountBeforePatrolStart"] as RowEdit).GetValue();
            HT["UsingAircraftGroup1"] = (FireEditor.RECI.MyControls["UsingAircraftGroup1"] as RowEdit).GetValue();
            HT["UsingAircraftGroup2"] = (FireEditor.RECI.MyControls["UsingAircraftGroup2"] as RowEdit).GetValue();
            HT["UsingAircraftGroup3"] = (FireEditor.RECI.MyControls["UsingAircraftGroup3"] as RowEdit).GetValue();
            HT["UsingAircraftGroup4"] = (FireEditor.RECI.MyControls["UsingAircraftGroup4"] as RowEdit).GetValue();
            HT["UsingAircraftGroup5"] = (FireEditor.RECI.MyControls["UsingAircraftGroup5"] as RowEdit).GetValue();
            HT["UsingAircraftGroup6"] = (FireEditor.RECI.MyControls["UsingAircraftGroup6"] as RowEdit).GetValue();
            HT["UsingAircraftGroup7"] = (FireEditor.RECI.MyControls["UsingAircraftGroup7"] as RowEdit).GetValue();
            HT["UsingAircraftGroup8"] = (FireEditor.RECI.MyControls["UsingAircraftGroup8"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup1"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup1"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup2"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup2"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup3"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup3"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup4"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup4"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup5"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup5"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup6"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup6"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup7"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup7"] as RowEdit).GetValue();
            HT["FlightHourCostAircraftGroup8"] = (FireEditor.RECI.MyControls["FlightHourCostAircraftGroup8"] as RowEdit).GetValue();
            // The Hashtable keys match the control names exactly. A key that is renamed here must
            // also be renamed wherever SaveAndClose consumes these values.
            SaveAndClose(HT);
        }

        private void InitializeComponent() {

        }

        /// <summary>
        /// Releases components when disposing, then lets the base class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }


    /// <summary>
    /// Editor for a table_13_2012 row. Year, TerId and ParachutePropId are required, and
    /// RefurbishmentInfo can be edited only for the marked ParachuteProp ids of the entered year.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_13_2012_Add : SellaBex_Add {
        /// <summary>
        /// Caches the marked ParachuteProp ids for the current year as strings. A Year change
        /// clears it, and a ParachutePropId change refills it when it is empty.
        /// </summary>
        private List<string> _сustomLifeTimeIds;
        private IContainer components;

        public table_13_2012_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState)
            : base(parentForm, EditState) {
            // The setup runs before the list is created on the next line, but it only subscribes
            // handlers. The list therefore exists by the time any value-change event can call the
            // handler that uses it.
            this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
            _сustomLifeTimeIds = new List<string>();
        }

        /// <summary>
        /// Starts from all-nullable values, then makes the three key fields non-nullable and paints
        /// their captions blue. RefurbishmentInfo starts disabled until a marked ParachuteProp is
        /// chosen. Calling this method a second time would subscribe the change handler twice.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e) {
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++) FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++) FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("ParachutePropId").IsNullable = false;
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ParachutePropId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["RefurbishmentInfo"] as RowEdit).Enabled = false;
            foreach (var Edit in this.Edits)
            {
                // Every edit shares one handler, which decides from HasChanged which field to
                // react to.
                Edit.Value.OnValueChanged += table_13_2012_LogControl1;
            }
        }

        protected override void OnSave() {
            // The non-null check runs first, so a record without Year, TerId or ParachutePropId is
            // never built or saved. Instead the user gets an error box.
            if (table_13_2012_LogControl2())
            {
                Hashtable HT = new Hashtable();
                // As in the other editor, a null, DBNull or empty id gets a new value from
                // cGuid.Guid(), and any other id is kept as text.
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    HT["id"] = cGuid.Guid();
                }
                else
                {
                    HT["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                HT["Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Year");
                HT["TerId"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "TerId");
                HT["ParachutePropId"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "ParachutePropId"); 
                HT["Count1994"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count1994");
                HT["Count1995"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count1995");
                HT["Count1996"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count1996");
                HT["Count1997"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count1997");
                HT["Count1998"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count1998");
                HT["Count1999"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count1999");
                HT["Count2000"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2000");
                HT["Count2001"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2001");
                HT["Count2002"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2002");
                HT["Count2003"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2003");
                HT["Count2004"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2004");
                HT["Count2005"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2005");
                HT["Count2006"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2006");
                HT["Count2007"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2007");
                HT["Count2008"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2008");
                HT["Count2009"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2009");
                HT["Count2010"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2010");
                HT["Count2011"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2011");
                HT["Count2012"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2012");
                HT["Count2013"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2013");
                HT["Count2014"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "Count2014");
                // RefurbishmentInfo is saved even when it is disabled. In that case the change
                // handler has already set it to an empty string.
                HT["RefurbishmentInfo"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "RefurbishmentInfo");
                SaveAndClose(HT);
            }
            else
            {
                string msg = "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                // Shows the error box and keeps the form open so the missing fields can be filled
                // in.
                Common.MsgBox.MsgBox.Show(this, msg, Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.Ok);
            }
        }

        /// <summary>
        /// Handles a change in any edit. Both blocks can run on one event if both fields report
        /// HasChanged.
        /// </summary>
        private void table_13_2012_LogControl1(object sender, EventArgs e)
        {
            if (Edits["Year"].HasChanged)
            {
                int year = 0;
                bool YearIsValid = false;
                // Clearing the cache on a year change forces the next ParachutePropId change to
                // reload the marked ids for the new year.
                _сustomLifeTimeIds.Clear();
                // Convert.ToInt32 maps a null value to 0, which fails the range test below, so an
                // empty year counts as invalid.
                year = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                // Only 1901 through 2078 pass. For example, 1900 fails and turns the caption pink,
                // while 2078 passes and restores the default control colour.
                if (year > 1900 && year < 2079)
                    YearIsValid = true;
                Color backColor = YearIsValid == true ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = backColor;

                string yearErrorMsg = " значение года должно быть больше 1900 и меньше 2079";
                
                // The message is added to bw at most once, however many times an invalid year is
                // entered. It is removed as soon as a valid year comes in.
                if (!YearIsValid && !bw.Contains(yearErrorMsg))
                    bw.Add(yearErrorMsg);
                else if (YearIsValid)
                    bw.Remove(yearErrorMsg);

                // Save stays disabled while bw holds any entry, so another message left in bw
                // keeps the button off even after the year is valid.
                SaveBtn.Enabled = bw.Count == 0;
                Errors_Change();
            }
            if (Edits["ParachutePropId"].HasChanged)
            {
                // The ids of specially marked systems are loaded only when the list is empty.
                // These are ParachuteProp rows for the entered year whose name contains '*'. Once
                // loaded, the list is reused until the year changes. If the query finds no rows, it
                // runs again on the next change.
                if (_сustomLifeTimeIds == null || !_сustomLifeTimeIds.Any())
                {
                    // The year goes into the WHERE clause as an integer read from the Year
                    // control. The ids come from the first column of each result row.
                    var parachutePropTable_CheckRepair =
                    VDB.SQLExec(
                        "SELECT ParachutePropId FROM ParachuteProp " +
                        string.Format("WHERE Year ='{0}' and name like '%*%'", Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue())));
                    for (int i = 0; i < parachutePropTable_CheckRepair.Rows.Count; i++)
                    {
                        string id = parachutePropTable_CheckRepair.GC(i, 0).ToString();
                        _сustomLifeTimeIds.Add(id);
                    }
                }
                var parachuteSystemId = (FireEditor.RECI.MyControls["ParachutePropId"] as RowEdit).GetValue();
                // Contains<object> uses object equality against the stored strings. A match
                // therefore needs the selected value to be a string with the same text as a loaded
                // id; a value of another type never matches.
                if (_сustomLifeTimeIds.Contains<object>(parachuteSystemId))
                {
                    (FireEditor.RECI.MyControls["RefurbishmentInfo"] as RowEdit).Enabled = true;
                }
                else
                {
                    (FireEditor.RECI.MyControls["RefurbishmentInfo"] as RowEdit).Enabled = false;
                    (FireEditor.RECI.MyControls["RefurbishmentInfo"] as RowEdit).SetValue("");
                }
            }
        }

        /// <summary>
        /// Returns true only when Year, TerId and ParachutePropId all return non-null values. Only
        /// null counts as missing here, so any non-null value passes.
        /// </summary>
        private bool table_13_2012_LogControl2()
        {
            return (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() != null &&
                   (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() != null &&
                   (FireEditor.RECI.MyControls["ParachutePropId"] as RowEdit).GetValue() != null;
        }

        private void InitializeComponent() {

        }

        /// <summary>
        /// Same disposal pattern as the first editor: release components if present, then defer to
        /// the base class.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
