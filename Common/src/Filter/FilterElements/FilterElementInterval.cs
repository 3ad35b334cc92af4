/*
 * Filter element that takes a value range: for integer return types it builds two stacked masked
 * text boxes, and for DateTime it builds start and end date boxes with a "по" label between them,
 * all inside pnlCtrls. LoadFromXml reads the base settings, the optional Template and the
 * ValueFrom/ValueTo attributes into ParsedRelObj, then calls LoadControls, which fills
 * m_ControlsToBind. Every later method reads the bounds through that array, so LoadControls must
 * run first. TryGetObjects returns a parameterized BETWEEN condition, ToFilterDescriptor wraps the
 * same values in an InRange descriptor, and ToString builds a literal SQL text form. For dates,
 * the handlers keep start ≤ end and pass Enter and focus changes on to _bfk.
 */
using System;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Torsalin.Common;
using Torsalin.Common.Querying.Filters;
using Common.Dumper;
using Common.Reporting;



namespace Common.Filter.FilterElements
{
	/// <summary>
	/// Интервальный элемент фильтра. Реализует получение/установку значений по интервалу,
  /// диапазонные значения и поиск по диапазону
	/// </summary>
	public class FilterElementInterval : FilterElementBase
	{
    /// <summary>
    /// Set from the optional Template attribute. When it is not null, ToString fills its {0} and
    /// {1} with the formatted start and end dates instead of using the default cast expression.
    /// </summary>
    private string Template;
    /// <summary>
    /// Created only for the DateTime return type in LoadControls. For other types they stay null,
    /// and Dispose checks for that.
    /// </summary>
    private ExtDataTimeBox dtpFrom,dtpTo;

		/// <summary>
		/// Конструктор интервального элемента фильтра
		/// </summary>
		public FilterElementInterval()
		{
		  InitializeComponent();
		}

    #region Свойства и события

    /// <summary>
    /// Событие, вызываемое при изменении значения в элементе
    /// </summary>
    public override event EventHandler ElementChanged;

    /// <summary>
    /// Событие, вызываемое при фокусировке элемента
    /// </summary>
    public override event EventHandler ElementGotFocus;

    /// <summary>
    /// Always two slots: index 0 holds the lower-bound control and index 1 the upper. Both stay
    /// null until LoadControls runs, and they stay null for any return type other than the four
    /// integer types and DateTime.
    /// </summary>
    protected Control[] m_ControlsToBind=new Control[2];
    public Control[] ControlsToBind
    {get{return m_ControlsToBind;}}

    #endregion

    #region Методы реализации функциональности

