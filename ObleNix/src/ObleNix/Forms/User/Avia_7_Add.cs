// ==============================
//     Форма добро/ввода новой 7-авиа
// ==============================
//

using System;
using System.Collections;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Common;
using DataBaseSQLite;
using Interfaces;
using Torsalin.Common;

namespace ObleNix.Forms.User
{
	/// <summary>
	/// Editor form for one 7-avia row that checks its counts and areas against each other and
	/// against the matching 4-avia row before saving. The constructor sets the fields up: every
	/// value becomes nullable, the four lookup keys get blue captions, and a live check is hooked
	/// to the change event of all 42 count and area fields. On each change the live check tests 35
	/// conditions, paints the captions of failing fields pink, and keeps one message per failing
	/// condition in the shared list bw. OnSave clears bw, looks up the 4-avia totals for the chosen
	/// codes and year, compares sums against them, and then either calls SaveAndClose or leaves
	/// messages in bw. The number of messages OnSave leaves behind is kept in saveErrorscount, and
	/// the live check compares bw against it to decide whether the Save button is enabled.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class Avia_7_Add : SellaBex_Add
	{
		/// <summary>
		/// Number of messages left in bw when OnSave last stopped, or zero after it reached
		/// SaveAndClose. The live check enables Save only while bw.Count equals this value, so
		/// messages OnSave left do not block the button by themselves. For example, if OnSave left
		/// 2 messages and bw.Count is still 2, Save is enabled; if the live check adds one and
		/// bw.Count becomes 3, Save is disabled.
		/// </summary>
		private int saveErrorscount;
		/// <summary>
		/// Set once the live check has run, so later changes are checked even when every field is
		/// back at its loaded value.
		/// </summary>
		private bool liveCheckRan;
		/// <summary>
		/// Container released in Dispose, which checks it for null first.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Passes the row and edit state to SellaBex_Add. FireEditor and its RECI collections must
		/// already exist when the base constructor returns, because the setup call below reads them
		/// at once.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public Avia_7_Add(Avia_7 avia_7, CommonEnums.RowEditorState EditState)
			: base(avia_7, EditState)
		{
			// Runs the field setup right after the base editor is built, instead of waiting for an
			// event. The handler reads neither argument, so passing null for the event data has no
			// effect.
			this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
		}

		/// <summary>
		/// Prepares the editor. Every stored value may be null, every caption takes the form's text
		/// colour with blue for the four lookup keys, and Avia_7_LogControlPart1 is attached to the
		/// OnValueChanged of each of the 42 count and area fields. Each lookup is an 'as RowEdit'
		/// cast followed by a member access, so a missing name or a control of another type throws
		/// NullReferenceException here. Calling this method a second time would attach the live
		/// check twice to each field, and each change would then run it twice.
		/// </summary>
		private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
		{
			// Marking every value nullable lets fields stay empty. The later checks read an empty
			// value as zero: Convert.ToInt32 and Convert.ToDecimal both return 0 for null.
			for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
				FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
			// Every caption is reset to the form's ForeColor first, so the blue applied next marks
			// only nYear, pri_kpri, ter and alo. These are the four values CheckInput uses to find
			// the 4-avia row.
			for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
				(FireEditor.RECI.ControlCollect[i].FieldCaption).ForeColor = this.ForeColor;
			(FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
			(FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
			(FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
			(FireEditor.RECI.MyControls["alo"] as RowEdit).FieldCaption.ForeColor = Color.Blue;

			(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolTill1Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom1Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom5Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom10Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom25Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom50Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom200Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolFrom1000Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolOver10000Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolAfter2Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolAfter3Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolAfter6Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nKolOver10Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlAfter2Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlAfter3Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlAfter6Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
			(FireEditor.RECI.MyControls["nPlOver10Ass"] as RowEdit).OnValueChanged += this.Avia_7_LogControlPart1;
		}

		/// <summary>
		/// Doubles each single quote so the value fits inside a quoted SQL literal; for example,
		/// a'b becomes a''b. Null stays null, and in CheckInput's string concatenation a null adds
		/// nothing, which gives the empty literal ''.
		/// </summary>
		private static string SqlQuote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Runs a query for nObnAv and nObnAvAss from avia_4, using the row whose pri_kpri, ter,
		/// alo and nYear equal the arguments. The three codes go through SqlQuote; the year is an
		/// int and is written as plain digits, e.g. nYear =2015 with no quotes. OnSave treats a
		/// null result or a result with no rows as no 4-avia data for these keys.
		/// </summary>
		private MyDataTable CheckInput(string pri_kpri, string ter, string alo, int year)
		{
			// OnSave compares the non-Ass sums with dt.GC(0, 0) and the Ass sums with dt.GC(0, 1),
			// matching the order nObnAv, nObnAvAss selected here. Reordering the select list would
			// swap the two comparisons.
			return VDB.SQLExec(
				"select nObnAv, nObnAvAss" + "\n" +
				"from avia_4" + "\n" +
				"where pri_kpri = '" + SqlQuote(pri_kpri) + "' and ter = '"
				+ SqlQuote(ter) + "' and alo = '" + SqlQuote(alo) + "' and nYear =" + year + " " );
		}

		/// <summary>
		/// Validates the row and saves it if every check passes. There are two branches. The save
		/// branch is taken when a key is empty, when a 4-avia row exists, or when every numeric
		/// field is zero; it compares sums with 4-avia only if a row was found, then calls
		/// SaveAndClose unless a comparison fails. The other branch is taken when all keys are set,
		/// no 4-avia row exists and some field is positive; it writes a message naming the keys
		/// into bw and does not save. Either way, a stop records the count of messages left in bw
		/// in saveErrorscount.
		/// </summary>
		protected override void OnSave()
		{
			// Starts with an empty bw. Messages from earlier live checks and earlier saves are
			// dropped, and only what this call adds remains; the live check adds its own messages
			// again on the next value change.
			bw.Clear();
			// Errors_Change is called after each change to bw, both here and in the live check, so
			// whatever it derives from bw follows the list.
			Errors_Change();
			// One slot for each of the four sum comparisons with 4-avia. A slot left null means
			// that comparison passed or did not run, and the loop that copies Err into bw skips
			// it.
			string[] Err = new string[4];
			// wrong4AviaNotFind picks the branch: true leads to the comparison and save, false to
			// the missing 4-avia message. Ok marks the all-zero case, in which the comparison is
			// skipped. OkFields_4avia is assigned and read only when no 4-avia row was found.
			bool wrong4AviaNotFind = false, Ok = false, OkFields_4avia;

			#region проверки готовности данных

			#region проверки входных параметров и наличия данных
			// The lookup runs before the null test below. Convert.ToString turns a null key into
			// an empty string and Convert.ToInt32 turns a null year into 0, so with empty keys the
			// query still runs with '' codes and year 0.
			MyDataTable dt = this.CheckInput(
				Convert.ToString((FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue()),
				Convert.ToString((FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue()),
				Convert.ToString((FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue()), 
				Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue()));

			// An empty key sends control to the save branch. Otherwise control goes there only
			// when the lookup returned at least one row. The empty-key case is decided before dt
			// is examined, so incomplete keys never lead to the missing 4-avia message.
			if ((FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue() == null ||
				(FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null ||
				(FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue() == null ||
				(FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null)
				wrong4AviaNotFind = true;
			else if (dt != null)
				if (dt.Count() != 0) wrong4AviaNotFind = true;
			
			// With no 4-avia row, the row can still be saved if it holds no data, meaning every
			// numeric field is empty or zero. If a value comes back as a decimal, Convert.ToInt32
			// rounds it to the nearest integer, with ties going to the even one: an area of 0.4 or
			// 0.5 becomes 0 and does not count as data, while 0.6 becomes 1 and does.
			if (dt == null || dt.Count() == 0)
			{
				// Assumed true until a positive value is found. Only > 0 is tested, so a negative
				// value such as -5 does not clear it.
				OkFields_4avia = true;

				// The Hashtable only gathers the 42 values so they can be looped over; its keys
				// are never read. Its enumeration order does not matter, because a single positive
				// value decides the result.
				foreach (DictionaryEntry de in new Hashtable()
				{
					{"nKolTill1", (FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).GetValue()},
					{"nKolTill1Ass", (FireEditor.RECI.MyControls["nKolTill1Ass"] as RowEdit).GetValue()},
					{"nKolFrom1", (FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).GetValue()},
					{"nKolFrom1Ass", (FireEditor.RECI.MyControls["nKolFrom1Ass"] as RowEdit).GetValue()},
					{"nKolFrom5", (FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).GetValue()},
					{"nKolFrom5Ass", (FireEditor.RECI.MyControls["nKolFrom5Ass"] as RowEdit).GetValue()},
					{"nKolFrom10", (FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).GetValue()},
					{"nKolFrom10Ass", (FireEditor.RECI.MyControls["nKolFrom10Ass"] as RowEdit).GetValue()},
					{"nKolFrom25", (FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).GetValue()},
					{"nKolFrom25Ass", (FireEditor.RECI.MyControls["nKolFrom25Ass"] as RowEdit).GetValue()},
					{"nKolFrom50", (FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).GetValue()},
					{"nKolFrom50Ass", (FireEditor.RECI.MyControls["nKolFrom50Ass"] as RowEdit).GetValue()},
					{"nKolFrom200", (FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).GetValue()},
					{"nKolFrom200Ass", (FireEditor.RECI.MyControls["nKolFrom200Ass"] as RowEdit).GetValue()},
					{"nKolFrom1000", (FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).GetValue()},
					{"nKolFrom1000Ass", (FireEditor.RECI.MyControls["nKolFrom1000Ass"] as RowEdit).GetValue()},
					{"nKolOver10000", (FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).GetValue()},
					{"nKolOver10000Ass", (FireEditor.RECI.MyControls["nKolOver10000Ass"] as RowEdit).GetValue()},
					{"nKolThis", (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue()},
					{"nKolThisAss", (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue()},
					{"nPlThis", (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue()},
					{"nPlThisAss", (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue()},
					{"nKolNext", (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue()},
					{"nKolNextAss", (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue()},
					{"nPlNext", (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue()},
					{"nPlNextAss", (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue()},
					{"nKolAfter2", (FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).GetValue()},
					{"nKolAfter2Ass", (FireEditor.RECI.MyControls["nKolAfter2Ass"] as RowEdit).GetValue()},
					{"nPlAfter2", (FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).GetValue()},
					{"nPlAfter2Ass", (FireEditor.RECI.MyControls["nPlAfter2Ass"] as RowEdit).GetValue()},
					{"nKolAfter3", (FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).GetValue()},
					{"nKolAfter3Ass", (FireEditor.RECI.MyControls["nKolAfter3Ass"] as RowEdit).GetValue()},
					{"nPlAfter3", (FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).GetValue()},
					{"nPlAfter3Ass", (FireEditor.RECI.MyControls["nPlAfter3Ass"] as RowEdit).GetValue()},
					{"nKolAfter6", (FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).GetValue()},
					{"nKolAfter6Ass", (FireEditor.RECI.MyControls["nKolAfter6Ass"] as RowEdit).GetValue()},
					{"nPlAfter6", (FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).GetValue()},
					{"nPlAfter6Ass", (FireEditor.RECI.MyControls["nPlAfter6Ass"] as RowEdit).GetValue()},
					{"nKolOver10", (FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).GetValue()},
					{"nKolOver10Ass", (FireEditor.RECI.MyControls["nKolOver10Ass"] as RowEdit).GetValue()},
					{"nPlOver10", (FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).GetValue()},
					{"nPlOver10Ass", (FireEditor.RECI.MyControls["nPlOver10Ass"] as RowEdit).GetValue()}})
					if (Convert.ToInt32(de.Value) > 0)
						OkFields_4avia = false;

				// Every field is empty or zero. Ok makes the save branch skip the 4-avia
				// comparison, and wrong4AviaNotFind routes this empty row to that branch.
				if (OkFields_4avia)
				{
					Ok = true;
					wrong4AviaNotFind = true;
				}
			}

			// Save branch. The sums are always computed here, but they are compared with 4-avia
			// only when a row was found, and any failed comparison stops the save before
			// SaveAndClose.
			if (wrong4AviaNotFind)
			{
				// гр.4 формы 4-авиа<->(гр.1+гр.2+гр.3+гр.4+гр.5+гр.6+гр.7+гр.8+гр.9)
				int Gr1243 = Convert.ToInt32((FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).GetValue());
				// Ass counterpart of the sum above: the nine Ass size-group values, later compared
				// with the Ass total. Empty fields count as 0, so for example 3, empty and 2 in
				// the first three groups, with the rest empty, add up to 5.
				int G1Gr243 = Convert.ToInt32((FireEditor.RECI.MyControls["nKolTill1Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom1Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom5Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom10Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom25Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom50Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom200Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolFrom1000Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolOver10000Ass"] as RowEdit).GetValue());

				// гр.10+гр.12+гр.14+гр.16+гр.18+гр.20<->гр.4 формы 4авиа
				// А10Гр12Гр14Гр16Гр18Гр20
				int Gr1012141618 =
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).GetValue());

				// А10АГр12АГр14АГр16АГр18АГр20
				int А10АГр12АГр14АГр16АГр18АГр20 =
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolAfter2Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolAfter3Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolAfter6Ass"] as RowEdit).GetValue()) +
						Convert.ToInt32((FireEditor.RECI.MyControls["nKolOver10Ass"] as RowEdit).GetValue());

				// Пл10Пл12Пл14Пл16Пл18Пл20
				decimal Пл10Пл12Пл14Пл16Пл18Пл20 =
						Convert.ToDecimal((FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue()) +
						Convert.ToDecimal((FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue()) +
						Convert.ToDecimal((FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).GetValue()) +
						Convert.ToDecimal((FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).GetValue()) +
						Convert.ToDecimal((FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).GetValue()) +
						Convert.ToDecimal((FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).GetValue());
				// Reached with a found 4-avia row. Each comparison that fails fills its slot in
				// Err with a message naming the columns it covers.
				if (!Ok && dt != null && dt.Count() != 0)
				{
					// The non-Ass counts are held to the same total twice: the nine size groups
					// here, and the six periods at Err[2]. Both splits must therefore also agree
					// with each other. For example, against a total of 12, groups summing to 12
					// pass, while periods summing to 10 fail and fill only Err[2].
					if (Gr1243 != Convert.ToInt32(dt.GC(0, 0)))
						Err[0] = "гр.1+гр.2+гр.3+гр.4+гр.5+гр.6+гр.7+гр.8+гр.9 = 4-авиа: гр.4";

					// Same test for the nine Ass size groups against the value in the second
					// column.
					if (G1Gr243 != Convert.ToInt32(dt.GC(0, 1)))
						Err[1] = "АСС: гр.1+гр.2+гр.3+гр.4+гр.5+гр.6+гр.7+гр.8+гр.9 = 4-авиа АСС: гр.4";

					// The six period counts nKolThis to nKolOver10 must also reach the
					// first-column total.
					if (Gr1012141618 != Convert.ToInt32(dt.GC(0, 0)))
						Err[2] = "гр.10+гр.12+гр.14+гр.16+гр.18+гр.20 = 4-авиа: гр.4";

					// The six Ass period counts must reach the second-column total.
					if (А10АГр12АГр14АГр16АГр18АГр20 != Convert.ToInt32(dt.GC(0, 1)))
						Err[3] = "АСС: гр.10+гр.12+гр.14+гр.16+гр.18+гр.20 = 4-авиа АСС: гр.4";

				}

				// Adds each filled message that is not yet listed. bw was cleared at the start of
				// OnSave, so the duplicate test only matters within this call.
				for (int i = 0; i < Err.Length; i++)
				{
					// The non-short-circuit & evaluates both sides, but a null or empty slot is
					// still rejected by IsNullOrEmpty whatever Contains returns.
					if (!string.IsNullOrEmpty(Err[i]) & !bw.Contains(Err[i]))
						bw.Add(Err[i]);
					Errors_Change();
				}

				// Any message left here stops the save, and SaveAndClose is not reached.
				if (bw.Count != 0)
				{
					// Records the count as the baseline that the live check compares bw.Count with
					// before enabling Save.
					saveErrorscount = bw.Count;
					return;
				}
				// Every check passed, so the baseline drops to zero before saving.
				saveErrorscount = 0;
				// Parameters for SaveAndClose, keyed by the same names as the controls.
				Hashtable insertParams = new Hashtable();
				// An existing id is kept, so the save refers to the same row; a null or empty id
				// gets a new value from cGuid.Guid(). Convert.ToString maps null to an empty
				// string, so both of those cases take the first branch.
				if (String.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
					insertParams["id"] = cGuid.Guid();
				else
					insertParams["id"] = ((FireEditor.RECI.MyVals.ByName("id").Value).ToString());
				// Key values are stored exactly as GetValue returns them, without the Convert
				// calls used in the checks, so an empty field goes in as GetValue gives it rather
				// than as 0 or ''.
				insertParams["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
				insertParams["pri_kpri"] = (FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue();
				insertParams["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
				insertParams["alo"] = (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();
				// The 42 count and area values follow in pairs, each field followed by its Ass
				// counterpart. They are also stored unconverted.
				insertParams["nKolTill1"] = (FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).GetValue();
				insertParams["nKolTill1Ass"] = (FireEditor.RECI.MyControls["nKolTill1Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom1"] = (FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).GetValue();
				insertParams["nKolFrom1Ass"] = (FireEditor.RECI.MyControls["nKolFrom1Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom5"] = (FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).GetValue();
				insertParams["nKolFrom5Ass"] = (FireEditor.RECI.MyControls["nKolFrom5Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom10"] = (FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).GetValue();
				insertParams["nKolFrom10Ass"] = (FireEditor.RECI.MyControls["nKolFrom10Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom25"] = (FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).GetValue();
				insertParams["nKolFrom25Ass"] = (FireEditor.RECI.MyControls["nKolFrom25Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom50"] = (FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).GetValue();
				insertParams["nKolFrom50Ass"] = (FireEditor.RECI.MyControls["nKolFrom50Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom200"] = (FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).GetValue();
				insertParams["nKolFrom200Ass"] = (FireEditor.RECI.MyControls["nKolFrom200Ass"] as RowEdit).GetValue();
				insertParams["nKolFrom1000"] = (FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).GetValue();
				insertParams["nKolFrom1000Ass"] = (FireEditor.RECI.MyControls["nKolFrom1000Ass"] as RowEdit).GetValue();
				insertParams["nKolOver10000"] = (FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).GetValue();
				insertParams["nKolOver10000Ass"] = (FireEditor.RECI.MyControls["nKolOver10000Ass"] as RowEdit).GetValue();
				// From here the period counts and areas alternate by period, This, Next, After2,
				// After3, After6 and Over10, each with its Ass value.
				insertParams["nKolThis"] = (FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue();
				insertParams["nKolThisAss"] = (FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue();
				insertParams["nPlThis"] = (FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue();
				insertParams["nPlThisAss"] = (FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue();
				insertParams["nKolNext"] = (FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue();
				insertParams["nKolNextAss"] = (FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue();
				insertParams["nPlNext"] = (FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue();
				insertParams["nPlNextAss"] = (FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue();
				insertParams["nKolAfter2"] = (FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).GetValue();
				insertParams["nKolAfter2Ass"] = (FireEditor.RECI.MyControls["nKolAfter2Ass"] as RowEdit).GetValue();
				insertParams["nPlAfter2"] = (FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).GetValue();
				insertParams["nPlAfter2Ass"] = (FireEditor.RECI.MyControls["nPlAfter2Ass"] as RowEdit).GetValue();
				insertParams["nKolAfter3"] = (FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).GetValue();
				insertParams["nKolAfter3Ass"] = (FireEditor.RECI.MyControls["nKolAfter3Ass"] as RowEdit).GetValue();
				insertParams["nPlAfter3"] = (FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).GetValue();
				insertParams["nPlAfter3Ass"] = (FireEditor.RECI.MyControls["nPlAfter3Ass"] as RowEdit).GetValue();
				insertParams["nKolAfter6"] = (FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).GetValue();
				insertParams["nKolAfter6Ass"] = (FireEditor.RECI.MyControls["nKolAfter6Ass"] as RowEdit).GetValue();
				insertParams["nPlAfter6"] = (FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).GetValue();
				insertParams["nPlAfter6Ass"] = (FireEditor.RECI.MyControls["nPlAfter6Ass"] as RowEdit).GetValue();
				insertParams["nKolOver10"] = (FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).GetValue();
				insertParams["nKolOver10Ass"] = (FireEditor.RECI.MyControls["nKolOver10Ass"] as RowEdit).GetValue();
				insertParams["nPlOver10"] = (FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).GetValue();
				insertParams["nPlOver10Ass"] = (FireEditor.RECI.MyControls["nPlOver10Ass"] as RowEdit).GetValue();
				// Hands the assembled parameters to the base class's SaveAndClose.
				this.SaveAndClose(insertParams);


				// Returns so the missing 4-avia message below is never added on the save path.
				return;
			}

			// Reached only when all four keys are set, no 4-avia row exists for them, and at least
			// one numeric field is positive. Builds a heading line plus one line per key, using
			// the text each combo box shows rather than its stored value.
			string[] internalErrors = new string[4];
			internalErrors[0] = "В форме 4-авиа нет данных для: ";
			// pri_kpri, ter and alo are cast to RowEditComboBox here. If one of them were another
			// control type, the cast would yield null and GetDisplayedValue would throw.
			internalErrors[1] = "- код лесофондодержателя: " + ((FireEditor.RECI.MyControls["pri_kpri"] as RowEditComboBox).GetDisplayedValue()) + ";";
			internalErrors[2] = "- субъект РФ: " + ((FireEditor.RECI.MyControls["ter"] as RowEditComboBox).GetDisplayedValue()) + ";";
			internalErrors[3] = "- авиаотделение: " + ((FireEditor.RECI.MyControls["alo"] as RowEditComboBox).GetDisplayedValue()) + ";";
			// Lines are trimmed before both the duplicate test and the add, so bw holds the
			// heading without its trailing space after the colon.
			for (int i = 0; i < internalErrors.Length; i++)
			{
				if (!bw.Contains(internalErrors[i].Trim()))
					bw.Add(internalErrors[i].Trim());
				Errors_Change();
			}

			// All four lines stay counted as the baseline; for example, four lines give
			// saveErrorscount 4. The live check keeps Save enabled while bw still holds exactly
			// these four.
			this.saveErrorscount = bw.Count;

			#endregion

			#endregion
		}

		/// <summary>
		/// Paints caption backgrounds for one numbered check. tip is the code the live check
		/// passes, 1 to 35, in the order of its flags, and newColor goes onto the captions of the
		/// fields that check covers. Only non-Ass captions are ever painted, so a failing Ass
		/// condition marks the field it is compared with. A tip outside 1 to 35 matches no case and
		/// changes nothing. The live check resets all these captions before calling it, so this
		/// method only adds colour.
		/// </summary>
		private void UslPart1(int tip, Color newColor)
		{
			switch (tip)
			{
				// Codes 1 to 9 paint one size-group caption each, nKolTill1 to nKolOver10000,
				// matching the group >= Ass checks in the same order.
				case 1:
					(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 2:
					(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 3:
					(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 4:
					(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 5:
					(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 6:
					(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 7:
					(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 8:
					(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Code 9 is the last size group, the one checked at checkArr indexes 16 and 17.
				case 9:
					(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 10 and 11 are the two balance checks. Each paints all fifteen count
				// captions, the nine size groups and the six periods, since a sum that does not
				// balance involves all of them.
				case 10:
					(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Same captions as code 10, used for the Ass balance check.
				case 11:
					(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).FieldCaption.BackColor =
					(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 12 to 17 paint the six period count captions, for the period count >= Ass
				// checks.
				case 12:
					(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 13:
					(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 14:
					(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 15:
					(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 16:
					(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 17:
					(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 18 to 23 paint the six period area captions nPlThis to nPlOver10, for the
				// area >= Ass checks.
				case 18:
					(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 19:
					(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 20:
					(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 21:
					(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).FieldCaption.BackColor = newColor;
					break;
				case 22:
					(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 23:
					(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 24 to 35 come in pairs, one pair per period: the even code for the values
				// and the odd code for the Ass values. Both codes of a pair paint the same count
				// and area captions; for example, 24 and 25 both paint nKolThis and nPlThis.
				case 24:
					(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 25:
					(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 26 and 27 cover the Next period, nKolNext with nPlNext.
				case 26:
					(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 27:
					(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 28 and 29 cover After2.
				case 28:
					(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 29:
					(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 30 and 31 cover After3.
				case 30:
					(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 31:
					(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 32 and 33 cover After6.
				case 32:
					(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 33:
					(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				// Codes 34 and 35 cover Over10, the last period.
				case 34:
					(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;

				case 35:
					(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).FieldCaption.BackColor =
						(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).FieldCaption.BackColor = newColor;
					break;
			}
		}

		/// <summary>
		/// Live check run on every change of a count or area field. It reads all 42 values and
		/// tests 35 conditions: each size group, period count and period area must be at least its
		/// Ass value; the size groups and the period counts must sum to the same total, both with
		/// and without Ass; and each period's count and area must be both zero or both non-zero.
		/// Captions of failing fields turn pink, bw gains a message for each failing condition and
		/// loses it for each passing one, and finally Save is enabled or disabled against the
		/// baseline OnSave left.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
		private void Avia_7_LogControlPart1(object sender, EventArgs e)
		{
			// Skips the whole check unless some numeric field differs from its loaded value or an
			// earlier check has run, so opening an untouched row leaves the captions and the
			// messages as they are.
			if (this.liveCheckRan ||
				(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolTill1Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom1Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom5Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom10Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom25Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom50Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom200Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolFrom1000Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolOver10000Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolAfter2Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolAfter3Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolAfter6Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nKolOver10Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlAfter2Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlAfter3Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlAfter6Ass"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).HasChanged ||
				(FireEditor.RECI.MyControls["nPlOver10Ass"] as RowEdit).HasChanged)
			{
				// The checks read this array by position, so the indexes follow the order of the
				// list passed below. Indexes 0 to 17 are the nine size groups, each followed by
				// its Ass value. Indexes 18 to 29 are the period counts nKolThis to nKolOver10
				// with their Ass values, and 30 to 41 are the period areas nPlThis to nPlOver10
				// with their Ass values.
				decimal[] checkArr;
				// Stays true for the life of the form; nothing here resets it.
				this.liveCheckRan = true;
				// One flag per condition, all starting as failed; each test below sets its flag
				// only when the condition holds. The names use the column numbers from the
				// messages: size groups are columns 1 to 9, period counts the even columns 10 to
				// 20, and period areas the odd columns 11 to 21.
				bool 
					checkGr1GrА1All = false, 
					checkGr2GrА2All = false, 
					checkGr3GrА3All = false, 
					checkGr4GrА4All = false, 
					checkGr5GrА5All = false, 
					checkGr6GrА6All = false, 
					checkGr7GrА7All = false, 
					checkGr8GrА8All = false, 
					checkGr9GrА9All = false, 
					checkGr123456789All = false, 
					checkGrА123456789All = false, 
					checkGr10GrА10All = false, 
					checkGr12GrА12All = false, 
					checkGr14GrА14All = false, 
					checkGr16GrА16All = false, 
					checkGr18GrА18All = false, 
					checkGr20GrА20All = false, 
					checkGr11GrА11All = false, 
					checkGr13GrА13All = false, 
					checkGr15GrА15All = false, 
					checkGr17GrА17All = false, 
					checkGr19GrА19All = false, 
					checkGr21GrА21All = false, 
					checkGr11XorGr10X = false, 
					checkA11XorA10X = false, 
					checkGr13XorGr12X = false, 
					checkA13XorA12X = false, 
					checkGr15XorGr14X = false, 
					checkA15XorA14X = false, 
					checkGr17XorGr16X = false, 
					checkA17XorA16X = false, 
					checkGr19XorGr18X = false, 
					checkA19XorA18X = false, 
					checkGr21XorGr20X = false, 
					checkA21XorA20X = false; 
				// The return value of IsArrayOfNumbersOk is combined only with the first
				// condition, size group 1 against its Ass value. Every later condition reads
				// checkArr directly.
				if (IsArrayOfNumbersOk(out checkArr, new object[]
                                                         	{
                                                         		(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolTill1Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom1Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom5Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom10Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom25Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom50Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom200Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolFrom1000Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolOver10000Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolThisAss"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolNextAss"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolAfter2Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolAfter3Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolAfter6Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nKolOver10Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlThisAss"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlNextAss"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlAfter2Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlAfter3Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlAfter6Ass"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).GetValue(), 
																(FireEditor.RECI.MyControls["nPlOver10Ass"] as RowEdit).GetValue() 
                                                         	}
				        ) && 
					checkArr[00] >= 
					checkArr[01]) 
						checkGr1GrА1All = true;
				// Each size group must be at least its Ass value, and equal values pass; for
				// example, 4 against 3 passes and 3 against 4 fails. Indexes 2 and 3 are group 2.
				if (checkArr[02] >= 
					checkArr[03]) 
						checkGr2GrА2All = true;
				if (checkArr[04] >= 
					checkArr[05]) 
						checkGr3GrА3All = true;
				if (checkArr[06] >= 
					checkArr[07]) 
						checkGr4GrА4All = true;
				if (checkArr[08] >= 
					checkArr[09]) 
						checkGr5GrА5All = true;
				if (checkArr[10] >= 
					checkArr[11]) 
						checkGr6GrА6All = true;
				if (checkArr[12] >= 
					checkArr[13]) 
						checkGr7GrА7All = true;
				if (checkArr[14] >= 
					checkArr[15]) 
						checkGr8GrА8All = true;
				// Last size group, nKolOver10000 against nKolOver10000Ass.
				if (checkArr[16] >= 
					checkArr[17]) 
						checkGr9GrА9All = true;
				// The nine size groups and the six period counts both split the same total, so
				// their sums must be equal. For example, groups 2 and 3 with the rest zero give 5;
				// periods 4 and 1 also give 5 and pass, while 4 and 0 give 4 and fail. The
				// comparison is exact decimal equality, so fractional entries must match exactly
				// too.
				if (checkArr[00] + 
					checkArr[02] + 
					checkArr[04] + 
					checkArr[06] + 
					checkArr[08] + 
					checkArr[10] + 
					checkArr[12] + 
					checkArr[14] + 
					checkArr[16] ==  
					checkArr[18] + 
					checkArr[20] + 
					checkArr[22] + 
					checkArr[24] + 
					checkArr[26] + 
					checkArr[28]) 
						checkGr123456789All = true;
				// Same balance for the Ass values: odd indexes 1 to 17 against odd indexes 19 to
				// 29.
				if (checkArr[01] + 
					checkArr[03] + 
					checkArr[05] + 
					checkArr[07] + 
					checkArr[09] + 
					checkArr[11] + 
					checkArr[13] + 
					checkArr[15] + 
					checkArr[17] == 
					checkArr[19] + 
					checkArr[21] + 
					checkArr[23] + 
					checkArr[25] + 
					checkArr[27] + 
					checkArr[29]) 
						checkGrА123456789All = true;
				// Period counts against their Ass values, indexes 18 to 29, columns 10 to 20 in
				// the messages.
				if (checkArr[18] >= 
					checkArr[19]) 
						checkGr10GrА10All = true;
				if (checkArr[20] >= 
					checkArr[21]) 
						checkGr12GrА12All = true;
				if (checkArr[22] >= 
					checkArr[23]) 
						checkGr14GrА14All = true;
				if (checkArr[24] >= 
					checkArr[25]) 
						checkGr16GrА16All = true;
				if (checkArr[26] >= 
					checkArr[27]) 
						checkGr18GrА18All = true;
				if (checkArr[28] >= 
					checkArr[29]) 
						checkGr20GrА20All = true;
				// Period areas against their Ass values, indexes 30 to 41, columns 11 to 21 in the
				// messages.
				if (checkArr[30] >= 
					checkArr[31]) 
						checkGr11GrА11All = true;
				if (checkArr[32] >= 
					checkArr[33]) 
						checkGr13GrА13All = true;
				if (checkArr[34] >= 
					checkArr[35]) 
						checkGr15GrА15All = true;
				if (checkArr[36] >= 
					checkArr[37]) 
						checkGr17GrА17All = true;
				if (checkArr[38] >= 
					checkArr[39]) 
						checkGr19GrА19All = true;
				if (checkArr[40] >= 
					checkArr[41]) 
						checkGr21GrА21All = true;
				// A period's count and area must be both zero or both non-zero. & binds tighter
				// than ||, so this reads as (count == 0 and area == 0) or (count != 0 and area !=
				// 0). For example, nKolThis 3 with nPlThis 0 fails, 0 with 0 passes, and 3 with
				// 1.5 passes.
				if(checkArr[18] == decimal.Zero &  
					checkArr[30] == decimal.Zero || 
					checkArr[18] != decimal.Zero & 
					checkArr[30] != decimal.Zero) 
						checkGr11XorGr10X = true;
				// Same pairing for the Ass values, nKolThisAss at index 19 with nPlThisAss at
				// index 31.
				if (checkArr[19] == decimal.Zero &  
					checkArr[31] == decimal.Zero || 
					checkArr[19] != decimal.Zero & 
					checkArr[31] != decimal.Zero) 
						checkA11XorA10X = true;
				// Next period: count index 20 with area index 32, then the Ass pair 21 and 33.
				// Each later period moves both indexes by 2.
				if (checkArr[20] == decimal.Zero &  
					checkArr[32] == decimal.Zero || 
					checkArr[20] != decimal.Zero & 
					checkArr[32] != decimal.Zero) 
						checkGr13XorGr12X = true;
				if (checkArr[21] == decimal.Zero &  
					checkArr[33] == decimal.Zero || 
					checkArr[21] != decimal.Zero & 
					checkArr[33] != decimal.Zero) 
						checkA13XorA12X = true;
				if (checkArr[22] == decimal.Zero &  
					checkArr[34] == decimal.Zero || 
					checkArr[22] != decimal.Zero & 
					checkArr[34] != decimal.Zero) 
						checkGr15XorGr14X = true;
				if (checkArr[23] == decimal.Zero &  
					checkArr[35] == decimal.Zero || 
					checkArr[23] != decimal.Zero & 
					checkArr[35] != decimal.Zero) 
						checkA15XorA14X = true;
				if (checkArr[24] == decimal.Zero &  
					checkArr[36] == decimal.Zero || 
					checkArr[24] != decimal.Zero & 
					checkArr[36] != decimal.Zero) 
						checkGr17XorGr16X = true;
				if (checkArr[25] == decimal.Zero &  
					checkArr[37] == decimal.Zero || 
					checkArr[25] != decimal.Zero & 
					checkArr[37] != decimal.Zero) 
						checkA17XorA16X = true;
				if (checkArr[26] == decimal.Zero &  
					checkArr[38] == decimal.Zero || 
					checkArr[26] != decimal.Zero & 
					checkArr[38] != decimal.Zero) 
						checkGr19XorGr18X = true;
				if (checkArr[27] == decimal.Zero &  
					checkArr[39] == decimal.Zero || 
					checkArr[27] != decimal.Zero & 
					checkArr[39] != decimal.Zero) 
						checkA19XorA18X = true;
				// Last period, nKolOver10 at index 28 with nPlOver10 at index 40, followed by the
				// Ass pair 29 and 41.
				if (checkArr[28] == decimal.Zero &  
					checkArr[40] == decimal.Zero || 
					checkArr[28] != decimal.Zero & 
					checkArr[40] != decimal.Zero) 
						checkGr21XorGr20X = true;
				if (checkArr[29] == decimal.Zero &  
					checkArr[41] == decimal.Zero || 
					checkArr[29] != decimal.Zero & 
					checkArr[41] != decimal.Zero) 
						checkA21XorA20X = true;
				(FireEditor.RECI.MyControls["nKolTill1"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom1"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom5"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom10"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom25"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom50"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom200"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolFrom1000"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolOver10000"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolThis"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolNext"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolAfter2"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolAfter3"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolAfter6"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nKolOver10"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nPlThis"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nPlNext"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nPlAfter2"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nPlAfter3"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nPlAfter6"] as RowEdit).FieldCaption.BackColor =
				(FireEditor.RECI.MyControls["nPlOver10"] as RowEdit).FieldCaption.BackColor = Color.FromName("Control");

				// All 21 non-Ass captions have just been reset to the system colour Control, so a
				// field corrected since the last pass loses its pink. Each colour here is Control
				// when its condition holds and LightPink when it fails.
				Color checkGr1GrА1AllColor = (checkGr1GrА1All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr2GrА2AllColor = (checkGr2GrА2All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr3GrА3AllColor = (checkGr3GrА3All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr4GrА4AllColor = (checkGr4GrА4All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr5GrА5AllColor = (checkGr5GrА5All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr6GrА6AllColor = (checkGr6GrА6All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr7GrА7AllColor = (checkGr7GrА7All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr8GrА8AllColor = (checkGr8GrА8All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr9GrА9AllColor = (checkGr9GrА9All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr123456789AllColor = (checkGr123456789All ? Color.FromName("Control") : Color.LightPink);
				Color checkGrА123456789AllColor = (checkGrА123456789All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr10GrА10AllColor = (checkGr10GrА10All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr12GrА12AllColor = (checkGr12GrА12All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr14GrА14AllColor = (checkGr14GrА14All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr16GrА16AllColor = (checkGr16GrА16All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr18GrА18AllColor = (checkGr18GrА18All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr20GrА20AllColor = (checkGr20GrА20All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr11GrА11AllColor = (checkGr11GrА11All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr13GrА13AllColor = (checkGr13GrА13All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr15GrА15AllColor = (checkGr15GrА15All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr17GrА17AllColor = (checkGr17GrА17All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr19GrА19AllColor = (checkGr19GrА19All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr21GrА21AllColor = (checkGr21GrА21All ? Color.FromName("Control") : Color.LightPink);
				Color checkGr11XorGr10XColor = (checkGr11XorGr10X ? Color.FromName("Control") : Color.LightPink);
				Color checkA11XorA10XColor = (checkA11XorA10X ? Color.FromName("Control") : Color.LightPink);
				Color checkGr13XorGr12XColor = (checkGr13XorGr12X ? Color.FromName("Control") : Color.LightPink);
				Color checkA13XorA12XColor = (checkA13XorA12X ? Color.FromName("Control") : Color.LightPink);
				Color checkGr15XorGr14XColor = (checkGr15XorGr14X ? Color.FromName("Control") : Color.LightPink);
				Color checkA15XorA14XColor = (checkA15XorA14X ? Color.FromName("Control") : Color.LightPink);
				Color checkGr17XorGr16XColor = (checkGr17XorGr16X ? Color.FromName("Control") : Color.LightPink);
				Color checkA17XorA16XColor = (checkA17XorA16X ? Color.FromName("Control") : Color.LightPink);
				Color checkGr19XorGr18XColor = (checkGr19XorGr18X ? Color.FromName("Control") : Color.LightPink);
				Color checkA19XorA18XColor = (checkA19XorA18X ? Color.FromName("Control") : Color.LightPink);
				Color checkGr21XorGr20XColor = (checkGr21XorGr20X ? Color.FromName("Control") : Color.LightPink);
				Color checkA21XorA20XColor = (checkA21XorA20X ? Color.FromName("Control") : Color.LightPink);
				
				// UslPart1 is called only for failing conditions, so in practice only LightPink is
				// painted. A caption covered by several checks stays pink while any of them fails,
				// because the reset above happens once per pass; nKolThis, for example, is painted
				// by codes 10, 11, 12, 24 and 25.
				if (!checkGr1GrА1All) this.UslPart1(1, checkGr1GrА1AllColor);
				if (!checkGr2GrА2All) this.UslPart1(2, checkGr2GrА2AllColor);
				if (!checkGr3GrА3All) this.UslPart1(3, checkGr3GrА3AllColor);
				if (!checkGr4GrА4All) this.UslPart1(4, checkGr4GrА4AllColor);
				if (!checkGr5GrА5All) this.UslPart1(5, checkGr5GrА5AllColor);
				if (!checkGr6GrА6All) this.UslPart1(6, checkGr6GrА6AllColor);
				if (!checkGr7GrА7All) this.UslPart1(7, checkGr7GrА7AllColor);
				if (!checkGr8GrА8All) this.UslPart1(8, checkGr8GrА8AllColor);
				if (!checkGr9GrА9All) this.UslPart1(9, checkGr9GrА9AllColor);
				if (!checkGr123456789All) this.UslPart1(10, checkGr123456789AllColor);
				if (!checkGrА123456789All) this.UslPart1(11, checkGrА123456789AllColor);
				if (!checkGr10GrА10All) this.UslPart1(12, checkGr10GrА10AllColor);
				if (!checkGr12GrА12All) this.UslPart1(13, checkGr12GrА12AllColor);
				if (!checkGr14GrА14All) this.UslPart1(14, checkGr14GrА14AllColor);
				if (!checkGr16GrА16All) this.UslPart1(15, checkGr16GrА16AllColor);
				if (!checkGr18GrА18All) this.UslPart1(16, checkGr18GrА18AllColor);
				if (!checkGr20GrА20All) this.UslPart1(17, checkGr20GrА20AllColor);
				if (!checkGr11GrА11All) this.UslPart1(18, checkGr11GrА11AllColor);
				if (!checkGr13GrА13All) this.UslPart1(19, checkGr13GrА13AllColor);
				if (!checkGr15GrА15All) this.UslPart1(20, checkGr15GrА15AllColor);
				if (!checkGr17GrА17All) this.UslPart1(21, checkGr17GrА17AllColor);
				if (!checkGr19GrА19All) this.UslPart1(22, checkGr19GrА19AllColor);
				if (!checkGr21GrА21All) this.UslPart1(23, checkGr21GrА21AllColor);
				if (!checkGr11XorGr10X) this.UslPart1(24, checkGr11XorGr10XColor);
				if (!checkA11XorA10X) this.UslPart1(25, checkA11XorA10XColor);
				if (!checkGr13XorGr12X) this.UslPart1(26, checkGr13XorGr12XColor);
				if (!checkA13XorA12X) this.UslPart1(27, checkA13XorA12XColor);
				if (!checkGr15XorGr14X) this.UslPart1(28, checkGr15XorGr14XColor);
				if (!checkA15XorA14X) this.UslPart1(29, checkA15XorA14XColor);
				if (!checkGr17XorGr16X) this.UslPart1(30, checkGr17XorGr16XColor);
				if (!checkA17XorA16X) this.UslPart1(31, checkA17XorA16XColor);
				if (!checkGr19XorGr18X) this.UslPart1(32, checkGr19XorGr18XColor);
				if (!checkA19XorA18X) this.UslPart1(33, checkA19XorA18XColor);
				if (!checkGr21XorGr20X) this.UslPart1(34, checkGr21XorGr20XColor);
				if (!checkA21XorA20X) this.UslPart1(35, checkA21XorA20XColor);

				// Each message is added when its condition fails and is not yet listed, and
				// removed when the condition passes. The same text is used for the add and the
				// remove, so each condition has at most one entry in bw.
				string checkGr1GrА1AllMessage = "гр.1 всего >= гр.1 в районах АСС";
				if (!checkGr1GrА1All && !bw.Contains(checkGr1GrА1AllMessage)) bw.Add(checkGr1GrА1AllMessage);
				else if (checkGr1GrА1All) bw.Remove(checkGr1GrА1AllMessage);
				// Errors_Change runs after each condition's update, here and below, matching how
				// OnSave updates bw.
				Errors_Change();

				string checkGr2GrА2AllMessage = "гр.2 всего >= гр.2 в районах АСС";
				if (!checkGr2GrА2All && !bw.Contains(checkGr2GrА2AllMessage)) bw.Add(checkGr2GrА2AllMessage);
				else if (checkGr2GrА2All) bw.Remove(checkGr2GrА2AllMessage);
				Errors_Change();

				string checkGr3GrА3AllMessage = "гр.3 всего >= гр.3 в районах АСС";
				if (!checkGr3GrА3All && !bw.Contains(checkGr3GrА3AllMessage)) bw.Add(checkGr3GrА3AllMessage);
				else if (checkGr3GrА3All) bw.Remove(checkGr3GrА3AllMessage);
				Errors_Change();

				string checkGr4GrА4AllMessage = "гр.4 всего >= гр.4 в районах АСС";
				if (!checkGr4GrА4All && !bw.Contains(checkGr4GrА4AllMessage)) bw.Add(checkGr4GrА4AllMessage);
				else if (checkGr4GrА4All) bw.Remove(checkGr4GrА4AllMessage);
				Errors_Change();

				string checkGr5GrА5AllMessage = "гр.5 всего >= гр.5 в районах АСС";
				if (!checkGr5GrА5All && !bw.Contains(checkGr5GrА5AllMessage)) bw.Add(checkGr5GrА5AllMessage);
				else if (checkGr5GrА5All) bw.Remove(checkGr5GrА5AllMessage);
				Errors_Change();

				string checkGr6GrА6AllMessage = "гр.6 всего >= гр.6 в районах АСС";
				if (!checkGr6GrА6All && !bw.Contains(checkGr6GrА6AllMessage)) bw.Add(checkGr6GrА6AllMessage);
				else if (checkGr6GrА6All) bw.Remove(checkGr6GrА6AllMessage);
				Errors_Change();

				string checkGr7GrА7AllMessage = "гр.7 всего >= гр.7 в районах АСС";
				if (!checkGr7GrА7All && !bw.Contains(checkGr7GrА7AllMessage)) bw.Add(checkGr7GrА7AllMessage);
				else if (checkGr7GrА7All) bw.Remove(checkGr7GrА7AllMessage);
				Errors_Change();

				string checkGr8GrА8AllMessage = "гр.8 всего >= гр.8 в районах АСС";
				if (!checkGr8GrА8All && !bw.Contains(checkGr8GrА8AllMessage)) bw.Add(checkGr8GrА8AllMessage);
				else if (checkGr8GrА8All) bw.Remove(checkGr8GrА8AllMessage);
				Errors_Change();

				string checkGr9GrА9AllMessage = "гр.9 всего >= гр.9 в районах АСС";
				if (!checkGr9GrА9All && !bw.Contains(checkGr9GrА9AllMessage)) bw.Add(checkGr9GrА9AllMessage);
				else if (checkGr9GrА9All) bw.Remove(checkGr9GrА9AllMessage);
				Errors_Change();

				// The message is split across two literals. The joined text, including the double
				// space after the equals sign, is what Contains and Remove match.
				string checkGr123456789AllMessage = "гр.1 + гр.2 + гр.3 + гр.4 + гр.5 + гр.6 + гр.7 + гр.8 + гр.9 (всего) =" +
				                                    "  гр.10 + гр.12 + гр.14 + гр.16 + гр.18 + гр.20 (всего)";
				if (!checkGr123456789All && !bw.Contains(checkGr123456789AllMessage)) bw.Add(checkGr123456789AllMessage);
				else if (checkGr123456789All) bw.Remove(checkGr123456789AllMessage);
				Errors_Change();

				string checkGrА123456789AllMessage = "гр.1 + гр.2 + гр.3 + гр.4 + гр.5 + гр.6 + гр.7 + гр.8 + гр.9 (в районах АСС) =" +
																"  гр.10 + гр.12 + гр.14 + гр.16 + гр.18 + гр.20 (в районах АСС)";
				if (!checkGrА123456789All && !bw.Contains(checkGrА123456789AllMessage)) bw.Add(checkGrА123456789AllMessage);
				else if (checkGrА123456789All) bw.Remove(checkGrА123456789AllMessage);
				Errors_Change();

				// From here the period count messages follow, columns 10 to 20, each count against
				// its Ass value.
				string checkGr10GrА10AllMessage = "гр.10 всего >= гр.10 в районах АСС";
				if (!checkGr10GrА10All && !bw.Contains(checkGr10GrА10AllMessage)) bw.Add(checkGr10GrА10AllMessage);
				else if (checkGr10GrА10All) bw.Remove(checkGr10GrА10AllMessage);
				Errors_Change();

				string checkGr12GrА12AllMessage = "гр.12 всего >= гр.12 в районах АСС";
				if (!checkGr12GrА12All && !bw.Contains(checkGr12GrА12AllMessage)) bw.Add(checkGr12GrА12AllMessage);
				else if (checkGr12GrА12All) bw.Remove(checkGr12GrА12AllMessage);
				Errors_Change();

				string checkGr14GrА14AllMessage = "гр.14 всего >= гр.14 в районах АСС";
				if (!checkGr14GrА14All && !bw.Contains(checkGr14GrА14AllMessage)) bw.Add(checkGr14GrА14AllMessage);
				else if (checkGr14GrА14All) bw.Remove(checkGr14GrА14AllMessage);
				Errors_Change();

				string checkGr16GrА16AllMessage = "гр.16 всего >= гр.16 в районах АСС";
				if (!checkGr16GrА16All && !bw.Contains(checkGr16GrА16AllMessage)) bw.Add(checkGr16GrА16AllMessage);
				else if (checkGr16GrА16All) bw.Remove(checkGr16GrА16AllMessage);
				Errors_Change();

				string checkGr18GrА18AllMessage = "гр.18 всего >= гр.18 в районах АСС";
				if (!checkGr18GrА18All && !bw.Contains(checkGr18GrА18AllMessage)) bw.Add(checkGr18GrА18AllMessage);
				else if (checkGr18GrА18All) bw.Remove(checkGr18GrА18AllMessage);
				Errors_Change();

				string checkGr20GrА20AllMessage = "гр.20 всего >= гр.20 в районах АСС";
				if (!checkGr20GrА20All && !bw.Contains(checkGr20GrА20AllMessage)) bw.Add(checkGr20GrА20AllMessage);
				else if (checkGr20GrА20All) bw.Remove(checkGr20GrА20AllMessage);
				Errors_Change();

				// Period area messages, columns 11 to 21.
				string checkGr11GrА11AllMessage = "гр.11 всего >= гр.11 в районах АСС";
				if (!checkGr11GrА11All && !bw.Contains(checkGr11GrА11AllMessage)) bw.Add(checkGr11GrА11AllMessage);
				else if (checkGr11GrА11All) bw.Remove(checkGr11GrА11AllMessage);
				Errors_Change();

				string checkGr13GrА13AllMessage = "гр.13 всего >= гр.13 в районах АСС";
				if (!checkGr13GrА13All && !bw.Contains(checkGr13GrА13AllMessage)) bw.Add(checkGr13GrА13AllMessage);
				else if (checkGr13GrА13All) bw.Remove(checkGr13GrА13AllMessage);
				Errors_Change();

				string checkGr15GrА15AllMessage = "гр.15 всего >= гр.15 в районах АСС";
				if (!checkGr15GrА15All && !bw.Contains(checkGr15GrА15AllMessage)) bw.Add(checkGr15GrА15AllMessage);
				else if (checkGr15GrА15All) bw.Remove(checkGr15GrА15AllMessage);
				Errors_Change();

				string checkGr17GrА17AllMessage = "гр.17 всего >= гр.17 в районах АСС";
				if (!checkGr17GrА17All && !bw.Contains(checkGr17GrА17AllMessage)) bw.Add(checkGr17GrА17AllMessage);
				else if (checkGr17GrА17All) bw.Remove(checkGr17GrА17AllMessage);
				Errors_Change();

				string checkGr19GrА19AllMessage = "гр.19 всего >= гр.19 в районах АСС";
				if (!checkGr19GrА19All && !bw.Contains(checkGr19GrА19AllMessage)) bw.Add(checkGr19GrА19AllMessage);
				else if (checkGr19GrА19All) bw.Remove(checkGr19GrА19AllMessage);
				Errors_Change();

				string checkGr21GrА21AllMessage = "гр.21 всего >= гр.21 в районах АСС";
				if (!checkGr21GrА21All && !bw.Contains(checkGr21GrА21AllMessage)) bw.Add(checkGr21GrА21AllMessage);
				else if (checkGr21GrА21All) bw.Remove(checkGr21GrА21AllMessage);
				Errors_Change();

				// The both-zero-or-both-non-zero messages say that if the area column is non-zero,
				// the count column must be too, and the other way round.
				string checkGr11XorGr10XMessage = "если гр.11 <> 0, то гр.10 <> 0 и наоборот";
				if (!checkGr11XorGr10X && !bw.Contains(checkGr11XorGr10XMessage)) bw.Add(checkGr11XorGr10XMessage);
				else if (checkGr11XorGr10X) bw.Remove(checkGr11XorGr10XMessage);
				Errors_Change();

				// The same rule for the Ass pair, marked with the АСС prefix so it has its own
				// entry in bw.
				string checkA11XorA10XMessage = "АСС: если гр.11 <> 0, то гр.10 <> 0 и наоборот";
				if (!checkA11XorA10X && !bw.Contains(checkA11XorA10XMessage)) bw.Add(checkA11XorA10XMessage);
				else if (checkA11XorA10X) bw.Remove(checkA11XorA10XMessage);
				Errors_Change();

				string checkGr13XorGr12XMessage = "если гр.13 <> 0, то гр.12 <> 0 и наоборот";
				if (!checkGr13XorGr12X && !bw.Contains(checkGr13XorGr12XMessage)) bw.Add(checkGr13XorGr12XMessage);
				else if (checkGr13XorGr12X) bw.Remove(checkGr13XorGr12XMessage);
				Errors_Change();

				string checkA13XorA12XMessage = "АСС: если гр.13 <> 0, то гр.12 <> 0 и наоборот";
				if (!checkA13XorA12X && !bw.Contains(checkA13XorA12XMessage)) bw.Add(checkA13XorA12XMessage);
				else if (checkA13XorA12X) bw.Remove(checkA13XorA12XMessage);
				Errors_Change();

				string checkGr15XorGr14XMessage = "если гр.15 <> 0, то гр.14 <> 0 и наоборот";
				if (!checkGr15XorGr14X && !bw.Contains(checkGr15XorGr14XMessage)) bw.Add(checkGr15XorGr14XMessage);
				else if (checkGr15XorGr14X) bw.Remove(checkGr15XorGr14XMessage);
				Errors_Change();

				string checkA15XorA14XMessage = "АСС: если гр.15 <> 0, то гр.14 <> 0 и наоборот";
				if (!checkA15XorA14X && !bw.Contains(checkA15XorA14XMessage)) bw.Add(checkA15XorA14XMessage);
				else if (checkA15XorA14X) bw.Remove(checkA15XorA14XMessage);
				Errors_Change();

				string checkGr17XorGr16XMessage = "если гр.17 <> 0, то гр.16 <> 0 и наоборот";
				if (!checkGr17XorGr16X && !bw.Contains(checkGr17XorGr16XMessage)) bw.Add(checkGr17XorGr16XMessage);
				else if (checkGr17XorGr16X) bw.Remove(checkGr17XorGr16XMessage);
				Errors_Change();

				string checkA17XorA16XMessage = "АСС: если гр.17 <> 0, то гр.16 <> 0 и наоборот";
				if (!checkA17XorA16X && !bw.Contains(checkA17XorA16XMessage)) bw.Add(checkA17XorA16XMessage);
				else if (checkA17XorA16X) bw.Remove(checkA17XorA16XMessage);
				Errors_Change();

				string checkGr19XorGr18XMessage = "если гр.19 <> 0, то гр.18 <> 0 и наоборот";
				if (!checkGr19XorGr18X && !bw.Contains(checkGr19XorGr18XMessage)) bw.Add(checkGr19XorGr18XMessage);
				else if (checkGr19XorGr18X) bw.Remove(checkGr19XorGr18XMessage);
				Errors_Change();

				string checkA19XorA18XMessage = "АСС: если гр.19 <> 0, то гр.18 <> 0 и наоборот";
				if (!checkA19XorA18X && !bw.Contains(checkA19XorA18XMessage)) bw.Add(checkA19XorA18XMessage);
				else if (checkA19XorA18X) bw.Remove(checkA19XorA18XMessage);
				Errors_Change();

				string checkGr21XorGr20XMessage = "если гр.21 <> 0, то гр.20 <> 0 и наоборот";
				if (!checkGr21XorGr20X && !bw.Contains(checkGr21XorGr20XMessage)) bw.Add(checkGr21XorGr20XMessage);
				else if (checkGr21XorGr20X) bw.Remove(checkGr21XorGr20XMessage);
				Errors_Change();

				// Last condition: the Ass pair for the Over10 period.
				string checkA21XorA20XMessage = "АСС: если гр.21 <> 0, то гр.20 <> 0 и наоборот";
				if (!checkA21XorA20X && !bw.Contains(checkA21XorA20XMessage)) bw.Add(checkA21XorA20XMessage);
				else if (checkA21XorA20X) bw.Remove(checkA21XorA20XMessage);
				Errors_Change();

				// Save is enabled only when bw holds exactly as many messages as OnSave left; for
				// example, saveErrorscount 4 with bw.Count 4 enables it, and bw.Count 5 disables
				// it. Before any save, saveErrorscount is 0, so any live message disables Save.
				SaveBtn.Enabled = bw.Count - this.saveErrorscount == 0;
				// Called again after the button state has changed.
				Errors_Change();

				}
		}

		/// <summary>
		/// When disposing is true, releases the components container if it exists, then lets the
		/// base form release its own resources. On the finalizer path only the base call runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The base call comes last so the form's own resources are released after this class's
			// container.
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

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
