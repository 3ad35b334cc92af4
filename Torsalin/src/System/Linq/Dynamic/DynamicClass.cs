/*
 * Support types for classes built at run time. DynamicClass gives such objects a readable
 * ToString, and DynamicOrdering pairs a sort selector with its direction. Signature serves as a
 * key for a list of properties, and two signatures are equal when their names and types match in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Reflection;

namespace System.Linq.Dynamic
{
    public abstract class DynamicClass
    {
        public override string ToString()
        {
            // Public instance properties are listed in reflection order; for example, X=1 and
            // Y=null give {X=1, Y=}.
            PropertyInfo[] properties = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            for (int i = 0; i < properties.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(properties[i].Name);
                sb.Append("=");
                sb.Append(properties[i].GetValue(this, null));
            }
            sb.Append("}");
            return sb.ToString();
        }
    }

    internal class DynamicOrdering
    {
        public Expression Selector;
        public bool Ascending;
    }

    internal class Signature : IEquatable<Signature>
    {
        public DynamicProperty[] properties;
        public int hashCode;

        public Signature(IEnumerable<DynamicProperty> properties)
        {
            this.properties = properties.ToArray();
            hashCode = 0;
            foreach (DynamicProperty p in properties)
            {
                // XOR of each name and type hash ignores order, so signatures that differ only in
                // order share a hash, while Equals compares position by position and still tells
                // them apart.
                hashCode ^= p.Name.GetHashCode() ^ p.Type.GetHashCode();
            }
        }

        public override int GetHashCode()
        {
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is Signature ? Equals((Signature)obj) : false;
        }

        public bool Equals(Signature other)
        {
            if (properties.Length != other.properties.Length) return false;
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name != other.properties[i].Name ||
                    properties[i].Type != other.properties[i].Type) return false;
            }
            return true;
        }
    }
}