    /// <summary>
    /// Builds the two input controls that match ReturnType, adds them to pnlCtrls and records them
    /// in m_ControlsToBind. LoadFromXml calls it as its last step, once ReturnType is known.
    /// </summary>
    public void LoadControls()
    {
      Type=FilterType.Interval;
      Panel p=pnlCtrls;

      switch(this.ReturnType.FullName)
      {
        // The four integer types share one layout. TryGetObjects later parses both texts as Int32.
        case "System.Int32":
        case "System.Byte":
        case "System.Int16":
        case "System.Int64":
          MaskedTextBox tb1=new MaskedTextBox();
          tb1.ContextMenu=this.SysMenu;
          MaskedTextBox tb2=new MaskedTextBox();
          tb2.ContextMenu=this.SysMenu;

          p.Controls.Add(tb1);
          p.Controls.Add(tb2);
          // Both boxes start at the top-left corner, then the second is moved down by the first
          // box's height plus 2 pixels, so it sits directly below.
          tb2.Top=tb1.Top=0;
          tb2.Left=tb1.Left=0;
          tb2.Top=tb1.Height+2;

          // Both boxes share one handler, which only raises ElementChanged. Unlike dates, numbers
          // get no from/to order correction.
          tb1.TextChanged+=new EventHandler(tb1_TextChanged);
          tb2.TextChanged+=new EventHandler(tb1_TextChanged);

          m_ControlsToBind[0]=tb1;
          m_ControlsToBind[1]=tb2;

          break;
        case "System.DateTime":
          dtpFrom=new ExtDataTimeBox(false);
          dtpFrom.ContextMenu=this.SysMenu;
          dtpFrom.Height=p.Height;
          dtpTo=new ExtDataTimeBox(true);
          dtpTo.ContextMenu=this.SysMenu;
          // Both date boxes edit only the date part and take the panel's height.
          dtpFrom.TimeType=TimeEditType.Date;
          dtpTo.TimeType=TimeEditType.Date;
          dtpTo.Height=p.Height;
          


          Label lab=new Label();
          // A fallback width of 86 pixels, replaced right below by a measured width.
          int intWidth =86;
          using (Graphics grfx = CreateGraphics())
          {
              // The width fits today's date in dd.MM.yyyy form in this element's font, plus one
              // scrollbar width, two border widths and 10 pixels. For example, 60 px of text, a 17
              // px scrollbar and 1 px borders give 60+17+2+10=89.
              intWidth = (int)grfx.MeasureString(DateTime.Now.ToString("dd.MM.yyyy"), this.Font).Width
              + SystemInformation.VerticalScrollBarWidth
              + SystemInformation.BorderSize.Width * 2
              + 10;
          }

          // Left to right: the start box at x=0, the label 2 px after it, then the end box 2 px
          // after the label. The end box position is computed from the label's Left and Width.
          p.Controls.Add(dtpFrom);
          dtpFrom.Location=new Point(0,0);
          dtpFrom.Width=intWidth;
          lab=new Label();
          lab.Text="по";
          lab.AutoSize=true;
          lab.Padding=new Padding(0,3,0,0);
          p.Controls.Add(lab);
          lab.Location=new Point(dtpFrom.Left+dtpFrom.Width+2,0);
          p.Controls.Add(dtpTo);
          dtpTo.Location=new Point(lab.Left+lab.Width+2,0);
          dtpTo.Width=intWidth;

          // While a date drop-down is open, _IsReady is false. It becomes true again when the
          // drop-down closes.
          dtpFrom.OnPoupup+=new EventHandler(dtpFrom_OnPoupup);
          dtpTo.OnPoupup+=new EventHandler(dtpFrom_OnPoupup);
          dtpFrom.OnDePoupup+=new EventHandler(dtpFrom_OnDePoupup);
          dtpTo.OnDePoupup+=new EventHandler(dtpFrom_OnDePoupup);

          dtpFrom.WeShowUserhange+=new EventHandler(dtpFrom_WeShowUserhange);
          dtpTo.WeShowUserhange+=new EventHandler(dtpFrom_WeShowUserhange);

          // Enter in either date editor may trigger an update. Focus handlers are separate for
          // each box so that each records its own last value.
          dtpFrom.timeEditBox.timeEdit1.KeyDown+=new KeyEventHandler(from_KeyDown);
          dtpTo.timeEditBox.timeEdit1.KeyDown+=new KeyEventHandler(from_KeyDown);

          dtpFrom.timeEditBox.timeEdit1.LostFocus+=new EventHandler(from_LostFocus);
          dtpTo.timeEditBox.timeEdit1.LostFocus+=new EventHandler(to_LostFocus);

          dtpFrom.timeEditBox.timeEdit1.GotFocus+=new EventHandler(from_GotFocus);
          dtpTo.timeEditBox.timeEdit1.GotFocus+=new EventHandler(to_GotFocus);

          // One value-changed handler serves both boxes and tells them apart by sender.
          dtpFrom.DateValueChanged+=new EventHandler(dtpFrom_ValueChanged);
          dtpTo.DateValueChanged+=new EventHandler(dtpFrom_ValueChanged);

          m_ControlsToBind[0]=dtpFrom;
          m_ControlsToBind[1]=dtpTo;

          // The use colour is applied here only when UseColorStates is set. Otherwise the boxes
          // keep their default colour until a lost-focus handler sets white.
          if(UseColorStates)
          {
            dtpFrom.BackColor=this.FilterUseColor;
            dtpTo.BackColor=this.FilterUseColor;
          }

          break;
      }
    }

