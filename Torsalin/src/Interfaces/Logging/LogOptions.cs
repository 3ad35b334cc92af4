/*
 * Flags for log calls, so options combine, e.g. StackTrace | NoNotify is 5.
 */
using System;
using Torsalin.Interfaces.Environment;

namespace Torsalin.Interfaces.Logging
{
    [Flags]
    public enum LogOptions
    {
        None = 0,

        StackTrace = 1,

        IncludeCommonInfo = 2,

        NoNotify = 4,
    }
}
