using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;


namespace Common 
{
 ///<summary>
 /// Коллекция значений набора
 /// Значения можно получить по имени (MyVal Val=ValueCollection("ColumnName");)
 /// также по индексу (for(int I=0;I<valueCollect.Count;I++)
 ///                     {valueCollect[I].Name=..
 ///                       valueCollect[I].Value=...
 ///                     }
 ///</summary>
 public class MyValCollection:IDisposable
 {
  /// <summary>
  /// коллекция значений полей
  /// </summary>
  Collection<MyVal> ValCollect;
  public Hashtable htNames;
  public Hashtable htIndex;
  public Hashtable htUnions;  //Фишка: Таблица кванительного поля
  int sysCount;
  string sysParentAliaseName;
  string sysTableName;
  public bool NotEmpty;// true если есть колонки
  /// <summary>
  /// Размер области HTML страницы
  /// </summary>
  public Size MainSize;
  /// <summary>
  /// Есть ли в таблице поля для редактирования
  /// </summary>
  private bool _HasHotEdit=false;
  public bool HasHotEdit
  {get{return _HasHotEdit;}set{_HasHotEdit=value;}}
  /// <summary>
  /// Количество колонок
  /// </summary>
  public int Count { get { return sysCount; } }
  /// <summary>
  /// имя таблицы которая возвратила данный набор
  /// </summary>
  public string TableName { get { return sysTableName; } set { sysTableName = value; } }
  /// <summary>
  /// имя таблицы, откуда получена
  /// данная колонка
  /// </summary>
  public string ParentAliaseName { get { return sysParentAliaseName; } set { sysParentAliaseName = value; } }
  /// <summary>
  /// Очищает коллекцию
  /// </summary>
  public void Clear()
  {
   // htUnions is left untouched, so union groups survive a Clear.
   htNames.Clear();
   htIndex.Clear();
   sysCount = 0;
   keyVals = null;
  }
  /// <summary>
  /// Возвращает значения по индексу
  /// Если такого индекса нет-возвращается null
  /// </summary>
  /// <param name="ind">индекс</param>
  /// <returns>Объект класса MyVal если существует</returns>
  public MyVal ByIndex(int ind) { return htIndex[ind] as MyVal; }
  MyVal[] keyVals;
  /// <summary>
  /// Поля ключей таблицы
  /// </summary>
  public MyVal[] KeyVals
  {
      get
      {
          // The key list is built on first use and cached. The cache is reset when values are later
          // added, removed or cleared.
          if (keyVals == null)
          {
              List<MyVal> mvs = new List<MyVal>();
              foreach (DictionaryEntry de in htIndex)
                  if ((de.Value as MyVal).Key)
                      mvs.Add(de.Value as MyVal);
              keyVals = mvs.ToArray();
          }
          return keyVals;
      }
  }
  /// <summary>
  /// Case-insensitive check, matching how AddMyVal stores names.
  /// </summary>
  public bool ContainsElement(string nme)
  {
   return htNames.ContainsKey(nme.ToUpper());
  }
  public bool ContainsUnion(string nme)
  {
   // Unlike field names, union names are matched case-sensitively.
   return htUnions.ContainsKey(nme);
  }
  /// <summary>
  /// Возвращает значения по имени
  /// Если такого имени нет-возвращается null
  /// </summary>
  /// <param name="nme">Имя</param>
  /// <returns>Объект класса MyVal если существует</returns>
  public MyVal ByName(string nme)
  {   
   if(htNames.Contains(nme.ToUpper()))return htNames[nme.ToUpper()] as MyVal;
   else return null;
  }
#region Constructor MyColumnCollection
  /// <summary>
  /// Конструктор
  /// </summary>
  public MyValCollection()
  {
   ValCollect=new Collection<MyVal>();
   htNames=new Hashtable();
   htIndex=new Hashtable();
   htUnions=new Hashtable();
   sysCount=0;
  }
#endregion