    /// <summary>
    /// Чтение элемента фильтра из Xml-структуры
    /// </summary>
    /// <param name="node">Xml-структура</param>
    /// <param name="fType">тип элемента фильтра</param>
    /// <param name="rs">структура отчета</param>
    public override void LoadFromXml(XmlNode node, FilterTypes fType,ReportStruct rs)
    {
      // Runs first, because the switch below and LoadControls both read ReturnType.
      base.LoadFromXml (node, fType,new ReportStruct());

      string s=null;

      // Both inputs share the element's return type.
      this.InputTypes=new Type[]{this.ReturnType,this.ReturnType};
      // The shared context menu is configured before LoadControls attaches it to the new controls.
      this.SysMenu.IsClearExist=false;

      if(node.Attributes["Template"]!=null)
      {
        Template=node.Attributes["Template"].Value;
      }

      this.Type=FilterType.Interval;
      Panel p=pnlCtrls;

      switch(this.ReturnType.FullName)
      {
        case "System.Int32":
        case "System.Byte":
        case "System.Int16":
        case "System.Int64":
          // Joins the two attributes with VCB.sSeparator, and a missing attribute becomes empty
          // text. For example, ValueFrom="1" with no ValueTo gives "1", the separator, then "".
          // ParentChanged later splits on the same separator.
          s=string.Format("{0}"+VCB.sSeparator.ToString()+"{1}",
            node.Attributes["ValueFrom"]==null?"":node.Attributes["ValueFrom"].Value,
            node.Attributes["ValueTo"]==null?"":node.Attributes["ValueTo"].Value);
          ParsedRelObj=FilterElementBase.ParseString(s);
          break;
        // Builds the same joined string for dates. Return types that match neither case leave
        // ParsedRelObj unchanged.
        case "System.DateTime":
          s=string.Format("{0}"+VCB.sSeparator.ToString()+"{1}",
            node.Attributes["ValueFrom"]==null?"":node.Attributes["ValueFrom"].Value,
            node.Attributes["ValueTo"]==null?"":node.Attributes["ValueTo"].Value);
          ParsedRelObj=FilterElementBase.ParseString(s);
          break;
      }

      // Controls are created last, after ReturnType and Template are known.
      LoadControls();
    }

    #endregion

    #region Хэнлдеры

    private void dtpFrom_OnDePoupup(object sender, EventArgs e)
    {
      _IsReady = true;
    }

    private void dtpFrom_OnPoupup(object sender,EventArgs e)
    {
      _IsReady=false;
    }

    private void from_KeyDown(object sender,KeyEventArgs e)
    {
      // An immediate update happens only when _bfk is set and its filter type is not Internal.
      if(e.KeyCode==Keys.Return && _bfk!=null && _bfk.TheFilterType!=FilterTypes.Internal)
      {
        _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
      }
    }

    /// <summary>
    /// The start date at the moment the box got focus. dtpFrom_WeShowUserhange compares against it
    /// to skip updates when nothing changed.
    /// </summary>
    private DateTime last_from_dt;

    private void from_GotFocus(object sender,EventArgs e)
    {
      last_from_dt = dtpFrom.DateValue;

      if(ElementGotFocus!=null)
      {
        ElementGotFocus(this,null);
      }
    }

    /// <summary>
    /// Unlike to_LostFocus, this handler does not compare with the last value. Every focus loss of
    /// the start box updates the filter, or for an Internal filter raises ElementChanged, as long
    /// as _bfk is set.
    /// </summary>
    private void from_LostFocus(object sender,EventArgs e)
    {
      dtpFrom.BackColor=(UseColorStates)?this.FilterUseColor:Color.White;
      dtpTo.BackColor=(UseColorStates)?this.FilterUseColor:Color.White;

      if(_bfk!=null)
      {
        if(_bfk.TheFilterType!=FilterTypes.Internal)
        {
          _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
        }
        else
        {
          if(ElementChanged!=null)
          {
            ElementChanged(this,e);
          }
        }
      }
    }

    /// <summary>
    /// The end date at the moment the box got focus. to_LostFocus acts only if the date now
    /// differs.
    /// </summary>
    private DateTime last_to_dt;

