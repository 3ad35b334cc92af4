using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torsalin.MetaData.Configuration.UI.Visualizers;
using Torsalin.MetaData.Interfaces;
using Torsalin.Common.Querying.Filters;
using Torsalin.MetaData.Helpers;
using Torsalin.Common.Extensions;

namespace Torsalin.MetaData.Configuration
{
    /// <summary>
    /// Источник данных для элемента представления представляет собой описание способа получения данных для отображения.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DataValueDefinition))]
    [KnownType(typeof(DataSourceDefinition))]
    public class DataSourceDefinition : IDataDefinition
    {
        /// <summary>
        /// Тип источника данных.
        /// </summary>
        [DataContract]
        public enum SourceTypeEnum
        {
            /// <summary>
            /// Данные объекта
            /// </summary>
            [EnumMember]
            Type,

             /// <summary>
            /// Через RC
            /// </summary>
            [EnumMember]
            RC, 
 
            /// <summary>
            /// Через общий контейнер интерфейсов
            /// </summary>
            [EnumMember]
            ClientContext,

            /// <summary>
            /// Из данного объекта
            /// </summary>
            [EnumMember]
            This
        }

        /// <summary>
        /// Тип источника данных.
        /// </summary>
        [DataMember]
        public SourceTypeEnum SourceType { get; set; }

        /// <summary>
        /// Тип источника данных для случая, когда это <see cref="SourceTypeEnum.Type"/>.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Возвращаемый тип данных.
        /// </summary>
        [DataMember]
        public string ReturnType { get; set; }
        
        /// <summary>
        /// Свойство объекта.
        /// </summary>
        [DataMember]
        public string Property { get; set; }
        
        /// <summary>
        /// Метод объекта.
        /// </summary>
        [DataMember]
        public string Method { get; set; }

        /// <summary>
        /// Имя dod объекта
        /// </summary>
        [DataMember]
        public string DodName { get; set; }
        
        /// <summary>
        /// Параметры метода.
        /// </summary>
        [DataMember]
        public List<IDataDefinition> Parameters { get; private set; }

        /// <summary>
        /// Фильтры.
        /// </summary>
        [DataMember]
        public List<DataSourceFilterDefinition> Filters { get; private set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public DataSourceDefinition()
        {
            // The lists are created here because their setters are private; callers only add to
            // them.
            Parameters = new List<IDataDefinition>();
            Filters = new List<DataSourceFilterDefinition>();
        }

        /// <summary>
        /// Клонирует данный объект.
        /// </summary>
        /// <returns>Клонированный объект.</returns>
        public IDataDefinition Clone()
        {
            DataSourceDefinition ret = new DataSourceDefinition();
            ret.SourceType = this.SourceType;
            ret.Type = this.Type;
            ret.ReturnType = this.ReturnType;
            ret.Property = this.Property;
            ret.Method = this.Method;
            ret.DodName = this.DodName;

            // Each parameter is cloned deeply through its own Clone.
            foreach (var item in this.Parameters)
            {
                ret.Parameters.Add(item.Clone());
            }

            // Filters are copied into the clone's own list.
            ret.Filters.AddRange(this.Filters);
            return ret;
        }

        /// <summary>
        /// Выводит в строку.
        /// </summary>
        /// <returns>Строка.</returns>
        public override string ToString()
        {
            // Type and RC sources are described by Type; every other source type is described by
            // DodName.
            switch (SourceType)
            {
                case SourceTypeEnum.Type:
                case SourceTypeEnum.RC:
                    return "SourceType='{0}' ReturnType='{1}' Type='{2}' Property='{3}' Method='{4}'".f(SourceType, ReturnType, Type, Property, Method);
            }
            return "SourceType='{0}' ReturnType='{1}' DodName='{2}' Property='{3}' Method='{4}'".f(SourceType, ReturnType, DodName, Property, Method);
        }
    }
}
