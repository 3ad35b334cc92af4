// Stand-in for MetaLinq's ExpressionBuilder (not served here), written from the callers in
// Torsalin (SerializeManager): an expression tree turned into plain data contracts that
// DataContractSerializer (XML, JSON) and Json.NET write and read, and back into an expression.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace ExpressionBuilder
{
    /// <summary>
    /// Узел дерева выражения в сериализуемом виде. Типы и члены хранятся по именам.
    /// </summary>
    [DataContract]
    [KnownType(typeof(EditableLambdaExpression))]
    [KnownType(typeof(EditableParameterExpression))]
    [KnownType(typeof(EditableConstantExpression))]
    [KnownType(typeof(EditableMemberExpression))]
    [KnownType(typeof(EditableMethodCallExpression))]
    [KnownType(typeof(EditableBinaryExpression))]
    [KnownType(typeof(EditableUnaryExpression))]
    [KnownType(typeof(EditableConditionalExpression))]
    [KnownType(typeof(EditableNewExpression))]
    [KnownType(typeof(EditableNewArrayExpression))]
    [KnownType(typeof(EditableTypeBinaryExpression))]
    [KnownType(typeof(EditableMemberInitExpression))]
    public abstract class EditableExpression
    {
        [DataMember]
        public ExpressionType NodeType { get; set; }

        /// <summary>
        /// Assembly-qualified name of the node's type.
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }

        public Type Type
        {
            get { return TypeResolver.Resolve(TypeName); }
        }

        public static EditableExpression CreateEditableExpression(Expression expression)
        {
            if (expression == null)
                return null;
            EditableExpression result;
            switch (expression.NodeType)
            {
                case ExpressionType.Lambda:
                    result = new EditableLambdaExpression((LambdaExpression)expression);
                    break;
                case ExpressionType.Parameter:
                    result = new EditableParameterExpression((ParameterExpression)expression);
                    break;
                case ExpressionType.Constant:
                    result = new EditableConstantExpression((ConstantExpression)expression);
                    break;
                case ExpressionType.MemberAccess:
                    result = new EditableMemberExpression((MemberExpression)expression);
                    break;
                case ExpressionType.Call:
                    result = new EditableMethodCallExpression((MethodCallExpression)expression);
                    break;
                case ExpressionType.Conditional:
                    result = new EditableConditionalExpression((ConditionalExpression)expression);
                    break;
                case ExpressionType.New:
                    result = new EditableNewExpression((NewExpression)expression);
                    break;
                case ExpressionType.NewArrayInit:
                case ExpressionType.NewArrayBounds:
                    result = new EditableNewArrayExpression((NewArrayExpression)expression);
                    break;
                case ExpressionType.TypeIs:
                    result = new EditableTypeBinaryExpression((TypeBinaryExpression)expression);
                    break;
                case ExpressionType.MemberInit:
                    result = new EditableMemberInitExpression((MemberInitExpression)expression);
                    break;
                default:
                    // Nodes that are neither listed above nor binary or unary, such as ListInit
                    // and Invoke, throw NotSupportedException in this stub; MetaLinq's
                    // ExpressionBuilder has its own editable classes for list initializers and
                    // invocations.
                    if (expression is BinaryExpression)
                        result = new EditableBinaryExpression((BinaryExpression)expression);
                    else if (expression is UnaryExpression)
                        result = new EditableUnaryExpression((UnaryExpression)expression);
                    else
                        throw new NotSupportedException("Expression node " + expression.NodeType + " is not supported.");
                    break;
            }
            result.NodeType = expression.NodeType;
            result.TypeName = TypeResolver.NameOf(expression.Type);
            return result;
        }

        public Expression ToExpression()
        {
            return ToExpression(new Dictionary<string, ParameterExpression>());
        }

        /// <summary>
        /// Builds the node; parameters holds the lambda parameters in scope, by name.
        /// </summary>
        internal abstract Expression ToExpression(Dictionary<string, ParameterExpression> parameters);

        internal static List<EditableExpression> CreateList(IEnumerable<Expression> expressions)
        {
            return expressions.Select(CreateEditableExpression).ToList();
        }

        internal static List<Expression> ToExpressions(IEnumerable<EditableExpression> expressions, Dictionary<string, ParameterExpression> parameters)
        {
            return expressions.Select(e => e.ToExpression(parameters)).ToList();
        }
    }

    [DataContract]
    public class EditableLambdaExpression : EditableExpression
    {
        public EditableLambdaExpression() { }

        internal EditableLambdaExpression(LambdaExpression lambda)
        {
            Parameters = lambda.Parameters.Select(p => (EditableParameterExpression)CreateEditableExpression(p)).ToList();
            Body = CreateEditableExpression(lambda.Body);
        }

        [DataMember]
        public List<EditableParameterExpression> Parameters { get; set; }

        [DataMember]
        public EditableExpression Body { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            var scope = new Dictionary<string, ParameterExpression>(parameters);
            var own = Parameters.Select(p => Expression.Parameter(p.Type, p.Name)).ToList();
            foreach (var p in own)
                scope[p.Name ?? ""] = p;
            return Expression.Lambda(Type, Body.ToExpression(scope), own);
        }
    }

    [DataContract]
    public class EditableParameterExpression : EditableExpression
    {
        public EditableParameterExpression() { }

        internal EditableParameterExpression(ParameterExpression parameter)
        {
            Name = parameter.Name;
        }

        [DataMember]
        public string Name { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            ParameterExpression parameter;
            return parameters.TryGetValue(Name ?? "", out parameter) ? parameter : Expression.Parameter(Type, Name);
        }
    }

    /// <summary>
    /// The value travels as the XML text of DataContractSerializer, so every outer serializer
    /// carries it the same way and it comes back with its own type.
    /// </summary>
    [DataContract]
    public class EditableConstantExpression : EditableExpression
    {
        public EditableConstantExpression() { }

        internal EditableConstantExpression(ConstantExpression constant)
        {
            if (constant.Value == null)
                return;
            var valueType = constant.Value.GetType();
            ValueTypeName = TypeResolver.NameOf(valueType);
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder))
                new DataContractSerializer(valueType).WriteObject(writer, constant.Value);
            Value = builder.ToString();
        }

        [DataMember]
        public string ValueTypeName { get; set; }

        [DataMember]
        public string Value { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            object value = null;
            if (ValueTypeName != null)
            {
                using (var reader = XmlReader.Create(new StringReader(Value)))
                    value = new DataContractSerializer(TypeResolver.Resolve(ValueTypeName)).ReadObject(reader);
            }
            return Expression.Constant(value, Type);
        }
    }

    [DataContract]
    public class EditableMemberExpression : EditableExpression
    {
        public EditableMemberExpression() { }

        internal EditableMemberExpression(MemberExpression member)
        {
            Expression = CreateEditableExpression(member.Expression);
            Member = new EditableMember(member.Member);
        }

        [DataMember]
        public EditableExpression Expression { get; set; }

        [DataMember]
        public EditableMember Member { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            return System.Linq.Expressions.Expression.MakeMemberAccess(Expression == null ? null : Expression.ToExpression(parameters), Member.ToMember());
        }
    }

    [DataContract]
    public class EditableMethodCallExpression : EditableExpression
    {
        public EditableMethodCallExpression() { }

        internal EditableMethodCallExpression(MethodCallExpression call)
        {
            Object = CreateEditableExpression(call.Object);
            Method = new EditableMember(call.Method);
            Arguments = CreateList(call.Arguments);
        }

        [DataMember]
        public EditableExpression Object { get; set; }

        [DataMember]
        public EditableMember Method { get; set; }

        [DataMember]
        public List<EditableExpression> Arguments { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            return Expression.Call(Object == null ? null : Object.ToExpression(parameters), (MethodInfo)Method.ToMember(), ToExpressions(Arguments, parameters));
        }
    }

    [DataContract]
    public class EditableBinaryExpression : EditableExpression
    {
        public EditableBinaryExpression() { }

        internal EditableBinaryExpression(BinaryExpression binary)
        {
            Left = CreateEditableExpression(binary.Left);
            Right = CreateEditableExpression(binary.Right);
            IsLiftedToNull = binary.IsLiftedToNull;
            if (binary.Method != null)
                Method = new EditableMember(binary.Method);
        }

        [DataMember]
        public EditableExpression Left { get; set; }

        [DataMember]
        public EditableExpression Right { get; set; }

        [DataMember]
        public bool IsLiftedToNull { get; set; }

        [DataMember]
        public EditableMember Method { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            return Expression.MakeBinary(NodeType, Left.ToExpression(parameters), Right.ToExpression(parameters), IsLiftedToNull, Method == null ? null : (MethodInfo)Method.ToMember());
        }
    }

    [DataContract]
    public class EditableUnaryExpression : EditableExpression
    {
        public EditableUnaryExpression() { }

        internal EditableUnaryExpression(UnaryExpression unary)
        {
            Operand = CreateEditableExpression(unary.Operand);
            if (unary.Method != null)
                Method = new EditableMember(unary.Method);
        }

        [DataMember]
        public EditableExpression Operand { get; set; }

        [DataMember]
        public EditableMember Method { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            return Expression.MakeUnary(NodeType, Operand.ToExpression(parameters), Type, Method == null ? null : (MethodInfo)Method.ToMember());
        }
    }

    [DataContract]
    public class EditableConditionalExpression : EditableExpression
    {
        public EditableConditionalExpression() { }

        internal EditableConditionalExpression(ConditionalExpression conditional)
        {
            Test = CreateEditableExpression(conditional.Test);
            IfTrue = CreateEditableExpression(conditional.IfTrue);
            IfFalse = CreateEditableExpression(conditional.IfFalse);
        }

        [DataMember]
        public EditableExpression Test { get; set; }

        [DataMember]
        public EditableExpression IfTrue { get; set; }

        [DataMember]
        public EditableExpression IfFalse { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            return Expression.Condition(Test.ToExpression(parameters), IfTrue.ToExpression(parameters), IfFalse.ToExpression(parameters), Type);
        }
    }

    [DataContract]
    public class EditableNewExpression : EditableExpression
    {
        public EditableNewExpression() { }

        internal EditableNewExpression(NewExpression create)
        {
            if (create.Constructor != null)
                Constructor = new EditableMember(create.Constructor);
            Arguments = CreateList(create.Arguments);
            if (create.Members != null)
                Members = create.Members.Select(m => new EditableMember(m)).ToList();
        }

        [DataMember]
        public EditableMember Constructor { get; set; }

        [DataMember]
        public List<EditableExpression> Arguments { get; set; }

        [DataMember]
        public List<EditableMember> Members { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            if (Constructor == null)
                return Expression.New(Type);
            var constructor = (ConstructorInfo)Constructor.ToMember();
            var arguments = ToExpressions(Arguments, parameters);
            return Members == null ? Expression.New(constructor, arguments) : Expression.New(constructor, arguments, Members.Select(m => m.ToMember()));
        }
    }

    [DataContract]
    public class EditableNewArrayExpression : EditableExpression
    {
        public EditableNewArrayExpression() { }

        internal EditableNewArrayExpression(NewArrayExpression array)
        {
            Expressions = CreateList(array.Expressions);
        }

        [DataMember]
        public List<EditableExpression> Expressions { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            var items = ToExpressions(Expressions, parameters);
            return NodeType == ExpressionType.NewArrayBounds
                ? Expression.NewArrayBounds(Type.GetElementType(), items)
                : Expression.NewArrayInit(Type.GetElementType(), items);
        }
    }

    [DataContract]
    public class EditableTypeBinaryExpression : EditableExpression
    {
        public EditableTypeBinaryExpression() { }

        internal EditableTypeBinaryExpression(TypeBinaryExpression typeBinary)
        {
            Expression = CreateEditableExpression(typeBinary.Expression);
            TypeOperandName = TypeResolver.NameOf(typeBinary.TypeOperand);
        }

        [DataMember]
        public EditableExpression Expression { get; set; }

        [DataMember]
        public string TypeOperandName { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            return System.Linq.Expressions.Expression.TypeIs(Expression.ToExpression(parameters), TypeResolver.Resolve(TypeOperandName));
        }
    }

    /// <summary>
    /// new T { A = ..., B = ... }: member assignments only.
    /// </summary>
    [DataContract]
    public class EditableMemberInitExpression : EditableExpression
    {
        public EditableMemberInitExpression() { }

        internal EditableMemberInitExpression(MemberInitExpression init)
        {
            NewExpression = (EditableNewExpression)CreateEditableExpression(init.NewExpression);
            Members = new List<EditableMember>();
            Values = new List<EditableExpression>();
            foreach (var binding in init.Bindings)
            {
                // Only plain member assignments are kept here, and list or nested-member bindings
                // throw NotSupportedException; MetaLinq's ExpressionBuilder also has editable
                // classes for member list and member-member bindings.
                var assignment = binding as MemberAssignment;
                if (assignment == null)
                    throw new NotSupportedException("Member binding " + binding.BindingType + " is not supported.");
                Members.Add(new EditableMember(assignment.Member));
                Values.Add(CreateEditableExpression(assignment.Expression));
            }
        }

        [DataMember]
        public EditableNewExpression NewExpression { get; set; }

        [DataMember]
        public List<EditableMember> Members { get; set; }

        [DataMember]
        public List<EditableExpression> Values { get; set; }

        internal override Expression ToExpression(Dictionary<string, ParameterExpression> parameters)
        {
            var bindings = Members.Select((m, i) => (MemberBinding)Expression.Bind(m.ToMember(), Values[i].ToExpression(parameters)));
            return Expression.MemberInit((NewExpression)NewExpression.ToExpression(parameters), bindings);
        }
    }

    /// <summary>
    /// A field, property, method or constructor named by its declaring type, name, parameter
    /// types and, for a generic method, its type arguments.
    /// </summary>
    [DataContract]
    public class EditableMember
    {
        public EditableMember() { }

        internal EditableMember(MemberInfo member)
        {
            DeclaringTypeName = TypeResolver.NameOf(member.DeclaringType);
            Name = member.Name;
            var method = member as MethodBase;
            if (method != null)
            {
                ParameterTypeNames = method.GetParameters().Select(p => TypeResolver.NameOf(p.ParameterType)).ToList();
                if (method.IsGenericMethod)
                    GenericArgumentNames = method.GetGenericArguments().Select(TypeResolver.NameOf).ToList();
            }
        }

        [DataMember]
        public string DeclaringTypeName { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<string> ParameterTypeNames { get; set; }

        [DataMember]
        public List<string> GenericArgumentNames { get; set; }

        public MemberInfo ToMember()
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            var type = TypeResolver.Resolve(DeclaringTypeName);
            if (ParameterTypeNames == null)
                return type.GetMember(Name, MemberTypes.Field | MemberTypes.Property, all).First();
            var parameterTypes = ParameterTypeNames.Select(TypeResolver.Resolve).ToArray();
            if (Name == ".ctor")
                return type.GetConstructor(all, null, parameterTypes, null);
            var genericArguments = GenericArgumentNames == null ? new Type[0] : GenericArgumentNames.Select(TypeResolver.Resolve).ToArray();
            foreach (var candidate in type.GetMethods(all).Where(m => m.Name == Name && m.GetGenericArguments().Length == genericArguments.Length))
            {
                var method = genericArguments.Length > 0 ? candidate.MakeGenericMethod(genericArguments) : candidate;
                if (method.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameterTypes))
                    return method;
            }
            throw new MissingMethodException(type.FullName, Name);
        }
    }

    internal static class TypeResolver
    {
        public static string NameOf(Type type)
        {
            return type.AssemblyQualifiedName;
        }

        /// <summary>
        /// Assemblies already loaded are searched first, so types of assemblies loaded from a
        /// path are found too.
        /// </summary>
        public static Type Resolve(string name)
        {
            return Type.GetType(name,
                assemblyName => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == assemblyName.FullName) ?? Assembly.Load(assemblyName),
                null, true);
        }
    }
}
