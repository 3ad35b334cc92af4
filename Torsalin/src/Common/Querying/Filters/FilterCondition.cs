/*
 * Lists the comparison operators that a filter can apply, serializable through data contracts.
 */
using System.Runtime.Serialization;

namespace Torsalin.Common.Querying.Filters
{
    [DataContract]
    public enum FilterCondition
    {
        [EnumMember]
        None,
        [EnumMember]
        Equal,
        [EnumMember]
        NotEqual,
        [EnumMember]
        More,
        [EnumMember]
        MoreOrEqual,
        [EnumMember]
        Less,
        [EnumMember]
        LessOrEqual,
        [EnumMember]
        Between,
        [EnumMember]
        EqualBetween,
        [EnumMember]
        BetweenEqual,
        [EnumMember]
        EqualBetweenEqual,
        [EnumMember]
        Contains,
        [EnumMember]
        StartsWith,
        [EnumMember]
        In,
        /// <summary>
        /// Имена, под которыми условия задают элементы фильтров Common: равенство и диапазон с
        /// включёнными границами.
        /// </summary>
        EqualsTo = Equal,
        /// <summary>
        /// InRange, like EqualsTo, carries no EnumMember attribute and shares its numeric value
        /// with another member, EqualBetweenEqual (10), as EqualsTo does with Equal (1). The two
        /// names therefore compare equal, and ToString can return either name.
        /// </summary>
        InRange = EqualBetweenEqual
    }

}
