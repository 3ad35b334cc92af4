/*
 * Editor form for one record. The constructor runs the setup handler itself: it makes every value
 * nullable, recolours the captions and hooks four numeric fields so that each edit rechecks two
 * "greater or equal" pairs. Those checks highlight the offending captions, keep the warning list
 * bw in step and enable Save only while bw is empty. On save, a birth/graduation date check runs
 * first, and only an empty result lets the field values be packed into a Hashtable for
 * SaveAndClose. bw, Errors_Change, SaveBtn and SaveAndClose are inherited, not declared here.
 */
#define CODE_ANALYSIS

using System;
using System.Windows.Forms;
using System.Collections;
using Common;
using Common.Forms;
using DataBaseSQLite;
using System.Data;
using System.Data.SQLite;
using Interfaces;
using Data.SellaBex.Model;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// SuppressMessageAttribute is conditional on CODE_ANALYSIS, so these suppressions take effect
    /// only because of the #define at the top of the file.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_14_Add : SellaBex_Add
    {
        private System.ComponentModel.IContainer components;
        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_14_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
        {
            // В конструкторе осуществим определение обработчиков событий:

            FireEditor_OnEditorEndLoad(FireEditor, null); // Для доступа к объектам редактора необходимо, чтобы редактор осуществил все свои преобразования. Этому соответствует событие OnEditorEndLoad. Вручную вызовем обработчик этого события.
        }





        #endregion

        #region Обработчики событий



        //  Этот обработчик содержит код, который произведет нужные нам преобразования на ЭФ
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            //Разрешаем пустые значения всем контролам 
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                // Every value is made nullable before any handler is wired, so empty fields get
                // past the editor's own value rules and only the checks in this class judge the
                // record.
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            //ЗАГОЛОВКИ:
            //  цвет текста заголовков полей
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                // Every caption first gets the form's text colour; the five blue assignments that
                // follow must come after this loop or they would be overwritten.
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }


            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;

            (FireEditor.RECI.MyControls["FIO"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["nKatObraz"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["nDrYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue; ;

            //ПОЛЯ
            (FireEditor.RECI.MyControls["nStag"] as RowEdit).OnValueChanged += new EventHandler(Avia_14_LogControl2);
            (FireEditor.RECI.MyControls["nStagLetnab"] as RowEdit).OnValueChanged += new EventHandler(Avia_14_LogControl2);
            (FireEditor.RECI.MyControls["nNalAll"] as RowEdit).OnValueChanged += new EventHandler(Avia_14_LogControl2);
            (FireEditor.RECI.MyControls["nNalOhr"] as RowEdit).OnValueChanged += new EventHandler(Avia_14_LogControl2);
        }

        /// <summary>
        /// Обработчик события сохранения данных
        /// </summary>
        protected override void OnSave()
        {
            // An empty string means both date checks below passed; any text is the full set of
            // date messages.
            string Ferrors = Avia_14_LogControl3();
            if (Ferrors.Length == 0)
            {
                System.Collections.Hashtable Rec_HashTable = new System.Collections.Hashtable();

                // A null or empty id marks a new record, which gets a fresh key from cGuid here;
                // an existing id is kept as its string form.
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    Rec_HashTable["id"] = cGuid.Guid();
                }
                else
                {
                    Rec_HashTable["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }

                // Each key is read from the control of the same name; a name with no matching
                // RowEdit makes the cast null and the GetValue call throws.
                Rec_HashTable["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                Rec_HashTable["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                Rec_HashTable["FIO"] = (FireEditor.RECI.MyControls["FIO"] as RowEdit).GetValue();
                Rec_HashTable["nDrYear"] = (FireEditor.RECI.MyControls["nDrYear"] as RowEdit).GetValue();
                Rec_HashTable["dVypusk"] = (FireEditor.RECI.MyControls["dVypusk"] as RowEdit).GetValue();
                Rec_HashTable["cDolg"] = (FireEditor.RECI.MyControls["cDolg"] as RowEdit).GetValue();
                Rec_HashTable["nClass"] = (FireEditor.RECI.MyControls["nClass"] as RowEdit).GetValue();
                Rec_HashTable["AviaPatrolAdmission"] = (FireEditor.RECI.MyControls["AviaPatrolAdmission"] as RowEdit).GetValue();
                Rec_HashTable["PpsAdmission"] = (FireEditor.RECI.MyControls["PpsAdmission"] as RowEdit).GetValue();
                Rec_HashTable["DpsAdmission"] = (FireEditor.RECI.MyControls["DpsAdmission"] as RowEdit).GetValue();
                Rec_HashTable["VsuAdmission"] = (FireEditor.RECI.MyControls["VsuAdmission"] as RowEdit).GetValue();
                Rec_HashTable["OsadkiAdmission"] = (FireEditor.RECI.MyControls["OsadkiAdmission"] as RowEdit).GetValue();
                Rec_HashTable["nKatObraz"] = (FireEditor.RECI.MyControls["nKatObraz"] as RowEdit).GetValue();
                Rec_HashTable["cObraz"] = (FireEditor.RECI.MyControls["cObraz"] as RowEdit).GetValue();
                Rec_HashTable["LetnabYear"] = (FireEditor.RECI.MyControls["LetnabYear"] as RowEdit).GetValue();
                Rec_HashTable["nStag"] = (FireEditor.RECI.MyControls["nStag"] as RowEdit).GetValue();
                Rec_HashTable["nStagLetnab"] = (FireEditor.RECI.MyControls["nStagLetnab"] as RowEdit).GetValue();
                Rec_HashTable["nNalAll"] = (FireEditor.RECI.MyControls["nNalAll"] as RowEdit).GetValue();
                Rec_HashTable["nNalOhr"] = (FireEditor.RECI.MyControls["nNalOhr"] as RowEdit).GetValue();
                Rec_HashTable["YearKpk"] = (FireEditor.RECI.MyControls["YearKpk"] as RowEdit).GetValue();
                Rec_HashTable["NameKpk"] = (FireEditor.RECI.MyControls["NameKpk"] as RowEdit).GetValue();
                Rec_HashTable["YearVlek"] = (FireEditor.RECI.MyControls["YearVlek"] as RowEdit).GetValue();
                Rec_HashTable["NameVlek"] = (FireEditor.RECI.MyControls["NameVlek"] as RowEdit).GetValue();


                // The table holds the id plus one entry per field copied above, keyed exactly by
                // the control names.
                SaveAndClose(Rec_HashTable);
            }
            else
            {
                // The date messages are added only once, so pressing Save repeatedly does not
                // stack duplicate entries.
                if (!bw.Contains(Ferrors))
                    bw.Add(Ferrors);
                Errors_Change();
            }
        }


        /// <summary>Проверка соотношений граф 8 и 9, 10 и 11</summary>
        private void Avia_14_LogControl2(object sender, EventArgs e)
        {
            // The checks run only when at least one of the four watched fields has changed;
            // otherwise the captions and bw are left as they were.
            if ((FireEditor.RECI.MyControls["nStag"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls["nStagLetnab"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nNalAll"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls["nNalOhr"] as RowEdit).HasChanged)
            {
                decimal[] mass;
                bool isCompOK9 = false; //Проверка графы 9
                bool isCompOK10 = false; //Проверка графы10


                if (IsArrayOfNumbersOk(out mass, (FireEditor.RECI.MyControls["nStag"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls["nStagLetnab"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nNalAll"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls["nNalOhr"] as RowEdit).GetValue()))
                {
                    // Example: nStag 12 and nStagLetnab 5 give 12 >= 5, so isCompOK9 becomes true;
                    // 3 and 5 leave it false.
                    if (mass[0] >= mass[1])
                    {
                        isCompOK9 = true;
                    }

                }
                // Example: nNalAll 40 and nNalOhr 40 pass, because equal values satisfy the >=
                // rule.
                if (mass[2] >= mass[3])
                {
                    isCompOK10 = true;
                }
                //определим пуросвет заголовков поля 8,9,10,11
                NorlafenLabel lab8 = (FireEditor.RECI.MyControls["nStag"] as RowEdit).FieldCaption;
                // All four captions are reset to the system Control colour first, so a caption
                // painted pink earlier clears as soon as its pair becomes valid.
                NorlafenLabel lab9 = (FireEditor.RECI.MyControls["nStagLetnab"] as RowEdit).FieldCaption;
                (FireEditor.RECI.MyControls["nNalAll"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nNalOhr"] as RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                lab9.BackColor = lab8.BackColor = Color.FromName("Control");

                // A passing pair keeps the neutral Control colour and a failing pair turns light
                // pink; only the failing case is applied below.
                Color color9 = isCompOK9 ? Color.FromName("Control") : Color.LightPink;
                Color color10 = isCompOK10 ? Color.FromName("Control") : Color.LightPink;

                // The first failing pair paints both the nStag and nStagLetnab captions, so the
                // user sees which two fields conflict.
                if (!isCompOK9)
                {
                    NorlafenLabel lab10 = (FireEditor.RECI.MyControls["nStag"] as RowEdit).FieldCaption;
                    (FireEditor.RECI.MyControls["nStagLetnab"] as RowEdit).FieldCaption.BackColor = color9;
                    lab10.BackColor = color9;
                }
                // The second failing pair paints the nNalAll and nNalOhr captions in the same way.
                if (!isCompOK10)
                {
                    NorlafenLabel lab11 = (FireEditor.RECI.MyControls["nNalAll"] as RowEdit).FieldCaption;
                    (FireEditor.RECI.MyControls["nNalOhr"] as RowEdit).FieldCaption.BackColor = color10;
                    lab11.BackColor = color10;
                }
                //1. Графа 8 ≥ графа 9
                string Avia_1_BadSF_txt = "графа 8 >= графа 9";
                // The message is added only if it is not already present, so repeated edits of a
                // failing pair keep a single entry.
                if (!isCompOK9 && !bw.Contains(Avia_1_BadSF_txt))
                {//увеличение списка предупреждений
                    bw.Add(Avia_1_BadSF_txt);
                }
                else if (isCompOK9)
                {//снижение списка предупреждений
                    // Once the pair is valid again, its message is taken out of bw.
                    bw.Remove(Avia_1_BadSF_txt);
                }
                Errors_Change();
                //2. Графа 10 ≥ графа 11
                string Avia_1_BadSF_2_txt = "графа 10 >= графа 11";
                if (!isCompOK10 && !bw.Contains(Avia_1_BadSF_2_txt))
                {//увеличение списка предупреждений
                    bw.Add(Avia_1_BadSF_2_txt);
                }
                else if (isCompOK10)
                {//снижение списка предупреждений
                    bw.Remove(Avia_1_BadSF_2_txt);
                }
                Errors_Change();
              
                Errors_Change();
                // Save is enabled only while no warnings remain, so any failing pair blocks saving
                // until it is corrected.
                SaveBtn.Enabled = bw.Count == 0;
            }
        }
        /// <summary>
        /// Проверка дат выпуска и дней рождения сотрудников
        /// </summary>
        /// <returns></returns>
        private string Avia_14_LogControl3()
        {
            string Ferrors = "";
            DateTime d1, d2;
            //переставляем месяц и день местами, получая формат dd.MM.yyyy
            string t1 = Convert.ToDateTime((FireEditor.RECI.MyControls["nDrYear"] as RowEdit).GetValue()).ToString("MM.dd.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            string t2 = Convert.ToDateTime((FireEditor.RECI.MyControls["dVypusk"] as RowEdit).GetValue()).ToString("MM.dd.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // Swaps the first two fields of "MM.dd.yyyy HH:mm:ss". Example: "03.07.1980 00:00:00"
            // becomes "07.03.1980 00:00:00" after the insert and remove. The reparse reads it as
            // dd.MM.yyyy whatever the machine's date format, so d1 and d2 are the dates entered.
            t1 = t1.Insert(6, t1.Substring(0, 3));
            t1 = t1.Remove(0, 3);
            d1 = DateTime.ParseExact(t1, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            t2 = t2.Insert(6, t2.Substring(0, 3));
            t2 = t2.Remove(0, 3);
            d2 = DateTime.ParseExact(t2, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // With Y as the current year, a birth year of Y or later is rejected, while a
            // graduation year of Y is accepted and only Y+1 or later is rejected.
            if (d1.Year >= DateTime.Today.Year || d2.Year > DateTime.Today.Year)
            {
                Ferrors += "Указанные значения года в гр.1 и(или) гр. 6.3 не могут быть занесены." + " \n";
            }
            // A birth date later than the graduation date adds a second message; equal dates pass.
            if (d1.Ticks > d2.Ticks)
            {
                Ferrors += "гр.1 < гр.6.3";
            }
            // bw is emptied and the display refreshed before returning, which also drops any pair
            // warnings; OnSave then puts back only the date messages.
            bw.Clear();
            Errors_Change();
            return Ferrors;
        }
        #endregion

        /// <summary>
        /// The components container is disposed only for an explicit dispose with a non-null
        /// container; base disposal runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
