/*
 * Collects key names, separator characters and single-letter rights tags as public static fields
 * of one static class, so other code can use these exact spellings by field name. The fields are
 * neither const nor readonly, so an assignment anywhere changes the value for every later reader.
 */
using System;

namespace Common
{
   public static class VCB
    {
       
        /// <summary>
        /// Key for the table name; the table's alias, caption and parent alias have their own keys.
        /// </summary>
        public static string sTable = "Table";
        public static string sTableAliase = "Aliase";
        public static string sName = "Name";
        /// <summary>
        /// Kept as a char, unlike the string keys, so it can be passed directly to string.Split.
        /// </summary>
        public static char sSeparator = '|';
        //Символ, который используется для сочленения имени поля объединения и названия 
        //поле из таблицы
        public static char sSeparatorSystem = '\x0003';
        public static string sParentAliaseName = "ParentAliase";
        public static string sFillQuery = "FillQuery";
        public static string sFilterFormName = "Filter";
        /// <summary>
        /// Holds the same text as sCaption, so a lookup by either field finds the same entry.
        /// </summary>
        public static string sTableCaption = "Caption";
        public static string sTypeSet = "TypeSet";
        public static string sDontCloseAfterAdding = "DontCloseAfterAdding";
        public static string sDontClearAfterAdding = "DontClearAfterAdding";
        public static string sNewPage = "NewPage";
        public static string sGroup = "Group";
        public static string sUnion = "Union";
        public static string sKey = "Key";
        public static string sShow = "Show";
        public static string sEdit = "Edit";
        public static string sShowInEditCard = "ShowInEditCard";
        public static string sType = "Type";
        public static string sCaption = "Caption";
        public static string sWidth = "Width";
        public static string sHint = "Hint";
        public static string sComboQuery = "ComboQuery";
        public static string sDisplayColumn = "DisplayColumn";
        public static string sMaxChar = "MaxChar";
        public static string sMeanColumn = "MeanColumn";
        public static string sMainSize = "MainSize";
        public static string sSelectionAliase = "SelectionAliase";
        public static string sSelectionFilter = "SelectionFilter";
        public static string sValue = "Value";
        public static string sTemp = "Temp";
        public static string sComboType = "ComboType";
        public static string sItems = "Items";
        /// <summary>
        /// Unlike the other keys, this one has no s prefix, and its value equals the field name.
        /// </summary>
        public static string CustomActionExecutor = "CustomActionExecutor";
        public static string sHotEdit = "HotEdit";
        public static string sdefVal = "defVal";
        public static string sMinMax = "MinMax";
        public static string sNegative = "Negative";
        public static string sZero = "Zero";
        public static string sHeight = "Height";
        public static string sfunction = "function";
        public static string sUnionName = "UnionName";
        public static string sToolButtons = "ToolButtons";
        /// <summary>
        /// The value is Comments, not the field name.
        /// </summary>
        public static string sDescrFileldName = "Comments";
        /// <summary>
        /// The order-number key is the single letter N.
        /// </summary>
        public static string sOrederNum = "N";
        //Наличие параметра Multiline в Comments отображает флаг является ли текстовое поле многострочным
        public static string sMultiLineText = "IsMultiline";

        public static string sThreeState = "ThreeState";   
        


        
        //Текстовая маска
        public static string sTextMask = "Mask";
        public static string sTextAlign = "TextAlign";

        public static string sFilterAutoUpdate = "FilterAutoUpdate";

        //признак, указывающий что необходимо выполнить загрузку данных перед отображения фильтра для определения возможных значений
        public static string sPreSearch = "PreSearch";

        


        /// <summary>
        /// Also unprefixed, with the value equal to the field name.
        /// </summary>
        public static string IsRequiredColor = "IsRequiredColor";

        /// <summary>
        /// разделитель для таблиц прав
        /// </summary>
        public static char sTagSep = ';';
        /// <summary>
        /// An upper-case single-letter tag; the rights letters below are lower case, and sTagS is
        /// upper case again.
        /// </summary>
        public static string sTagV = "V";
        /// <summary>
        /// права Администратор
        /// </summary>
        public static string sTagVAdmin = "a";
        /// <summary>
        /// права Гость
        /// </summary>
        public static string sTagVGuest = "g";
        /// <summary>
        /// права Оператор
        /// </summary>
        public static string sTagVOperator = "o";
        /// <summary>
        /// Несохраняемое исключение из правил
        /// </summary>
        public static string sTagS = "S";

    }
}
