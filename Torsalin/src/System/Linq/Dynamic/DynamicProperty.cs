namespace System.Linq.Dynamic
{
    /// <summary>
    /// Свойство динамического класса: имя и тип.
    /// </summary>
    public class DynamicProperty
    {
        public DynamicProperty(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }
    }
}
