/*
 * A disposable watcher, started with a delegate for dongle removal.
 */
using System;

namespace Torsalin.Security.Dongle.Client
{
    public interface IWatchDongle: IDisposable
    {
        void StartWatchDongle(Delegate DongleRemovedDelegate);
    }
}
