/*
 * A cloneable schedule that Parse sets up from string parameters and that gives the next execution
 * time for a check time, or null.
 */
using System;
using System.Collections.Generic;

namespace Torsalin.Common.Scheduling
{
    public interface ISchedule : ICloneable
    {
        DateTime? NextExecution(DateTime checkTime);
        bool Active { get; set; }
        void Parse(List<String> parameters);
    }
}
