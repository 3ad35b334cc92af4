/*
 * An editor for one record of flight figures, built on SellaBex_Add and its FireEditor controls,
 * that checks entered numbers against each other and saves the record as a Hashtable. The
 * constructor runs the setup handler once, which makes every value nullable, colors captions and
 * hooks twelve numeric controls to Avia_15_LogControl2. Every change in those controls reruns
 * eleven cross-field checks, paints failing caption pairs LightPink, keeps one message per failed
 * check in bw and enables SaveBtn only while bw is empty. OnSave clears bw, runs the separate
 * aircraft-type and flight-hours check in Avia_15_LogControl4, and then either passes an id plus
 * twenty control values to SaveAndClose or posts that check's message.
 */
using Common;
using Common.Forms;
using DataBaseSQLite;
using Interfaces;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Форма добавления/редактирования (авиационной деятельности) - полетов в расчетном периоде (Форма N 15).
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_15_Add : SellaBex_Add
    {
        /// <summary>
        /// Container released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Конструктор формы.
        /// </summary>
        /// <param name="avia_15">Родительская форма.</param>
        /// <param name="EditState">Состояние формы: На добавление, На изменения или На просмотр.</param>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_15_Add(Avia_15 avia_15, Interfaces.CommonEnums.RowEditorState EditState)
            : base(avia_15, EditState)
        {
            // The setup handler is called directly with null sender and arguments, which it never
            // reads, so it runs once during construction after the base constructor has returned.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        /// <summary>
        /// Установки, добавления нестандартной логики на контролы.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Параметр события.</param>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value in MyVals is made nullable so that any field may be left empty on this
            // form.
            for (Int32 C = 0; C < FireEditor.RECI.MyVals.Count; C++)
            {
                // ByIndex walks MyVals by position from 0 to Count - 1, so each value is reached
                // once.
                FireEditor.RECI.MyVals.ByIndex(C).IsNullable = true;
            }

            // Captions are first reset to the form's ForeColor so that only the four key fields
            // set just below (nYear, zona, ter, alo) stand out in blue.
            for (Int32 C = 0; C < FireEditor.RECI.ControlCollect.Count; C++)
            {
                // ControlCollect is walked by index here, while the lines below reach single
                // controls by name through MyControls.
                FireEditor.RECI.ControlCollect[C].FieldCaption.ForeColor = this.ForeColor;
            }

            ((FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["zona"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["alo"] as RowEdit).FieldCaption).ForeColor = Color.Blue;

            (FireEditor.RECI.MyControls["nIsdmPl"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nIsdmPokr"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nAbPl"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nAbPokr"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nPotushPl"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nPotushPokr"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nPotushPlPdps"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nPotushPokrPdps"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nPotushKol"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nPotushKolPdps"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nIsdmKol"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
            (FireEditor.RECI.MyControls["nAbKol"] as RowEdit).OnValueChanged += new EventHandler(Avia_15_LogControl2);
        }//FireEditor_OnEditorEndLoad

        /// <summary>
        /// Событие при нажатии (Применить).
        /// </summary>
        protected override void OnSave()
        {
            // Messages left by earlier change checks are dropped and Errors_Change is called, so
            // within this method the decision to save rests on Avia_15_LogControl4 alone.
            bw.Clear();
            Errors_Change();

            //---Проверка значений по логическим контролям.
            if (Avia_15_LogControl4())
            {
                //---Проверку пройдена, сохранение введенных значений.
                Hashtable htTemp = new Hashtable();

                // Convert.ToString turns a null id into an empty string, so both null and empty
                // mean a new record and get a fresh identifier from cGuid.Guid().
                if (String.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    htTemp["id"] = cGuid.Guid();
                }
                else
                {
                    // An existing id is kept, converted to a string, so the table carries the same
                    // key the record was loaded with.
                    htTemp["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // Each table key matches the control name it is read from, and values go in
                // exactly as GetValue returns them, with no conversion here.
                htTemp["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                htTemp["zona"] = (FireEditor.RECI.MyControls["zona"] as RowEdit).GetValue();
                htTemp["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                htTemp["alo"] = (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();
                htTemp["nIsdmKol"] = (FireEditor.RECI.MyControls["nIsdmKol"] as RowEdit).GetValue();
                htTemp["nIsdmPl"] = (FireEditor.RECI.MyControls["nIsdmPl"] as RowEdit).GetValue();
                htTemp["nIsdmPokr"] = (FireEditor.RECI.MyControls["nIsdmPokr"] as RowEdit).GetValue();
                htTemp["nAbKol"] = (FireEditor.RECI.MyControls["nAbKol"] as RowEdit).GetValue();
                htTemp["nAbPl"] = (FireEditor.RECI.MyControls["nAbPl"] as RowEdit).GetValue();
                htTemp["nAbPokr"] = (FireEditor.RECI.MyControls["nAbPokr"] as RowEdit).GetValue();
                htTemp["nPotushKol"] = (FireEditor.RECI.MyControls["nPotushKol"] as RowEdit).GetValue();
                htTemp["nPotushPl"] = (FireEditor.RECI.MyControls["nPotushPl"] as RowEdit).GetValue();
                htTemp["nPotushPokr"] = (FireEditor.RECI.MyControls["nPotushPokr"] as RowEdit).GetValue();
                htTemp["nPotushKolPdps"] = (FireEditor.RECI.MyControls["nPotushKolPdps"] as RowEdit).GetValue();
                htTemp["nPotushPlPdps"] = (FireEditor.RECI.MyControls["nPotushPlPdps"] as RowEdit).GetValue();
                htTemp["nPotushPokrPdps"] = (FireEditor.RECI.MyControls["nPotushPokrPdps"] as RowEdit).GetValue();
                // nPr and nSp are saved without any check, while cVs and nNal are saved after
                // Avia_15_LogControl4 has compared them.
                htTemp["nPr"] = (FireEditor.RECI.MyControls["nPr"] as RowEdit).GetValue();
                htTemp["nSp"] = (FireEditor.RECI.MyControls["nSp"] as RowEdit).GetValue();
                htTemp["cVs"] = (FireEditor.RECI.MyControls["cVs"] as RowEdit).GetValue();
                htTemp["nNal"] = (FireEditor.RECI.MyControls["nNal"] as RowEdit).GetValue();


                // Reached only when Avia_15_LogControl4 returns true; the filled table goes to
                // SaveAndClose in the base class.
                SaveAndClose(htTemp);
            }//if
            #region Если условия проверки не прошли.
            else
            {
                //---Если логика не выполняется. Создадим сообщение об ошибке, но только один раз на одно условие.
                String MessageBuffer;

                // This is the same text that Avia_15_LogControl2 removes, so the next edit of any
                // watched numeric field clears this message from bw.
                MessageBuffer = "если указан тип ВС - необходимо указать количество часов налета и наоборот";
                // The message text serves as its own key in bw, and the Contains test keeps it
                // from being listed twice.
                if (!bw.Contains(MessageBuffer))
                {
                    bw.Add(MessageBuffer);
                }

                // Called again after bw changed so the new message is shown.
                Errors_Change();
            }//else
            #endregion
        }//OnSave

        /// <summary>
        /// Логическая проверка для контролов.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="e">Параметр события.</param>
        private void Avia_15_LogControl2(object sender, EventArgs e)
        {
            //---Проверка значений по логическим контролям.
            if ((FireEditor.RECI.MyControls["nIsdmPl"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nIsdmPokr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nAbPl"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nAbPokr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPotushPl"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPotushPokr"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPotushPlPdps"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPotushPokrPdps"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPotushKol"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nPotushKolPdps"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nIsdmKol"] as RowEdit).HasChanged
                || (FireEditor.RECI.MyControls["nAbKol"] as RowEdit).HasChanged)
            {
               // Receives the twelve values in the order they are passed below: 0 nIsdmPl, 1
               // nIsdmPokr, 2 nAbPl, 3 nAbPokr, 4 nPotushPl, 5 nPotushPokr, 6 nPotushPlPdps, 7
               // nPotushPokrPdps, 8 nPotushKol, 9 nPotushKolPdps, 10 nIsdmKol, 11 nAbKol.
               decimal[] DecimalArray;
                // Each flag starts false and is set true only when its check passes; a false flag
                // later paints two captions and adds one message to bw.
                Boolean
                    IsBoolOk_1 = false,
                    IsBoolOk_2 = false,
                    IsBoolOk_3 = false,
                    IsBoolOk_4 = false,
                    IsBoolOk_5 = false,
                    IsBoolOk_6 = false,
                    IsBoolOk_7 = false,
                    IsBoolOk_8 = false,
                    IsBoolOk_9 = false,
                    IsBoolOk_10 = false,
                    IsBoolOk_11 = false;

                // The method gets this far only when at least one of the twelve watched controls
                // reports HasChanged. The result of IsArrayOfNumbersOk is combined with the first
                // comparison only; the checks after it read DecimalArray directly.
                if (IsArrayOfNumbersOk(out DecimalArray,
                    (FireEditor.RECI.MyControls["nIsdmPl"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nIsdmPokr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nAbPl"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nAbPokr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPotushPl"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPotushPokr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPotushPlPdps"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPotushPokrPdps"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPotushKol"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nPotushKolPdps"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nIsdmKol"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nAbKol"] as RowEdit).GetValue()
                    ) && DecimalArray[0] >= DecimalArray[1])
                {
                    // Check 1: nIsdmPl must be at least nIsdmPokr; for example 5 and 7 fails,
                    // while 7 and 5 or 5 and 5 pass.
                    IsBoolOk_1 = true;//гр.2 >= гр.3
                }

                // Check 2: nAbPl must be at least nAbPokr.
                if (DecimalArray[2] >= DecimalArray[3])
                {
                    IsBoolOk_2 = true;//гр.5 >= гр.6
                }

                // Check 3: nPotushPl must be at least nPotushPokr.
                if (DecimalArray[4] >= DecimalArray[5])
                {
                    IsBoolOk_3 = true;//гр.8 >= гр.9
                }

                // Check 4: nPotushPlPdps must be at least nPotushPokrPdps.
                if (DecimalArray[6] >= DecimalArray[7])
                {
                    IsBoolOk_4 = true;//гр.11 >= гр.12
                }

                // Check 5: nPotushKol must be at least nPotushKolPdps.
                if (DecimalArray[8] >= DecimalArray[9])
                {
                    IsBoolOk_5 = true;//гр.7 >= гр.10
                }

                // Check 6 compares across groups: nPotushPl must be at least nPotushPlPdps.
                if (DecimalArray[4] >= DecimalArray[6])
                {
                    IsBoolOk_6 = true;//гр.8 >= гр.11
                }

                // Check 7: nPotushPokr must be at least nPotushPokrPdps.
                if (DecimalArray[5] >= DecimalArray[7])
                {
                    IsBoolOk_7 = true;//гр.9 >= гр.12
                }

                // Check 8: nIsdmPl and nIsdmKol must be both zero or both non-zero; for example 0
                // and 3 fails, 4 and 3 passes, 0 and 0 passes.
                if ((DecimalArray[0] == 0 && DecimalArray[10] == 0) || (DecimalArray[0] != 0 && DecimalArray[10] != 0))
                {
                    IsBoolOk_8 = true;//если гр.1 <> 0, то гр.2 <> 0 и наоборот
                }

                // Check 9: nAbPl and nAbKol must be both zero or both non-zero.
                if ((DecimalArray[2] == 0 && DecimalArray[11] == 0) || (DecimalArray[2] != 0 && DecimalArray[11] != 0))
                {
                    IsBoolOk_9 = true;//если гр.4 <> 0, то гр.5 <> 0 и наоборот
                }

                // Check 10: nPotushPl and nPotushKol must be both zero or both non-zero.
                if ((DecimalArray[4] == 0 && DecimalArray[8] == 0) || (DecimalArray[4] != 0 && DecimalArray[8] != 0))
                {
                    IsBoolOk_10 = true;//если гр.7 <> 0, то гр.8 <> 0 и наоборот
                }

                // Check 11: nPotushPlPdps and nPotushKolPdps must be both zero or both non-zero.
                if ((DecimalArray[6] == 0 && DecimalArray[9] == 0) || (DecimalArray[6] != 0 && DecimalArray[9] != 0))
                {
                    IsBoolOk_11 = true;//если гр.10 <> 0, то гр.11 <> 0 и наоборот
                }

                //=========Список контролов=========
                NorlafenLabel
                    label_1 = (FireEditor.RECI.MyControls["nIsdmPl"] as RowEdit).FieldCaption,
                    label_2 = (FireEditor.RECI.MyControls["nIsdmKol"] as RowEdit).FieldCaption,
                    label_3 = (FireEditor.RECI.MyControls["nIsdmPokr"] as RowEdit).FieldCaption,
                    label_4 = (FireEditor.RECI.MyControls["nAbPl"] as RowEdit).FieldCaption,
                    label_5 = (FireEditor.RECI.MyControls["nAbKol"] as RowEdit).FieldCaption,
                    label_6 = (FireEditor.RECI.MyControls["nAbPokr"] as RowEdit).FieldCaption,
                    label_7 = (FireEditor.RECI.MyControls["nPotushPl"] as RowEdit).FieldCaption,
                    label_8 = (FireEditor.RECI.MyControls["nPotushPokr"] as RowEdit).FieldCaption,
                    label_9 = (FireEditor.RECI.MyControls["nPotushPlPdps"] as RowEdit).FieldCaption,
                    label_10 = (FireEditor.RECI.MyControls["nPotushPokrPdps"] as RowEdit).FieldCaption,
                    label_11 = (FireEditor.RECI.MyControls["nPotushKol"] as RowEdit).FieldCaption,
                    label_12 = (FireEditor.RECI.MyControls["nPotushKolPdps"] as RowEdit).FieldCaption;

                //Сначала все перекрасим в стандартный цвет.
                label_12.BackColor = label_11.BackColor = label_10.BackColor = label_9.BackColor = label_8.BackColor = label_7.BackColor = label_6.BackColor = label_5.BackColor = label_4.BackColor = label_3.BackColor = label_2.BackColor = label_1.BackColor = Color.FromName("Control");
                
                //Выбираем цвет контрола в случае верного выполнения проверки. В случае невыполнения проверки цвет контрола будет отличаться от цвета контрола в случае проверки.=====
                Color BackColor1 = IsBoolOk_1 ? Color.FromName("Control") : Color.LightPink;
                // Each of these colors is used only inside the branch where its flag is false, so
                // every color actually painted below is LightPink.
                Color BackColor2 = IsBoolOk_2 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor3 = IsBoolOk_3 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor4 = IsBoolOk_4 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor5 = IsBoolOk_5 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor6 = IsBoolOk_6 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor7 = IsBoolOk_7 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor8 = IsBoolOk_8 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor9 = IsBoolOk_9 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor10 = IsBoolOk_10 ? Color.FromName("Control") : Color.LightPink;
                Color BackColor11 = IsBoolOk_11 ? Color.FromName("Control") : Color.LightPink;

                //_____Раскрашиваем контролы, если они не прошли проверку.===
                //---1. гр.2 >= гр.3.
                if (!IsBoolOk_1)
                {
                    // Because all twelve captions were reset to Control first, a pair that passes
                    // now loses any pink left by an earlier edit. A caption that belongs to
                    // several checks, such as nPotushPl in checks 3, 6 and 10, stays pink if any
                    // one of them fails. Here label_1 and label_3 are nIsdmPl and nIsdmPokr.
                    label_3.BackColor = label_1.BackColor = BackColor1;
                }

                //---2. гр.5 >= гр.6.
                if (!IsBoolOk_2)
                {
                    // Label numbers follow the caption list above, not DecimalArray indices:
                    // label_4 and label_6 are nAbPl and nAbPokr.
                    label_6.BackColor = label_4.BackColor = BackColor2;
                }

                //---3. гр.8 >= гр.9.
                if (!IsBoolOk_3)
                {
                    // label_7 and label_8 are nPotushPl and nPotushPokr.
                    label_8.BackColor = label_7.BackColor = BackColor3;
                }

                //---4. гр.11 >= гр.12.
                if (!IsBoolOk_4)
                {
                    // label_9 and label_10 are nPotushPlPdps and nPotushPokrPdps.
                    label_10.BackColor = label_9.BackColor = BackColor4;
                }

                //---5. гр.7 >= гр.10.
                if (!IsBoolOk_5)
                {
                    // label_11 and label_12 are nPotushKol and nPotushKolPdps.
                    label_12.BackColor = label_11.BackColor = BackColor5;
                }

                //---6. гр.8 >= гр.11.
                if (!IsBoolOk_6)
                {
                    // Check 6 paints nPotushPl and nPotushPlPdps, which may already be pink from
                    // checks 3 or 4.
                    label_9.BackColor = label_7.BackColor = BackColor6;
                }

                //---7. гр.9 >= гр.12.
                if (!IsBoolOk_7)
                {
                    // Check 7 paints nPotushPokr and nPotushPokrPdps.
                    label_10.BackColor = label_8.BackColor = BackColor7;
                }

                //---8. гр.1 <> 0 то гр.2 <> 0 и наоборот.
                if (!IsBoolOk_8)
                {
                    // label_2 is nIsdmKol, paired here with nIsdmPl.
                    label_2.BackColor = label_1.BackColor = BackColor8;
                }

                //---9. гр.4 <> 0 то гр.5 <> 0 и наоборот.
                if (!IsBoolOk_9)
                {
                    // label_5 is nAbKol, paired here with nAbPl.
                    label_5.BackColor = label_4.BackColor = BackColor9;
                }

                //---10. гр.7 <> 0 то гр.8 <> 0 и наоборот.
                if (!IsBoolOk_10)
                {
                    // Check 10 pairs nPotushPl (label_7) with nPotushKol (label_11).
                    label_11.BackColor = label_7.BackColor = BackColor10;
                }

                //---11. гр.10 <> 0 то гр.11 <> 0 и наоборот.
                if (!IsBoolOk_11)
                {
                    // Check 11 pairs nPotushPlPdps (label_9) with nPotushKolPdps (label_12).
                    label_12.BackColor = label_9.BackColor = BackColor11;
                }
                //______________/Раскрашиваем контролы, если они не прошли проверку.________________

                String MessageBuffer_1 = "гр.2 >= гр.3";
                // Each message text is its own key in bw. It is added once while its check fails
                // and removed as soon as the check passes, so bw holds one entry for each check
                // that is failing right now.
                if (!IsBoolOk_1 && !bw.Contains(MessageBuffer_1))
                {
                    bw.Add(MessageBuffer_1);
                }
                else if (IsBoolOk_1)
                {
                    // A passing check removes its message whether or not it was present.
                    bw.Remove(MessageBuffer_1);
                }
                // Errors_Change runs after several of these updates and again at the end, so the
                // last call sees the complete list.
                Errors_Change();

                // Same add-or-remove pattern for check 2.
                String MessageBuffer_2 = "гр.5 >= гр.6";
                if (!IsBoolOk_2 && !bw.Contains(MessageBuffer_2))
                {
                    bw.Add(MessageBuffer_2);
                }
                else if (IsBoolOk_2)
                {
                    bw.Remove(MessageBuffer_2);
                }

                // Same pattern for check 3.
                String MessageBuffer_3 = "гр.8 >= гр.9";
                if (!IsBoolOk_3 && !bw.Contains(MessageBuffer_3))
                {
                    bw.Add(MessageBuffer_3);
                }
                else if (IsBoolOk_3)
                {
                    bw.Remove(MessageBuffer_3);
                }
                Errors_Change();

                // Same pattern for check 4.
                String MessageBuffer_4 = "гр.11 >= гр.12";
                if (!IsBoolOk_4 && !bw.Contains(MessageBuffer_4))
                {
                    bw.Add(MessageBuffer_4);
                }
                else if (IsBoolOk_4)
                {
                    bw.Remove(MessageBuffer_4);
                }

                // Same pattern for check 5.
                String MessageBuffer_5 = "гр.7 >= гр.10";
                if (!IsBoolOk_5 && !bw.Contains(MessageBuffer_5))
                {
                    bw.Add(MessageBuffer_5);
                }
                else if (IsBoolOk_5)
                {
                    bw.Remove(MessageBuffer_5);
                }
                Errors_Change();

                // Same pattern for check 6.
                String MessageBuffer_6 = "гр.8 >= гр.11";
                if (!IsBoolOk_6 && !bw.Contains(MessageBuffer_6))
                {
                    bw.Add(MessageBuffer_6);
                }
                else if (IsBoolOk_6)
                {
                    bw.Remove(MessageBuffer_6);
                }

                // Same pattern for check 7.
                String MessageBuffer_7 = "гр.9 >= гр.12";
                if (!IsBoolOk_7 && !bw.Contains(MessageBuffer_7))
                {
                    bw.Add(MessageBuffer_7);
                }
                else if (IsBoolOk_7)
                {
                    bw.Remove(MessageBuffer_7);
                }
                Errors_Change();

                // Same pattern for check 8, the zero or non-zero pairing of nIsdmPl and nIsdmKol.
                String MessageBuffer_8 = "если гр.1 <> 0, то гр.2 <> 0 и наоборот";
                if (!IsBoolOk_8 && !bw.Contains(MessageBuffer_8))
                {
                    bw.Add(MessageBuffer_8);
                }
                else if (IsBoolOk_8)
                {
                    bw.Remove(MessageBuffer_8);
                }
                Errors_Change();

                // Same pattern for check 9.
                String MessageBuffer_9 = "если гр.4 <> 0, то гр.5 <> 0 и наоборот";
                if (!IsBoolOk_9 && !bw.Contains(MessageBuffer_9))
                {
                    bw.Add(MessageBuffer_9);
                }
                else if (IsBoolOk_9)
                {
                    bw.Remove(MessageBuffer_9);
                }
                Errors_Change();

                // Same pattern for check 10.
                String MessageBuffer_10 = "если гр.7 <> 0, то гр.8 <> 0 и наоборот";
                if (!IsBoolOk_10 && !bw.Contains(MessageBuffer_10))
                {
                    bw.Add(MessageBuffer_10);
                }
                else if (IsBoolOk_10)
                {
                    bw.Remove(MessageBuffer_10);
                }
                Errors_Change();

                // Same pattern for check 11.
                String MessageBuffer_11 = "если гр.10 <> 0, то гр.11 <> 0 и наоборот";
                if (!IsBoolOk_11 && !bw.Contains(MessageBuffer_11))
                {
                    bw.Add(MessageBuffer_11);
                }
                else if (IsBoolOk_11)
                {
                    bw.Remove(MessageBuffer_11);
                }
                // The aircraft-type message that OnSave adds is dropped on any watched edit,
                // whether or not cVs or nNal changed; it comes back only if OnSave fails that
                // check again.
                bw.Remove("если указан тип ВС - необходимо указать количество часов налета и наоборот");
                Errors_Change();

                // Called a second time in a row with no change to bw in between.
                Errors_Change();
                                
                // The button is enabled only while no message remains; for example, a single
                // failed check such as nIsdmPl 5 with nIsdmPokr 7 leaves one entry and disables
                // it.
                SaveBtn.Enabled = (bw.Count == 0);
            }//if
        }//Avia_15_LogControl2

        /// <summary>
        /// Логическая проверка для контролов.
        /// </summary>
        private Boolean Avia_15_LogControl4()
        {
            // SystemBoolOk is the result. Boolean1 stays true while nNal reads as "0", and
            // Boolean2 turns true only when cVs returns null.
            Boolean
                SystemBoolOk = true,
                Boolean1 = true,
                Boolean2 = false;

            //1. Если указан тип ВС - необходимо указать количество часов налета и наоборот.
            if ((FireEditor.RECI.MyControls["nNal"] is RowEdit) && Convert.ToString((FireEditor.RECI.MyControls["nNal"] as RowEdit).GetValue()) != "0")
            {
                // Any nNal value other than the text "0", including a null or empty one, clears
                // Boolean1. If the nNal control is not a RowEdit, Boolean1 stays true.
                Boolean1 = false;
            }
            if ((FireEditor.RECI.MyControls["cVs"] is RowEdit) && (FireEditor.RECI.MyControls["cVs"] as RowEdit).GetValue() == null)
            {
                // Only a null from cVs counts as no type given; an empty string counts as a type.
                Boolean2 = true;
            }
            // The check fails when exactly one side is filled. nNal 12 with cVs null gives
            // Boolean1 false and Boolean2 true, so it fails. nNal "0" with cVs null passes, and
            // nNal 12 with a type set also passes.
            if ((!Boolean1 && Boolean2) || (Boolean1 && !Boolean2))
            {
                SystemBoolOk = false;
            }

            // A true result lets OnSave build the table and call SaveAndClose.
            return SystemBoolOk;
        }//Avia_15_LogControl4

        /// <summary>
        /// Освобождение ресурсов формы.
        /// </summary>
        /// <param name="disposing">true - освободить управляемые ресурсы.</param>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit dispose and only if it exists;
            // base.Dispose runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Необходимый метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
    }
}
