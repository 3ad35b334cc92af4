/*
 * Horizontal and vertical alignment choices, stored as short and serialized by member name.
 */
namespace Torsalin.MetaData.Configuration.UI.Visualizers
{
    [System.Runtime.Serialization.DataContract]
    public enum HorizontalAlignment : short
    {
        [System.Runtime.Serialization.EnumMember]
        Left = 0,

        [System.Runtime.Serialization.EnumMember]
        Center = 1,

        [System.Runtime.Serialization.EnumMember]
        Right = 2,

        [System.Runtime.Serialization.EnumMember]
        Stretch = 3
    }

    /// <summary>
    /// VerticalAlignment mirrors HorizontalAlignment value for value: Center is 1 and Stretch is 3
    /// in both, but as separate types they compare only after a cast.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public enum VerticalAlignment : short
    {
        [System.Runtime.Serialization.EnumMember]
        Top = 0,

        [System.Runtime.Serialization.EnumMember]
        Center = 1,

        [System.Runtime.Serialization.EnumMember]
        Bottom = 2,

        [System.Runtime.Serialization.EnumMember]
        Stretch = 3
    }
}
