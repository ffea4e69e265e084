// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): AsyncResult and TypedAsyncResult<T>, the IAsyncResult helpers of the Begin/End pairs.
namespace Microsoft.IdentityModel.Threading
{
    using System;
    using System.Threading;

    public abstract class AsyncResult : IAsyncResult, IDisposable
    {
        private readonly AsyncCallback callback;
        private readonly object state;
        private readonly object thisLock = new object();
        private ManualResetEvent waitHandle;
        private bool completed;
        private bool completedSynchronously;
        private bool endCalled;
        private Exception exception;

        protected AsyncResult()
            : this(null, null)
        {
        }

        protected AsyncResult(object state)
            : this(null, state)
        {
        }

        protected AsyncResult(AsyncCallback callback, object state)
        {
            this.callback = callback;
            this.state = state;
        }

        public object AsyncState { get { return this.state; } }

        public virtual WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this.thisLock)
                {
                    if (this.waitHandle == null) this.waitHandle = new ManualResetEvent(this.completed);
                    return this.waitHandle;
                }
            }
        }

        public bool CompletedSynchronously { get { return this.completedSynchronously; } }

        public bool IsCompleted { get { return this.completed; } }

        public Exception Exception { get { return this.exception; } }

        protected void Complete(bool completedSynchronously)
        {
            this.Complete(completedSynchronously, null);
        }

        /// <summary>Marks the operation done (with an error when given), wakes waiters and runs the callback once.</summary>
        protected void Complete(bool completedSynchronously, Exception exception)
        {
            lock (this.thisLock)
            {
                if (this.completed) throw new InvalidOperationException("The asynchronous operation has already completed.");
                this.completedSynchronously = completedSynchronously;
                this.exception = exception;
                this.completed = true;
                if (this.waitHandle != null) this.waitHandle.Set();
            }
            if (this.callback != null) this.callback(this);
        }

        /// <summary>Waits for the operation and rethrows its error.</summary>
        public static void End(IAsyncResult result)
        {
            if (result == null) throw new ArgumentNullException("result");
            var asyncResult = result as AsyncResult;
            if (asyncResult == null) throw new ArgumentException("The result was not produced by this operation.", "result");
            lock (asyncResult.thisLock)
            {
                if (asyncResult.endCalled) throw new InvalidOperationException("End was already called for this operation.");
                asyncResult.endCalled = true;
            }
            if (!asyncResult.completed) asyncResult.AsyncWaitHandle.WaitOne();
            if (asyncResult.exception != null) throw asyncResult.exception;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isExplicitDispose)
        {
            if (isExplicitDispose && this.waitHandle != null)
            {
                this.waitHandle.Close();
                this.waitHandle = null;
            }
        }
    }

    public class TypedAsyncResult<T> : AsyncResult
    {
        private T result;

        public TypedAsyncResult(object state)
            : base(state)
        {
        }

        public TypedAsyncResult(AsyncCallback callback, object state)
            : base(callback, state)
        {
        }

        public T Result { get { return this.result; } }

        public void Complete(T result, bool completedSynchronously)
        {
            this.result = result;
            this.Complete(completedSynchronously);
        }

        public void Complete(T result, bool completedSynchronously, Exception exception)
        {
            this.result = result;
            this.Complete(completedSynchronously, exception);
        }

        public static new T End(IAsyncResult result)
        {
            var typed = result as TypedAsyncResult<T>;
            if (typed == null) throw new ArgumentException("The result was not produced by this operation.", "result");
            AsyncResult.End(typed);
            return typed.result;
        }
    }
}
