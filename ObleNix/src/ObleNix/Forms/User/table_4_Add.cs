/*
 * Edits one record through the base editor's FireEditor.RECI, where MyVals holds the values and
 * MyControls holds the RowEdit controls, looked up by field name. Setup runs once from the
 * constructor. It makes every value nullable, recolours captions and hooks twenty numeric controls
 * to table_4_LogControl3. That handler reads the twenty values and runs seventeen comparisons. It
 * paints the captions of failing fields LightPink through UslPart1, keeps one message per failing
 * check in bw, and enables SaveBtn only while bw is empty. OnSave copies control values by name
 * into a Hashtable with an id and passes it to SaveAndClose.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Forms;
using DataBaseSQLite;
using Interfaces;
using Reporting;
using cGuid = DataBaseSQLite.cGuid;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Editor form for a table_4 row built on SellaBex_Add. The base receives the table_4 and the
    /// edit state, and this class adds setup, live cross-field checks and the save mapping. Every
    /// control found here by name is cast with as RowEdit and used at once, so each of those names
    /// must resolve to a RowEdit. An entry of any other type gives null from the cast, and the next
    /// member access throws.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_4_Add : SellaBex_Add
    {
        /// <summary>
        /// Disposed by Dispose(bool) when it is not null.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The base constructor runs before this body, so FireEditor is already available when
        /// setup starts.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_4_Add(table_4 table_4, CommonEnums.RowEditorState EditState)
            : base(table_4, EditState)
        {
            // The setup method is called directly with null event arguments, so it runs here once,
            // after the base constructor has filled FireEditor.RECI.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        /// <summary>
        /// One-time setup; neither sender nor e is read. It attaches table_4_LogControl3 with +=,
        /// so calling it a second time would attach the handler twice and run every check twice per
        /// change.
        /// </summary>
        void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value in MyVals is marked nullable, not only the checked ones. The loop runs
            // from index 0 to Count - 1, so an empty MyVals is simply skipped.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            // Resets every caption's text colour to the form's ForeColor. The two statements after
            // this loop then make nYear and ter blue, so this loop must run first or it would undo
            // them.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;


            (FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nVerhOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nTorfOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nBigOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nVerhSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nTorfSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nBigSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nVerhPlOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nTorfPlOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nBigPlOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nPlSrVs"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nVerhPlSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nTorfPlSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nBigPlSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nPlOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nPlSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nPokrOtch"] as RowEdit).OnValueChanged += table_4_LogControl3;
            (FireEditor.RECI.MyControls["nPokrSr"] as RowEdit).OnValueChanged += table_4_LogControl3;
        }

        /// <summary>
        /// Builds the record to store as a Hashtable keyed by field name and hands it to
        /// SaveAndClose. Each key is the same string used to find its control, so renaming a
        /// control means changing both strings together.
        /// </summary>
        protected override void OnSave()
        {
            // Keeps the existing id when it converts to a non-empty string. Convert.ToString turns
            // null into an empty string, so a null or blank id gets a new value from cGuid.Guid().
            // Example: a null id is replaced by a fresh one, and an id of "abc" is written back
            // unchanged as "abc".
            var frm = new Hashtable { { "id", string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)) ? cGuid.Guid() : FireEditor.RECI.MyVals.ByName("id").Value.ToString() } };
            // nYear and ter, the two captions shown in blue, are saved like every other field;
            // nothing in this class checks their values.
            frm["nYear"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nYear");
            frm["ter"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "ter");
            // nProdOtch, nProdSr, nNaprOtch and nNaprSr are saved but are not wired to
            // table_4_LogControl3, so no cross-field check ever looks at them.
            frm["nProdOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nProdOtch");
            frm["nProdSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nProdSr");
            frm["nNaprOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nNaprOtch");
            frm["nNaprSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nNaprSr");
            // nPlOtch, nPlSr, nPokrOtch and nPokrSr are also inputs to the handler, where they sit
            // at indices 12 to 15 and feed checks b5 and b6.
            frm["nPlOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nPlOtch");
            frm["nPlSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nPlSr");
            frm["nPokrOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nPokrOtch");
            frm["nPokrSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nPokrSr");
            // The Perc fields, both the plain and the Avg5Year ones, are saved without any
            // cross-field check in this class.
            frm["PercDetectByLar"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByLar");
            frm["PercDetectByLarAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByLarAvg5Year");
            frm["PercDetectByGroundPatrool"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByGroundPatrool");
            frm["PercDetectByGroundPatroolAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByGroundPatroolAvg5Year");
            frm["PercDetectBySpace"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectBySpace");
            frm["PercDetectBySpaceAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectBySpaceAvg5Year");
            frm["PercDetectByVideo"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByVideo");
            frm["PercDetectByVideoAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByVideoAvg5Year");
            frm["PercDetectByObservPoint"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByObservPoint");
            frm["PercDetectByObservPointAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByObservPointAvg5Year");
            frm["PercDetectByOther"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByOther");
            frm["PercDetectByOtherAvg5Year"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "PercDetectByOtherAvg5Year");

            // These sixteen fields, together with nPlOtch, nPlSr, nPokrOtch and nPokrSr above,
            // make up the twenty values that table_4_LogControl3 watches and checks.
            frm["nKolOtchVs"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nKolOtchVs");
            frm["nKolSrVs"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nKolSrVs");
            frm["nPlOtchVs"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nPlOtchVs");
            frm["nPlSrVs"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nPlSrVs");
            frm["nVerhOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nVerhOtch");
            frm["nVerhSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nVerhSr");
            frm["nVerhPlOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nVerhPlOtch");
            frm["nVerhPlSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nVerhPlSr");
            frm["nTorfOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nTorfOtch");
            frm["nTorfSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nTorfSr");
            frm["nTorfPlOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nTorfPlOtch");
            frm["nTorfPlSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nTorfPlSr");
            frm["nBigOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nBigOtch");
            frm["nBigSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nBigSr");
            frm["nBigPlOtch"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nBigPlOtch");
            frm["nBigPlSr"] = ReportHandlers.CheckIsRowEditAndGetValue(FireEditor.RECI.MyControls, "nBigPlSr");

            // The table now holds id plus 38 field entries. OnSave runs no checks itself; the
            // checks act only by setting SaveBtn.Enabled in the change handler.
            SaveAndClose(frm);
        }

        /// <summary>
        /// Paints the captions that belong to check number tip. Values 1 to 17 match b1 to b17 in
        /// table_4_LogControl3, and any other tip changes nothing. Captions shared by several
        /// checks, such as nKolOtchVs in tips 1, 7 and 13, keep the colour of the last call. Every
        /// call passes LightPink, so a caption stays pink once any of its checks fails. This method
        /// never clears a colour; the handler resets all captions to Control before calling it.
        /// </summary>
        private void UslPart1(int tip, Color newColor)
        {
            switch (tip)
            {
                // Tips 1 to 4 cover a total and its two parts. Tip 1 colours nKolOtchVs, nVerhOtch
                // and nTorfOtch, the fields of b1 (index 0 against index 1 plus index 2).
                case 1:
                    var lbl2 = (FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).FieldCaption;
                    var lbl3 = (FireEditor.RECI.MyControls["nVerhOtch"] as RowEdit).FieldCaption;
                    var lbl4 = (FireEditor.RECI.MyControls["nTorfOtch"] as RowEdit).FieldCaption;
                    // The chained assignment gives both parts newColor. The next line copies that
                    // BackColor to the total, so all three captions end up with the same colour.
                    lbl3.BackColor = lbl4.BackColor = newColor;
                    lbl2.BackColor = lbl4.BackColor;
                    break;
                case 2:
                    var lbl5 = (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).FieldCaption;
                    var lbl6 = (FireEditor.RECI.MyControls["nVerhSr"] as RowEdit).FieldCaption;
                    var lbl7 = (FireEditor.RECI.MyControls["nTorfSr"] as RowEdit).FieldCaption;
                    lbl6.BackColor = lbl7.BackColor = newColor;
                    lbl5.BackColor = lbl7.BackColor;
                    break;

                case 3:
                    var lbl8 = (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).FieldCaption;
                    var lbl9 = (FireEditor.RECI.MyControls["nVerhPlOtch"] as RowEdit).FieldCaption;
                    var lbl10 = (FireEditor.RECI.MyControls["nTorfPlOtch"] as RowEdit).FieldCaption;
                    lbl9.BackColor = lbl10.BackColor = newColor;
                    lbl8.BackColor = lbl10.BackColor;
                    break;
                case 4:
                    var lbl11 = (FireEditor.RECI.MyControls["nPlSrVs"] as RowEdit).FieldCaption;
                    var lbl12 = (FireEditor.RECI.MyControls["nVerhPlSr"] as RowEdit).FieldCaption;
                    var lbl13 = (FireEditor.RECI.MyControls["nTorfPlSr"] as RowEdit).FieldCaption;
                    lbl12.BackColor = lbl13.BackColor = newColor;
                    lbl11.BackColor = lbl13.BackColor;
                    break;
                // Tips 5 and 6 pair a value with a single bound: nPlOtch with nPokrOtch for b5,
                // and nPlSr with nPokrSr for b6.
                case 5:
                    var lbl14 = (FireEditor.RECI.MyControls["nPlOtch"] as RowEdit).FieldCaption;
                    var lbl15 = (FireEditor.RECI.MyControls["nPokrOtch"] as RowEdit).FieldCaption;
                    lbl15.BackColor = newColor;
                    lbl14.BackColor = lbl15.BackColor;
                    break;
                case 6:
                    var lbl16 = (FireEditor.RECI.MyControls["nPlSr"] as RowEdit).FieldCaption;
                    var lbl17 = (FireEditor.RECI.MyControls["nPokrSr"] as RowEdit).FieldCaption;
                    lbl17.BackColor = newColor;
                    lbl16.BackColor = lbl17.BackColor;
                    break;
                // Tips 7 to 12 colour the two fields of a zero/non-zero pair check. For example,
                // tip 7 colours nKolOtchVs and nPlOtchVs, the fields of b7.
                case 7:
                    var lbl18 = (FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).FieldCaption;
                    var lbl19 = (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).FieldCaption;
                    lbl19.BackColor = newColor;
                    lbl18.BackColor = lbl19.BackColor;
                    break;
                case 8:
                    var lbl20 = (FireEditor.RECI.MyControls["nVerhOtch"] as RowEdit).FieldCaption;
                    var lbl21 = (FireEditor.RECI.MyControls["nVerhPlOtch"] as RowEdit).FieldCaption;
                    lbl21.BackColor = newColor;
                    lbl20.BackColor = lbl21.BackColor;
                    break;
                case 9:
                    var lbl22 = (FireEditor.RECI.MyControls["nTorfOtch"] as RowEdit).FieldCaption;
                    var lbl23 = (FireEditor.RECI.MyControls["nTorfPlOtch"] as RowEdit).FieldCaption;
                    lbl23.BackColor = newColor;
                    lbl22.BackColor = lbl23.BackColor;
                    break;
                case 10:
                    var lbl24 = (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).FieldCaption;
                    var lbl25 = (FireEditor.RECI.MyControls["nPlSrVs"] as RowEdit).FieldCaption;
                    lbl25.BackColor = newColor;
                    lbl24.BackColor = lbl25.BackColor;
                    break;
                case 11:
                    var lbl26 = (FireEditor.RECI.MyControls["nVerhSr"] as RowEdit).FieldCaption;
                    var lbl27 = (FireEditor.RECI.MyControls["nVerhPlSr"] as RowEdit).FieldCaption;
                    lbl27.BackColor = newColor;
                    lbl26.BackColor = lbl27.BackColor;
                    break;
                case 12:
                    var lbl28 = (FireEditor.RECI.MyControls["nTorfSr"] as RowEdit).FieldCaption;
                    var lbl29 = (FireEditor.RECI.MyControls["nTorfPlSr"] as RowEdit).FieldCaption;
                    lbl29.BackColor = newColor;
                    lbl28.BackColor = lbl29.BackColor;
                    break;
                // Tips 13 to 15 colour an nBig field together with the total it must not exceed.
                // For example, tip 13 colours nBigOtch and nKolOtchVs for b13.
                case 13:
                    var lbl30 = (FireEditor.RECI.MyControls["nBigOtch"] as RowEdit).FieldCaption;
                    var lbl31 = (FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).FieldCaption;
                    lbl31.BackColor = newColor;
                    lbl30.BackColor = lbl31.BackColor;
                    break;
                case 14:
                    var lbl32 = (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).FieldCaption;
                    var lbl33 = (FireEditor.RECI.MyControls["nBigSr"] as RowEdit).FieldCaption;
                    lbl33.BackColor = newColor;
                    lbl32.BackColor = lbl33.BackColor;
                    break;
                case 15:
                    var lbl34 = (FireEditor.RECI.MyControls["nBigPlOtch"] as RowEdit).FieldCaption;
                    var lbl35 = (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).FieldCaption;
                    lbl35.BackColor = newColor;
                    lbl34.BackColor = lbl35.BackColor;
                    break;
                // Tips 16 and 17 colour the nBig count and area pairs checked by b16 and b17.
                case 16:
                    var lbl36 = (FireEditor.RECI.MyControls["nBigOtch"] as RowEdit).FieldCaption;
                    var lbl37 = (FireEditor.RECI.MyControls["nBigPlOtch"] as RowEdit).FieldCaption;
                    lbl37.BackColor = newColor;
                    lbl36.BackColor = lbl37.BackColor;
                    break;
                case 17:
                    var lbl38 = (FireEditor.RECI.MyControls["nBigSr"] as RowEdit).FieldCaption;
                    var lbl39 = (FireEditor.RECI.MyControls["nBigPlSr"] as RowEdit).FieldCaption;
                    lbl39.BackColor = newColor;
                    lbl38.BackColor = lbl39.BackColor;
                    break;
            }
        }

        /// <summary>
        /// Change handler attached to twenty controls at setup. Any change recomputes all seventeen
        /// checks from current values, not only the check for the edited field. It then rebuilds
        /// caption colours and bw entries, so the display reflects the whole set after the last
        /// edit.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        private void table_4_LogControl3(object sender, EventArgs e)
        {
            // Work is done only if at least one of the twenty watched controls reports HasChanged.
            // When none does, the handler leaves colours, bw and SaveBtn exactly as they were.
            if ((FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nVerhOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nTorfOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nBigOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nVerhSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nTorfSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nBigSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nVerhPlOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nTorfPlOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nBigPlOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nPlSrVs"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nVerhPlSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nTorfPlSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nBigPlSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nPlOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nPokrOtch"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nPlSr"] as RowEdit).HasChanged ||
                 (FireEditor.RECI.MyControls["nPokrSr"] as RowEdit).HasChanged
                )
            {
                // Filled through the out parameter below. The checks read it by position and need
                // at least twenty entries, arranged in the argument order of that call.
                decimal[] arrrayBaseValues;
                // bN becomes true only when check N passes; each flag is set once below and then
                // drives both the caption colour and the bw message for its check.
                var b1 = false;
                var b2 = false;
                var b3 = false;
                var b4 = false;
                var b5 = false;
                var b6 = false;
                var b7 = false;
                var b8 = false;
                var b9 = false;
                var b10 = false;
                var b11 = false;
                var b12 = false;
                var b13 = false;
                var b14 = false;
                var b15 = false;
                var b16 = false;
                var b17 = false;



                // Argument order fixes the indices the checks use: 0 nKolOtchVs, 1 nVerhOtch, 2
                // nTorfOtch, 3 nKolSrVs, 4 nVerhSr, 5 nTorfSr, 6 nPlOtchVs, 7 nVerhPlOtch, 8
                // nTorfPlOtch, 9 nPlSrVs, 10 nVerhPlSr, 11 nTorfPlSr, 12 nPlOtch, 13 nPokrOtch, 14
                // nPlSr, 15 nPokrSr, 16 nBigOtch, 17 nBigSr, 18 nBigPlOtch, 19 nBigPlSr. Adding or
                // moving an argument shifts every check that follows.
                IsArrayOfNumbersOk(out arrrayBaseValues,
                  (FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nVerhOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nTorfOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nVerhSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nTorfSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nVerhPlOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nTorfPlOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nPlSrVs"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nVerhPlSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nTorfPlSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nPlOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nPokrOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nPlSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nPokrSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nBigOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nBigSr"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nBigPlOtch"] as RowEdit).GetValue(),
                  (FireEditor.RECI.MyControls["nBigPlSr"] as RowEdit).GetValue()
                  );

                // b1 to b4 require a total to be at least the sum of its two parts, and equality
                // passes. Example: nKolOtchVs 10, nVerhOtch 4 and nTorfOtch 7 give 10 >= 11, which
                // is false, so b1 fails. With nTorfOtch 6 it becomes 10 >= 10, which passes.
                if (arrrayBaseValues[0] >= (arrrayBaseValues[1] + arrrayBaseValues[2])) b1 = true;
                if (arrrayBaseValues[3] >= (arrrayBaseValues[4] + arrrayBaseValues[5])) b2 = true;
                if (arrrayBaseValues[6] >= (arrrayBaseValues[7] + arrrayBaseValues[8])) b3 = true;
                if (arrrayBaseValues[9] >= (arrrayBaseValues[10] + arrrayBaseValues[11])) b4 = true;
                // b5 and b6 are single bounds: index 12 must be at least index 13, and index 14
                // must be at least index 15.
                if (arrrayBaseValues[12] >= arrrayBaseValues[13]) b5 = true;
                if (arrrayBaseValues[14] >= arrrayBaseValues[15]) b6 = true;

                // b7 to b12 pass when both values of a pair are zero or both are non-zero; each
                // pair is index i with index i + 6, for i from 0 to 5. Example: nKolOtchVs 5 with
                // nPlOtchVs 0 fails b7, while 5 with 2 passes. Negative values count as non-zero.
                if ((arrrayBaseValues[0] == 0 && arrrayBaseValues[6] == 0) || (arrrayBaseValues[0] != 0 && arrrayBaseValues[6] != 0)) b7 = true;
                if ((arrrayBaseValues[1] == 0 && arrrayBaseValues[7] == 0) || (arrrayBaseValues[1] != 0 && arrrayBaseValues[7] != 0)) b8 = true;
                if ((arrrayBaseValues[2] == 0 && arrrayBaseValues[8] == 0) || (arrrayBaseValues[2] != 0 && arrrayBaseValues[8] != 0)) b9 = true;
                if ((arrrayBaseValues[3] == 0 && arrrayBaseValues[9] == 0) || (arrrayBaseValues[3] != 0 && arrrayBaseValues[9] != 0)) b10 = true;
                if ((arrrayBaseValues[4] == 0 && arrrayBaseValues[10] == 0) || (arrrayBaseValues[4] != 0 && arrrayBaseValues[10] != 0)) b11 = true;
                if ((arrrayBaseValues[5] == 0 && arrrayBaseValues[11] == 0) || (arrrayBaseValues[5] != 0 && arrrayBaseValues[11] != 0)) b12 = true;


                // b13 to b15 bound each nBig field by its total: index 16 by index 0, index 17 by
                // index 3, and index 18 by index 6. Equal values pass.
                if (arrrayBaseValues[0] >= arrrayBaseValues[16]) b13 = true;
                if (arrrayBaseValues[3] >= arrrayBaseValues[17]) b14 = true;
                if (arrrayBaseValues[6] >= arrrayBaseValues[18]) b15 = true;
                // b16 and b17 apply the zero/non-zero pair rule to nBigOtch with nBigPlOtch
                // (indices 16 and 18) and to nBigSr with nBigPlSr (indices 17 and 19).
                if ((arrrayBaseValues[16] == 0 && arrrayBaseValues[18] == 0) || (arrrayBaseValues[16] != 0 && arrrayBaseValues[18] != 0)) b16 = true;
                if ((arrrayBaseValues[17] == 0 && arrrayBaseValues[19] == 0) || (arrrayBaseValues[17] != 0 && arrrayBaseValues[19] != 0)) b17 = true;

                // Caption handles used by the reset below. nPlSr and nPokrSr get no local; the
                // statement after this block resets them directly.
                var lbl40 = (FireEditor.RECI.MyControls["nKolOtchVs"] as RowEdit).FieldCaption;
                var lbl41 = (FireEditor.RECI.MyControls["nVerhOtch"] as RowEdit).FieldCaption;
                var lbl42 = (FireEditor.RECI.MyControls["nTorfOtch"] as RowEdit).FieldCaption;
                var lbl43 = (FireEditor.RECI.MyControls["nBigOtch"] as RowEdit).FieldCaption;
                var lbl44 = (FireEditor.RECI.MyControls["nKolSrVs"] as RowEdit).FieldCaption;
                var lbl45 = (FireEditor.RECI.MyControls["nVerhSr"] as RowEdit).FieldCaption;
                var lbl46 = (FireEditor.RECI.MyControls["nTorfSr"] as RowEdit).FieldCaption;
                var lbl47 = (FireEditor.RECI.MyControls["nBigSr"] as RowEdit).FieldCaption;
                var lbl48 = (FireEditor.RECI.MyControls["nPlOtchVs"] as RowEdit).FieldCaption;
                var lbl49 = (FireEditor.RECI.MyControls["nVerhPlOtch"] as RowEdit).FieldCaption;
                var lbl50 = (FireEditor.RECI.MyControls["nTorfPlOtch"] as RowEdit).FieldCaption;
                var lbl51 = (FireEditor.RECI.MyControls["nBigPlOtch"] as RowEdit).FieldCaption;
                var lbl52 = (FireEditor.RECI.MyControls["nPlSrVs"] as RowEdit).FieldCaption;
                var lbl53 = (FireEditor.RECI.MyControls["nVerhPlSr"] as RowEdit).FieldCaption;
                var lbl54 = (FireEditor.RECI.MyControls["nTorfPlSr"] as RowEdit).FieldCaption;
                var lbl55 = (FireEditor.RECI.MyControls["nBigPlSr"] as RowEdit).FieldCaption;
                var lbl56 = (FireEditor.RECI.MyControls["nPlOtch"] as RowEdit).FieldCaption;
                var lbl57 = (FireEditor.RECI.MyControls["nPokrOtch"] as RowEdit).FieldCaption;

                (FireEditor.RECI.MyControls["nPlSr"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPokrSr"] as RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                // Every checked caption returns to the system Control colour before any failing
                // check repaints it. Without this reset, a caption would stay pink after its value
                // was corrected, so the reset must come before the UslPart1 calls.
                lbl57.BackColor = lbl56.BackColor = lbl55.BackColor = lbl54.BackColor = lbl53.BackColor = lbl52.BackColor =
                    lbl51.BackColor = lbl50.BackColor = lbl49.BackColor = lbl48.BackColor = lbl47.BackColor = lbl46.BackColor =
                    lbl45.BackColor = lbl44.BackColor = lbl43.BackColor = lbl42.BackColor = lbl41.BackColor = lbl40.BackColor = Color.FromName("Control");

                // newColorN is Control when check N passes and LightPink when it fails. UslPart1
                // is called only for failing checks, so the colour it receives is always
                // LightPink.
                var newColor1 = b1 ? Color.FromName("Control") : Color.LightPink;
                var newColor2 = b2 ? Color.FromName("Control") : Color.LightPink;
                var newColor3 = b3 ? Color.FromName("Control") : Color.LightPink;
                var newColor4 = b4 ? Color.FromName("Control") : Color.LightPink;
                var newColor5 = b5 ? Color.FromName("Control") : Color.LightPink;
                var newColor6 = b6 ? Color.FromName("Control") : Color.LightPink;
                var newColor7 = b7 ? Color.FromName("Control") : Color.LightPink;
                var newColor8 = b8 ? Color.FromName("Control") : Color.LightPink;
                var newColor9 = b9 ? Color.FromName("Control") : Color.LightPink;
                var newColor10 = b10 ? Color.FromName("Control") : Color.LightPink;
                var newColor11 = b11 ? Color.FromName("Control") : Color.LightPink;
                var newColor12 = b12 ? Color.FromName("Control") : Color.LightPink;
                var newColor13 = b13 ? Color.FromName("Control") : Color.LightPink;
                var newColor14 = b14 ? Color.FromName("Control") : Color.LightPink;
                var newColor15 = b15 ? Color.FromName("Control") : Color.LightPink;
                var newColor16 = b16 ? Color.FromName("Control") : Color.LightPink;
                var newColor17 = b17 ? Color.FromName("Control") : Color.LightPink;

                // Holds each check's message in turn. The exact text is what Contains, Add and
                // Remove match on bw, so a message must be identical wherever it is added and
                // removed.
                var msgSt = "";

                // Only failing checks repaint. A passing check leaves its captions at the reset
                // colour unless another failing check that shares a caption paints it.
                if (!b1) UslPart1(1, newColor1);
                if (!b2) UslPart1(2, newColor2);

                if (!b3) UslPart1(3, newColor3);
                if (!b4) UslPart1(4, newColor4);

                if (!b5) UslPart1(5, newColor5);
                if (!b6) UslPart1(6, newColor6);

                if (!b7) UslPart1(7, newColor7);
                if (!b8) UslPart1(8, newColor8);

                if (!b9) UslPart1(9, newColor9);
                if (!b10) UslPart1(10, newColor10);

                if (!b11) UslPart1(11, newColor11);
                if (!b12) UslPart1(12, newColor12);

                if (!b13) UslPart1(13, newColor13);
                if (!b14) UslPart1(14, newColor14);

                if (!b15) UslPart1(15, newColor15);
                if (!b16) UslPart1(16, newColor16);

                if (!b17) UslPart1(17, newColor17);

                // Each block below keeps bw in step with one check. On failure the message is
                // added only if it is not already present, so repeated edits do not duplicate it;
                // on success it is removed. When a check fails and its message is already present,
                // the else branch runs but changes nothing, because the flag is false.
                // Errors_Change is called after every block.
                msgSt = "гр.5.1 в отч. году >= гр.5.3 + гр.5.5 (в отч. году)";
                if (!b1 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b1) bw.Remove(msgSt);
                }
                Errors_Change();

                msgSt = "гр.5.1 ср. за 5 лет >= гр.5.3 + гр.5.5 (ср. за 5 лет)";
                if (!b2 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b2) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "гр.5.2 в отч. году >= гр.5.4 + гр.5.6 (в отч. году)";
                if (!b3 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b3) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "гр.5.2 ср. за 5 лет >= гр.5.4 + гр.5.6 (ср. за 5 лет)";
                if (!b4 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b4) bw.Remove(msgSt);
                }
                Errors_Change();


                // b5 and b6 use the same add-or-remove pattern with their own message text.
                msgSt = "гр.3.1 в отч. году >= гр.3.2 в отч. году";
                if (!b5 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b5) bw.Remove(msgSt);
                }
                Errors_Change();

                msgSt = "гр.3.1 ср. за 5 лет >= гр.3.2 ср. за 5 лет";
                if (!b6 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b6) bw.Remove(msgSt);
                }
                Errors_Change();


                // b7 to b12, the pair checks, follow the same pattern, three per column group.
                msgSt = "в отч. году: если гр.5.1 <> 0, то гр.5.2 <> 0  и наоборот";
                if (!b7 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b7) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "в отч. году: если гр.5.3 <> 0, то гр.5.4 <> 0  и наоборот";
                if (!b8 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b8) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "в отч. году: если гр.5.5 <> 0, то гр.5.6 <> 0  и наоборот";
                if (!b9 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b9) bw.Remove(msgSt);
                }
                Errors_Change();

                msgSt = "ср. за 5 лет: если гр.5.1 <> 0, то гр.5.2 <> 0  и наоборот";
                if (!b10 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b10) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "ср. за 5 лет: если гр.5.3 <> 0, то гр.5.4 <> 0  и наоборот";
                if (!b11 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b11) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "ср. за 5 лет: если гр.5.5 <> 0, то гр.5.6 <> 0  и наоборот";
                if (!b12 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b12) bw.Remove(msgSt);
                }
                Errors_Change();

                // b13 to b17, the nBig checks, close the sequence with the same pattern.
                msgSt = "Количество крупных пожаров не может превышать общее количество пожаров.";
                if (!b13 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b13) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "ср. за 5 лет: среднее количество крупных не может превышать общее среднее количество.";
                if (!b14 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b14) bw.Remove(msgSt);
                }
                Errors_Change();


                msgSt = "Площадь крупных пожаров не может превышать общую.";
                if (!b15 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b15) bw.Remove(msgSt);
                }
                Errors_Change();

                msgSt = "При наличии крупных пожаров должна быть площадь и наоборот.";
                if (!b16 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b16) bw.Remove(msgSt);
                }
                Errors_Change();

                msgSt = "ср. за 5 лет: При наличии крупных пожаров должна быть площадь и наоборот.";
                if (!b17 && !bw.Contains(msgSt))
                {
                    bw.Add(msgSt);
                }
                else
                {
                    if (b17) bw.Remove(msgSt);
                }
                Errors_Change();

                // SaveBtn is enabled only when bw has no entries after all seventeen updates, so
                // any entry left in bw keeps it disabled.
                SaveBtn.Enabled = bw.Count == 0;
                // One more call after SaveBtn changes, following the per-check calls above.
                Errors_Change();



            }







        }

        /// <summary>
        /// Disposes components only when disposing is true and components is not null. base.Dispose
        /// runs in every case, so the base form's cleanup is never skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region "Windows Form Designer generated code"
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
