/*
 * Lets a user edit one table_6 record and checks it as they type. The constructor makes every
 * value nullable, recolours the field captions and attaches one handler to sixteen numeric
 * controls. When any of those controls reports a change, the handler reruns sixteen checks across
 * fields. Eight of them require one value to be at least another, and eight require two values to
 * be both zero or both non-zero. Captions of failing pairs are painted light pink through
 * UslPart1, one message per failed check is kept in bw, and the save button is enabled only while
 * bw is empty. OnSave collects the control values into a Hashtable, reusing the row's id or
 * generating a new one, and passes it to SaveAndClose.
 */
using Common;
using Data.GalnoLin.Client;
using DataBaseSQLite;
using Torsalin.Common;
using Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ObleNix.Forms.User
{
	/// <summary>
	/// Suppresses the CA1707 naming warning that the underscore in table_6_Add would otherwise
	/// raise.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_6_Add : SellaBex_Add
	{
		/// <summary>
		/// Container that Dispose releases when it is non-null.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Same CA1707 suppression, here covering the constructor and its table_6 parameter name.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public table_6_Add(table_6 table_6, Interfaces.CommonEnums.RowEditorState EditState)
			: base(table_6, EditState)
		{
			// Runs the setup directly after the base constructor, passing FireEditor as sender and
			// no event args, which the method ignores. This relies on the base having already
			// filled FireEditor.RECI with the named controls looked up below.
			this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
		}

		/// <summary>
		/// Prepares the editor once. It marks every MyVals entry nullable, gives every field
		/// caption the form's ForeColor, turns the nYear and ter captions blue, and subscribes
		/// table_6_LogControl3 to OnValueChanged on the sixteen controls the checks read. The blue
		/// assignment must follow the loop, or the loop would overwrite it.
		/// </summary>
		private void FireEditor_OnEditorEndLoad(object sender, System.EventArgs e)
		{
			for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
			{
				FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
			}
			for (int k = 0; k < FireEditor.RECI.ControlCollect.Count; k++)
			{
				((Control)FireEditor.RECI.ControlCollect[k].FieldCaption).ForeColor = this.ForeColor;
			}
			(((Control)((RowEdit)this.FireEditor.RECI.MyControls["nYear"]).FieldCaption)).ForeColor = (((Control)((RowEdit)this.FireEditor.RECI.MyControls["ter"]).FieldCaption)).ForeColor = Color.Blue;
			((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
			((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).OnValueChanged += new System.EventHandler(this.table_6_LogControl3);
		}

		/// <summary>
		/// Builds the record to store, with one entry per field keyed by the same name as its
		/// control, plus id. Fields such as nKolTek, LpsWorker or nDostTek are saved here although
		/// no check reads them. Each value is stored as GetValue returns it, with no conversion in
		/// this method.
		/// </summary>
		protected override void OnSave()
		{
			// Untyped table whose keys are field names and whose values keep whatever type each
			// control returns.
			Hashtable values = new Hashtable();
			// Convert.ToString turns null and DBNull into an empty string, so a row without an id
			// takes the first branch. For example, a null id gets a freshly generated value, while
			// an existing id "abc" is stored as "abc".
			if (string.IsNullOrEmpty(System.Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
			{
				values["id"] = cGuid.Guid();
			}
			else
			{
				// An existing id is kept as text, so saving an edited row reuses its key instead
				// of creating a second one.
				values["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
			}
			// Values come from the RowEdit controls rather than from MyVals, so the saved data is
			// the controls' current content.
			values["nYear"] = ((RowEdit)this.FireEditor.RECI.MyControls["nYear"]).GetValue();
			values["ter"] = ((RowEdit)this.FireEditor.RECI.MyControls["ter"]).GetValue();
			values["nKolTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nKolTek"]).GetValue();
			values["nKolSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nKolSr"]).GetValue();
			values["LpsWorker"] = ((RowEdit)this.FireEditor.RECI.MyControls["LpsWorker"]).GetValue();
			values["LpsWorkerAvg"] = ((RowEdit)this.FireEditor.RECI.MyControls["LpsWorkerAvg"]).GetValue();
			values["nPrTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPrTek"]).GetValue();
			values["nPrSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPrSr"]).GetValue();
			values["nSpTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nSpTek"]).GetValue();
			values["nSpSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nSpSr"]).GetValue();
			values["nFTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).GetValue();
			values["nFSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).GetValue();
			values["nPlTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).GetValue();
			values["nPlSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).GetValue();
			values["nFTekLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).GetValue();
			values["nFSrLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).GetValue();
			values["nPlTekLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).GetValue();
			values["nPlSrLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).GetValue();
			values["nFTekSam"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).GetValue();
			values["nFSrSam"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).GetValue();
			values["nPlTekSam"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).GetValue();
			values["nPlSrSam"] = ((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).GetValue();
			values["FirePHSTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).GetValue();
			values["FirePHSSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).GetValue();
			values["PlPHSTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).GetValue();
			values["PlPHSSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).GetValue();
			values["nOtrTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nOtrTek"]).GetValue();
			values["nOtrSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nOtrSr"]).GetValue();
			values["nOtrTekLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nOtrTekLps"]).GetValue();
			values["nOtrSrLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nOtrSrLps"]).GetValue();
			values["nFTekOne"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFTekOne"]).GetValue();
			values["nFSrOne"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFSrOne"]).GetValue();
			values["nFTekOneLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFTekOneLps"]).GetValue();
			values["nFSrOneLps"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFSrOneLps"]).GetValue();
			values["nFTekNaz"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFTekNaz"]).GetValue();
			values["nFSrNaz"] = ((RowEdit)this.FireEditor.RECI.MyControls["nFSrNaz"]).GetValue();
			values["nDostTek"] = ((RowEdit)this.FireEditor.RECI.MyControls["nDostTek"]).GetValue();
			values["nDostSr"] = ((RowEdit)this.FireEditor.RECI.MyControls["nDostSr"]).GetValue();
			// SaveAndClose receives the whole table; the order of the assignments above has no
			// effect because a Hashtable keeps no order.
			this.SaveAndClose(values);
		}

		/// <summary>
		/// Paints the captions of the two fields involved in one check. tip uses the same numbering
		/// as the checks in table_6_LogControl3. Cases 1-4 cover the four "first &gt;= second"
		/// checks on the F and Pl pairs, and 5-8 pair each F field with its Pl counterpart. Cases
		/// 9-12 pair Lps fields with PHS fields, and 13-16 cover the remaining pairings.
		/// </summary>
		private void UslPart1(int tip, System.Drawing.Color newColor)
		{
			switch (tip)
			{
				// Case 1 pairs nFTek with nFTekSam, the two values compared for fireTekOk.
				case 1:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).FieldCaption).BackColor = newColor;
					return;
				case 2:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).FieldCaption).BackColor = newColor;
					return;
				case 3:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).FieldCaption).BackColor = newColor;
					return;
				case 4:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).FieldCaption).BackColor = newColor;
					return;
				// Cases 5 to 8 pair an F field with its Pl counterpart; these two must be zero
				// together or non-zero together.
				case 5:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).FieldCaption).BackColor = newColor;
					return;
				case 6:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).FieldCaption).BackColor = newColor;
					return;
				case 7:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).FieldCaption).BackColor = newColor;
					return;
				case 8:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).FieldCaption).BackColor = newColor;
					return;
				// Cases 9 to 12 pair each Lps field with the PHS field it must not fall below.
				case 9:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).FieldCaption).BackColor = newColor;
					return;
				case 10:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).FieldCaption).BackColor = newColor;
					return;
				case 11:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).FieldCaption).BackColor = newColor;
					return;
				case 12:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).FieldCaption).BackColor = newColor;
					return;
				// Cases 13 to 16 colour the two PHS pairs and then the two Lps pairs checked for
				// matching zero and non-zero values.
				case 13:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).FieldCaption).BackColor = newColor;
					return;
				case 14:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).FieldCaption).BackColor = newColor;
					return;
				case 15:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).FieldCaption).BackColor = newColor;
					return;
				case 16:
					((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).FieldCaption).BackColor = ((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).FieldCaption).BackColor = newColor;
					return;
				// Any other tip value leaves every caption unchanged.
				default:
					return;
			}
		}

		/// <summary>
		/// Revalidates the sixteen watched fields whenever one of them raises OnValueChanged. Every
		/// check runs against the current values on each call, so fixing a field clears its
		/// highlight and message in the same call.
		/// </summary>
		private void table_6_LogControl3(object sender, System.EventArgs e)
		{
			// Work is skipped unless at least one watched control reports HasChanged. The list
			// names the same sixteen controls the constructor subscribed, so a new watched field
			// has to be added in both places.
			if (((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).HasChanged || ((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).HasChanged)
			{
				// One flag per check, false until its condition is met; the flags later drive both
				// the caption colours and the messages.
				bool fireTekOk = false;
				bool fireSrOk = false;
				bool areaTekOk = false;
				bool areaSrOk = false;
				bool tekPairOk = false;
				bool tekSamPairOk = false;
				bool srPairOk = false;
				bool srSamPairOk = false;
				bool fireLpsTekOk = false;
				bool fireLpsSrOk = false;
				bool areaLpsTekOk = false;
				bool areaLpsSrOk = false;
				bool phsTekPairOk = false;
				bool phsSrPairOk = false;
				bool lpsTekPairOk = false;
				bool lpsSrPairOk = false;
				decimal[] numbers;
				// IsArrayOfNumbersOk fills numbers from these sixteen values, and the checks below
				// read them by position. 0-3 are nFTek, nFTekSam, nFSr, nFSrSam; 4-7 the same four
				// for Pl; 8-11 FirePHSTek, FirePHSSr, PlPHSTek, PlPHSSr; 12-15 nFTekLps,
				// nPlTekLps, nFSrLps, nPlSrLps. Reordering this list shifts every index below.
				this.IsArrayOfNumbersOk(out numbers, new object[]
				{
					((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).GetValue(),
					((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).GetValue()
				});
				// Comparison checks require the first value to be at least the second. For
				// example, nFTek = 3 with nFTekSam = 5 leaves fireTekOk false, while 5 with 5
				// passes because equality is allowed.
				if (numbers[0] >= numbers[1])
				{
					fireTekOk = true;
				}
				if (numbers[2] >= numbers[3])
				{
					fireSrOk = true;
				}
				if (numbers[4] >= numbers[5])
				{
					areaTekOk = true;
				}
				if (numbers[6] >= numbers[7])
				{
					areaSrOk = true;
				}
				// Each Lps value is compared with a PHS value: index 12 (nFTekLps) with 8
				// (FirePHSTek), 14 with 9, 13 with 10 and 15 with 11. The Lps indexes do not run
				// in the same order as the PHS ones.
				if (numbers[12] >= numbers[8])
				{
					fireLpsTekOk = true;
				}
				if (numbers[14] >= numbers[9])
				{
					fireLpsSrOk = true;
				}
				if (numbers[13] >= numbers[10])
				{
					areaLpsTekOk = true;
				}
				if (numbers[15] >= numbers[11])
				{
					areaLpsSrOk = true;
				}
				// Pairing checks pass when both values are zero or both are non-zero; only zero
				// versus non-zero matters, not sign. For example, nFTek = 3 with nPlTek = 0 fails,
				// 3 with 7 passes, and 0 with 0 passes.
				if ((numbers[0] == 0m && numbers[4] == 0m) || (numbers[0] != 0m && numbers[4] != 0m))
				{
					tekPairOk = true;
				}
				if ((numbers[1] == 0m && numbers[5] == 0m) || (numbers[1] != 0m && numbers[5] != 0m))
				{
					tekSamPairOk = true;
				}
				if ((numbers[2] == 0m && numbers[6] == 0m) || (numbers[2] != 0m && numbers[6] != 0m))
				{
					srPairOk = true;
				}
				if ((numbers[3] == 0m && numbers[7] == 0m) || (numbers[3] != 0m && numbers[7] != 0m))
				{
					srSamPairOk = true;
				}
				// Same pairing rule for the PHS values (8 with 10, 9 with 11) and, below, for the
				// Lps values (12 with 13, 14 with 15).
				if ((numbers[8] == 0m && numbers[10] == 0m) || (numbers[8] != 0m && numbers[10] != 0m))
				{
					phsTekPairOk = true;
				}
				if ((numbers[9] == 0m && numbers[11] == 0m) || (numbers[9] != 0m && numbers[11] != 0m))
				{
					phsSrPairOk = true;
				}
				if ((numbers[12] == 0m && numbers[13] == 0m) || (numbers[12] != 0m && numbers[13] != 0m))
				{
					lpsTekPairOk = true;
				}
				if ((numbers[14] == 0m && numbers[15] == 0m) || (numbers[14] != 0m && numbers[15] != 0m))
				{
					lpsSrPairOk = true;
				}
				// All sixteen captions are first reset to the system Control colour, so a
				// highlight left by an earlier call disappears once its check passes. Only failing
				// checks repaint below.
				Color controlColor = Color.FromName("Control");
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTek"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSr"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTekSam"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSrSam"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTek"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSr"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTekSam"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSrSam"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["FirePHSTek"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["FirePHSSr"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["PlPHSTek"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["PlPHSSr"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFTekLps"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlTekLps"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nFSrLps"]).FieldCaption).BackColor = controlColor;
				((Control)((RowEdit)this.FireEditor.RECI.MyControls["nPlSrLps"]).FieldCaption).BackColor = controlColor;
				// Passing checks map to Control and failing ones to LightPink. UslPart1 is called
				// below only for failing checks, so the colour it receives is LightPink.
				Color fireTekColor = fireTekOk ? Color.FromName("Control") : Color.LightPink;
				Color fireSrColor = fireSrOk ? Color.FromName("Control") : Color.LightPink;
				Color areaTekColor = areaTekOk ? Color.FromName("Control") : Color.LightPink;
				Color areaSrColor = areaSrOk ? Color.FromName("Control") : Color.LightPink;
				Color tekPairColor = tekPairOk ? Color.FromName("Control") : Color.LightPink;
				Color tekSamPairColor = tekSamPairOk ? Color.FromName("Control") : Color.LightPink;
				Color srPairColor = srPairOk ? Color.FromName("Control") : Color.LightPink;
				Color srSamPairColor = srSamPairOk ? Color.FromName("Control") : Color.LightPink;
				Color fireLpsTekColor = fireLpsTekOk ? Color.FromName("Control") : Color.LightPink;
				Color fireLpsSrColor = fireLpsSrOk ? Color.FromName("Control") : Color.LightPink;
				Color areaLpsTekColor = areaLpsTekOk ? Color.FromName("Control") : Color.LightPink;
				Color areaLpsSrColor = areaLpsSrOk ? Color.FromName("Control") : Color.LightPink;
				Color phsTekPairColor = phsTekPairOk ? Color.FromName("Control") : Color.LightPink;
				Color phsSrPairColor = phsSrPairOk ? Color.FromName("Control") : Color.LightPink;
				Color lpsTekPairColor = lpsTekPairOk ? Color.FromName("Control") : Color.LightPink;
				Color lpsSrPairColor = lpsSrPairOk ? Color.FromName("Control") : Color.LightPink;
				// Several captions belong to two checks. A caption is pink if any of its checks
				// fails, because passing checks are never repainted after the reset. For example,
				// nFTek stays pink when check 1 passes but check 5 fails.
				if (!fireTekOk)
				{
					this.UslPart1(1, fireTekColor);
				}
				if (!fireSrOk)
				{
					this.UslPart1(2, fireSrColor);
				}
				if (!areaTekOk)
				{
					this.UslPart1(3, areaTekColor);
				}
				if (!areaSrOk)
				{
					this.UslPart1(4, areaSrColor);
				}
				if (!tekPairOk)
				{
					this.UslPart1(5, tekPairColor);
				}
				if (!tekSamPairOk)
				{
					this.UslPart1(6, tekSamPairColor);
				}
				if (!srPairOk)
				{
					this.UslPart1(7, srPairColor);
				}
				if (!srSamPairOk)
				{
					this.UslPart1(8, srSamPairColor);
				}
				if (!fireLpsTekOk)
				{
					this.UslPart1(9, fireLpsTekColor);
				}
				if (!fireLpsSrOk)
				{
					this.UslPart1(10, fireLpsSrColor);
				}
				if (!areaLpsTekOk)
				{
					this.UslPart1(11, areaLpsTekColor);
				}
				if (!areaLpsSrOk)
				{
					this.UslPart1(12, areaLpsSrColor);
				}
				if (!phsTekPairOk)
				{
					this.UslPart1(13, phsTekPairColor);
				}
				if (!phsSrPairOk)
				{
					this.UslPart1(14, phsSrPairColor);
				}
				if (!lpsTekPairOk)
				{
					this.UslPart1(15, lpsTekPairColor);
				}
				if (!lpsSrPairOk)
				{
					this.UslPart1(16, lpsSrPairColor);
				}
				// The same string variable is passed to Contains, Add and Remove, so each check's
				// text identifies its entry in bw and must differ from every other check's text.
				string fireTekMessage = "гр.4.1 за текущ. год >= гр.5.1 за текущ. год";
				// A failing check adds its message only if bw does not already contain it, so
				// repeated edits add no duplicates. For example, a first failure adds the text, a
				// second failure leaves it, and a later pass removes it.
				if (!fireTekOk && !this.bw.Contains(fireTekMessage))
				{
					this.bw.Add(fireTekMessage);
				}
				else
				{
					// The else branch also runs when the check fails and its message is already
					// present; this inner test stops that case from removing the message.
					if (fireTekOk)
					{
						this.bw.Remove(fireTekMessage);
					}
				}
				// Errors_Change follows every update of bw, whether or not bw actually changed.
				this.Errors_Change();
				string fireSrMessage = "гр.4.1 ср. за 5 лет >= гр.5.1 ср. за 5 лет";
				if (!fireSrOk && !this.bw.Contains(fireSrMessage))
				{
					this.bw.Add(fireSrMessage);
				}
				else
				{
					if (fireSrOk)
					{
						this.bw.Remove(fireSrMessage);
					}
				}
				this.Errors_Change();
				string areaTekMessage = "гр.4.2 за текущ. год >= гр.5.2 за текущ. год";
				if (!areaTekOk && !this.bw.Contains(areaTekMessage))
				{
					this.bw.Add(areaTekMessage);
				}
				else
				{
					if (areaTekOk)
					{
						this.bw.Remove(areaTekMessage);
					}
				}
				this.Errors_Change();
				string areaSrMessage = "гр.4.2 ср. за 5 лет >= гр.5.2 ср. за 5 лет";
				if (!areaSrOk && !this.bw.Contains(areaSrMessage))
				{
					this.bw.Add(areaSrMessage);
				}
				else
				{
					if (areaSrOk)
					{
						this.bw.Remove(areaSrMessage);
					}
				}
				this.Errors_Change();
				string fireLpsTekMessage = "гр.4.3 за текущ. год >= гр.5.3 за текущ. год";
				if (!fireLpsTekOk && !this.bw.Contains(fireLpsTekMessage))
				{
					this.bw.Add(fireLpsTekMessage);
				}
				else
				{
					if (fireLpsTekOk)
					{
						this.bw.Remove(fireLpsTekMessage);
					}
				}
				this.Errors_Change();
				string fireLpsSrMessage = "гр.4.3 ср. за 5 лет >= гр.5.3 ср. за 5 лет";
				if (!fireLpsSrOk && !this.bw.Contains(fireLpsSrMessage))
				{
					this.bw.Add(fireLpsSrMessage);
				}
				else
				{
					if (fireLpsSrOk)
					{
						this.bw.Remove(fireLpsSrMessage);
					}
				}
				this.Errors_Change();
				string areaLpsTekMessage = "гр.4.4 за текущ. год >= гр.5.4 за текущ. год";
				if (!areaLpsTekOk && !this.bw.Contains(areaLpsTekMessage))
				{
					this.bw.Add(areaLpsTekMessage);
				}
				else
				{
					if (areaLpsTekOk)
					{
						this.bw.Remove(areaLpsTekMessage);
					}
				}
				this.Errors_Change();
				string areaLpsSrMessage = "гр.4.4 ср. за 5 лет >= гр.5.4 ср. за 5 лет";
				if (!areaLpsSrOk && !this.bw.Contains(areaLpsSrMessage))
				{
					this.bw.Add(areaLpsSrMessage);
				}
				else
				{
					if (areaLpsSrOk)
					{
						this.bw.Remove(areaLpsSrMessage);
					}
				}
				this.Errors_Change();
				// The messages from here on report the eight pairing checks.
				string tekPairMessage = "в отч. году: если гр.4.1 <> 0, то гр.4.2 <> 0  и наоборот";
				if (!tekPairOk && !this.bw.Contains(tekPairMessage))
				{
					this.bw.Add(tekPairMessage);
				}
				else
				{
					if (tekPairOk)
					{
						this.bw.Remove(tekPairMessage);
					}
				}
				this.Errors_Change();
				string tekSamPairMessage = "в отч. году: если гр.5.1 <> 0, то гр.5.2 <> 0  и наоборот";
				if (!tekSamPairOk && !this.bw.Contains(tekSamPairMessage))
				{
					this.bw.Add(tekSamPairMessage);
				}
				else
				{
					if (tekSamPairOk)
					{
						this.bw.Remove(tekSamPairMessage);
					}
				}
				this.Errors_Change();
				string srPairMessage = "ср. за 5 лет: если гр.4.1 <> 0, то гр.4.2 <> 0  и наоборот";
				if (!srPairOk && !this.bw.Contains(srPairMessage))
				{
					this.bw.Add(srPairMessage);
				}
				else
				{
					if (srPairOk)
					{
						this.bw.Remove(srPairMessage);
					}
				}
				this.Errors_Change();
				string srSamPairMessage = "ср. за 5 лет: если гр.5.1 <> 0, то гр.5.2 <> 0  и наоборот";
				if (!srSamPairOk && !this.bw.Contains(srSamPairMessage))
				{
					this.bw.Add(srSamPairMessage);
				}
				else
				{
					if (srSamPairOk)
					{
						this.bw.Remove(srSamPairMessage);
					}
				}
				this.Errors_Change();
				string phsTekPairMessage = "в отч. году: если гр.5.3 <> 0, то гр.5.4 <> 0  и наоборот";
				if (!phsTekPairOk && !this.bw.Contains(phsTekPairMessage))
				{
					this.bw.Add(phsTekPairMessage);
				}
				else
				{
					if (phsTekPairOk)
					{
						this.bw.Remove(phsTekPairMessage);
					}
				}
				this.Errors_Change();
				string phsSrPairMessage = "ср. за 5 лет: если гр.5.3 <> 0, то гр.5.4 <> 0  и наоборот";
				if (!phsSrPairOk && !this.bw.Contains(phsSrPairMessage))
				{
					this.bw.Add(phsSrPairMessage);
				}
				else
				{
					if (phsSrPairOk)
					{
						this.bw.Remove(phsSrPairMessage);
					}
				}
				this.Errors_Change();
				string lpsTekPairMessage = "если гр.4.3 <> 0, то гр.4.4 <> 0  и наоборот";
				if (!lpsTekPairOk && !this.bw.Contains(lpsTekPairMessage))
				{
					this.bw.Add(lpsTekPairMessage);
				}
				else
				{
					if (lpsTekPairOk)
					{
						this.bw.Remove(lpsTekPairMessage);
					}
				}
				this.Errors_Change();
				string lpsSrPairMessage = "ср. за 5 лет: если гр.4.3 <> 0, то гр.4.4 <> 0  и наоборот";
				if (!lpsSrPairOk && !this.bw.Contains(lpsSrPairMessage))
				{
					this.bw.Add(lpsSrPairMessage);
				}
				else
				{
					if (lpsSrPairOk)
					{
						this.bw.Remove(lpsSrPairMessage);
					}
				}
				this.Errors_Change();
				// Saving is allowed only while bw holds no message. For example, one failed check
				// leaves Count at 1 and disables SaveBtn until that check passes. Before the first
				// handled change no check has run, so the button keeps the state it already had.
				this.SaveBtn.Enabled = (this.bw.Count == 0);
				this.Errors_Change();
			}
		}

		/// <summary>
		/// Releases components only on explicit disposal when it exists; base.Dispose runs in every
		/// case so the base class can release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
		}
	}
}