    private void to_GotFocus(object sender,EventArgs e)
    {
      last_to_dt = dtpTo.DateValue;

      if(ElementGotFocus!=null)
      {
        ElementGotFocus(this,e);
      }
    }

    private void to_LostFocus(object sender,EventArgs e)
    {
      dtpFrom.BackColor=(UseColorStates)?this.FilterUseColor:Color.White;
      dtpTo.BackColor=(UseColorStates)?this.FilterUseColor:Color.White;

      // Example: focus enters at 01.05 and leaves at 01.05, so nothing happens. If it leaves at
      // 02.05, the filter updates, or for an Internal filter ElementChanged is raised.
      if(dtpTo.DateValue!=last_to_dt && _bfk!=null)
      {
        if(_bfk.TheFilterType!=FilterTypes.Internal)
        {
          _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
        }
        else
        {
          if(ElementChanged!=null)
          {
            ElementChanged(this,e);
          }
        }
      }
    }

    private void dtpFrom_WeShowUserhange(object sender, EventArgs e)
    {
      // Only non-Internal filters are updated here, and only when the start date differs from
      // last_from_dt.
      if(dtpFrom.DateValue!=last_from_dt && _bfk!=null)
      {
        if(_bfk.TheFilterType!=FilterTypes.Internal)
          _bfk.UpdateFilter(FilterChangeSourceEnum.AutoChangeOrLostFocus);
      }
    }

    private void dtpFrom_ValueChanged(object sender, EventArgs e)
    {
      // Filter dependencies are checked before the bounds are corrected below.
      if(_bfk!=null)
        _bfk.CheckFilterDependenceWhenElementChanged(this);

      // Keeps start ≤ end by moving the other box. Raising the start past the end drags the end
      // up, and lowering the end below the start drags the start down. For example, with start
      // 10.03, setting end to 05.03 makes start 05.03. If that assignment raises DateValueChanged
      // again, the nested call finds equal dates and changes nothing.
      if(sender==dtpFrom)
      {
        if(dtpFrom.DateValue>dtpTo.DateValue)
          dtpTo.DateValue=dtpFrom.DateValue;
      }
      else if(sender==dtpTo)
      {
        if(dtpFrom.DateValue>dtpTo.DateValue)
          dtpFrom.DateValue=dtpTo.DateValue;
      }
    }

    #endregion

    #region События элемента фильтра

    private void tb1_TextChanged(object sender, EventArgs e)
    {
      if(ElementChanged!=null)
      {
        ElementChanged(this,e);
      }
    }


    #endregion

    #region Методы установки у получения значений

    /// <summary>
    /// Получение значений
    /// </summary>
    /// <param name="bForStore">для сохранения</param>
    /// <param name="objects">значения</param>
    /// <param name="paramnames">имена параметров</param>
    /// <param name="cmdstring">строка условия</param>
    /// <returns>признак корректности заполнения</returns>
    public override bool TryGetObjects(bool bForStore,out object[] objects,out string[] paramnames,out string cmdstring)
    {
      // An empty ReturnColumn means no condition at all, and this still counts as success.
      if(ReturnColumn=="")
      {
        objects=null;
        paramnames=null;
        cmdstring="";
        return true;
      }

      if(ReturnType==typeof(DateTime))
      {

        // 23:59:59.999 is added to the end DateValue so that rows on the last day are included. An
        // end of 05.03 00:00 becomes 05.03 23:59:59.999.
        objects= new object[]{(m_ControlsToBind[0] as ExtDataTimeBox).DateValue,(m_ControlsToBind[1] as ExtDataTimeBox).DateValue.Add(new TimeSpan(0,23,59,59,999))};
        paramnames=new string[]{"@"+this.ReturnColumn+"_From","@"+this.ReturnColumn+"_To"};
        cmdstring=ReturnColumn+" Between @"+this.ReturnColumn+"_From AND @"+this.ReturnColumn+"_To";

        if(CanBeNull)
        {
          // With CanBeNull, rows whose column is NULL also pass, e.g. "((Col Between ...) or Col
          // IS NULL)".
          cmdstring="(("+cmdstring+") or "+ReturnColumn+" IS NULL)";
        }
      }
      else
      {
        // A range is produced only when both boxes have text. If either is empty, the method still
        // returns true, with null objects and an empty condition.
        if((m_ControlsToBind[0] as MaskedTextBox).Text!="" && (m_ControlsToBind[1] as MaskedTextBox).Text!="")
        {
          cmdstring=ReturnColumn+" Between @"+ReturnColumn+"_From AND @"+ReturnColumn+"_To";
          if(CanBeNull)
          {
            cmdstring="(("+cmdstring+") or "+ReturnColumn+" IS NULL)";
          }

          Int32 from;
          Int32 to;
          // Both texts must parse as Int32. Otherwise, for example with "12" and "abc", the method
          // returns false with all outputs cleared.
          if(Int32.TryParse((m_ControlsToBind[0] as MaskedTextBox).Text,out from)
              && Int32.TryParse((m_ControlsToBind[1] as MaskedTextBox).Text,out to))
          {
            objects=new object[]{from,to};
            paramnames=new string[]{"@"+ReturnColumn+"_From","@"+ReturnColumn+"_To"};
            return true;
          }
          objects=null;
          paramnames=null;
          cmdstring="";
          return false;
        }
        objects=null;
        paramnames=null;
        cmdstring="";
        return true;
      }
      // Reached only from the DateTime branch.
      return true;
    }

