namespace Sets
{
    /// <summary>
    /// Что читает XMLIniFile.ReadValue: значение атрибута или текст дочернего элемента
    /// </summary>
    public enum IniXmlRecordType
    {
        AtributeValue,
        InnerText
    }
}
