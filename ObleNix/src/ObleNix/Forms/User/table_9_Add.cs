/*
 * Add/edit form for a record keyed by nYear and ter, with many optional fields, built on
 * SellaBex_Add. The constructor runs the setup handler directly. That handler makes every value
 * nullable, then makes nYear and ter required with blue captions, and attaches a year check to the
 * nYear control alone. The check keeps its message in this form's own ErrorList, tints the nYear
 * caption and enables the save button only while ErrorList is empty. OnSave requires non-null
 * nYear and ter, reuses or creates the id, and hands every field value to SaveAndClose in one
 * Hashtable.
 */
#define CODE_ANALYSIS

using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using ObleNix.Properties;
using Interfaces;
using System.Collections.Generic;

using System.Collections.Specialized;
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix.Forms.User
{
    // ReSharper disable once InconsistentNaming
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_9_Add : SellaBex_Add
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds this form's validation messages for its whole lifetime. It starts empty, so the
        /// save button is left as the base class set it until nYear first changes.
        /// </summary>
        private StringCollection ErrorList = new StringCollection();
        // ReSharper disable once InconsistentNaming
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_9_Add(table_9 table_9,CommonEnums.RowEditorState EditState)
            : base(table_9, EditState)
        {

            // The handler is called directly with FireEditor as sender and no event args, so the
            // setup runs once during construction, after the base constructor has created
            // FireEditor.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is reset to nullable and every caption to the form's fore color first,
            // so only the two fields below end up required and highlighted.
            for(var i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            for (var i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;
            }
            // Only nYear and ter are required. Every other field may stay empty and is still sent
            // on save.
            FireEditor.RECI.MyVals.ByName("nYear").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("ter").IsNullable = false;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += table_9_LogControl1;
        }


        protected override void OnSave()
        {
            // The check reads the current control values, not the IsNullable flags set during
            // setup.
            if (table_9_LogControl2())
            {
                var parameters = new System.Collections.Hashtable();

                // Convert.ToString turns a null id into an empty string, so a null or empty id
                // both take the branch that creates a new id with cGuid.Guid(). An existing id is
                // kept as a string.
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    parameters["id"] = cGuid.Guid();
                }
                else
                    parameters["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                // Each key is read from the control of the same name, so every name listed here
                // must exist in MyControls for the save to succeed.
                parameters["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                parameters["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                // The remaining fields come in groups sharing a stem with Pr, Razr and Prim
                // endings. None is required, so null values pass through to SaveAndClose
                // unchanged.
                parameters["cKpoPr"] = (FireEditor.RECI.MyControls["cKpoPr"] as RowEdit).GetValue();
                parameters["cKpoRazr"] = (FireEditor.RECI.MyControls["cKpoRazr"] as RowEdit).GetValue();
                parameters["cKpoPrim"] = (FireEditor.RECI.MyControls["cKpoPrim"] as RowEdit).GetValue();
                parameters["cOperPr"] = (FireEditor.RECI.MyControls["cOperPr"] as RowEdit).GetValue();
                parameters["cOperRazr"] = (FireEditor.RECI.MyControls["cOperRazr"] as RowEdit).GetValue();
                parameters["cOperPrim"] = (FireEditor.RECI.MyControls["cOperPrim"] as RowEdit).GetValue();
                parameters["cArhPr"] = (FireEditor.RECI.MyControls["cArhPr"] as RowEdit).GetValue();
                parameters["cArhRazr"] = (FireEditor.RECI.MyControls["cArhRazr"] as RowEdit).GetValue();
                parameters["cArhPrim"] = (FireEditor.RECI.MyControls["cArhPrim"] as RowEdit).GetValue();
                parameters["cProizvPr"] = (FireEditor.RECI.MyControls["cProizvPr"] as RowEdit).GetValue();
                parameters["cProizvRazr"] = (FireEditor.RECI.MyControls["cProizvRazr"] as RowEdit).GetValue();
                parameters["cProizvPrim"] = (FireEditor.RECI.MyControls["cProizvPrim"] as RowEdit).GetValue();
                parameters["cNalPr"] = (FireEditor.RECI.MyControls["cNalPr"] as RowEdit).GetValue();
                parameters["cNalRazr"] = (FireEditor.RECI.MyControls["cNalRazr"] as RowEdit).GetValue();
                parameters["cNalPrim"] = (FireEditor.RECI.MyControls["cNalPrim"] as RowEdit).GetValue();
                parameters["cLNalPr"] = (FireEditor.RECI.MyControls["cLNalPr"] as RowEdit).GetValue();
                parameters["cLNalRazr"] = (FireEditor.RECI.MyControls["cLNalRazr"] as RowEdit).GetValue();
                parameters["cLNalPrim"] = (FireEditor.RECI.MyControls["cLNalPrim"] as RowEdit).GetValue();
                parameters["cGisPr"] = (FireEditor.RECI.MyControls["cGisPr"] as RowEdit).GetValue();
                parameters["cGisRazr"] = (FireEditor.RECI.MyControls["cGisRazr"] as RowEdit).GetValue();
                parameters["cGisPrim"] = (FireEditor.RECI.MyControls["cGisPrim"] as RowEdit).GetValue();
                parameters["cTushPr"] = (FireEditor.RECI.MyControls["cTushPr"] as RowEdit).GetValue();
                parameters["cTushRazr"] = (FireEditor.RECI.MyControls["cTushRazr"] as RowEdit).GetValue();
                parameters["cTushPrim"] = (FireEditor.RECI.MyControls["cTushPrim"] as RowEdit).GetValue();
                parameters["cBuhgPr"] = (FireEditor.RECI.MyControls["cBuhgPr"] as RowEdit).GetValue();
                parameters["cBuhgRazr"] = (FireEditor.RECI.MyControls["cBuhgRazr"] as RowEdit).GetValue();
                parameters["cBuhgPrim"] = (FireEditor.RECI.MyControls["cBuhgPrim"] as RowEdit).GetValue();
                // cProchNazn is an extra field in the cProch group. Key order has no effect,
                // because a Hashtable keeps no order.
                parameters["cProchNazn"] = (FireEditor.RECI.MyControls["cProchNazn"] as RowEdit).GetValue();
                parameters["cProchPr"] = (FireEditor.RECI.MyControls["cProchPr"] as RowEdit).GetValue();
                parameters["cProchPrim"] = (FireEditor.RECI.MyControls["cProchPrim"] as RowEdit).GetValue();
                parameters["cProchRazr"] = (FireEditor.RECI.MyControls["cProchRazr"] as RowEdit).GetValue();
                // Videoconferencing, DocFlow and ProtectionCommunicationChannels follow the same
                // three-ending pattern under full names.
                parameters["VideoconferencingPr"] = (FireEditor.RECI.MyControls["VideoconferencingPr"] as RowEdit).GetValue();
                parameters["VideoconferencingPrim"] = (FireEditor.RECI.MyControls["VideoconferencingPrim"] as RowEdit).GetValue();
                parameters["VideoconferencingRazr"] = (FireEditor.RECI.MyControls["VideoconferencingRazr"] as RowEdit).GetValue();
                parameters["DocFlowPr"] = (FireEditor.RECI.MyControls["DocFlowPr"] as RowEdit).GetValue();
                parameters["DocFlowPrim"] = (FireEditor.RECI.MyControls["DocFlowPrim"] as RowEdit).GetValue();
                parameters["DocFlowRazr"] = (FireEditor.RECI.MyControls["DocFlowRazr"] as RowEdit).GetValue();
                parameters["ProtectionCommunicationChannelsPr"] = (FireEditor.RECI.MyControls["ProtectionCommunicationChannelsPr"] as RowEdit).GetValue();
                parameters["ProtectionCommunicationChannelsRazr"] = (FireEditor.RECI.MyControls["ProtectionCommunicationChannelsRazr"] as RowEdit).GetValue();
                parameters["ProtectionCommunicationChannelsPrim"] = (FireEditor.RECI.MyControls["ProtectionCommunicationChannelsPrim"] as RowEdit).GetValue();

                // SaveAndClose receives the whole table, so a new field needs a matching line here
                // as well as a control with the same name.
                SaveAndClose(parameters);
            }
            else
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"", IMsgBox.MsgBoxType.Error);
        }


        //Год 1900 - 2079
        private void table_9_LogControl1(object sender, EventArgs e)
        {
            // HasChanged on the nYear control guards the check, so a raise without a change leaves
            // ErrorList, the caption and the button as they were.
            if((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int d;
                bool goodY = false;
                // A null value converts to 0 and fails the range test.
                d = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // The bounds are exclusive, so 2024 passes, while 1900 and 2079 both fail and tint
                // the caption pink.
                if (d > 1900 && d < 2079)
                {
                    goodY = true;
                }

                Color arrowColor;
                arrowColor = goodY ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = arrowColor;
                // The same string is used for Add, Contains and Remove, so all three must see
                // identical text. StringCollection.Remove does nothing when the string is absent.
                var str = " значение года должно быть больше 1900 и меньше 2079";
                // The Contains test stops repeated invalid edits from adding the message more than
                // once, so a single valid year is enough to clear it.
                if (!goodY && !ErrorList.Contains(str))
                {
                    ErrorList.Add(str);
                }
                else if (goodY)
                {
                    ErrorList.Remove(str);
                }

                // Save is enabled only when ErrorList holds no message, e.g. after entering 1850
                // and then 2020 the list is empty again and the button returns.
                SaveBtn.Enabled = (ErrorList.Count == 0);
                // Errors_Change runs after ErrorList and the button are updated, so it sees the
                // new state.
                Errors_Change();
            }
        }


        private bool table_9_LogControl2()
        {
            // The && chain stops at the first null. Only null is rejected, so any non-null nYear
            // or ter counts as filled.
            return (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() != null && (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() != null;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here, and only when disposing is true and
            // the container is non-null. The base class handles the rest.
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
