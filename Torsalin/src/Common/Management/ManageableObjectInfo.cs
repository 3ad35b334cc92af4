using System;

namespace Torsalin.Common.Management
{
    /// <summary>
    /// Описание зарегистрированного объекта управления
    /// </summary>
    [Serializable]
    public class ManageableObjectInfo
    {
        public string Name { get; set; }
        public string ClassName { get; set; }
    }

    /// <summary>
    /// Значение свойства объекта управления
    /// </summary>
    [Serializable]
    public class Property
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
