/*
 * Extends the SellaBex_Add row editor, built for an Avia_3 object, with caption styling, live
 * checks between fourteen numeric fields, and saving. During construction the end-of-load handler
 * runs once: it marks every value nullable, sets caption colors and hooks one check handler to the
 * value-changed event of each checked field. On each such change the handler tests eleven rules on
 * the current values and paints the captions of broken rules LightPink. It also keeps one text
 * entry per broken rule in bw, refreshes the error display, and enables the save button only while
 * bw is empty. OnSave collects the id and the field values by control name into a Hashtable and
 * passes it to SaveAndClose.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace ObleNix.Forms.User
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_3_Add : SellaBex_Add
    {
        /// <summary>
        /// Designer container; Dispose releases it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #region собЫТИя формЫ

        /// <summary>
        /// Runs the base constructor with the Avia_3 object and the edit state first, so FireEditor
        /// and its controls exist before the setup below reads them by name.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_3_Add(Avia_3 avia_3, Interfaces.CommonEnums.RowEditorState EditState)
            : base(avia_3, EditState)
        {
            // Calls the end-of-load handler directly, so caption colors and the value-changed
            // subscriptions are in place as soon as the form is constructed. The sender and null
            // arguments are not read by the handler. Because it runs once here, each field gets
            // exactly one subscription to the check handler.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        /// <summary>
        /// Setup step that reads controls by name from FireEditor.RECI.MyControls. Every name used
        /// must exist there as a Common.RowEdit; otherwise the as cast yields null and the property
        /// access throws NullReferenceException.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Marks every value in MyVals as nullable, whatever its column, so the flag is not set
            // field by field.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            // Sets every caption to the form's own ForeColor first; the three blue captions set
            // after this loop depend on that order, since running the loop later would overwrite
            // them.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }

            (FireEditor.RECI.MyControls["nYear"] as Common.RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as Common.RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["lesn"] as Common.RowEdit).FieldCaption.ForeColor = Color.Blue;

            (FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1; //Работа с группировками
            (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nVoznPokr"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nNazemKol"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nNazemHour"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nVodnKol"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nVodnHour"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nVoznKol"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nLikvVneKol"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
            (FireEditor.RECI.MyControls["nLikvVnePl"] as Common.RowEdit).OnValueChanged += Avia_3_LogControl1;
        }
        /// <summary>
        /// Builds the parameter table that SaveAndClose receives. Apart from id, every value comes
        /// from the on-screen control through GetValue, not from MyVals. Each key is spelled the
        /// same as its control name, so a new field needs a control of that name and a matching
        /// assignment here.
        /// </summary>
        protected override void OnSave()
        {
            Hashtable parameters = new Hashtable();
            // Convert.ToString turns a null value into an empty string, so both a null id and an
            // empty id take the new-id branch.
            if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
            {
                // A row with no id gets a fresh value from DataBaseSQLite.cGuid.Guid().
                parameters["id"] = DataBaseSQLite.cGuid.Guid();
            }
            else
            {
                // An existing id is passed on unchanged as a string, so the saved parameters keep
                // the row's current identity.
                parameters["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            }
            // The as cast yields null if the named control is not a Common.RowEdit, and the
            // GetValue call then throws NullReferenceException. The same holds for every line in
            // this list.
            parameters["nYear"] = (FireEditor.RECI.MyControls["nYear"] as Common.RowEdit).GetValue();
            parameters["ter"] = (FireEditor.RECI.MyControls["ter"] as Common.RowEdit).GetValue();
            parameters["lesn"] = (FireEditor.RECI.MyControls["lesn"] as Common.RowEdit).GetValue();
            parameters["cBase"] = (FireEditor.RECI.MyControls["cBase"] as Common.RowEdit).GetValue();
            parameters["cTipPodr"] = (FireEditor.RECI.MyControls["cTipPodr"] as Common.RowEdit).GetValue();
            parameters["nObslPl"] = (FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).GetValue();
            parameters["nNazemKol"] = (FireEditor.RECI.MyControls["nNazemKol"] as Common.RowEdit).GetValue();
            parameters["nNazemHour"] = (FireEditor.RECI.MyControls["nNazemHour"] as Common.RowEdit).GetValue();
            parameters["nVodnKol"] = (FireEditor.RECI.MyControls["nVodnKol"] as Common.RowEdit).GetValue();
            parameters["nVodnHour"] = (FireEditor.RECI.MyControls["nVodnHour"] as Common.RowEdit).GetValue();
            parameters["nDostRab"] = (FireEditor.RECI.MyControls["nDostRab"] as Common.RowEdit).GetValue();
            parameters["nVoznKol"] = (FireEditor.RECI.MyControls["nVoznKol"] as Common.RowEdit).GetValue();
            parameters["nVoznPl"] = (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).GetValue();
            parameters["nVoznPokr"] = (FireEditor.RECI.MyControls["nVoznPokr"] as Common.RowEdit).GetValue();
            parameters["nObnKol"] = (FireEditor.RECI.MyControls["nObnKol"] as Common.RowEdit).GetValue();
            parameters["nLikvKol"] = (FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).GetValue();
            parameters["nLikvPl"] = (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).GetValue();
            parameters["nLikvSamKol"] = (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).GetValue();
            parameters["nLikvSamPl"] = (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).GetValue();
            parameters["nLikvVneKol"] = (FireEditor.RECI.MyControls["nLikvVneKol"] as Common.RowEdit).GetValue();
            parameters["nLikvVnePl"] = (FireEditor.RECI.MyControls["nLikvVnePl"] as Common.RowEdit).GetValue();
            parameters["nLect"] = (FireEditor.RECI.MyControls["nLect"] as Common.RowEdit).GetValue();
            parameters["nAnsh"] = (FireEditor.RECI.MyControls["nAnsh"] as Common.RowEdit).GetValue();
            parameters["nLayBy"] = (FireEditor.RECI.MyControls["nLayBy"] as Common.RowEdit).GetValue();
            parameters["nPostrDor"] = (FireEditor.RECI.MyControls["nPostrDor"] as Common.RowEdit).GetValue();
            parameters["nRemDor"] = (FireEditor.RECI.MyControls["nRemDor"] as Common.RowEdit).GetValue();
            parameters["nMinUstr"] = (FireEditor.RECI.MyControls["nMinUstr"] as Common.RowEdit).GetValue();
            parameters["nMinUhod"] = (FireEditor.RECI.MyControls["nMinUhod"] as Common.RowEdit).GetValue();
            parameters["nVodoem"] = (FireEditor.RECI.MyControls["nVodoem"] as Common.RowEdit).GetValue();
            parameters["nNarush"] = (FireEditor.RECI.MyControls["nNarush"] as Common.RowEdit).GetValue();
            parameters["nVinovnik"] = (FireEditor.RECI.MyControls["nVinovnik"] as Common.RowEdit).GetValue();
            parameters["nKomPhs"] = (FireEditor.RECI.MyControls["nKomPhs"] as Common.RowEdit).GetValue();
            parameters["nPeoplePhs"] = (FireEditor.RECI.MyControls["nPeoplePhs"] as Common.RowEdit).GetValue();
            parameters["nTrakt"] = (FireEditor.RECI.MyControls["nTrakt"] as Common.RowEdit).GetValue();
            parameters["nAgregat"] = (FireEditor.RECI.MyControls["nAgregat"] as Common.RowEdit).GetValue();
            parameters["nPM"] = (FireEditor.RECI.MyControls["nPM"] as Common.RowEdit).GetValue();
            parameters["nVezdehod"] = (FireEditor.RECI.MyControls["nVezdehod"] as Common.RowEdit).GetValue();
            parameters["nAvtobus"] = (FireEditor.RECI.MyControls["nAvtobus"] as Common.RowEdit).GetValue();
            parameters["nLegkov"] = (FireEditor.RECI.MyControls["nLegkov"] as Common.RowEdit).GetValue();
            parameters["nMotobike"] = (FireEditor.RECI.MyControls["nMotobike"] as Common.RowEdit).GetValue();
            parameters["nBenzovoz"] = (FireEditor.RECI.MyControls["nBenzovoz"] as Common.RowEdit).GetValue();
            parameters["nTrailer"] = (FireEditor.RECI.MyControls["nTrailer"] as Common.RowEdit).GetValue();
            parameters["nKater"] = (FireEditor.RECI.MyControls["nKater"] as Common.RowEdit).GetValue();
            parameters["nGruzov"] = (FireEditor.RECI.MyControls["nGruzov"] as Common.RowEdit).GetValue();
            parameters["nMotopompy"] = (FireEditor.RECI.MyControls["nMotopompy"] as Common.RowEdit).GetValue();
            parameters["nBenzopily"] = (FireEditor.RECI.MyControls["nBenzopily"] as Common.RowEdit).GetValue();
            parameters["nZagApparat"] = (FireEditor.RECI.MyControls["nZagApparat"] as Common.RowEdit).GetValue();
            parameters["nVozduhoduv"] = (FireEditor.RECI.MyControls["nVozduhoduv"] as Common.RowEdit).GetValue();
            parameters["nRantzOgnetush"] = (FireEditor.RECI.MyControls["nRantzOgnetush"] as Common.RowEdit).GetValue();
            parameters["nHimikat"] = (FireEditor.RECI.MyControls["nHimikat"] as Common.RowEdit).GetValue();
            parameters["nRadiostation"] = (FireEditor.RECI.MyControls["nRadiostation"] as Common.RowEdit).GetValue();
            parameters["nBossPlan"] = (FireEditor.RECI.MyControls["nBossPlan"] as Common.RowEdit).GetValue();
            parameters["nBossFact"] = (FireEditor.RECI.MyControls["nBossFact"] as Common.RowEdit).GetValue();
            parameters["nZamPlan"] = (FireEditor.RECI.MyControls["nZamPlan"] as Common.RowEdit).GetValue();
            parameters["nZamFact"] = (FireEditor.RECI.MyControls["nZamFact"] as Common.RowEdit).GetValue();
            parameters["nMehanicPlan"] = (FireEditor.RECI.MyControls["nMehanicPlan"] as Common.RowEdit).GetValue();
            parameters["nMehanicFact"] = (FireEditor.RECI.MyControls["nMehanicFact"] as Common.RowEdit).GetValue();
            parameters["nZavSkladPlan"] = (FireEditor.RECI.MyControls["nZavSkladPlan"] as Common.RowEdit).GetValue();
            parameters["nZavSkladFact"] = (FireEditor.RECI.MyControls["nZavSkladFact"] as Common.RowEdit).GetValue();
            parameters["nVoditelPlan"] = (FireEditor.RECI.MyControls["nVoditelPlan"] as Common.RowEdit).GetValue();
            parameters["nVoditelFact"] = (FireEditor.RECI.MyControls["nVoditelFact"] as Common.RowEdit).GetValue();
            parameters["nShoferPlan"] = (FireEditor.RECI.MyControls["nShoferPlan"] as Common.RowEdit).GetValue();
            parameters["nShoferFact"] = (FireEditor.RECI.MyControls["nShoferFact"] as Common.RowEdit).GetValue();
            parameters["nBrigadirPlan"] = (FireEditor.RECI.MyControls["nBrigadirPlan"] as Common.RowEdit).GetValue();
            parameters["nBrigadirFact"] = (FireEditor.RECI.MyControls["nBrigadirFact"] as Common.RowEdit).GetValue();
            parameters["nRabochiePlan"] = (FireEditor.RECI.MyControls["nRabochiePlan"] as Common.RowEdit).GetValue();
            parameters["nRabochieFact"] = (FireEditor.RECI.MyControls["nRabochieFact"] as Common.RowEdit).GetValue();
            parameters["nRadiomanPlan"] = (FireEditor.RECI.MyControls["nRadiomanPlan"] as Common.RowEdit).GetValue();
            parameters["nRadiomanFact"] = (FireEditor.RECI.MyControls["nRadiomanFact"] as Common.RowEdit).GetValue();
            parameters["nSlesarPlan"] = (FireEditor.RECI.MyControls["nSlesarPlan"] as Common.RowEdit).GetValue();
            parameters["nSlesarFact"] = (FireEditor.RECI.MyControls["nSlesarFact"] as Common.RowEdit).GetValue();
            parameters["nKapitanPlan"] = (FireEditor.RECI.MyControls["nKapitanPlan"] as Common.RowEdit).GetValue();
            parameters["nKapitanFact"] = (FireEditor.RECI.MyControls["nKapitanFact"] as Common.RowEdit).GetValue();
            parameters["nMatrosPlan"] = (FireEditor.RECI.MyControls["nMatrosPlan"] as Common.RowEdit).GetValue();
            parameters["nMatrosFact"] = (FireEditor.RECI.MyControls["nMatrosFact"] as Common.RowEdit).GetValue();
            parameters["nStorogPlan"] = (FireEditor.RECI.MyControls["nStorogPlan"] as Common.RowEdit).GetValue();
            parameters["nStorogFact"] = (FireEditor.RECI.MyControls["nStorogFact"] as Common.RowEdit).GetValue();
            parameters["nProchPlan"] = (FireEditor.RECI.MyControls["nProchPlan"] as Common.RowEdit).GetValue();
            parameters["nProchFact"] = (FireEditor.RECI.MyControls["nProchFact"] as Common.RowEdit).GetValue();
            // The table is handed over whole; no checks run here, so the rule results only affect
            // saving through the enabled state of SaveBtn.
            SaveAndClose(parameters);
        }

        #endregion

        #region Поиск ошибок в таблице

        /// <summary>
        /// Paints the captions of the two fields that rule number tip compares, using the same
        /// numbering as res1 to res11. A tip outside 1 to 11 changes nothing. Some fields appear in
        /// more than one rule, for example nLikvPl in rules 2, 6 and 9 and nObslPl in rules 6 and
        /// 7, so a later call can paint a caption that an earlier call already painted.
        /// </summary>
        private void UslColor(int tip, Color newColor)
        {
            switch (tip)
            {
                // The chained assignment gives both captions the same color in one statement.
                case 1: (FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 2: (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 3: (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nVoznPokr"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 4: (FireEditor.RECI.MyControls["nNazemKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nNazemHour"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 5: (FireEditor.RECI.MyControls["nVodnKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nVodnHour"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 6: (FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 7: (FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 8: (FireEditor.RECI.MyControls["nVoznKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 9: (FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 10: (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                case 11: (FireEditor.RECI.MyControls["nLikvVneKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvVnePl"] as Common.RowEdit).FieldCaption.BackColor = newColor; break;
                default: break;
            }
        }

        /// <summary>
        /// Value-changed handler shared by the fourteen checked fields. Every change to any one of
        /// them reruns all eleven rules against all fourteen current values, so the colors and the
        /// error list always reflect the whole set and never just the field that changed.
        /// </summary>
        private void Avia_3_LogControl1(object sender, EventArgs e)
        {
            // Runs only when at least one of the fourteen controls reports HasChanged. Otherwise
            // the colors, the bw list and SaveBtn stay as they were.
            if ((FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVoznPokr"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nNazemKol"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nNazemHour"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVodnKol"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVodnHour"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVoznKol"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nLikvVneKol"] as Common.RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nLikvVnePl"] as Common.RowEdit).HasChanged)
            {
                // Filled by IsArrayOfNumbersOk. The checks read it by position in argument order:
                // 0 nLikvKol, 1 nLikvSamKol, 2 nLikvPl, 3 nLikvSamPl, 4 nVoznPl, 5 nVoznPokr, 6
                // nNazemKol, 7 nNazemHour, 8 nVodnKol, 9 nVodnHour, 10 nObslPl times 1000, 11
                // nVoznKol, 12 nLikvVneKol, 13 nLikvVnePl.
                decimal[] nums;
                // Each flag starts false, so a rule counts as broken unless its test sets the flag
                // to true.
                bool res1 = false;
                bool res2 = false;
                bool res3 = false;
                bool res4 = false;
                bool res5 = false;
                bool res6 = false;
                bool res7 = false;
                bool res8 = false;
                bool res9 = false;
                bool res10 = false;
                bool res11 = false;

                // nObslPl is converted to decimal and multiplied by 1000 before the call, so rules
                // 6 and 7 compare it on the scale of nLikvPl and nVoznPl. For example, nObslPl 2.5
                // becomes 2500; with nLikvPl at 3000, rule 6 fails.
                if (IsArrayOfNumbersOk(out nums,
                    (FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVoznPokr"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNazemKol"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNazemHour"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVodnKol"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVodnHour"] as Common.RowEdit).GetValue(),
                    Convert.ToDecimal((FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).GetValue()) * 1000,
                    (FireEditor.RECI.MyControls["nVoznKol"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nLikvVneKol"] as Common.RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nLikvVnePl"] as Common.RowEdit).GetValue()))
                {
                    // res1 is set only inside this branch, that is, only when IsArrayOfNumbersOk
                    // returns true. For example, nLikvKol 5 and nLikvSamKol 7 leave res1 false,
                    // and rule 1 is flagged.
                    if (nums[0] >= nums[1])
                        res1 = true;                //гр. 11 >= гр. 13
                }

                // Same form as rule 1 for the area pair: for example, nLikvPl 10 with nLikvSamPl
                // 10 passes, because equal values satisfy the greater-or-equal test.
                if (nums[2] >= nums[3])
                    res2 = true;                    //гр. 12 >= гр. 14

                // Compares nVoznPl with nVoznPokr; equal values pass.
                if (nums[4] >= nums[5])
                    res3 = true;                    //гр. 8 >= гр. 9

                // Pair rule: it passes when both values are zero or both are non-zero. For
                // example, nNazemKol 3 with nNazemHour 0 leaves res4 false, and both captions turn
                // pink.
                if ((nums[6] == 0 && nums[7] == 0) || (nums[6] != 0 && nums[7] != 0))
                    res4 = true;                    //если гр.2 <> 0, то гр.3 <> 0 и наоборот

                // Same both-zero-or-both-non-zero test for nVodnKol and nVodnHour.
                if ((nums[8] == 0 && nums[9] == 0) || (nums[8] != 0 && nums[9] != 0))
                    res5 = true;                    //если гр.4 <> 0, то гр.5 <> 0 и наоборот

                // nums[10] is the scaled nObslPl, so this compares thousands of nObslPl units with
                // nLikvPl.
                if (nums[10] >= nums[2])
                    res6 = true;                    //гр. 1 >= гр. 12

                // Uses the same scaled nObslPl against nVoznPl; rule 7 shares the nObslPl caption
                // with rule 6.
                if (nums[10] >= nums[4])
                    res7 = true;                    //гр. 1 >= гр. 8

                // Pairs nVoznPl with nVoznKol, so these values take part in rules 3, 7 and 8.
                if ((nums[4] == 0 && nums[11] == 0) || (nums[4] != 0 && nums[11] != 0))
                    res8 = true;                    //если гр.8 <> 0, то гр.7 <> 0 и наоборот

                // Pair rule between nLikvPl and nLikvKol, the same two fields that rules 1 and 2
                // compare with their own counterparts.
                if ((nums[2] == 0 && nums[0] == 0) || (nums[2] != 0 && nums[0] != 0))
                    res9 = true;                    //если гр.12 <> 0, то гр.11 <> 0 и наоборот

                // Pair rule between nLikvSamKol and nLikvSamPl.
                if ((nums[1] == 0 && nums[3] == 0) || (nums[1] != 0 && nums[3] != 0))
                    res10 = true;                   //если гр.14 <> 0, то гр.13 <> 0 и наоборот

                // Pair rule between nLikvVneKol and nLikvVnePl, the only rule that reads these two
                // fields.
                if ((nums[12] == 0 && nums[13] == 0) || (nums[12] != 0 && nums[13] != 0))
                    res11 = true;                   //если гр.16 <> 0, то гр.15 <> 0 и наоборот

                (FireEditor.RECI.MyControls["nLikvVneKol"] as Common.RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nLikvVnePl"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nVoznKol"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nObslPl"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nVodnHour"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nVodnKol"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nNazemHour"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nNazemKol"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nVoznPokr"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nVoznPl"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nLikvSamPl"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nLikvPl"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nLikvSamKol"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                (FireEditor.RECI.MyControls["nLikvKol"] as Common.RowEdit).FieldCaption.BackColor = Color.FromName("Control");

                // All fourteen captions were reset to the Control color just above, and UslColor
                // runs below only for failed rules, so only LightPink is ever applied from these
                // values. Resetting first and then painting failures means a caption shared by
                // several rules stays pink while any of them fails. For example, nLikvPl stays
                // pink if rule 9 fails even when rules 2 and 6 pass.
                Color newColor1 = (res1) ? Color.FromName("Control") : Color.LightPink;
                Color newColor2 = (res2) ? Color.FromName("Control") : Color.LightPink;
                Color newColor3 = (res3) ? Color.FromName("Control") : Color.LightPink;
                Color newColor4 = (res4) ? Color.FromName("Control") : Color.LightPink;
                Color newColor5 = (res5) ? Color.FromName("Control") : Color.LightPink;
                Color newColor6 = (res6) ? Color.FromName("Control") : Color.LightPink;
                Color newColor7 = (res7) ? Color.FromName("Control") : Color.LightPink;
                Color newColor8 = (res8) ? Color.FromName("Control") : Color.LightPink;
                Color newColor9 = (res9) ? Color.FromName("Control") : Color.LightPink;
                Color newColor10 = (res10) ? Color.FromName("Control") : Color.LightPink;
                Color newColor11 = (res11) ? Color.FromName("Control") : Color.LightPink;

                // Broken rules are painted in order 1 to 11; because every call uses the same
                // LightPink, the order does not change the result.
                if (!res1)
                {
                    UslColor(1, newColor1);
                }
                if (!res2)
                {
                    UslColor(2, newColor2);
                }
                if (!res3)
                {
                    UslColor(3, newColor3);
                }
                if (!res4)
                {
                    UslColor(4, newColor4);
                }
                if (!res5)
                {
                    UslColor(5, newColor5);
                }
                if (!res6)
                {
                    UslColor(6, newColor6);
                }
                if (!res7)
                {
                    UslColor(7, newColor7);
                }
                if (!res8)
                {
                    UslColor(8, newColor8);
                }
                if (!res9)
                {
                    UslColor(9, newColor9);
                }
                if (!res10)
                {
                    UslColor(10, newColor10);
                }
                if (!res11)
                {
                    UslColor(11, newColor11);
                }
                // The header text is the key in bw. It is added once while the rule is broken
                // and removed once the rule holds, so the same string must be used for both.
                // Changing the wording here while an old entry is still in the list would leave
                // that old entry behind.
                string header = "гр. 11 >= гр. 13";
                if (!res1 && !bw.Contains(header))
                    bw.Add(header);
                else if (res1)
                    bw.Remove(header);
                // The error display is refreshed after each rule, so the list on screen follows
                // bw as it changes.
                Errors_Change();
                string header2 = "гр. 12 >= гр. 14";
                if (!res2 && !bw.Contains(header2))
                    bw.Add(header2);
                else if (res2)
                    bw.Remove(header2);
                Errors_Change();
                string header3 = "гр. 8 >= гр. 9";
                if (!res3 && !bw.Contains(header3))
                    bw.Add(header3);
                else if (res3)
                    bw.Remove(header3);
                Errors_Change();
                // From here on, headers 4, 5 and 8 to 11 name the both-zero-or-both-non-zero
                // rules; the greater-or-equal rules use headers 1 to 3, 6 and 7.
                string header4 = "если гр.2 <> 0, то гр.3 <> 0 и наоборот";
                if (!res4 && !bw.Contains(header4))
                    bw.Add(header4);
                else if (res4)
                    bw.Remove(header4);
                Errors_Change();
                string header5 = "если гр.4 <> 0, то гр.5 <> 0 и наоборот";
                if (!res5 && !bw.Contains(header5))
                    bw.Add(header5);
                else if (res5)
                    bw.Remove(header5);
                Errors_Change();
                string header6 = "гр. 1 >= гр. 12";
                if (!res6 && !bw.Contains(header6))
                    bw.Add(header6);
                else if (res6)
                    bw.Remove(header6);
                Errors_Change();
                string header7 = "гр. 1 >= гр. 8";
                if (!res7 && !bw.Contains(header7))
                    bw.Add(header7);
                else if (res7)
                    bw.Remove(header7);
                Errors_Change();
                string header8 = "если гр.8 <> 0, то гр.7 <> 0 и наоборот";
                if (!res8 && !bw.Contains(header8))
                    bw.Add(header8);
                else if (res8)
                    bw.Remove(header8);
                Errors_Change();
                string header9 = "если гр.12 <> 0, то гр.11 <> 0 и наоборот";
                if (!res9 && !bw.Contains(header9))
                    bw.Add(header9);
                else if (res9)
                    bw.Remove(header9);
                Errors_Change();
                string header10 = "если гр.14 <> 0, то гр.13 <> 0 и наоборот";
                if (!res10 && !bw.Contains(header10))
                    bw.Add(header10);
                else if (res10)
                    bw.Remove(header10);
                Errors_Change();
                string header11 = "если гр.16 <> 0, то гр.15 <> 0 и наоборот";
                if (!res11 && !bw.Contains(header11))
                    bw.Add(header11);
                else if (res11)
                    bw.Remove(header11);
                // Runs after the last rule, so the display shows all eleven results before the
                // save state is decided.
                Errors_Change();
                // Saving is allowed only while bw is empty, so any entry in the list, from
                // these rules or from anywhere else that fills it, keeps the button disabled.
                SaveBtn.Enabled = (bw.Count == 0);
                // Runs once more after SaveBtn.Enabled is set, so the display is refreshed again
                // after the save state changes.
                Errors_Change();
            }
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the container only on an explicit dispose and only if it was created; the
            // base class always gets its own Dispose call afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Empty body: this class builds no designer controls of its own, so the fields and
        /// captions used above come from the base editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
