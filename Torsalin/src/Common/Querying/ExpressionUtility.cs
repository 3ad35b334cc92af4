using System.Collections.Generic;
using System.Linq.Expressions;

namespace Torsalin.Common.Querying
{
    /// <summary>
    /// Подготовка выражения запроса к сериализации.
    /// </summary>
    public static class ExpressionUtility
    {
        /// <summary>
        /// Заменяет значениями все части выражения, которые не зависят от параметров лямбд
        /// (захваченные переменные, вызовы над ними), чтобы в запросе остались только константы.
        /// </summary>
        public static Expression Ensure(Expression expression)
        {
            var nominator = new Nominator();
            nominator.Visit(expression);
            return new Evaluator(nominator.Candidates).Visit(expression);
        }

        // Отмечает узлы, в поддереве которых нет параметров. Конструктор (New) остаётся узлом
        // выражения: MemberInit требует его на своём месте.
        private class Nominator : ExpressionVisitor
        {
            public readonly HashSet<Expression> Candidates = new HashSet<Expression>();
            private bool dependent;

            public override Expression Visit(Expression node)
            {
                if (node == null)
                    return null;
                bool parentDependent = dependent;
                dependent = false;
                base.Visit(node);
                if (node.NodeType == ExpressionType.Parameter)
                    dependent = true;
                else if (!dependent && node.NodeType != ExpressionType.Lambda && node.NodeType != ExpressionType.Quote && node.NodeType != ExpressionType.New)
                    Candidates.Add(node);
                dependent |= parentDependent;
                return node;
            }
        }

        // Вычисляет наибольшие независимые поддеревья.
        private class Evaluator : ExpressionVisitor
        {
            private readonly HashSet<Expression> candidates;

            public Evaluator(HashSet<Expression> candidates)
            {
                this.candidates = candidates;
            }

            public override Expression Visit(Expression node)
            {
                if (node == null || !candidates.Contains(node))
                    return base.Visit(node);
                if (node.NodeType == ExpressionType.Constant)
                    return node;
                return Expression.Constant(Expression.Lambda(node).Compile().DynamicInvoke(), node.Type);
            }
        }
    }
}
