/*
 * Wraps another IArtifactStorage and forwards every Begin/End call to it, adding argument checks
 * and a default expiry for entries that have none. It can also run the inner store's Expire on a
 * thread-pool timer, and a flag makes sure ticks that overlap never run Expire twice at the same
 * time. The static Current instance is built lazily from the token issuer configuration and is
 * given a zero interval, so its timer never fires and expiry only runs when something calls
 * Expire. Dispose stops the timer and disposes the inner store if it is disposable.
 */
namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Threading;
    using Solmeren.IdentityModel.Configuration;
    using Diagnostic;
    using static Diagnostic.DiagnosticTools;

    internal class ArtifactStorage : IArtifactStorage, IDisposable
    {
        /// <summary>
        /// Lifetime given to an entry whose Expire is still DateTime.MinValue when it is added.
        /// </summary>
        public static TimeSpan
        DefaultLifeTime         = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Guards the lazy creation of the shared instance in Current.
        /// </summary>
        static object
        locker            = new object();
        static ArtifactStorage
        instance;
        IArtifactStorage
        artifactStorage;
        Timer
        expireTimer;
        /// <summary>
        /// Set to 1 while an Expire pass runs and back to 0 when it ends, through Interlocked
        /// calls.
        /// </summary>
        int
        expireOperationInProgress;

        public ArtifactStorage(IArtifactStorage artifactStorage, TimeSpan scavengeInterval)
        {
            Contract.Requires<ArgumentNullException>(artifactStorage != null, "artifactStorage");
            ScavengeInterval = scavengeInterval;
            this.artifactStorage     = artifactStorage;
            // The timer is created disabled and is only started when a positive interval is given.
            expireTimer = new Timer(OnExpireTimerEvent, null, Timeout.Infinite, Timeout.Infinite);
            if (scavengeInterval > TimeSpan.Zero)
            {
                // Timer.Change accepts periods up to 4294967294 ms, about 49.7 days, so longer
                // intervals are capped. For example, 60 days is 5,184,000,000 ms and becomes
                // 4294967294.
                long interval = (long)Math.Min(scavengeInterval.TotalMilliseconds, 4294967294d);
                expireTimer.Change(interval, interval);
            }
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a second thread that waited on the lock from building another
        /// instance.
        /// </summary>
        public static ArtifactStorage Current
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ArtifactStorage(TokenIssuerSection.Current.Caches.ArtifactStorage, TimeSpan.Zero);
                        }
                    }
                }
                return instance;
            }
        }

        public TimeSpan ScavengeInterval
        {
            get;
            private set;
        }

        /// <summary>
        /// Synchronous form that starts the add and waits for it at once, returning the id that the
        /// inner store reports.
        /// </summary>
        public byte[] Add( ArtifactStorageData data)
        {
            Contract.Requires<ArgumentNullException>(data != null, null);

            var     toReturn           = EndAdd(BeginAdd(data, null, null));
            byte[]   returnValue           = toReturn;
            return returnValue;
        }

        public ArtifactStorageData Get(byte[] artifactId)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, null);
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, null);

            var     toReturn           = EndGet(BeginGet(artifactId, null, null));
            ArtifactStorageData returnValue           = toReturn;
            return returnValue;
        }

        public IAsyncResult BeginAdd( ArtifactStorageData data, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(data != null, "data");

            // MinValue means no expiry was set, which is what ArtifactStorageData's two-argument
            // constructor leaves. Such an entry is given UtcNow plus DefaultLifeTime, so one added
            // at 12:00 UTC expires at 12:05. The caller's object is changed in place.
            if (DateTime.Compare(data.Expire, DateTime.MinValue) == 0)
            {
                data.Expire = DateTime.UtcNow + DefaultLifeTime;
            }
            var     toReturn = artifactStorage.BeginAdd(data, callback, state);
            IAsyncResult returnValue           = toReturn;
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnValue;
        }

        public byte[] EndAdd(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");

            var     toReturn           = artifactStorage.EndAdd(result);
            byte[]   returnValue           = toReturn;
            Contract.Ensures(Contract.Result<byte[]>() != null);
            Contract.Ensures(Contract.Result<byte[]>().Length > 0);
            return returnValue;
        }

        public IAsyncResult BeginRemove(byte[] artifactId, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, "artifactId");
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, "artifactId");

            var     toReturn = artifactStorage.BeginRemove(artifactId, callback, state);
            IAsyncResult returnValue           = toReturn;
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnValue;
        }

        public void EndRemove(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");
            artifactStorage.EndRemove(result);
        }

        public IAsyncResult BeginGet(byte[] artifactId, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, "artifactId");
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, "artifactId");

            var     toReturn = artifactStorage.BeginGet(artifactId, callback, state);
            IAsyncResult returnValue           = toReturn;
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnValue;
        }

        public ArtifactStorageData EndGet(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");

            var     toReturn           = artifactStorage.EndGet(result);
            ArtifactStorageData returnValue           = toReturn;
            return returnValue;
        }

        /// <summary>
        /// If another pass is already running, CompareExchange returns 1 and this call returns
        /// without doing anything. The finally block clears the flag even when the inner Expire
        /// throws, so later passes are not blocked.
        /// </summary>
        public void Expire()
        {
            if (Interlocked.CompareExchange(ref expireOperationInProgress, 1, 0) == 0)
            {
                try
                {
                    artifactStorage.Expire();
                }
                finally
                {
                    Interlocked.Exchange(ref expireOperationInProgress, 0);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the timer first so no more expiry callbacks start, then disposes the inner
        /// store if it implements IDisposable and drops the reference to it.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                expireTimer.Dispose();
                if (artifactStorage != null)
                {
                    IDisposable     disposeableStorage = artifactStorage as IDisposable;

                    if (disposeableStorage != null)
                    {
                        disposeableStorage.Dispose();
                    }
                    artifactStorage = null;
                }
            }
        }

        /// <summary>
        /// Timer callback. Exceptions that ExceptionUtility.IsFatal reports as fatal are rethrown.
        /// Any other exception is logged as critical instead of escaping on the thread-pool thread.
        /// </summary>
        void OnExpireTimerEvent(object state)
        {
            try
            {
                Expire();
            }
            catch (Exception exception)
            {
                if (ExceptionUtility.IsFatal(exception))
                {
                    throw;
                }
                LogUtil.Write("Expiration error", null, -1, -1, System.Diagnostics.TraceEventType.Critical, exception);
            }
        }
    }
}