  /// <summary>
  /// копирует свойства значений массива в текущую коллекцию
  /// (добавляет или обновляет)
  /// </summary>
  /// <param name="Vals">Исходный массив для копирования</param>
  public void AddRange(IList<MyVal> Vals)
  {
      foreach (MyVal mv in Vals)
          AddMyVal(mv);
  }

  /// <summary>
  /// Добавляет новое значение в колекцию
  /// </summary>
  /// <param name="Val">Добавляемое значение</param>
  public void AddMyVal(MyVal Val)
  {
   // Names are stored upper-cased, so lookups ignore case. A value with a null name or a duplicate
   // name is not indexed, but its union grouping below still runs.
   if (Val.Name != null && !htNames.ContainsKey(Val.Name.ToUpper()))
   {  
       htNames.Add(Val.Name.ToUpper(), Val);
       htIndex.Add(sysCount, Val);
       sysCount++;
       keyVals = null;
   }
   // A union parent only creates its group entry. Only non-parent values are collected into the
   // group's list.
   if (!string.IsNullOrEmpty(Val.UnionName))
       if (htUnions.ContainsKey(Val.UnionName))
       {
           if (!Val.IsUnionParent)
            (htUnions[Val.UnionName] as ArrayList).Add(Val);
       }
       else
       {
           // The first value seen for a union creates the list, even when that value is the parent
           // and the list starts empty.
           ArrayList al = new ArrayList();
		   if (!Val.IsUnionParent)
				al.Add(Val);
           htUnions.Add(Val.UnionName, al);
       }
  }
  /// <summary>
  /// Изменить значение
  /// </summary>
  /// <param name="name"></param>
  /// <param name="val"></param>
  public void SetVal(string name, object val)
  {
      name = name.ToUpper();
      if (htNames.Contains(name))
          (htNames[name] as MyVal).systemValue = (htNames[name] as MyVal).Value = val;
  }
  /// <summary>
  /// Позиция Val
  /// </summary>
  /// <param name="val"></param>
  /// <returns></returns>
  public int IndexOf(MyVal val)
  {
   // The search compares values with object.Equals and returns the position key. It returns -1
   // when the value is absent.
   foreach (DictionaryEntry de in htIndex)
    if (object.Equals(val, de.Value))
     return (int)de.Key;
   return -1;
  }
  /// <summary>
  /// Удалить Val по имени
  /// </summary>
  /// <param name="Name"></param>
  public void RemoveVal(string Name)
  {
   Name=Name.ToUpper();
   if (htNames.Contains(Name))
   {
    int ind=-1;
    // The count is lowered before the search. The renumbering loop below depends on this new
    // value.
    sysCount--;
    object val=htNames[Name];
    foreach (DictionaryEntry de in htIndex)
        if(de.Value.Equals(val))
        {
            ind = (int)de.Key;
            htIndex.Remove(de.Key);
            break;
        }
    htNames.Remove(Name);
    keyVals = null;
    // Shifts every value above the removed position down by one, so positions stay 0..Count-1
    // without gaps. Count has already been decremented, so the loop runs up to the old last index.
    // Example: with 4 values, removing index 1 copies 2→1 and 3→2.
    for (int I = ind + 1; I < this.Count + 1; I++)
    {
        MyVal mv=ByIndex(I);
        htIndex[I - 1]=mv;
    }
    // After the shift the old last slot still holds a duplicate. It is removed here so htIndex
    // again has exactly Count entries.
    if (sysCount < htIndex.Count) htIndex.Remove(htIndex.Count-1); 
   }
  }

  #region IDisposable Members

  public void Dispose()
  {
   htNames.Clear();htIndex.Clear();
  }

#endregion
 }
 /// <summary>
 /// Класс аргумента события добавления строки
 /// данных
 /// </summary>
 public class MyRowArgs:EventArgs
 {
   /// <summary>
   /// The collection holding the values of the added row.
   /// </summary>
   public MyValCollection VC;
   public MyRowArgs(MyValCollection VCollection) { VC = VCollection; }
 }
}
