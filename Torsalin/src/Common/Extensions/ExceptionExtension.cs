/*
 * Joins an exception's message with the messages of its whole inner-exception chain, outermost
 * first, one per line.
 */
using System;

namespace Torsalin.Common.Extensions
{
    public static class ExceptionExtension
    {
        public static string ExtractInnerMessage(this Exception ex)
        {
            string res=ex.Message;
            // Follows InnerException links until null, so an exception with no inner exception
            // returns just its own message.
            for (Exception exception = ex.InnerException; exception != null; exception = exception.InnerException)
            {
                res += System.Environment.NewLine + exception.Message;
            }
            return res;
        }
    }
}