    /// <summary>
		/// Построение фильтра
		/// </summary>
		/// <returns>фильтр</returns>
    public override FilterDescriptor ToFilterDescriptor() 
    {
      object[] objects = null;
      string[] paramnames = null;
      string cmdstring = null;

      // Only the values carry over, and the condition text and parameter names are dropped. A true
      // result with null objects, from an empty column or an empty box, gives a descriptor with
      // null Values. A false result gives null.
      if (TryGetObjects(false, out objects, out paramnames, out cmdstring))
      {
        FilterDescriptor fd= new FilterDescriptor(ReturnColumn, FilterCondition.InRange);
        fd.Values=objects;

        return fd;                
      }
      else
        return null;
    }
  
    /// <summary>
    /// Установка значений
    /// </summary>
    /// <param name="objects">значения</param>
    /// <returns>признак корректности</returns>
    public override bool TrySetObjects(object[] objects)
    {
      if(objects!=null)
      {
        // Expects at least two entries: DateTime values for a date element, or anything with
        // ToString for the text boxes. Null leaves the controls unchanged.
        if(m_ReturnType==typeof(DateTime))
        {
          (m_ControlsToBind[0] as ExtDataTimeBox).DateValue=(DateTime)objects[0];
          (m_ControlsToBind[1] as ExtDataTimeBox).DateValue=(DateTime)objects[1];
        }
        else
        {
          m_ControlsToBind[0].Text=objects[0].ToString();
          m_ControlsToBind[1].Text=objects[1].ToString();
        }
      }
      return true;
    }

    #endregion

    #region Строковые представления

