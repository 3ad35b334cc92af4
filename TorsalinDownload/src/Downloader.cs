/*
 * Copies each registered entity type from a remote data source into a local one. For every type it
 * fetches both lists, converts each remote record, and marks it Added or Modified depending on
 * whether a local record matches. A matched record gets the local record's key carried over, and
 * all records are then saved locally in chunks of 20. Register queues types by object name, and
 * Download runs them in registration order and then empties the queue. Both providers must be set
 * before Download, progress goes to the notify callback as a truncated percentage with the type
 * name, and Dispose disposes both providers.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;
using Torsalin.Common;
using Torsalin.Common.Persistence;
using Torsalin.Exceptions;

namespace Torsalin.Download {
    public class Downloader : IDisposable {
        private Action<int?, string> notifyAction;
        private List<DownloadConfig> downloadConfigs = new List<DownloadConfig>();
        private bool disposed;

        public Downloader(Action<int?, string> notifyAction) {
            this.notifyAction = notifyAction;
        }

        public IDataAccess RemoteDataProvider { get; set; }

        public IDataAccess LocalDataProvider { get; set; }

        public void Register<TRem, TLoc>(Expression<Func<ObjectQuery<TRem>, IQueryable<TRem>>> downloadRemoteQuery, Func<TLoc, bool> downloadLocalQuery, Func<TRem, TLoc> convertAction, Func<TLoc, TLoc, bool> comparer, Action<TLoc, TLoc> changePkAction, string objectName) where TRem : class where TLoc : class {
            // A name that is already queued is ignored, so the first registration for a name wins.
            if (!downloadConfigs.Any(x => x.ObjectName == objectName)) {
                var downloadConfig = new DownloadConfig();
                downloadConfig.Register<TRem, TLoc>(downloadRemoteQuery, downloadLocalQuery, convertAction, comparer, changePkAction, objectName);
                downloadConfigs.Add(downloadConfig);
            }
        }

        public void Download() {
            try {
                DownloadRegistered();
            } finally {
                // However the download ends, types must be registered again before the next one.
                downloadConfigs.Clear();
            }
        }

        private void DownloadRegistered() {
            InitializeProviders();
            // Each type gets an equal share of 100, split 30% for fetching, 30% for conversion and
            // 40% for saving; with 4 types the share is 25, so 7.5, 7.5 and 10.
            var currentLayer = 100.0 / downloadConfigs.Count;
            double progress = 0;

            foreach (var downloadConfig in downloadConfigs) {
                Notify((int?) progress, downloadConfig.ObjectName);
                var remData = RemoteDataProvider.Get(downloadConfig.DownloadRemoteQuery) as System.Collections.IList;
                var locData = LocalDataProvider.Get(downloadConfig.DownloadLocalQuery) as System.Collections.IList;

                // If either Get result is not an IList, the type is skipped and its share is never
                // added, so progress ends below 100.
                if (remData != null && locData != null) {
                    var newData = new List<dynamic>();
                    progress += currentLayer * 0.3;
                    Notify((int?) progress, downloadConfig.ObjectName);
                    // With a share of 25 and 50 remote records, each record adds 7.5 / 50 = 0.15.
                    var currentDataLayer = currentLayer * 0.3 / remData.Count;

                    foreach (var remRecord in remData) {
                        progress += currentDataLayer;
                        Notify((int?) progress, downloadConfig.ObjectName);
                        var conv = downloadConfig.ConvertAction.DynamicInvoke(remRecord);

                        // A trackable record starts as Added and is changed to Modified only if a
                        // local match is found below.
                        if (conv is ITrackable) {
                            (conv as ITrackable).TrackingState = TrackingState.Added;
                        }

                        // Local records are scanned linearly for every remote record, and the scan
                        // stops at the first match.
                        foreach (var locRecord in locData) {
                            // A comparer result that is not a bool counts as no match.
                            var comparison = downloadConfig.Comparer.DynamicInvoke(locRecord, conv) as bool?;

                            if (comparison.HasValue && comparison.Value) {
                                // The converted record is passed first and the matched local
                                // record second.
                                downloadConfig.ChangePkAction.DynamicInvoke(conv, locRecord);

                                if (conv is ITrackable) {
                                    (conv as ITrackable).TrackingState = TrackingState.Modified;
                                }
                                break;
                            }
                        }

                        newData.Add(conv);
                    }

                    //Разбиение на Chunk-и по 20
                    var splittedNewData = new List<List<dynamic>>();
                    // For 45 records, i takes the values 0, 20 and 40, giving chunks of 20, 20 and
                    // 5.
                    for (int i = 0; i < newData.Count; i += 20) {
                        var counter = newData.Count - i;
                        if (counter > 20) {
                            splittedNewData.Add(newData.GetRange(i, 20));
                        } else {
                            splittedNewData.Add(newData.GetRange(i, counter));
                        }
                    }

                    // Each chunk adds an equal part of the 40% save share.
                    currentDataLayer = currentLayer * 0.4 / splittedNewData.Count;
                    int exceptionCount = 0;

                    foreach (var chunk in splittedNewData) {
                        try {
                            LocalDataProvider.Save(chunk);
                        } catch (Exception) {
                            // A failed save counts its whole chunk as unsaved and drops the
                            // exception, so later chunks are still attempted.
                            exceptionCount += chunk.Count;
                        } finally {
                            progress += currentDataLayer;
                            Notify((int?) progress, downloadConfig.ObjectName);
                        }
                    }

                    // The exception is thrown only after every chunk has been tried. It skips the
                    // remaining types.
                    if (exceptionCount > 0) {
                        throw new TorsalinException(string.Format("Для типа {0} было сохранено {1} из {2}", downloadConfig.ObjectName, newData.Count - exceptionCount, newData.Count));
                    }
                }
            }

            // The final Notify(null, null) is sent after a one-second pause and only when no type
            // threw.
            System.Threading.Thread.Sleep(1000);
            Notify(null, null);
        }

        private void InitializeProviders() {
            // The local provider is initialized before the remote one.
            Notify(null, "Инициализация...");
            LocalDataProvider.Initialize();
            RemoteDataProvider.Initialize();
        }

        private void Notify(int? progress, string entityFriendlyName) {
            if (notifyAction != null) {
                notifyAction(progress, entityFriendlyName);
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing) {
            // The disposed flag makes a second Dispose call do nothing.
            if (!this.disposed) {
                if (disposing) {
                    if (LocalDataProvider != null) {
                        LocalDataProvider.Dispose();
                    }
                    if (RemoteDataProvider != null) {
                        RemoteDataProvider.Dispose();
                    }
                }
                this.disposed = true;
            }
        }
    }
}
