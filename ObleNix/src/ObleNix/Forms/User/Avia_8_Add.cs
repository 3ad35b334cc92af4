/*
 * Edits one row of a fire-figure report in which most figures come as an all-area value paired
 * with an ACC value, and checks them both while the user types and when the user saves.
 * Construction runs the load handler, which colours the key captions and hooks 58 figure fields to
 * Avia_8_LogControlPart1; on a value change that handler re-evaluates every pair rule, repaints
 * failing captions through UslPart1 and adds or removes messages in the shared list bw. OnSave
 * runs Avia_8_Log2's group-balance test, looks up the matching avia_4 row through CheckInput,
 * compares group totals with it and hands all field values to SaveAndClose. The fields Proverka
 * and saveErrorscount carry state from a save attempt to later live checks and decide when a value
 * change may re-enable the save button.
 */
using Common;
using Common.Forms;
using DataBaseSQLite;
using Interfaces;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// FireEditor, bw, Errors_Change, SaveBtn, VDB, SaveAndClose and IsArrayOfNumbersOk are used
    /// throughout but not declared in this class. Every control lookup goes through
    /// FireEditor.RECI.MyControls by field name with an `as` cast, so a name not present in that
    /// collection yields null and the next member access throws NullReferenceException.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_8_Add : SellaBex_Add
    {
        /// <summary>
        /// Number of bw entries recorded when the last save attempt stopped with errors, or 0 after
        /// a save attempt passed its cross-checks. Avia_8_LogControlPart1 subtracts it from
        /// bw.Count when it sets SaveBtn, so the entries counted at that save do not by themselves
        /// keep the button disabled. It starts at 0, so each live update before the first save
        /// enables the button only while bw is empty.
        /// </summary>
        private int saveErrorscount;
        /// <summary>
        /// Gate for the live checks' SaveBtn update: while it is true, Avia_8_LogControlPart1
        /// leaves the button as it is. It starts false, so live checks control the button from the
        /// first edit. Avia_8_Log2 sets it true, and OnSave sets it back to false on both the save
        /// path and the no-data path; when the balance check fails it stays true.
        /// </summary>
        private bool Proverka;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Passes the parent avia_8 form, cast to SimpleForm, and the edit state straight to the
        /// base editor. The load handler called in the body reads FireEditor.RECI, so it can only
        /// run after the base constructor has built the editor and its controls.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_8_Add(Avia_8 avia_8, CommonEnums.RowEditorState EditState)
            : base((SimpleForm)avia_8, EditState)
        {
            // The handler is called directly, with no sender event, so caption colours and the
            // value-change subscriptions are set up once the base editor is built.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        /// <summary>
        /// Load-time setup for the editor. sender and e are never read, which is why the
        /// constructor can pass null. It makes every value nullable, resets the caption text
        /// colours, marks the key captions and subscribes each of the 58 watched figure fields to
        /// Avia_8_LogControlPart1. The subscriptions use +=, so each further run of this method
        /// would add another handler to every field, and each change would then run the checks more
        /// than once.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is made nullable, so an empty field reaches the checks as null.
            // Convert.ToInt32 and Convert.ToDecimal turn null into 0.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            // Captions are first reset to the form's colour. Only the four key fields (year,
            // pri_kpri, ter, alo) are then marked blue.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["alo"] as RowEdit).FieldCaption.ForeColor = Color.Blue;

            #region FireEditor.RECI.MyControls[""].OnValueChanged
            (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrAllAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrProizvAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nSpAllAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nSpProizvAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPpkVsAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPpkTrAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nOhrVsAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nOhrTrAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrivlTrAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPrivlVsAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nGruzVsAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nGruzTrAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;

            (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nPlThirdAss"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab1"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab3"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab7"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab12"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab30"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            (FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).OnValueChanged += Avia_8_LogControlPart1;
            #endregion
        }

        #region Проверка наличия строки в бд и общие методы
        /// <summary>
        /// Reads this unit's fire figures from the avia_4 report for the same pri_kpri, ter, alo
        /// and year. The column order is fixed because OnSave reads the results by position: 0 =
        /// nPotushKol, 1 = nPotushKolAss, 2 = nPotushPl, 3 = nPotushPlAss.
        /// </summary>
        private MyDataTable CheckInput(string pri_kpri, string ter, string alo, int year)
        {
            // The text keys are quoted through EscapeSql. The year is an int, so it is
            // concatenated as a plain number.
            return VDB.SQLExec(@"select nPotushKol, nPotushKolAss, nPotushPl, nPotushPlAss
from avia_4
where pri_kpri = '" + EscapeSql(pri_kpri) + @"' and ter = '" + EscapeSql(ter) + @"' and alo = '" + EscapeSql(alo) + @"' and nYear =" + year + @" ");
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal, e.g. O'Neil
        /// becomes O''Neil. A null value becomes an empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // The null guard runs first because Replace cannot be called on null. Replace acts on
            // every occurrence, so a value holding two quotes gets both doubled.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Save runs in this order: the balance check (Avia_8_Log2), then the avia_4 lookup, then
        /// either the cross-check and save or the "no data in 4-avia" message. Nothing is saved
        /// unless Avia_8_Log2 returns true.
        /// </summary>
        protected override void OnSave()
        {
            // When Avia_8_Log2 returns false, OnSave ends at once: there is no avia_4 lookup and
            // no save, and any balance message it listed stays in bw. Proverka is left true in
            // that case, so field edits do not re-enable SaveBtn until a later save attempt sets
            // it back.
            if (Avia_8_Log2())
            {
                // One slot per cross-check against avia_4. A slot left null means that rule
                // passed.
                string[] arr = new string[10];

                // The error list is cleared on every save attempt. Messages from the live field
                // checks are rebuilt straight away, so they also block the save.
                bw.Clear();
                // The handler is called directly with this and EventArgs.Empty. It rebuilds the
                // field messages only if at least one watched field reports HasChanged; otherwise
                // bw stays empty at this point. Proverka is true here (Avia_8_Log2 set it), so
                // this call updates captions and bw but leaves SaveBtn alone.
                Avia_8_LogControlPart1(this, EventArgs.Empty);
                // Refreshes the error display after the rebuild and before any avia_4 message is
                // added.
                Errors_Change();

                #region Логический контроль
                // True selects the branch that runs the cross-checks and saves. False leads to the
                // no-data message at the end of the method.
                bool IsNew = false;
                // Stays false when avia_4 returned rows. That false value is what allows the
                // cross-checks to run further down.
                bool AllZero = false;

                #region Проверяем, есть ли данные в строке
                // The lookup runs before the key fields are tested for null. A null key becomes an
                // empty string, and a null year becomes 0.
                MyDataTable dt = CheckInput(Convert.ToString((FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue()),
                    Convert.ToString((FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue()),
                    Convert.ToString((FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue()),
                    Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue()));

                // If any key field is empty, the save path is taken without the avia_4 lookup
                // deciding it.
                if ((FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue() == null
                    || (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null
                    || (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue() == null
                    || (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null)
                {
                    // If the lookup with the empty key returns no rows, the all-zero test below
                    // still runs but the cross-checks are skipped. Such a row then has to pass
                    // only the balance and live rules before it is saved.
                    IsNew = true;
                }
                else
                {
                    // Matching avia_4 rows allow the save path and enable the cross-checks further
                    // down.
                    if (dt != null && dt.Count() != 0)
                        IsNew = true;
                }
                #endregion

                #region Проверяем, что все вводимые данные равны нулю
                // With no avia_4 data, a row is still accepted if every entered figure is zero or
                // empty.
                if (dt == null || dt.Count() == 0)
                {
                    // Starts true and is cleared by the first positive figure the loop finds.
                    AllZero = true;
                    // The keys only label the values. The loop reads de.Value alone, so the
                    // Hashtable's unordered enumeration cannot change the result. The table is
                    // built with collection-initializer Add calls, so listing a key twice throws
                    // ArgumentException. nPps and nDps are included here even though the live
                    // checks do not watch them. If a control returns a decimal, Convert.ToInt32
                    // rounds it to the nearest integer with ties to even, so 0.4 and 0.5 both
                    // count as zero and 1.5 counts as data.
                    foreach (DictionaryEntry de in new Hashtable
            {
				{"nPps", (FireEditor.RECI.MyControls["nPps"] as RowEdit).GetValue()},
				{"nDps", (FireEditor.RECI.MyControls["nDps"] as RowEdit).GetValue()},
				{"nPrAll", (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).GetValue()},
                {"nPrAllAss", (FireEditor.RECI.MyControls["nPrAllAss"] as RowEdit).GetValue()},
                {"nPrProizv", (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).GetValue()},
                {"nPrProizvAss", (FireEditor.RECI.MyControls["nPrProizvAss"] as RowEdit).GetValue()},
                {"nSpAll", (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).GetValue()},
                {"nSpAllAss", (FireEditor.RECI.MyControls["nSpAllAss"] as RowEdit).GetValue()},
                {"nSpProizv", (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).GetValue()},
                {"nSpProizvAss", (FireEditor.RECI.MyControls["nSpProizvAss"] as RowEdit).GetValue()},
                {"nPpkVs", (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).GetValue()},
                {"nPpkVsAss", (FireEditor.RECI.MyControls["nPpkVsAss"] as RowEdit).GetValue()},
                {"nPpkTr", (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).GetValue()},
                {"nPpkTrAss", (FireEditor.RECI.MyControls["nPpkTrAss"] as RowEdit).GetValue()},
                {"nOhrVs", (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).GetValue()},
                {"nOhrVsAss", (FireEditor.RECI.MyControls["nOhrVsAss"] as RowEdit).GetValue()},
                {"nOhrTr", (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).GetValue()},
                {"nOhrTrAss", (FireEditor.RECI.MyControls["nOhrTrAss"] as RowEdit).GetValue()},
                {"nPrivlTr", (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).GetValue()},
                {"nPrivlTrAss", (FireEditor.RECI.MyControls["nPrivlTrAss"] as RowEdit).GetValue()},
                {"nPrivlVs", (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).GetValue()},
                {"nPrivlVsAss", (FireEditor.RECI.MyControls["nPrivlVsAss"] as RowEdit).GetValue()},
                {"nGruzVs", (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).GetValue()},
                {"nGruzVsAss", (FireEditor.RECI.MyControls["nGruzVsAss"] as RowEdit).GetValue()},
                {"nGruzTr", (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).GetValue()},
                {"nGruzTrAss", (FireEditor.RECI.MyControls["nGruzTrAss"] as RowEdit).GetValue()},
                {"nMvysTo1", (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).GetValue()},
                {"nMvysTo1Ass", (FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).GetValue()},
                {"nNaspTo1", (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).GetValue()},
                {"nNaspTo1Ass", (FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).GetValue()},
                {"nMvysFrom1", (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).GetValue()},
                {"nMvysFrom1Ass", (FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).GetValue()},
                {"nNaspFrom1", (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).GetValue()},
                {"nNaspFrom1Ass", (FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).GetValue()},
                {"nMvysFrom5", (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).GetValue()},
                {"nMvysFrom5Ass", (FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).GetValue()},
                {"nNaspFrom5", (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).GetValue()},
                {"nNaspFrom5Ass", (FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).GetValue()},
                {"nKolThis", (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue()},
                {"nKolThisAss", (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue()},              
                {"nPlThis", (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue()},
                {"nPlThisAss", (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue()},
                {"nKolNext", (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue()},
                {"nKolNextAss", (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue()},
                {"nPlNext", (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue()},
                {"nPlNextAss", (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue()},
                {"nKolThird", (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).GetValue()},
                {"nKolThirdAss", (FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).GetValue()},
                {"nPlThird", (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).GetValue()},
                {"nPlThirdAss", (FireEditor.RECI.MyControls["nPlThirdAss"] as RowEdit).GetValue()},
                {"nRab1", (FireEditor.RECI.MyControls["nRab1"] as RowEdit).GetValue()},
                {"nRab1Ass", (FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).GetValue()},
                {"nRab3", (FireEditor.RECI.MyControls["nRab3"] as RowEdit).GetValue()},
                {"nRab3Ass", (FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).GetValue()},
                {"nRab7", (FireEditor.RECI.MyControls["nRab7"] as RowEdit).GetValue()},
                {"nRab7Ass", (FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).GetValue()},
                {"nRab12", (FireEditor.RECI.MyControls["nRab12"] as RowEdit).GetValue()},
                {"nRab12Ass", (FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).GetValue()},
                {"nRab30", (FireEditor.RECI.MyControls["nRab30"] as RowEdit).GetValue()},
                {"nRab30Ass", (FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).GetValue()}
            })
                    {
                        // Only values above zero count as data. Null and empty become 0 here, so
                        // an empty form counts as all zero. A non-numeric value would throw from
                        // Convert.ToInt32.
                        if (Convert.ToInt32(de.Value) > 0)
                            AllZero = false;
                    }

                    // An all-zero row needs no avia_4 counterpart, so it goes to the save path.
                    if (AllZero == true)
                        IsNew = true;
                }
                #endregion

                // Reached when a key is empty, when avia_4 has rows, or when the row is all zero.
                // Any other case falls through to the "no data" message at the end.
                if (IsNew == true)
                {
                    #region Ищем значения сумм
                    // Each total adds the group's columns for all forest area. Example: nMvysTo1 =
                    // 2, nMvysFrom1 = 3, nMvysFrom5 = 5 gives 10.
                    int totalSumma1 = Convert.ToInt32((FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).GetValue());
                    // The same sum for the ACC columns, which are compared with the ACC counts in
                    // avia_4.
                    int totalSumma1_ACC = Convert.ToInt32((FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).GetValue());
                    // Same three-column pattern for the nNasp group. It is compared with the same
                    // avia_4 count as totalSumma1, so that one figure limits each group
                    // separately, not their combined sum. Example: 1 + 0 + 4 = 5.
                    int totalSumma2 = Convert.ToInt32((FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).GetValue());
                    // ACC part of the nNasp group. A null field adds 0, as it does in the other
                    // totals.
                    int totalSumma2_ACC = Convert.ToInt32((FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).GetValue());
                    // Count group from nKolThis, nKolNext and nKolThird. It is also limited by the
                    // avia_4 count figure.
                    int totalSumma3 = Convert.ToInt32((FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nKolThird"] as RowEdit).GetValue());
                    // ACC counts of the same three columns, limited by the ACC count in avia_4.
                    int totalSumma3_ACC = Convert.ToInt32((FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).GetValue());
                    // Area totals use decimal, because nPlThis/nPlNext/nPlThird can hold fractions
                    // and are compared with the area columns of avia_4.
                    decimal totalSumma4 = Convert.ToDecimal((FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue())
                        + Convert.ToDecimal((FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue())
                        + Convert.ToDecimal((FireEditor.RECI.MyControls["nPlThird"] as RowEdit).GetValue());
                    // Convert.ToDecimal turns a null area into 0m, so an empty ACC area field adds
                    // nothing. Example: 1.5 + 0 + 2.25 = 3.75.
                    decimal totalSumma4_ACC = Convert.ToDecimal((FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue())
                        + Convert.ToDecimal((FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue())
                        + Convert.ToDecimal((FireEditor.RECI.MyControls["nPlThirdAss"] as RowEdit).GetValue());
                    // Five columns are summed here, nRab1 through nRab30. The message texts below
                    // name only four column numbers.
                    int totalSumma5 = Convert.ToInt32((FireEditor.RECI.MyControls["nRab1"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab3"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab7"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab12"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab30"] as RowEdit).GetValue());
                    // ACC sum of the five nRab…Ass columns, compared with the ACC count from
                    // avia_4.
                    int totalSumma5_ACC = Convert.ToInt32((FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).GetValue())
                        + Convert.ToInt32((FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).GetValue());
                    #endregion

                    // The cross-checks need an avia_4 row, and an all-zero row skips them. Only
                    // the first returned row is read.
                    if (AllZero == false && dt != null && dt.Count() != 0)
                    {
                        // Each group total must not exceed the matching avia_4 figure. Counts go
                        // against column 0 (or 1 for ACC), areas against column 2 (or 3 for ACC).
                        // Example: 10 > 8 sets arr[0].
                        if (totalSumma1 > Convert.ToInt32(dt.GC(0, 0)))
                            arr[0] = "гр.11.1 + гр.12.1 + гр.13.1 <= 4-авиа: гр.5";
                        // Only a strictly larger total fails. Example: an ACC sum of 4 against an
                        // ACC avia_4 figure of 4 passes.
                        if (totalSumma1_ACC > Convert.ToInt32(dt.GC(0, 1)))
                            arr[1] = "АСС: гр.11.1 + гр.12.1 + гр.13.1 <= 4-авиа АСС: гр.5";
                        // Uses the same avia_4 value as arr[0], so the nMvys and nNasp totals can
                        // each reach that value on their own.
                        if (totalSumma2 > Convert.ToInt32(dt.GC(0, 0)))
                            arr[2] = "гр.11.2 + гр.12.2 + гр.13.2 <= 4-авиа: гр.5";
                        if (totalSumma2_ACC > Convert.ToInt32(dt.GC(0, 1)))
                            arr[3] = "АСС: гр.11.2 + гр.12.2 + гр.13.2 <= 4-авиа АСС: гр.5";
                        // Count total from the nKol columns, written to slot 4.
                        if (totalSumma3 > Convert.ToInt32(dt.GC(0, 0)))
                            arr[4] = "гр.14 + гр.16 + гр.18 <= 4-авиа: гр.5";
                        if (totalSumma3_ACC > Convert.ToInt32(dt.GC(0, 1)))
                            arr[5] = "АСС: гр.14 + гр.16 + гр.18 <= 4-авиа АСС: гр.5";
                        // Area totals are compared as decimals. So 12.5 against 12.4 fails and
                        // sets arr[6], while Convert.ToInt32 would have turned both into 12.
                        if (totalSumma4 > Convert.ToDecimal(dt.GC(0, 2)))
                            arr[6] = "гр.15 + гр.17 + гр.19 <= 4-авиа: гр.6";
                        if (totalSumma4_ACC > Convert.ToDecimal(dt.GC(0, 3)))
                            arr[7] = "АСС: гр.15 + гр.17 + гр.19 <= 4-авиа АСС: гр.6";
                        // Example: nRab1 = 1, nRab3 = 2, nRab7 = 0, nRab12 = 3 and nRab30 = 4 give
                        // 10. Against an avia_4 count of 9, this sets arr[8].
                        if (totalSumma5 > Convert.ToInt32(dt.GC(0, 0)))
                            arr[8] = "гр.20 + гр.21 + гр.22 + гр.23 <= 4-авиа: гр.5";
                        // Last of the ten slots. Each rule writes only its own index, so no slot
                        // overwrites another.
                        if (totalSumma5_ACC > Convert.ToInt32(dt.GC(0, 1)))
                            arr[9] = "АСС: гр.20 + гр.21 + гр.22 + гр.23 <= 4-авиа АСС: гр.5";
                    }

                    #region Заполняем массив ошибок
                    // Only non-empty messages are added, and each one only once. Errors_Change
                    // refreshes the error display after every step.
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // The single & evaluates both operands, so Contains is also called for
                        // null slots, but the condition is still false for them. A message already
                        // in the list is not added a second time.
                        if (!string.IsNullOrEmpty(arr[i]) & !bw.Contains(arr[i]))
                            bw.Add(arr[i]);

                        // The refresh runs on each of the ten passes, empty slots included.
                        Errors_Change();
                    }

                    // Any error blocks the save. The count is kept in saveErrorscount so the live
                    // checks can subtract these errors when deciding whether the save button is
                    // enabled; from here on they update the button again.
                    Proverka = false;
                    // bw now holds the live field messages rebuilt above plus any cross-check
                    // messages. Any single entry stops the save.
                    if (bw.Count != 0)
                    {
                        // Example: two field messages and one cross-check message give
                        // saveErrorscount = 3. After the user corrects one field, a live check
                        // computes 2 - 3 = -1 <= 0 and enables SaveBtn, while the cross-check
                        // message is still listed.
                        saveErrorscount = bw.Count;
                        // The form stays open with the messages listed, and SaveAndClose is not
                        // reached.
                        return;
                    }

                    // With no errors the stored count goes back to zero, so the live checks no
                    // longer subtract anything.
                    saveErrorscount = 0;
                    #endregion

                    // Collects the values for SaveAndClose, one entry per field name.
                    Hashtable htSave = new Hashtable();

                    #region Заполняем Hashtable логическими значениями для сохранения
                    // A row without an id gets a new GUID. An existing id is kept, so the row is
                    // updated rather than added again.
                    if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))//если id значения в FireEditor.RECI.MyVals пустое, то:
                        htSave["id"] = cGuid.Guid();
                    else
                        htSave["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();

                    // The hashtable keys match the field names, and values are saved as the
                    // controls return them, nulls included.
                    htSave["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();

                    // The keys are stored exactly as their controls return them. On the path taken
                    // because a key was empty, that key goes into the table as null.
                    htSave["pri_kpri"] = (FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue();
                    htSave["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                    htSave["alo"] = (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();

                    // nPps and nDps take part only in the all-zero test above. No live rule or
                    // cross-check reads them, but they are saved with the rest.
                    htSave["nPps"] = (FireEditor.RECI.MyControls["nPps"] as RowEdit).GetValue();
                    htSave["nDps"] = (FireEditor.RECI.MyControls["nDps"] as RowEdit).GetValue();
                    // From here each all-area value is stored next to its Ass counterpart, and
                    // every key repeats the name used to look up its control.
                    htSave["nPrAll"] = (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).GetValue();
                    htSave["nPrAllAss"] = (FireEditor.RECI.MyControls["nPrAllAss"] as RowEdit).GetValue();
                    htSave["nPrProizv"] = (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).GetValue();
                    htSave["nPrProizvAss"] = (FireEditor.RECI.MyControls["nPrProizvAss"] as RowEdit).GetValue();
                    htSave["nSpAll"] = (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).GetValue();
                    htSave["nSpAllAss"] = (FireEditor.RECI.MyControls["nSpAllAss"] as RowEdit).GetValue();
                    htSave["nSpProizv"] = (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).GetValue();
                    htSave["nSpProizvAss"] = (FireEditor.RECI.MyControls["nSpProizvAss"] as RowEdit).GetValue();
                    // nPpk pairs, the fields behind the гр.7.1 and гр.7.2 messages of the live
                    // checks.
                    htSave["nPpkVs"] = (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).GetValue();
                    htSave["nPpkVsAss"] = (FireEditor.RECI.MyControls["nPpkVsAss"] as RowEdit).GetValue();
                    htSave["nPpkTr"] = (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).GetValue();
                    htSave["nPpkTrAss"] = (FireEditor.RECI.MyControls["nPpkTrAss"] as RowEdit).GetValue();
                    htSave["nOhrVs"] = (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).GetValue();
                    htSave["nOhrVsAss"] = (FireEditor.RECI.MyControls["nOhrVsAss"] as RowEdit).GetValue();
                    htSave["nOhrTr"] = (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).GetValue();
                    htSave["nOhrTrAss"] = (FireEditor.RECI.MyControls["nOhrTrAss"] as RowEdit).GetValue();
                    // nPrivlTr comes before nPrivlVs here, the same order the live checks use,
                    // where nPrivlTr carries the гр.9.2 message.
                    htSave["nPrivlTr"] = (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).GetValue();
                    htSave["nPrivlTrAss"] = (FireEditor.RECI.MyControls["nPrivlTrAss"] as RowEdit).GetValue();
                    htSave["nPrivlVs"] = (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).GetValue();
                    htSave["nPrivlVsAss"] = (FireEditor.RECI.MyControls["nPrivlVsAss"] as RowEdit).GetValue();
                    // nGruz pairs, reported by the live checks as гр.10.1 and гр.10.2.
                    htSave["nGruzVs"] = (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).GetValue();
                    htSave["nGruzVsAss"] = (FireEditor.RECI.MyControls["nGruzVsAss"] as RowEdit).GetValue();
                    htSave["nGruzTr"] = (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).GetValue();
                    htSave["nGruzTrAss"] = (FireEditor.RECI.MyControls["nGruzTrAss"] as RowEdit).GetValue();

                    // First of the nMvys/nNasp fields. Together with the From1 and From5 lines
                    // below, they feed the group totals compared with avia_4.
                    htSave["nMvysTo1"] = (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).GetValue();
                    htSave["nMvysTo1Ass"] = (FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).GetValue();
                    htSave["nNaspTo1"] = (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).GetValue();
                    htSave["nNaspTo1Ass"] = (FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).GetValue();

                    htSave["nMvysFrom1"] = (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).GetValue();
                    htSave["nMvysFrom1Ass"] = (FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).GetValue();
                    htSave["nNaspFrom1"] = (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).GetValue();
                    htSave["nNaspFrom1Ass"] = (FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).GetValue();
                    htSave["nMvysFrom5"] = (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).GetValue();
                    htSave["nMvysFrom5Ass"] = (FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).GetValue();
                    htSave["nNaspFrom5"] = (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).GetValue();
                    htSave["nNaspFrom5Ass"] = (FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).GetValue();
                    // Above, nKol values are summed with Convert.ToInt32 and nPl values with
                    // Convert.ToDecimal, but here both are stored exactly as returned.
                    htSave["nKolThis"] = (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue();
                    htSave["nKolThisAss"] = (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue();
                    htSave["nPlThis"] = (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue();
                    htSave["nPlThisAss"] = (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue();
                    htSave["nKolNext"] = (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue();
                    htSave["nKolNextAss"] = (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue();
                    htSave["nPlNext"] = (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue();
                    htSave["nPlNextAss"] = (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue();
                    htSave["nKolThird"] = (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).GetValue();
                    htSave["nKolThirdAss"] = (FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).GetValue();
                    htSave["nPlThird"] = (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).GetValue();
                    htSave["nPlThirdAss"] = (FireEditor.RECI.MyControls["nPlThirdAss"] as RowEdit).GetValue();

                    // The five nRab columns of totalSumma5 and their Ass partners, the last
                    // entries in the table.
                    htSave["nRab1"] = (FireEditor.RECI.MyControls["nRab1"] as RowEdit).GetValue();
                    htSave["nRab1Ass"] = (FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).GetValue();
                    htSave["nRab3"] = (FireEditor.RECI.MyControls["nRab3"] as RowEdit).GetValue();
                    htSave["nRab3Ass"] = (FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).GetValue();
                    htSave["nRab7"] = (FireEditor.RECI.MyControls["nRab7"] as RowEdit).GetValue();
                    htSave["nRab7Ass"] = (FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).GetValue();
                    htSave["nRab12"] = (FireEditor.RECI.MyControls["nRab12"] as RowEdit).GetValue();
                    htSave["nRab12Ass"] = (FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).GetValue();
                    htSave["nRab30"] = (FireEditor.RECI.MyControls["nRab30"] as RowEdit).GetValue();
                    // A field with no line here is not passed to SaveAndClose.
                    htSave["nRab30Ass"] = (FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).GetValue();
                    #endregion

                    #region Проводим сохранение и закрываем форму
                    // The method returns straight after saving, so the "no data" message below is
                    // only reached when the save path was not taken.
                    SaveAndClose(htSave);
                    #endregion
                    return;
                }
                #endregion

                // Reached only when avia_4 has no row for these keys and at least one figure is
                // above zero. The message names the three keys by their displayed text.
                string[] noDataArr = new string[]
                {
                        "В форме 4-авиа нет данных для: ",

                        "- код лесофондодержателя: " + (FireEditor.RECI.MyControls["pri_kpri"] as RowEditComboBox).GetDisplayedValue() + ";",
                        "- субъект РФ: " + (FireEditor.RECI.MyControls["ter"] as RowEditComboBox).GetDisplayedValue() + ";",
                        "- авиаотделение: " + (FireEditor.RECI.MyControls["alo"] as RowEditComboBox).GetDisplayedValue() + ";",
                };

                #region Заполняем массив ошибок
                // Entries are trimmed before the duplicate test, so the same text is not added
                // twice across repeated save attempts.
                for (int i = 0; i < noDataArr.Length; i++)
                {
                    // Trim removes the trailing space of the heading line before both the lookup
                    // and the Add, so the text is stored without it.
                    if (!bw.Contains(noDataArr[i].Trim()))
                        bw.Add(noDataArr[i].Trim());

                    // Each entry triggers its own display refresh.
                    Errors_Change();
                }

                // The stored count includes these messages, so the live checks, which update the
                // save button again from here on, do not count them as field errors.
                saveErrorscount = bw.Count;
                // From here on, field edits update SaveBtn again. Example: the four no-data
                // entries give saveErrorscount = 4 when bw holds nothing else. A new field error
                // makes 5 - 4 = 1 and disables the button. Correcting it gives 4 - 4 = 0, which
                // enables the button while the no-data entries are still listed.
                Proverka = false;
                #endregion
            }
        }

        #endregion
        #region Логические контроли

        /// <summary>
        /// Balance check between the column groups, for all forest area and for ACC separately. It
        /// returns true only when both balance. If the numbers cannot be read, it returns false and
        /// leaves the error list unchanged.
        /// </summary>
        private bool Avia_8_Log2()
        {
            // Proverka is set to true on entry. It controls whether Avia_8_LogControlPart1 updates
            // the save button: not while a save is checked, nor after an unbalanced save, whose
            // messages only the next save clears. OnSave sets it back once it has counted its
            // messages in saveErrorscount.
            Proverka = true;

            // Filled by IsArrayOfNumbersOk through its out parameter. Its indices follow the
            // argument order of the call below.
            decimal[] nArray;

            // Argument order sets the nArray indices listed below: 0–13 are all-area values, and
            // 14–27 are the same fields for ACC.
            if (IsArrayOfNumbersOk(out nArray,
            (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab1"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab3"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab7"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab12"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab30"] as RowEdit).GetValue(),

            (FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).GetValue(),
            (FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).GetValue()
                ) == true)
            {
                #region Ищем значения для логического контроля
                // nArray[0] = nMvysTo1
                // nArray[1] = nMvysFrom1
                // nArray[2] = nMvysFrom5
                // nArray[3] = nNaspTo1
                // nArray[4] = nNaspFrom1
                // nArray[5] = nNaspFrom5
                // nArray[6] = nKolThis
                // nArray[7] = nKolNext
                // nArray[8] = nKolThird
                // nArray[9] = nRab1
                // nArray[10] = nRab3
                // nArray[11] = nRab7
                // nArray[12] = nRab12 
                // nArray[13] = nRab30 


                // nArray[14] = nMvysTo1Ass
                // nArray[15] = nMvysFrom1Ass
                // nArray[16] = nMvysFrom5Ass
                // nArray[17] = nNaspTo1Ass
                // nArray[18] = nNaspFrom1Ass
                // nArray[19] = nNaspFrom5Ass
                // nArray[20] = nKolThisAss
                // nArray[21] = nKolNextAss
                // nArray[22] = nKolThirdAss
                // nArray[23] = nRab1Ass
                // nArray[24] = nRab3Ass
                // nArray[25] = nRab7Ass
                // nArray[26] = nRab12Ass 
                // nArray[27] = nRab30Ass 
                #endregion

                #region Контроли для чего-то

                bool er = false;

                // All four group sums must be equal. Example: 2+3+5 = 10, 4+6+0 = 10, 1+2+7 = 10,
                // and 5+5+0+0+0 = 10 passes. Any 9 fails.
                if ((nArray[0] + nArray[1] + nArray[2]) == (nArray[3] + nArray[4] + nArray[5]) &&
                    (nArray[0] + nArray[1] + nArray[2]) == (nArray[6] + nArray[7] + nArray[8]) &&
                    (nArray[0] + nArray[1] + nArray[2]) == (nArray[9] + nArray[10] + nArray[11] + nArray[12] + nArray[13]))
                    er = true;

                // The same rule for the ACC values, checked on its own so that each side gets its
                // own message.
                bool er_ACC = false;
                // Example: ACC values 1+1+1 = 3, 0+3+0 = 3, 2+0+1 = 3 and 0+0+3+0+0 = 3 pass. If
                // any group gives 4 instead, er_ACC stays false.
                if ((nArray[14] + nArray[15] + nArray[16]) == (nArray[17] + nArray[18] + nArray[19]) &&
                    (nArray[14] + nArray[15] + nArray[16]) == (nArray[20] + nArray[21] + nArray[22]) &&
                    (nArray[14] + nArray[15] + nArray[16]) == (nArray[23] + nArray[24] + nArray[25] + nArray[26] + nArray[27]))
                    er_ACC = true;

                // A failed rule adds its message once, and a passed rule removes it. Repeated
                // calls therefore leave at most one copy.
                string tmpText = @"сумма гр.(11.1, 12.1, 13.1)= сумма гр.(11.2, 12.2, 13.2)= сумма гр.(14, 16, 18)= сумма гр.(20, 21, 22, 23, 24)";
                // When the rule fails and its text is already listed, neither branch runs and bw
                // is left unchanged.
                if (er == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (er == true)
                    bw.Remove(tmpText);

                // Refreshes the display after the all-area message and before the ACC text is
                // handled.
                Errors_Change();

                // The " ACC" suffixes make this text differ from the all-area one. Both can
                // therefore be listed at once and removed independently.
                tmpText = @"сумма гр.(11.1, 12.1, 13.1) ACC = сумма гр.(11.2, 12.2, 13.2) ACC = сумма гр.(14, 16, 18) ACC = сумма гр.(20, 21, 22, 23, 24) ACC";
                if (er_ACC == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (er_ACC == true)
                    bw.Remove(tmpText);

                // Second refresh, after the ACC message.
                Errors_Change();

                // Both sides must balance before OnSave continues.
                if (er == true && er_ACC == true)
                {
                    // Proverka was already set on entry and stays true. The live check that OnSave
                    // runs next therefore does not change SaveBtn.
                    Proverka = true;
                    // True lets OnSave clear bw and continue to the avia_4 lookup.
                    return true;
                }
                else
                    return false;
                #endregion
            }
            else
                return false;
        }

        /// <summary>
        /// Live field checks, run on each value change of a watched field. They repaint the
        /// captions and keep the error list in step with the current values.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        private void Avia_8_LogControlPart1(object sender, EventArgs e)
        {
            // Work is done only if at least one watched field reports a change.
            if ((FireEditor.RECI.MyControls["nPrAll"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrAllAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrProizvAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nSpAllAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nSpProizvAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPpkVsAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPpkTrAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nOhrVsAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nOhrTrAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrivlTrAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPrivlVsAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nGruzVsAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nGruzTrAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPlThirdAss"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab1"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab3"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab7"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab12"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab30"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).HasChanged)
            {
                // The er… flags mean the rule holds (true = passed). Every flag starts false and
                // is set true when its test succeeds.
                decimal[] nArray;

                // er: nPrProizv total >= ACC (indices 2/3), reported as гр.4.
                bool er = false;
                // er2: nPrAll total >= ACC (indices 0/1). It is the only flag set inside the
                // IsArrayOfNumbersOk branch below.
                bool er2 = false;
                // er3: nPrAll >= nPrProizv for all area (indices 0/2), painted through
                // UslPart1(30).
                bool er3 = false;

                #region Контроли для чего-то
                // erAss through erAss27 follow the pairs in argument order: erAss is nSpAll (4/5),
                // erAss2 is nSpProizv (6/7), and so on up to erAss27 for nRab30 (56/57).
                bool erAss = false;
                bool erAss2 = false;
                bool erAss3 = false;
                bool erAss4 = false;
                bool erAss5 = false;
                bool erAss6 = false;
                bool erAss7 = false;
                bool erAss8 = false;
                // erAss9: the nGruzVs pair (20/21), reported as гр.10.1.
                bool erAss9 = false;
                bool erAss10 = false;
                bool erAss11 = false;
                bool erAss12 = false;
                bool erAss13 = false;
                bool erAss14 = false;
                bool erAss15 = false;
                bool erAss16 = false;
                bool erAss17 = false;
                bool erAss18 = false;
                // erAss19: the nKolNext pair (40/41), reported as гр.16.
                bool erAss19 = false;
                bool erAss20 = false;
                bool erAss21 = false;
                bool erAss22 = false;
                bool erAss23 = false;
                bool erAss24 = false;
                bool erAss25 = false;
                bool erAss26 = false;
                bool erAss27 = false;
                // erAss28: the ACC form of er3, nPrAllAss >= nPrProizvAss (indices 1/3).
                bool erAss28 = false;
                // erAss29: nSpAll >= nSpProizv for all area (indices 4/6).
                bool erAss29 = false;
                // erAss30: the ACC form of erAss29 (indices 5/7).
                bool erAss30 = false;
                // erAss31 to erAss33: both-or-neither rules for the all-area count/area pairs of
                // This, Next and Third.
                bool erAss31 = false;
                bool erAss32 = false;
                bool erAss33 = false;
                // erAss34 to erAss36: the same three rules applied to the ACC values.
                bool erAss34 = false;
                bool erAss35 = false;
                bool erAss36 = false;
                #endregion

                // Values come in pairs: each all-area field (even index) is followed by its ACC
                // field (odd index). Example: nArray[0] = nPrAll, nArray[1] = nPrAllAss.
                if (IsArrayOfNumbersOk(out nArray,
                    (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrAllAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrProizvAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nSpAllAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nSpProizvAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPpkVsAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPpkTrAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nOhrVsAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nOhrTrAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrivlTrAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPrivlVsAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nGruzVsAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nGruzTrAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nMvysTo1Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNaspTo1Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nMvysFrom1Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNaspFrom1Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nMvysFrom5Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNaspFrom5Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nKolThirdAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPlThirdAss"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab1Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab3"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab3Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab7"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab7Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab12"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab12Ass"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab30"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nRab30Ass"] as RowEdit).GetValue()
                    ) == true)
                {
                    // Each pair test requires the all-area value to be at least the ACC value.
                    // Equal values pass, e.g. 5 >= 5.
                    if (nArray[0] >= nArray[1])
                        er2 = true;
                }

                // The same total >= ACC rule for the remaining pairs, from nPrProizv (indices 2/3)
                // through nRab30 (indices 56/57).
                if (nArray[2] >= nArray[3])
                    er = true;
                // nSpAll pair (4/5). If it fails, UslPart1(3) colours the nSpAll caption.
                if (nArray[4] >= nArray[5])
                    erAss = true;
                if (nArray[6] >= nArray[7])
                    erAss2 = true;
                // nPpkVs pair (8/9), reported as гр.7.1.
                if (nArray[8] >= nArray[9])
                    erAss3 = true;
                if (nArray[10] >= nArray[11])
                    erAss4 = true;
                if (nArray[12] >= nArray[13])
                    erAss5 = true;
                if (nArray[14] >= nArray[15])
                    erAss6 = true;
                // nPrivlTr pair (16/17). Its message is гр.9.2, and the next pair, nPrivlVs,
                // carries гр.9.1.
                if (nArray[16] >= nArray[17])
                    erAss7 = true;
                if (nArray[18] >= nArray[19])
                    erAss8 = true;
                if (nArray[20] >= nArray[21])
                    erAss9 = true;
                if (nArray[22] >= nArray[23])
                    erAss10 = true;
                if (nArray[24] >= nArray[25])
                    erAss11 = true;
                if (nArray[26] >= nArray[27])
                    erAss12 = true;
                // nMvysFrom1 pair (28/29), reported as гр.12.1.
                if (nArray[28] >= nArray[29])
                    erAss13 = true;
                if (nArray[30] >= nArray[31])
                    erAss14 = true;
                if (nArray[32] >= nArray[33])
                    erAss15 = true;
                if (nArray[34] >= nArray[35])
                    erAss16 = true;
                // nKolThis pair (36/37). Example: 3 against an ACC value of 4 fails and paints the
                // nKolThis caption.
                if (nArray[36] >= nArray[37])
                    erAss17 = true;
                if (nArray[38] >= nArray[39])
                    erAss18 = true;
                // Area pairs compare decimals exactly, so nPlThis 2.5 against nPlThisAss 2.75
                // fails.
                if (nArray[40] >= nArray[41])
                    erAss19 = true;
                if (nArray[42] >= nArray[43])
                    erAss20 = true;
                if (nArray[44] >= nArray[45])
                    erAss21 = true;
                if (nArray[46] >= nArray[47])
                    erAss22 = true;
                // nRab1 pair (48/49), the first of the five nRab columns, reported as гр.20.
                if (nArray[48] >= nArray[49])
                    erAss23 = true;
                if (nArray[50] >= nArray[51])
                    erAss24 = true;
                if (nArray[52] >= nArray[53])
                    erAss25 = true;
                if (nArray[54] >= nArray[55])
                    erAss26 = true;
                // Last pair, nRab30 (56/57), reported as гр.24.
                if (nArray[56] >= nArray[57])
                    erAss27 = true;

                // Cross-column rules: nPrAll >= nPrProizv and nSpAll >= nSpProizv, each checked
                // both for all area and for ACC.
                if (nArray[0] >= nArray[2])
                    er3 = true;
                // Example: nPrAllAss = 2 with nPrProizvAss = 3 fails, and UslPart1(31) paints both
                // the nPrAll and nPrProizv captions.
                if (nArray[1] >= nArray[3])
                    erAss28 = true;
                // nSpAll (index 4) against nSpProizv (index 6), the гр.5 >= гр.6 rule.
                if (nArray[4] >= nArray[6])
                    erAss29 = true;
                // ACC form: nSpAllAss (5) against nSpProizvAss (7).
                if (nArray[5] >= nArray[7])
                    erAss30 = true;

                // Count and area must be both zero or both non-zero. Indices 36/38 are
                // nKolThis/nPlThis, 40/42 are nKolNext/nPlNext, and 44/46 are nKolThird/nPlThird.
                if (nArray[36] == 0 && nArray[38] == 0 || nArray[36] != 0 && nArray[38] != 0)
                    erAss31 = true;
                // && binds tighter than ||, so the test reads (both zero) or (both non-zero).
                // Example: nKolNext = 3 with nPlNext = 0 fails, while 0 with 0, or 3 with 1.5,
                // pass.
                if (nArray[40] == 0 && nArray[42] == 0 || nArray[40] != 0 && nArray[42] != 0)
                    erAss32 = true;
                // Third-period pair, shown to the user as гр.18 and гр.19.
                if (nArray[44] == 0 && nArray[46] == 0 || nArray[44] != 0 && nArray[46] != 0)
                    erAss33 = true;

                // The same both-or-neither rule for the ACC count and area values (odd indices).
                if (nArray[37] == 0 && nArray[39] == 0 || nArray[37] != 0 && nArray[39] != 0)
                    erAss34 = true;
                // ACC Next pair: indices 41 and 43.
                if (nArray[41] == 0 && nArray[43] == 0 || nArray[41] != 0 && nArray[43] != 0)
                    erAss35 = true;
                // ACC Third pair: indices 45 and 47.
                if (nArray[45] == 0 && nArray[47] == 0 || nArray[45] != 0 && nArray[47] != 0)
                    erAss36 = true;

                // The all-area captions are fetched once so their background can be reset before
                // failed rules repaint them. ACC captions are never recoloured here.
                System.Windows.Forms.Control fcPrAll = (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPrProizv = (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcSpAll = (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcSpProizv = (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPpkVs = (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPpkTr = (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcOhrVs = (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcOhrTr = (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPrivlTr = (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPrivlVs = (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcGruzVs = (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcGruzTr = (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcMvysTo1 = (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcNaspTo1 = (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcMvysFrom1 = (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcNaspFrom1 = (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcMvysFrom5 = (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcNaspFrom5 = (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcKolThis = (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPlThis = (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcKolNext = (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPlNext = (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcKolThird = (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcPlThird = (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcRab1 = (FireEditor.RECI.MyControls["nRab1"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcRab3 = (FireEditor.RECI.MyControls["nRab3"] as RowEdit).FieldCaption;
                System.Windows.Forms.Control fcRab7 = (FireEditor.RECI.MyControls["nRab7"] as RowEdit).FieldCaption;
                // nRab12 has no local variable; its caption is reset on the next line together
                // with nRab30.
                System.Windows.Forms.Control fcRab30 = (FireEditor.RECI.MyControls["nRab30"] as RowEdit).FieldCaption;

                (FireEditor.RECI.MyControls["nRab12"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nRab30"] as RowEdit).FieldCaption.BackColor = SystemColors.Control;
                // Each caption copies the colour of the caption reset just before it, so the
                // neutral colour set on nRab12 and nRab30 spreads down the chain. The order
                // matters: a caption copied from a source not yet reset would pick up that
                // source's old pink.
                fcRab7.BackColor = fcRab30.BackColor;
                fcRab3.BackColor = fcRab7.BackColor;
                fcRab1.BackColor = fcRab3.BackColor;

                // The chain moves from the nRab captions to the count/area captions.
                fcPlThird.BackColor = fcRab1.BackColor;
                fcKolThird.BackColor = fcPlThird.BackColor;
                fcPlNext.BackColor = fcKolThird.BackColor;
                fcKolNext.BackColor = fcPlNext.BackColor;
                fcPlThis.BackColor = fcKolNext.BackColor;
                fcKolThis.BackColor = fcPlThis.BackColor;
                // Continues through the nNasp and nMvys captions.
                fcNaspFrom5.BackColor = fcKolThis.BackColor;
                fcMvysFrom5.BackColor = fcNaspFrom5.BackColor;
                fcNaspFrom1.BackColor = fcMvysFrom5.BackColor;
                fcMvysFrom1.BackColor = fcNaspFrom1.BackColor;
                fcNaspTo1.BackColor = fcMvysFrom1.BackColor;
                fcMvysTo1.BackColor = fcNaspTo1.BackColor;
                // Continues into the nGruz, nPrivl, nOhr and nPpk captions.
                fcGruzTr.BackColor = fcMvysTo1.BackColor;
                fcGruzVs.BackColor = fcGruzTr.BackColor;
                fcPrivlVs.BackColor = fcGruzVs.BackColor;
                fcPrivlTr.BackColor = fcPrivlVs.BackColor;
                fcOhrTr.BackColor = fcPrivlTr.BackColor;
                fcOhrVs.BackColor = fcOhrTr.BackColor;
                fcPpkTr.BackColor = fcOhrVs.BackColor;
                fcPpkVs.BackColor = fcPpkTr.BackColor;
                // nSp captions.
                fcSpProizv.BackColor = fcPpkVs.BackColor;
                fcSpAll.BackColor = fcSpProizv.BackColor;
                fcPrProizv.BackColor = fcSpAll.BackColor;
                // Last link in the chain: every all-area caption now has SystemColors.Control.
                fcPrAll.BackColor = fcPrProizv.BackColor;

                // Pink marks a failed rule, and the neutral colour marks a passed one.
                Color ControlColor = er2 ? SystemColors.Control : Color.LightPink;
                // From here, ControlColorN goes to UslPart1(N), and the first one, ControlColor,
                // goes to UslPart1(1).
                Color ControlColor2 = er ? SystemColors.Control : Color.LightPink;
                Color ControlColor3 = erAss ? SystemColors.Control : Color.LightPink;
                Color ControlColor4 = erAss2 ? SystemColors.Control : Color.LightPink;
                Color ControlColor5 = erAss3 ? SystemColors.Control : Color.LightPink;
                Color ControlColor6 = erAss4 ? SystemColors.Control : Color.LightPink;
                Color ControlColor7 = erAss5 ? SystemColors.Control : Color.LightPink;
                Color ControlColor8 = erAss6 ? SystemColors.Control : Color.LightPink;

                Color ControlColor9 = erAss7 ? SystemColors.Control : Color.LightPink;
                Color ControlColor10 = erAss8 ? SystemColors.Control : Color.LightPink;
                Color ControlColor11 = erAss9 ? SystemColors.Control : Color.LightPink;
                Color ControlColor12 = erAss10 ? SystemColors.Control : Color.LightPink;
                Color ControlColor13 = erAss11 ? SystemColors.Control : Color.LightPink;
                Color ControlColor14 = erAss12 ? SystemColors.Control : Color.LightPink;
                Color ControlColor15 = erAss13 ? SystemColors.Control : Color.LightPink;
                Color ControlColor16 = erAss14 ? SystemColors.Control : Color.LightPink;
                Color ControlColor17 = erAss15 ? SystemColors.Control : Color.LightPink;
                Color ControlColor18 = erAss16 ? SystemColors.Control : Color.LightPink;
                Color ControlColor19 = erAss17 ? SystemColors.Control : Color.LightPink;
                Color ControlColor20 = erAss18 ? SystemColors.Control : Color.LightPink;
                Color ControlColor21 = erAss19 ? SystemColors.Control : Color.LightPink;
                Color ControlColor22 = erAss20 ? SystemColors.Control : Color.LightPink;
                Color ControlColor23 = erAss21 ? SystemColors.Control : Color.LightPink;
                Color ControlColor24 = erAss22 ? SystemColors.Control : Color.LightPink;
                Color ControlColor25 = erAss23 ? SystemColors.Control : Color.LightPink;
                Color ControlColor26 = erAss24 ? SystemColors.Control : Color.LightPink;
                Color ControlColor27 = erAss25 ? SystemColors.Control : Color.LightPink;
                Color ControlColor28 = erAss26 ? SystemColors.Control : Color.LightPink;
                Color ControlColor29 = erAss27 ? SystemColors.Control : Color.LightPink;
                // ControlColor30 follows er3 rather than an erAss flag, because the cross-column
                // rules start here.
                Color ControlColor30 = er3 ? SystemColors.Control : Color.LightPink;
                Color ControlColor31 = erAss28 ? SystemColors.Control : Color.LightPink;
                Color ControlColor32 = erAss29 ? SystemColors.Control : Color.LightPink;
                Color ControlColor33 = erAss30 ? SystemColors.Control : Color.LightPink;
                // ControlColor34 to ControlColor39 belong to the both-or-neither rules.
                Color ControlColor34 = erAss31 ? SystemColors.Control : Color.LightPink;
                Color ControlColor35 = erAss32 ? SystemColors.Control : Color.LightPink;
                Color ControlColor36 = erAss33 ? SystemColors.Control : Color.LightPink;
                Color ControlColor37 = erAss34 ? SystemColors.Control : Color.LightPink;
                Color ControlColor38 = erAss35 ? SystemColors.Control : Color.LightPink;
                Color ControlColor39 = erAss36 ? SystemColors.Control : Color.LightPink;

                // Only failed rules are painted, and always in pink. Several rules share a
                // caption, so a later rule that passes cannot clear pink set by an earlier one.
                if (!er2)
                {
                    // Rule 1: the nPrAll pair failed, so the nPrAll caption is painted.
                    UslPart1(1, ControlColor);
                }
                if (!er)
                {
                    // Rule 2: the nPrProizv caption.
                    UslPart1(2, ControlColor2);
                }
                if (!erAss)
                {
                    UslPart1(3, ControlColor3);
                }
                if (!erAss2)
                {
                    UslPart1(4, ControlColor4);
                }
                if (!erAss3)
                {
                    UslPart1(5, ControlColor5);
                }
                if (!erAss4)
                {
                    UslPart1(6, ControlColor6);
                }
                if (!erAss5)
                {
                    UslPart1(7, ControlColor7);
                }
                if (!erAss6)
                {
                    UslPart1(8, ControlColor8);
                }
                if (!erAss7)
                {
                    // Rule 9 paints nPrivlTr, matching erAss7.
                    UslPart1(9, ControlColor9);
                }
                if (!erAss8)
                {
                    UslPart1(10, ControlColor10);
                }
                if (!erAss9)
                {
                    UslPart1(11, ControlColor11);
                }
                if (!erAss10)
                {
                    UslPart1(12, ControlColor12);
                }
                if (!erAss11)
                {
                    UslPart1(13, ControlColor13);
                }
                if (!erAss12)
                {
                    UslPart1(14, ControlColor14);
                }
                if (!erAss13)
                {
                    UslPart1(15, ControlColor15);
                }
                if (!erAss14)
                {
                    UslPart1(16, ControlColor16);
                }
                if (!erAss15)
                {
                    UslPart1(17, ControlColor17);
                }
                if (!erAss16)
                {
                    UslPart1(18, ControlColor18);
                }
                if (!erAss17)
                {
                    UslPart1(19, ControlColor19);
                }
                if (!erAss18)
                {
                    UslPart1(20, ControlColor20);
                }
                if (!erAss19)
                {
                    UslPart1(21, ControlColor21);
                }
                if (!erAss20)
                {
                    UslPart1(22, ControlColor22);
                }
                if (!erAss21)
                {
                    UslPart1(23, ControlColor23);
                }
                if (!erAss22)
                {
                    UslPart1(24, ControlColor24);
                }
                if (!erAss23)
                {
                    UslPart1(25, ControlColor25);
                }
                if (!erAss24)
                {
                    UslPart1(26, ControlColor26);
                }
                if (!erAss25)
                {
                    UslPart1(27, ControlColor27);
                }
                if (!erAss26)
                {
                    UslPart1(28, ControlColor28);
                }
                if (!erAss27)
                {
                    UslPart1(29, ControlColor29);
                }
                if (!er3)
                {
                    // Rule 30 paints both nPrAll and nPrProizv, since either value may be the one
                    // out of range.
                    UslPart1(30, ControlColor30);
                }
                if (!erAss28)
                {
                    // Rule 31 is the ACC form and paints the same two all-area captions.
                    UslPart1(31, ControlColor31);
                }
                if (!erAss29)
                {
                    UslPart1(32, ControlColor32);
                }
                if (!erAss30)
                {
                    UslPart1(33, ControlColor33);
                }
                if (!erAss31)
                {
                    // Rule 34 paints nKolThis and nPlThis together.
                    UslPart1(34, ControlColor34);
                }
                if (!erAss32)
                {
                    UslPart1(35, ControlColor35);
                }
                if (!erAss33)
                {
                    UslPart1(36, ControlColor36);
                }
                if (!erAss34)
                {
                    // ACC failures of the count/area rule also paint the all-area nKol/nPl
                    // captions, because UslPart1 cases 37 to 39 repeat cases 34 to 36.
                    UslPart1(37, ControlColor37);
                }
                if (!erAss35)
                {
                    UslPart1(38, ControlColor38);
                }
                if (!erAss36)
                {
                    // Last rule. After this point no caption colour changes until the next call.
                    UslPart1(39, ControlColor39);
                }

                // Each message is added when its rule fails and removed when it passes. The text
                // must stay identical between add and remove, or stale entries will remain.
                string tmpText = @"гр.3 всего >= гр.3 в районах АСС";
                // er2 (the nPrAll pair) maps to гр.3. If the rule fails and the text is already
                // listed, neither branch runs.
                if (er2 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (er2 == true)
                    bw.Remove(tmpText);

                // The display is refreshed after each of the 39 messages, not only once at the
                // end.
                Errors_Change();

                // er (the nPrProizv pair) maps to гр.4. Flag numbers do not follow message order,
                // so match each text to its test above.
                tmpText = @"гр.4 всего >= гр.4 в районах АСС";
                if (er == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (er == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss (the nSpAll pair) maps to гр.5.
                tmpText = @"гр.5 всего >= гр.5 в районах АСС";
                if (erAss == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss == true)
                    bw.Remove(tmpText);

                Errors_Change();

                #region Пакет условий 2
                // erAss2 (the nSpProizv pair) maps to гр.6.
                tmpText = @"гр.6 всего >= гр.6 в районах АСС";
                if (erAss2 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss2 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss3 (nPpkVs) maps to гр.7.1. Add and Remove use the same variable, so the
                // spacing inside the text always matches between them.
                tmpText = @"гр. 7.1 всего >= гр. 7.1 в районах АСС";
                if (erAss3 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss3 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                tmpText = @"гр. 7.2 всего >= гр. 7.2 в районах АСС";
                // erAss4 (nPpkTr) maps to гр.7.2.
                if (erAss4 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss4 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss5 (nOhrVs) maps to гр.8.1.
                tmpText = @"гр. 8.1 всего >= гр. 8.1 в районах АСС";
                if (erAss5 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss5 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss6 (nOhrTr) maps to гр.8.2.
                tmpText = @"гр. 8.2 всего >= гр. 8.2 в районах АСС";
                if (erAss6 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss6 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                tmpText = @"гр. 9.2 всего >= гр. 9.2 в районах АСС";
                if (erAss7 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss7 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss8 (nPrivlVs) maps to гр.9.1. It comes after 9.2 because nPrivlTr is first
                // in the field order.
                tmpText = @"гр. 9.1 всего >= гр. 9.1 в районах АСС";
                if (erAss8 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss8 == true)
                    bw.Remove(tmpText);

                Errors_Change();
                #endregion

                #region Пакет условий 3
                // erAss9 (nGruzVs) maps to гр.10.1.
                tmpText = @"гр. 10.1 всего >= гр. 10.1 в районах АСС";
                if (erAss9 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss9 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss10 (nGruzTr) maps to гр.10.2.
                tmpText = @"гр. 10.2 всего >= гр. 10.2 в районах АСС";
                if (erAss10 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss10 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss11 (nMvysTo1) maps to гр.11.1. Columns 11.x to 13.x are the nMvys/nNasp
                // fields that Avia_8_Log2 also sums.
                tmpText = @"гр. 11.1 всего >= гр. 11.1 в районах АСС";
                if (erAss11 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss11 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss12 (nNaspTo1) maps to гр.11.2.
                tmpText = @"гр. 11.2 всего >= гр. 11.2 в районах АСС";
                if (erAss12 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss12 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss13 (nMvysFrom1) maps to гр.12.1.
                tmpText = @"гр. 12.1 всего >= гр. 12.1 в районах АСС";
                if (erAss13 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss13 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss14 (nNaspFrom1) maps to гр.12.2.
                tmpText = @"гр. 12.2 всего >= гр. 12.2 в районах АСС";
                if (erAss14 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss14 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss15 (nMvysFrom5) maps to гр.13.1.
                tmpText = @"гр. 13.1 всего >= гр. 13.1 в районах АСС";
                if (erAss15 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss15 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss16 (nNaspFrom5) maps to гр.13.2.
                tmpText = @"гр. 13.2 всего >= гр. 13.2 в районах АСС";
                if (erAss16 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss16 == true)
                    bw.Remove(tmpText);

                Errors_Change();
                #endregion

                #region Пакет условий 5
                // erAss17 (nKolThis) maps to гр.14. The count/area columns run from 14 to 19.
                tmpText = @"гр.14 всего >= гр.14 в районах АСС";
                if (erAss17 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss17 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss18 (nPlThis) maps to гр.15, compared as decimals.
                tmpText = @"гр.15 всего >= гр.15 в районах АСС";
                if (erAss18 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss18 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss19 (nKolNext) maps to гр.16.
                tmpText = @"гр.16 всего >= гр.16 в районах АСС";
                if (erAss19 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss19 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss20 (nPlNext) maps to гр.17.
                tmpText = @"гр.17 всего >= гр.17 в районах АСС";
                if (erAss20 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss20 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss21 (nKolThird) maps to гр.18.
                tmpText = @"гр.18 всего >= гр.18 в районах АСС";
                if (erAss21 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss21 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss22 (nPlThird) maps to гр.19.
                tmpText = @"гр.19 всего >= гр.19 в районах АСС";
                if (erAss22 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss22 == true)
                    bw.Remove(tmpText);

                Errors_Change();
                #endregion

                #region Пакет условий 6
                // erAss23 (nRab1) maps to гр.20. The nRab columns run from 20 to 24.
                tmpText = @"гр.20 всего >= гр.20 в районах АСС";
                if (erAss23 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss23 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss24 (nRab3) maps to гр.21.
                tmpText = @"гр.21 всего >= гр.21 в районах АСС";
                if (erAss24 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss24 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss25 (nRab7) maps to гр.22.
                tmpText = @"гр.22 всего >= гр.22 в районах АСС";
                if (erAss25 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss25 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss26 (nRab12) maps to гр.23.
                tmpText = @"гр.23 всего >= гр.23 в районах АСС";
                if (erAss26 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss26 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss27 (nRab30) maps to гр.24.
                tmpText = @"гр.24 всего >= гр.24 в районах АСС";
                if (erAss27 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss27 == true)
                    bw.Remove(tmpText);

                Errors_Change();
                #endregion

                #region Пакет условий 1
                // er3 compares two different all-area columns: nPrAll (гр.3) and nPrProizv (гр.4).
                tmpText = @"гр.3 всего >= гр.4 всего";
                if (er3 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (er3 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss28 is the ACC form of that rule.
                tmpText = @"гр.3 в районах АСС >= гр.4 в районах АСС";
                if (erAss28 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss28 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss29: nSpAll (гр.5) >= nSpProizv (гр.6).
                tmpText = @"гр.5 всего >= гр.6 всего";
                if (erAss29 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss29 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss30 is the ACC form of the гр.5 >= гр.6 rule.
                tmpText = @"гр.5 в районах АСС >= гр.6 в районах АСС";
                if (erAss30 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss30 == true)
                    bw.Remove(tmpText);

                Errors_Change();
                #endregion

                #region Пакет условий 4
                // erAss31: the This count (гр.14) and area (гр.15) must both be zero or both
                // non-zero.
                tmpText = @"если гр.15 <> 0, то гр.14 <> 0 и наоборот";
                if (erAss31 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss31 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss32: the same rule for the Next count and area (гр.16/гр.17).
                tmpText = @"если гр.17 <> 0, то гр.16 <> 0 и наоборот";
                if (erAss32 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss32 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss33: the same rule for the Third count and area (гр.18/гр.19).
                tmpText = @"если гр.19 <> 0, то гр.18 <> 0 и наоборот";
                if (erAss33 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss33 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // The "АСС: " prefix keeps the ACC forms distinct from the three texts above.
                tmpText = @"АСС: если гр.15 <> 0, то гр.14 <> 0 и наоборот";
                if (erAss34 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss34 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss35: the ACC Next count/area rule.
                tmpText = @"АСС: если гр.17 <> 0, то гр.16 <> 0 и наоборот";
                if (erAss35 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss35 == true)
                    bw.Remove(tmpText);

                Errors_Change();

                // erAss36: the ACC Third count/area rule.
                tmpText = @"АСС: если гр.19 <> 0, то гр.18 <> 0 и наоборот";
                if (erAss36 == false && !bw.Contains(tmpText))
                    bw.Add(tmpText);
                else if (erAss36 == true)
                    bw.Remove(tmpText);

                // Last message refresh before the button update.
                Errors_Change();
                #endregion

                // The save button is updated only while Proverka is false. It is enabled when no
                // more errors are listed than the last save attempt counted (field errors counted
                // then and fixed since leave fewer).
                if (!Proverka)
                    SaveBtn.Enabled = ((bw.Count - saveErrorscount) <= 0);

                // This refresh runs whether or not the button was updated. Example of that update:
                // bw.Count = 5 with saveErrorscount = 3 gives 2 and disables SaveBtn, while
                // bw.Count = 3 gives 0 and enables it.
                Errors_Change();

            }
        }

        /// <summary>
        /// Maps a rule number to the caption or captions it highlights. Numbers 1–29 mark the
        /// all-area field of one pair. Numbers 30–39 mark two related captions: 30 and 31 for
        /// nPrAll/nPrProizv, 32 and 33 for nSpAll/nSpProizv, and 34–39 for a count/area pair.
        /// Unknown numbers do nothing.
        /// </summary>
        private void UslPart1(int tip, Color newColor)
        {
            // In this class UslPart1 is only called when a rule's flag is false, so newColor
            // always arrives as LightPink.
            switch (tip)
            {
                // Cases 1 to 29 each set one all-area caption, in the same order as the pairs in
                // the live checks.
                case 1:
                    (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 2:
                    (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 3:
                    (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 4:
                    (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 5:
                    (FireEditor.RECI.MyControls["nPpkVs"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 6:
                    (FireEditor.RECI.MyControls["nPpkTr"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 7:
                    (FireEditor.RECI.MyControls["nOhrVs"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 8:
                    (FireEditor.RECI.MyControls["nOhrTr"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Case 9: nPrivlTr, reported as гр.9.2.
                case 9:
                    (FireEditor.RECI.MyControls["nPrivlTr"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 10:
                    (FireEditor.RECI.MyControls["nPrivlVs"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 11:
                    (FireEditor.RECI.MyControls["nGruzVs"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 12:
                    (FireEditor.RECI.MyControls["nGruzTr"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 13 to 18 cover the nMvys/nNasp captions.
                case 13:
                    (FireEditor.RECI.MyControls["nMvysTo1"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 14:
                    (FireEditor.RECI.MyControls["nNaspTo1"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 15:
                    (FireEditor.RECI.MyControls["nMvysFrom1"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 16:
                    (FireEditor.RECI.MyControls["nNaspFrom1"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 17:
                    (FireEditor.RECI.MyControls["nMvysFrom5"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 18:
                    (FireEditor.RECI.MyControls["nNaspFrom5"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 19 to 24 alternate count and area captions for each period.
                case 19:
                    (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 20:
                    (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 21:
                    (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 22:
                    (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 23:
                    (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 24:
                    (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 25 to 29 cover the five nRab captions.
                case 25:
                    (FireEditor.RECI.MyControls["nRab1"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 26:
                    (FireEditor.RECI.MyControls["nRab3"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 27:
                    (FireEditor.RECI.MyControls["nRab7"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // In this class, case 28 is the only place that can turn the nRab12 caption pink;
                // the caller resets it without a local variable.
                case 28:
                    (FireEditor.RECI.MyControls["nRab12"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 29:
                    (FireEditor.RECI.MyControls["nRab30"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // The all-area rule and its ACC counterpart light the same two captions, so 30 and
                // 31 paint identical fields.
                case 30:
                    (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 31:
                    (FireEditor.RECI.MyControls["nPrAll"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPrProizv"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 32 and 33 paint the same pair of captions, nSpAll and nSpProizv, for the
                // all-area rule and the ACC rule.
                case 32:
                    (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 33:
                    (FireEditor.RECI.MyControls["nSpAll"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nSpProizv"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Case 34 paints the This count and area together, since the rule cannot tell
                // which of the two is the wrong one.
                case 34:
                    (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 35:
                    (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 36:
                    (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                // Cases 37 to 39 repeat 34 to 36 for the ACC rules, so those failures show on the
                // all-area captions.
                case 37:
                    (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 38:
                    (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
                case 39:
                    (FireEditor.RECI.MyControls["nKolThird"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nPlThird"] as RowEdit).FieldCaption.BackColor = newColor;
                    break;
            }
        }

        #endregion
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in the code shown, so this check keeps Dispose from
            // failing when it is null.
            if (disposing && components != null)
            {
                // Releases the container's components. This runs only when disposing is true.
                components.Dispose();
            }
            // The base cleanup runs in every case, after this class's own.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion
    }
}
