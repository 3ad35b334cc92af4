/*
 * A disposable GPS source that can be started and stopped, returns its data as a string, and
 * reports working and error status.
 */
using System;

namespace Torsalin.Interfaces.GPS
{
    public interface IGPSSource: IDisposable
    {
        string GetGPSData();

        void Reconfigure();

        void Start();

        void Stop();

        bool Working { get; }

        bool IsError { get; }

        Exception LastError { get; }
    }
}
