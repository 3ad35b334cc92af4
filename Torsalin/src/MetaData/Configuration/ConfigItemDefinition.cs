using System;
using System.Runtime.Serialization;
using Torsalin.Common.Extensions;
using Torsalin.MetaData.Configuration.UI.Visualizers;

namespace Torsalin.MetaData.Configuration
{
    /// <summary>
    /// Элемент конфигурации любой структуры для описания свойства объекта.
    /// </summary>
    [DataContract]
    [KnownType(typeof(BaseVisualizer))]
    [KnownType(typeof(LabelVisualizer))]
    [KnownType(typeof(TextBoxVisualizer))]
    [KnownType(typeof(DateTimeVisualizer))]
    [KnownType(typeof(NumericBoxVisualizer))]
    [KnownType(typeof(ImageVisualizer))]
    [KnownType(typeof(CheckBoxVisualizer))]
    [KnownType(typeof(CoordinateVisualizer))]
    [KnownType(typeof(ComboBoxVisualizer))]
    [KnownType(typeof(ComboBoxItemsVisualizer))]
    [KnownType(typeof(ComboBoxDataSourceVisualizer))]
    [KnownType(typeof(SelectionBoxVisualizer))]
    [KnownType(typeof(InvisibleVisualizer))]
    public class ConfigItemDefinition
    {
        /// <summary>
        /// Имя свойства.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Заголовок.
        /// </summary>
        [DataMember]
        public string Caption { get; set; }

        /// <summary>
        /// Описание.
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        
        /// <summary>
        /// Признак, что элемент только для отображения.
        /// </summary>
        [DataMember]
        public bool ReadOnly { get; set; }
        
        /// <summary>
        /// Признак, что элемент является первичным ключом.
        /// </summary>
        [DataMember]
        public bool PrimaryKey { get; set; }

        /// <summary>
        /// Признак, что элемент доступен для отображения.
        /// </summary>
        [DataMember]
        public bool Visible { get; set; }

        /// <summary>
        /// Тип свойства. В связи с невозможностью сериализовать Type в конфигурации храним AssemblyQualifiedName.
        /// </summary>
        private Type type;
        /// <summary>
        /// Only the assembly-qualified name is serialized; after deserialization, the getter loads
        /// the Type lazily from it.
        /// </summary>
        [DataMember]
        private string typeName;
        public Type Type
        {
            get
            {
                // If Type.GetType cannot find the name, it returns null, so the lookup is tried
                // again on every access.
                if (null == type && !string.IsNullOrEmpty(typeName))
                {
                    type = Type.GetType(typeName);
                }
                return type;
            }
            set
            {
                type = value;
                // Assigning null throws NullReferenceException, because AssemblyQualifiedName is
                // read from the value.
                typeName = type.AssemblyQualifiedName;
            }
        }

        /// <summary>
        /// Визуализатор типа данных свойства.
        /// </summary>
        [DataMember]
        public MetaData.Interfaces.IVisualizer Visualizer { get; set; }

        /// <summary>
        /// Выводит строку данного класса.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, Caption "Date" and Name "Created" produce "Date(Created)".
            return "{0}({1})".f(Caption, Name);
        }
    }
}
