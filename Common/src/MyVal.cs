using System.Data;
namespace Common {
    /// <summary>
    /// The class is marked serializable, so every field, including ItemsTable and the object-typed
    /// values, must itself be serializable for a column set to be serialized.
    /// </summary>
    [System.Serializable]
    public class MyVal : System.IDisposable {
        public string Name;                               // Наименование выводимого в списке поля
        public string Caption;                            // Заголовок, который будет выводиться в качестве заголовка колонки при выводе из DataTable
        public string Hint;                               // Подсказка, которая будет выводиться при вызове этой колонки в строке списка 
        public int Width;                                 // Ширина поля в списке   
        /// <summary>
        /// Every column starts 24 high, whichever constructor is used; set it explicitly for
        /// multi-line fields.
        /// </summary>
        public int Height = 24;                           // Высота поля (размер по умолчанию.)  
        public string MaxChar;                            // Для ColumnType == EditableText или ComboTextBox - максимальное количество символов - для DataTable
        public MyColumnTypes ColumnType;                        // Тип значения
        private object _Value;                                  // Предустановленное значение.
        public bool Editable;                                   // Флаг редактируемости колонки в списке
        public bool Visual;                                     // Включена ли эта колонка в выборку
        public bool AllowNulls;                                 // Разрешено принимать null значение?
        /// <summary>
        /// Typed object rather than bool; the full constructor stores a boxed true here, so compare
        /// by value, not by reference.
        /// </summary>
        public object Show;                                     // Показан или скрыт в обычном списке
        public bool Edit;                                       // Показан или скрыт в карточке     
        public bool Key;                                        // Является ключом и поэтому может передаваться в WHERE
        public bool Temp;                                       // Колонка, которая нужна только для сортировки.  IsTemp.   
        public bool ShowInEditCard;                             // Показан в карточке редактирования
        public object systemValue;                              // Значение в случае, если тыкни в эту кнопку проиграется код системная_кнопка
        public string UnionName;                                // Для ColumnType == Union - имя куда будет писаться значение - по сути имя колонки в таблице
        public string GroupName;                                // Для колонки с типом Union - группа объединения  по документам найденным через эту таблицу
        public bool IsUnionParent;                              // Для колонки с типом Union - Является источником объединения
        public object DisplayColumnValue;                       // Значение для вывода - для колонок с ColumnType = DataTableColumn
        public bool IsNullable;                                 // Поле нуллабл?
        public int PageId;                                      // Физическое расположение вкладки, для того чтобы можно было закинуть на вкладку
        public bool IsStringData;                               // Одна колонка возвращает двухключевое значение хронящиейся в таблице (нужно для DataOfQueryTable)
        public bool HotEdit;                                    // Редактируется ли колонка сразу при нажатии на таблицу
        public string MinMax;                                   // Меньше или больше
        public object defVal;                                   // Значение по умолчанию
        public string function;                                 // Функция, которую нужно выполнить при просчете значения, или которую нужно выполнить при инициализации
        public bool CanNegative;                                // Может быть отрицательным
        public bool CanZero;                                    // Может быть нулем
        public RowEditComboBoxType ComboType;                            // Вид комбобокса
        public string ComboQuery;                               // Если комбо бокс динамически вычисляется из БД и запроса - данные поля
        public object DataSourceDefenition;
        public string DisplayColumn;                            // Колонка для отображения данных. Для ColumnType = EditableStringWithAutoSoloComplete - колонка запроса для отображения - в этом случае в свойстве Value лежит код выбранной строки      
        public string MeanColumn;                               // Колонка, в которой лежит кодировка записи
        public DataTable ItemsTable;                            // Таблица - источник данных для типа колонки EditableStringWithAutoSoloComplete в случае с SQLite
        public bool PreSearch;                                  // Нужно сначала нажать кнопку поиска в поле, чтобы начался поиск
        public int OrderNum;
        public string SelectionAliase;                          // Псевдоним в выборке
        public string SelectionFilter;                          // Фильтр колонки - тот что вводится в AutoCompleteTextBox - также это имя параметра, который будет передаваться при поиске или вычислении
        public bool IsMultiLine;                                // Разродать текстовое поле до таких размеров, чтобы влезло максимальное к-во текста с переносом слов
        public bool IsThreeStateCheckBox;                       // Три состояния у галочки!
        public string[] ColumnHeaders;                          // Заголовки колонок для вывода choosingKeyTables
        public string IsRequiredColor;                          // Цвет фона, если поле заполнено, т.е. уже подходит от обязательных
        /// <summary>
        /// The setter compares references, not contents, since both sides are typed object: a boxed
        /// number equal to the current one still replaces the stored instance.
        /// </summary>
        public object Value { get { return _Value; } set { if (_Value != value) { _Value = value; } } }  // Значение

        /// <summary>
        /// Starts as an empty string rather than null, so reading the mask needs no null check
        /// unless it is later set to null.
        /// </summary>
        public string TextMask = "";
        public MyVal() { }                                    // Конструктор по умолчанию 
        /// <summary>
        /// Only this constructor turns on Edit and Show; the default constructor leaves both false
        /// (Show stays null), so such a column is hidden in the list and on the card until they are
        /// set.
        /// </summary>
        public MyVal(MyColumnTypes ValColumnType, string ValName, string ValCaption, object ValValue) { // Под этот конструктор в основном DataOfTable
            Edit = true;
            Show = true;
            ColumnType = ValColumnType;
            Name = ValName;
            Caption = ValCaption;
            // Assigning through the property rather than the field keeps a single path for value
            // changes.
            Value = ValValue;
        }
        /// <summary>
        /// Only ItemsTable is released; other object fields such as Value, Show or defVal are left
        /// untouched even if they hold disposable objects. Calling Dispose again disposes the same
        /// table again, because the reference is not cleared.
        /// </summary>
        public void Dispose() {
            // A missing lookup table is normal for columns that are not autocomplete lists, so
            // null is skipped rather than treated as an error.
            if (!(this.ItemsTable == null))
                this.ItemsTable.Dispose();
        }
    }
} // Конец namespace Common
