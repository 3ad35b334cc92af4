/*
 * Validates and saves one record edited through FireEditor, whose fields are grouped into eight
 * triples of nKol, nNal and nTarif plus nYear, pri_kpri, ter, cPred, nZatr and the computed
 * nNalAll. Setup runs once from the constructor: it makes every value nullable, colours captions
 * and attaches one handler to pri_kpri and to all 24 numeric fields. On each change that handler
 * checks pri_kpri and each triple, tints the captions of a broken triple, updates messages in bw,
 * sets SaveBtn and writes the nNal total into nNalAll. OnSave clears bw, runs a magnitude check of
 * nZatr against the sum of nNal times nTarif, and only with no messages left builds a Hashtable of
 * all fields for SaveAndClose.
 */
using Common;
using Common.Forms;
using DataBaseSQLite;
using static Interfaces.CommonEnums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace ObleNix.Forms.User
{
  /// <summary>
  /// Editor form for Avia_2_2 records, built on SellaBex_Add, which supplies FireEditor, bw,
  /// SaveBtn, Errors_Change, IsArrayOfNumbersOk and SaveAndClose as used below.
  /// </summary>
  [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
  public class Avia_2_2_Add : SellaBex_Add
  {
    /// <summary>
    /// Count of bw entries left when OnSave last stopped because bw was not empty, or 0 after a
    /// save that went through; Avia_2_2_LogControl enables SaveBtn only when bw.Count equals this
    /// value.
    /// </summary>
    private int saveErrorscount;
    /// <summary>
    /// Only touched in Dispose; InitializeComponent never assigns it, so it stays null unless set
    /// elsewhere.
    /// </summary>
    private IContainer components;
    /// <summary>
    /// Empty, so every control comes from FireEditor rather than from designer code.
    /// </summary>
    private void InitializeComponent()
    {
    }
    /// <summary>
    /// Passes the owning Avia_2_2 as a SimpleForm to the base editor, then runs the field setup at
    /// once so the handlers are attached before the user can edit anything.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public Avia_2_2_Add(Avia_2_2 avia_2_2, RowEditorState EditState) : base((SimpleForm) avia_2_2, EditState)
    {
      // Called directly with a null EventArgs; the method ignores both arguments, so no real event
      // is needed.
      this.FireEditor_OnEditorEndLoad((object) this.FireEditor, null);
    }
    /// <summary>
    /// One-time field setup: relaxes nullability, sets caption colours, subscribes the validation
    /// handler and locks nNalAll. The handler is attached without a prior detach, so a second call
    /// would run Avia_2_2_LogControl twice for each change.
    /// </summary>
    private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
    {
      // Marking every value nullable lets any field stay empty at the FireEditor level; the
      // required-field rule for pri_kpri is enforced by the handler and the triple rules, not by
      // nullability.
      for (int index = 0; index < this.FireEditor.RECI.MyVals.Count; ++index)
        this.FireEditor.RECI.MyVals.ByIndex(index).IsNullable = true;
      // All captions first take the form's ForeColor, then nYear, pri_kpri, ter and cPred are
      // turned blue. The 24 numeric fields and pri_kpri get Avia_2_2_LogControl, and nNalAll is
      // disabled because the handler fills it.
      for (int index = 0; index < this.FireEditor.RECI.ControlCollect.Count; ++index)
        this.FireEditor.RECI.ControlCollect[index].FieldCaption.ForeColor = this.ForeColor;
      (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
      (this.FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
      (this.FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
      (this.FireEditor.RECI.MyControls["cPred"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
      (this.FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol2"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol3"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol4"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol5"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol6"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol7"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nKol8"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).OnValueChanged += new EventHandler(this.Avia_2_2_LogControl);
      (this.FireEditor.RECI.MyControls["nNalAll"] as RowEdit).Enabled = false;
    }
    /// <summary>
    /// Sets one BackColor on the three captions of triple tip (nKol, nNal, nTarif with suffix 2 to
    /// 8, none for the first), e.g. Usl(3, c) colours nKol3, nNal3 and nTarif3.
    /// </summary>
    private void Usl(int tip, Color newColor)
    {
      switch (tip)
      {
        // The first triple's keys carry no numeric suffix, unlike triples 2 to 8.
        case 1:
          NorlafenLabel fieldCaption1 = (this.FireEditor.RECI.MyControls["nKol"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption1.BackColor = newColor;
          break;
        case 2:
          NorlafenLabel fieldCaption2 = (this.FireEditor.RECI.MyControls["nKol2"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption2.BackColor = newColor;
          break;
        case 3:
          NorlafenLabel fieldCaption3 = (this.FireEditor.RECI.MyControls["nKol3"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption3.BackColor = newColor;
          break;
        case 4:
          NorlafenLabel fieldCaption4 = (this.FireEditor.RECI.MyControls["nKol4"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption4.BackColor = newColor;
          break;
        case 5:
          NorlafenLabel fieldCaption5 = (this.FireEditor.RECI.MyControls["nKol5"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption5.BackColor = newColor;
          break;
        case 6:
          NorlafenLabel fieldCaption6 = (this.FireEditor.RECI.MyControls["nKol6"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption6.BackColor = newColor;
          break;
        case 7:
          NorlafenLabel fieldCaption7 = (this.FireEditor.RECI.MyControls["nKol7"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption7.BackColor = newColor;
          break;
        case 8:
          NorlafenLabel fieldCaption8 = (this.FireEditor.RECI.MyControls["nKol8"] as RowEdit).FieldCaption;
          (this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).FieldCaption.BackColor = newColor;
          fieldCaption8.BackColor = newColor;
          break;
        // Any tip outside 1 to 8 changes no colour.
        default:
          break;
      }
    }
    /// <summary>
    /// Runs on every OnValueChanged of pri_kpri and the 24 numeric fields. The method leaves no
    /// caption or bw state partly updated: it resets all numeric captions before recolouring, and
    /// each message is added or removed purely from current values, so repeated calls give the same
    /// result.
    /// </summary>
    private void Avia_2_2_LogControl(object sender, EventArgs e)
    {
      // Returns early when none of the 24 numeric fields reports HasChanged. pri_kpri is not part
      // of this test, so a change to pri_kpri alone is validated only if some numeric field has
      // already changed.
      if (!(this.FireEditor.RECI.MyControls["nKol"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nNal"] as RowEdit).HasChanged && (!(this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nKol2"] as RowEdit).HasChanged) && (!(this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).HasChanged && (!(this.FireEditor.RECI.MyControls["nKol3"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).HasChanged) && (!(this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nKol4"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).HasChanged) && (!(this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nKol5"] as RowEdit).HasChanged && (!(this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).HasChanged) && (!(this.FireEditor.RECI.MyControls["nKol6"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).HasChanged)) && (!(this.FireEditor.RECI.MyControls["nKol7"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).HasChanged && (!(this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nKol8"] as RowEdit).HasChanged) && (!(this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).HasChanged && !(this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).HasChanged))))
        return;
      // One flag per triple; true means that triple is consistent. Each flag starts false and is
      // set only by the test below.
      bool isNul1 = false;
      bool isNul2 = false;
      bool isNul3 = false;
      bool isNul4 = false;
      bool isNul5 = false;
      bool isNul6 = false;
      bool isNul7 = false;
      bool isNul8 = false;
      // The pri_kpri message is added when the value is null and not yet present, and removed once
      // a value exists. The two Contains checks keep the message from being added twice or removed
      // when absent.
      if ((this.FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue() == null && !this.bw.Contains("Необходимо заполнить значение поля \"Принадлежность\""))
      {
        this.bw.Add("Необходимо заполнить значение поля \"Принадлежность\"");
        this.Errors_Change();
      }
      if ((this.FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue() != null && this.bw.Contains("Необходимо заполнить значение поля \"Принадлежность\""))
      {
        this.bw.Remove("Необходимо заполнить значение поля \"Принадлежность\"");
        this.Errors_Change();
      }
      // nums is filled from the 24 values in the array order, so index 3k, 3k+1 and 3k+2 hold
      // nKol, nNal and nTarif of triple k+1 (k from 0 to 7); every index used below relies on this
      // layout.
      decimal[] nums;
      this.IsArrayOfNumbersOk(out nums, new object[24]{ (this.FireEditor.RECI.MyControls["nKol"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol2"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol3"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol4"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol5"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol6"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol7"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nKol8"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).GetValue(), (this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).GetValue() });
      // A triple is consistent when all three values are non-zero or all three are zero. Example:
      // nKol=5, nNal=3, nTarif=0 fits neither case, so isNul1 stays false and that triple turns
      // pink below; 5, 3, 2 or 0, 0, 0 set it true.
      if (nums[0] != 0M & nums[1] != 0M & nums[2] != 0M || nums[0] == 0M & nums[1] == 0M & nums[2] == 0M)
        isNul1 = true;
      if (nums[3] != 0M & nums[4] != 0M & nums[5] != 0M || nums[3] == 0M & nums[4] == 0M & nums[5] == 0M)
        isNul2 = true;
      if (nums[6] != 0M & nums[7] != 0M & nums[8] != 0M || nums[6] == 0M & nums[7] == 0M & nums[8] == 0M)
        isNul3 = true;
      if (nums[9] != 0M & nums[10] != 0M & nums[11] != 0M || nums[9] == 0M & nums[10] == 0M & nums[11] == 0M)
        isNul4 = true;
      if (nums[12] != 0M & nums[13] != 0M & nums[14] != 0M || nums[12] == 0M & nums[13] == 0M & nums[14] == 0M)
        isNul5 = true;
      if (nums[15] != 0M & nums[16] != 0M & nums[17] != 0M || nums[15] == 0M & nums[16] == 0M & nums[17] == 0M)
        isNul6 = true;
      if (nums[18] != 0M & nums[19] != 0M & nums[20] != 0M || nums[18] == 0M & nums[19] == 0M & nums[20] == 0M)
        isNul7 = true;
      if (nums[21] != 0M & nums[22] != 0M & nums[23] != 0M || nums[21] == 0M & nums[22] == 0M & nums[23] == 0M)
        isNul8 = true;
      // Captions are collected so that all 24 numeric captions can be reset to the Control colour
      // before recolouring. Without the reset, a triple fixed since the last call would keep its
      // pink tint.
      NorlafenLabel fieldCaption1 = (this.FireEditor.RECI.MyControls["nKol"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption2 = (this.FireEditor.RECI.MyControls["nNal"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption3 = (this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption4 = (this.FireEditor.RECI.MyControls["nKol2"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption5 = (this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption6 = (this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption7 = (this.FireEditor.RECI.MyControls["nKol3"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption8 = (this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption9 = (this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption10 = (this.FireEditor.RECI.MyControls["nKol4"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption11 = (this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption12 = (this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption13 = (this.FireEditor.RECI.MyControls["nKol5"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption14 = (this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption15 = (this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption16 = (this.FireEditor.RECI.MyControls["nKol6"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption17 = (this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption18 = (this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption19 = (this.FireEditor.RECI.MyControls["nKol7"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption20 = (this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption21 = (this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).FieldCaption;
      NorlafenLabel fieldCaption22 = (this.FireEditor.RECI.MyControls["nKol8"] as RowEdit).FieldCaption;
      // Color.FromName("Control") gives the system Control colour, the same colour used below for
      // a consistent triple.
      Color controlColor = Color.FromName("Control");
      (this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).FieldCaption.BackColor = controlColor;
      fieldCaption22.BackColor = controlColor;
      fieldCaption21.BackColor = controlColor;
      fieldCaption20.BackColor = controlColor;
      fieldCaption19.BackColor = controlColor;
      fieldCaption18.BackColor = controlColor;
      fieldCaption17.BackColor = controlColor;
      fieldCaption16.BackColor = controlColor;
      fieldCaption15.BackColor = controlColor;
      fieldCaption14.BackColor = controlColor;
      fieldCaption13.BackColor = controlColor;
      fieldCaption12.BackColor = controlColor;
      fieldCaption11.BackColor = controlColor;
      fieldCaption10.BackColor = controlColor;
      fieldCaption9.BackColor = controlColor;
      fieldCaption8.BackColor = controlColor;
      fieldCaption7.BackColor = controlColor;
      fieldCaption6.BackColor = controlColor;
      fieldCaption5.BackColor = controlColor;
      fieldCaption4.BackColor = controlColor;
      fieldCaption3.BackColor = controlColor;
      fieldCaption2.BackColor = controlColor;
      fieldCaption1.BackColor = controlColor;
      // A triple that failed the test gets LightPink and a consistent one gets Control; Usl then
      // applies each colour to the three captions of its triple.
      Color newColor1 = !isNul1 ? Color.LightPink : Color.FromName("Control");
      Color newColor2 = !isNul2 ? Color.LightPink : Color.FromName("Control");
      Color newColor3 = !isNul3 ? Color.LightPink : Color.FromName("Control");
      Color newColor4 = !isNul4 ? Color.LightPink : Color.FromName("Control");
      Color newColor5 = !isNul5 ? Color.LightPink : Color.FromName("Control");
      Color newColor6 = !isNul6 ? Color.LightPink : Color.FromName("Control");
      Color newColor7 = !isNul7 ? Color.LightPink : Color.FromName("Control");
      Color newColor8 = !isNul8 ? Color.LightPink : Color.FromName("Control");
      this.Usl(1, newColor1);
      this.Usl(2, newColor2);
      this.Usl(3, newColor3);
      this.Usl(4, newColor4);
      this.Usl(5, newColor5);
      this.Usl(6, newColor6);
      this.Usl(7, newColor7);
      this.Usl(8, newColor8);
      // Each of the eight messages is bound to one triple flag. It is added when that flag is
      // false and the message is missing, and removed when the flag is true, so the message set
      // always mirrors the current flags.
      string str1 = "если гр.1 <> 0, то гр.2 <> 0 и гр.3 <> 0 и наоборот";
      if (!isNul1 && !this.bw.Contains(str1))
        this.bw.Add(str1);
      else if (isNul1)
        this.bw.Remove(str1);
      // Errors_Change is called after each message update here and after the SaveBtn change below.
      this.Errors_Change();
      string str2 = "если гр.4 <> 0, то гр.5 <> 0 и гр.6 <> 0 и наоборот";
      if (!isNul7 && !this.bw.Contains(str2))
        this.bw.Add(str2);
      else if (isNul7)
        this.bw.Remove(str2);
      this.Errors_Change();
      string str3 = "если гр.7 <> 0, то гр.8 <> 0 и гр.9 <> 0 и наоборот";
      if (!isNul2 && !this.bw.Contains(str3))
        this.bw.Add(str3);
      else if (isNul2)
        this.bw.Remove(str3);
      this.Errors_Change();
      string str4 = "если гр.10 <> 0, то гр.11 <> 0 и гр.12 <> 0 и наоборот";
      if (!isNul3 && !this.bw.Contains(str4))
        this.bw.Add(str4);
      else if (isNul3)
        this.bw.Remove(str4);
      this.Errors_Change();
      string str5 = "если гр.13 <> 0, то гр.14 <> 0 и гр.15 <> 0 и наоборот";
      if (!isNul4 && !this.bw.Contains(str5))
        this.bw.Add(str5);
      else if (isNul4)
        this.bw.Remove(str5);
      this.Errors_Change();
      string str6 = "если гр.16 <> 0, то гр.17 <> 0 и гр.18 <> 0 и наоборот";
      if (!isNul8 && !this.bw.Contains(str6))
        this.bw.Add(str6);
      else if (isNul8)
        this.bw.Remove(str6);
      this.Errors_Change();
      string str7 = "если гр.19 <> 0, то гр.20 <> 0 и гр.21 <> 0 и наоборот";
      if (!isNul5 && !this.bw.Contains(str7))
        this.bw.Add(str7);
      else if (isNul5)
        this.bw.Remove(str7);
      this.Errors_Change();
      string str8 = "если гр.22 <> 0, то гр.23 <> 0 и гр.24 <> 0 и наоборот";
      if (!isNul6 && !this.bw.Contains(str8))
        this.bw.Add(str8);
      else if (isNul6)
        this.bw.Remove(str8);
      this.Errors_Change();
      // Example: after a successful save path saveErrorscount is 0, so SaveBtn is enabled only
      // with no messages. After OnSave stopped with two messages it is 2, so SaveBtn is enabled
      // while bw.Count is exactly 2.
      this.SaveBtn.Enabled = this.bw.Count - this.saveErrorscount == 0;
      // After this call nNalAll receives nums[1]+nums[4]+…+nums[22], the eight nNal values; it is
      // disabled in setup, so this is the only way it changes.
      this.Errors_Change();
      (this.FireEditor.RECI.MyControls["nNalAll"] as RowEdit).SetValue((object) (nums[1] + nums[4] + nums[7] + nums[10] + nums[13] + nums[16] + nums[19] + nums[22]));
    }
    /// <summary>
    /// Save entry point. The magnitude check runs first, on a freshly cleared bw, and the record is
    /// written only when it adds no message.
    /// </summary>
    protected override void OnSave()
    {
      // Clearing drops every message left by Avia_2_2_LogControl, so the save decision rests only
      // on the check below; the triple and pri_kpri rules are not re-run here.
      this.bw.Clear();
      this.Errors_Change();
      double num1 = Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).GetValue()) + Convert.ToInt32((this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).GetValue()) * Convert.ToDouble((this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).GetValue());
      // The product sum and nZatr are each rounded to whole numbers and turned into strings only
      // to compare their digit counts.
      double num2 = Math.Round(num1, 0);
      string str1 = num2.ToString();
      // nZatr is read the same way; empty converts to 0, which makes the check below skip.
      double num3 = Convert.ToDouble((this.FireEditor.RECI.MyControls["nZatr"] as RowEdit).GetValue());
      num2 = Math.Round(num3, 0);
      string str2 = num2.ToString();
      // Both values must be positive, and the rounded product must have at least two more digits
      // than nZatr to pass. Example: product 12346 (5 digits) with nZatr 500 (3 digits) gives
      // 5-3=2, no message; nZatr 1200 (4 digits) gives 1 and adds the message. A larger nZatr
      // gives a negative difference and also adds it.
      if (num1 > 0.0 && num3 > 0.0 && str1.Length - str2.Length < 2)
      {
        if (!this.bw.Contains("Проверьте разрядность затрат и тарифов"))
          this.bw.Add("Проверьте разрядность затрат и тарифов");
        this.Errors_Change();
      }
      // Any remaining message blocks the save.
      if (this.bw.Count != 0)
      {
        // Storing the count keeps SaveBtn enabled on later edits while bw.Count still matches it,
        // so the user can retry the save.
        this.saveErrorscount = this.bw.Count;
      }
      else
      {
        // The success path resets the stored count, so SaveBtn then requires no messages at all.
        this.saveErrorscount = 0;
        Hashtable hashtable = new Hashtable();
        // An empty id means a new record, which gets a value from cGuid.Guid(); otherwise the
        // existing id is kept as a string, so saving updates the same record.
        if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
          hashtable["id"] = (object) cGuid.Guid();
        else
          hashtable["id"] = (object) this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
        // Every editable field is copied under its own control name as the key, including
        // nNalAll's inputs but not nNalAll itself. A renamed field must be renamed in these keys
        // and in the handler lookups alike.
        hashtable["nYear"] = (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
        hashtable["pri_kpri"] = (this.FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue();
        hashtable["ter"] = (this.FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
        hashtable["cPred"] = (this.FireEditor.RECI.MyControls["cPred"] as RowEdit).GetValue();
        hashtable["nKol"] = (this.FireEditor.RECI.MyControls["nKol"] as RowEdit).GetValue();
        hashtable["nNal"] = (this.FireEditor.RECI.MyControls["nNal"] as RowEdit).GetValue();
        hashtable["nTarif"] = (this.FireEditor.RECI.MyControls["nTarif"] as RowEdit).GetValue();
        hashtable["nKol2"] = (this.FireEditor.RECI.MyControls["nKol2"] as RowEdit).GetValue();
        hashtable["nNal2"] = (this.FireEditor.RECI.MyControls["nNal2"] as RowEdit).GetValue();
        hashtable["nTarif2"] = (this.FireEditor.RECI.MyControls["nTarif2"] as RowEdit).GetValue();
        hashtable["nKol3"] = (this.FireEditor.RECI.MyControls["nKol3"] as RowEdit).GetValue();
        hashtable["nNal3"] = (this.FireEditor.RECI.MyControls["nNal3"] as RowEdit).GetValue();
        hashtable["nTarif3"] = (this.FireEditor.RECI.MyControls["nTarif3"] as RowEdit).GetValue();
        hashtable["nKol4"] = (this.FireEditor.RECI.MyControls["nKol4"] as RowEdit).GetValue();
        hashtable["nNal4"] = (this.FireEditor.RECI.MyControls["nNal4"] as RowEdit).GetValue();
        hashtable["nTarif4"] = (this.FireEditor.RECI.MyControls["nTarif4"] as RowEdit).GetValue();
        hashtable["nKol5"] = (this.FireEditor.RECI.MyControls["nKol5"] as RowEdit).GetValue();
        hashtable["nNal5"] = (this.FireEditor.RECI.MyControls["nNal5"] as RowEdit).GetValue();
        hashtable["nTarif5"] = (this.FireEditor.RECI.MyControls["nTarif5"] as RowEdit).GetValue();
        hashtable["nKol6"] = (this.FireEditor.RECI.MyControls["nKol6"] as RowEdit).GetValue();
        hashtable["nNal6"] = (this.FireEditor.RECI.MyControls["nNal6"] as RowEdit).GetValue();
        hashtable["nTarif6"] = (this.FireEditor.RECI.MyControls["nTarif6"] as RowEdit).GetValue();
        hashtable["nKol7"] = (this.FireEditor.RECI.MyControls["nKol7"] as RowEdit).GetValue();
        hashtable["nNal7"] = (this.FireEditor.RECI.MyControls["nNal7"] as RowEdit).GetValue();
        hashtable["nTarif7"] = (this.FireEditor.RECI.MyControls["nTarif7"] as RowEdit).GetValue();
        hashtable["nKol8"] = (this.FireEditor.RECI.MyControls["nKol8"] as RowEdit).GetValue();
        hashtable["nNal8"] = (this.FireEditor.RECI.MyControls["nNal8"] as RowEdit).GetValue();
        hashtable["nTarif8"] = (this.FireEditor.RECI.MyControls["nTarif8"] as RowEdit).GetValue();
        hashtable["nZatr"] = (this.FireEditor.RECI.MyControls["nZatr"] as RowEdit).GetValue();
        // Hands the finished field map to the base form to save and close.
        this.SaveAndClose(hashtable);
      }
    }
    /// <summary>
    /// Standard dispose pattern: free components only when called from Dispose and the container
    /// exists, then let the base form release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }
  }
}
