/*
 * Lets an implementation rewrite a read query for a user and an access context, and returns the
 * changed IQueryable through the out parameter.
 */
using System.Linq;
using Torsalin.Interfaces.Environment;
using System.Data.Objects;
using System.Linq.Expressions;

namespace Torsalin.Common.Querying
{
    public interface IAuthorizedRead
    {
        void PrepareRead(ObjectContext objectContext, object objectSetPropertyValue, IUser user, AccesssContext pattern, Expression baseExpression, out IQueryable modifyedExpression);
    }
}
