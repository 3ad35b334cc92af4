using System.Runtime.Serialization;
using Torsalin.Common.Extensions;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration
{
    /// <summary>
    /// Источник данных для элемента представления представляет собой описание способа получения данных для отображения.
    /// </summary>
    [DataContract]
    public class DataValueDefinition :  IDataDefinition
    {
        /// <summary>
        /// Возвращаемый тип данных.
        /// </summary>
        [DataMember]
        public string ReturnType { get; set; }

        /// <summary>
        /// Значение.
        /// </summary>
        [DataMember]
        public object Value { get; set; }

        /// <summary>
        /// Клонирует данный объект.
        /// </summary>
        /// <returns>Клонированный объект.</returns>
        public IDataDefinition Clone()
        {
            var ret = new DataValueDefinition();
            // Value is copied by reference, so a mutable value is shared between the original and
            // its clone.
            ret.Value = this.Value;
            ret.ReturnType = this.ReturnType;
            return ret;
        }

        /// <summary>
        /// Выводит в строку.
        /// </summary>
        /// <returns>Строка.</returns>
        public override string ToString()
        {
            // A null Value is formatted through the "f" extension's own handling of null
            // arguments.
            return "ReturnType='{0}' Value='{1}'".f(ReturnType, Value);
        }
    }
}
