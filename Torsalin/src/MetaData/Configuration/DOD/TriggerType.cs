/*
 * Names the points before and after saving and validation where a trigger can run, as int values
 * serialized by member name.
 */
namespace Torsalin.MetaData.Configuration.DOD
{
    [System.Runtime.Serialization.DataContract]
    public enum TriggerType : int
    {
        [System.Runtime.Serialization.EnumMember]
        BeforeSave = 0,

        [System.Runtime.Serialization.EnumMember]
        AfterSave = 1,

        [System.Runtime.Serialization.EnumMember]
        BeforeValidate = 2,

        [System.Runtime.Serialization.EnumMember]
        AfterValidate = 3,
    }
}
