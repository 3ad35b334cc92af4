/*
 * The item count used by IClientMethod.ItemsCount; values are 0, 1, 4 and 100, so integers such as
 * 2 or 3 map to no named member.
 */
namespace Torsalin.MetaData.Configuration
{
    [System.Runtime.Serialization.DataContract]
    public enum ItemsCountEnum
    {
        #region enum members

        [System.Runtime.Serialization.EnumMember]
        None = 0,

        [System.Runtime.Serialization.EnumMember]
        One = 1,

        [System.Runtime.Serialization.EnumMember]
        Many = 4,

        [System.Runtime.Serialization.EnumMember]
        All = 100,

        #endregion
    }
}