    /// <summary>
    /// Получение строкового представления элемента
    /// </summary>
    /// <param name="opts">Опции формирования строки</param>
    /// <param name="SubParameters">доп.параметры</param>
    /// <returns>Строковое представление элемента</returns>
    public override string ToString(FilterToStringOptions opts,string SubParameters)
    {
      switch(opts)
      {
        // Builds literal SQL text rather than parameters, with dates in MM.dd.yyyy form. The start
        // date gets 00:00:00 and the end date 23:59:59, so the whole range of days is covered.
        case (FilterToStringOptions.ValueAndName):
          {
            if(ReturnColumn==""){return null;}
            string s=null;
            if(ReturnType==typeof(DateTime))
            {
              if(Template==null)
              {
                s="cast("+this.ReturnColumn+" as datetime) BETWEEN "
                  +"cast('"+(m_ControlsToBind[0] as ExtDataTimeBox).DateValue.ToString("MM.dd.yyyy")+" 00:00:00' as datetime)"
                  +" and "
                  +"cast('"+(m_ControlsToBind[1] as ExtDataTimeBox).DateValue.ToString("MM.dd.yyyy")+" 23:59:59' as datetime)";
              }
              else
              {
                // The start date fills {0} and the end date fills {1}.
                s=string.Format(Template,
                  (m_ControlsToBind[0] as ExtDataTimeBox).DateValue.ToString("MM.dd.yyyy 00:00:00"),
                  (m_ControlsToBind[1] as ExtDataTimeBox).DateValue.ToString("MM.dd.yyyy 23:59:59")
                                   );
              }

              if(CanBeNull)
              {
                s="(("+s+") or "+ReturnColumn+" IS NULL)";
              }

              return s;
            }
            else
            {
              if((m_ControlsToBind[0] as MaskedTextBox).Text!="" && (m_ControlsToBind[1] as MaskedTextBox).Text!="")
              {
                // Integer bounds are quoted as N'...' with single quotes doubled. For example, 5
                // and 9 give "Col BETWEEN N'5' and N'9'".
                s=ReturnColumn+" BETWEEN "+"N'"+(m_ControlsToBind[0] as MaskedTextBox).Text.Replace("'","''")+"' and N'"+(m_ControlsToBind[1] as MaskedTextBox).Text.Replace("'","''")+"'";
                if(CanBeNull)
                {
                  s="(("+s+") or "+ReturnColumn+" IS NULL)";
                }
                return s;
              }
            }
          }
          // Returns null when the column is empty or either integer box is empty.
          return null;
      }

      // Every other option returns one date chosen by SubParameters: "1" gives the start and "2"
      // the end. Null or any other value throws. The casts expect a DateTime element.
      if(SubParameters==null)
      {
        throw new Exception("Неверно указаны параметры GetCurrent");
      }
      switch(SubParameters)
      {
        case "1":
          return (m_ControlsToBind[0] as ExtDataTimeBox).DateValue.ToString("MM.dd.yyyy");
        case "2":
          return (m_ControlsToBind[1] as ExtDataTimeBox).DateValue.ToString("MM.dd.yyyy");
      }
      throw new Exception("Неверно указаны параметры GetCurrent");
    }

    #endregion

    #region IFilterLinkable interface implementation

    /// <summary>
    /// Установка свойств в зависимости от состояния родительского фильтра
    /// </summary>
    public override void ParentChanged(object sender, EventArgs e)
    {
      // The compiled string is split into two bounds, the same way LoadFromXml joined ValueFrom
      // and ValueTo.
      string[] arrs=FilterComponent.CompileString(ParsedRelObj).Split(VCB.sSeparator);

      if(ReturnType==typeof(DateTime))
      { 
        // GetDateTimePair turns both strings into dates. Each box then receives the date and also
        // its hour and minute parts.
        DateTime[] dts=GetDateTimePair(arrs[0],arrs[1]);
        (m_ControlsToBind[0] as ExtDataTimeBox).DateValue=dts[0];
        (m_ControlsToBind[0] as ExtDataTimeBox).TimeValue.Mins.Value=dts[0].Minute;
        (m_ControlsToBind[0] as ExtDataTimeBox).TimeValue.Hours.Value=dts[0].Hour;
        (m_ControlsToBind[1] as ExtDataTimeBox).DateValue=dts[1];
        (m_ControlsToBind[1] as ExtDataTimeBox).TimeValue.Mins.Value=dts[1].Minute;
        (m_ControlsToBind[1] as ExtDataTimeBox).TimeValue.Hours.Value=dts[1].Hour;
      }
      else
      {
          // Integer bounds are copied straight into the text boxes.
          m_ControlsToBind[0].Text=arrs[0];
          m_ControlsToBind[1].Text=arrs[1];
      }
    }
    #endregion

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      // The date boxes are disposed and cleared whatever the value of disposing, and before the
      // base cleanup runs.
      if(dtpFrom!=null)
      {
        dtpFrom.Dispose();
        dtpFrom=null;
      }
      if(dtpTo!=null)
      {
        dtpTo.Dispose();
        dtpTo=null;
      }
      base.Dispose( disposing );
    }

    #endregion

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
	}
}
