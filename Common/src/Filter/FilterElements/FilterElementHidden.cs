using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

using Torsalin.Common;
using Common.Reporting;

namespace Common.Filter.FilterElements
{
  /// <summary>
  /// Скрытый элемент фильтра
  /// </summary>
  public class FilterElementHidden : FilterElementBase
  {
    /// <summary>
    /// Конструктор элемента скрытого фильтра
    /// </summary>
    public FilterElementHidden()
    {
      InitializeComponent();
      // The handler below forces Visible back to false, so the element stays hidden even when its
      // container shows its children.
      Visible=false;
      VisibleChanged+=new EventHandler(FilterElementHidden_VisibleChanged);
    }

    /// <summary>
    /// Resetting Visible to false here raises VisibleChanged once more, but the value no longer
    /// changes, so it does not loop.
    /// </summary>
    private void FilterElementHidden_VisibleChanged(object sender,EventArgs e)
    {
      Visible=false;
    }

    #region Свойства и события

    private string m_Value;
    /// <summary>
    /// Значение скрытого параметра
    /// </summary>
    public string Value
    {
      get{return m_Value;}
      set
      {
        // ElementChanged fires on every assignment, even when the value is the same. ParentChanged
        // assigns on each parent change.
        m_Value=value;
        if(ElementChanged!=null)
          ElementChanged(this,null);
      }
    }

    /// <summary>
    /// Событие, вызываемое при изменении значения в элементе
    /// </summary>
    public override event EventHandler ElementChanged;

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
      // With no return column the element adds no condition and still reports success with null
      // arrays.
      if(ReturnColumn=="")
      {
        objects=null;
        paramnames=null;
        cmdstring="";
        return true;
      }
      // Convert.ChangeType parses the stored string with the current culture into ReturnType.
      objects= new object[]{Convert.ChangeType(Value,this.ReturnType)};
      paramnames=new string[]{ReturnColumn};
      // For return column Id this gives "Id = @Id" with parameter name "Id" and no @ prefix.
      cmdstring=ReturnColumn+" = @"+ReturnColumn;
      return true;
    }

    /// <summary>
    /// Установка значений
    /// </summary>
    /// <param name="objects">значения</param>
    /// <returns>признак корректности</returns>
    public override bool TrySetObjects(object[] objects)
    {
      // Null input leaves Value as it is. Only the first item is used, through ToString.
      if(objects!=null)
      {
        Value=objects[0].ToString();
      }
      return true;
    }
    #endregion

    #region Строковые представления

    /// <summary>
    /// Получение строкового представления элемента
    /// </summary>
    /// <param name="opts">Опции формирования строки</param>
    /// <param name="SubParameters">дополнительные параметры</param>
    /// <returns>Строковое представление элемента</returns>
    public override string ToString(FilterToStringOptions opts,string SubParameters)
    {
      switch(opts)
      {
        case (FilterToStringOptions.Value):
          return Value;
      }
      // Every option except Value yields a SQL literal with quotes doubled. For example, Name and
      // O'Neil give Name = 'O''Neil'. A null Value gives ''.
      return this.ReturnColumn+" = '"+(this.Value??"").Replace("'","''")+"'";
    }
    #endregion

    #region Xml чтение
    /// <summary>
    /// Чтение элемента фильтра из Xml-структуры
    /// </summary>
    /// <param name="node">Xml-структура</param>
    /// <param name="fType">тип элемента фильтра</param>
    /// <param name="rs">структура отчета</param>
    public override void LoadFromXml(XmlNode node, FilterTypes fType,ReportStruct rs)
    {
      base.LoadFromXml (node, fType,new ReportStruct());
      if(node.Attributes["Value"]!=null)
      {
        ParsedRelObj=FilterElementBase.ParseString(node.Attributes["Value"].Value);
      }
      else
      {
        // A missing Value attribute parses the empty string, so ParsedRelObj is always set after
        // loading.
        ParsedRelObj=FilterElementBase.ParseString("");
      }
    }
    #endregion

    #region IFilterLinkable interface

    /// <summary>
    /// Установка свойств в зависимости от состояния родительского фильтра
    /// </summary>
    public override void ParentChanged(object sender, EventArgs e)
    {
      // The value is rebuilt from the parsed relation each time, and ElementChanged is raised
      // through the property.
      string s=FilterComponent.CompileString(ParsedRelObj);
      Value=s;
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
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

    #endregion
  }

}
