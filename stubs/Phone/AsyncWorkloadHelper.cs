// Stand-in for the AsyncWorkloadHelper library (not the product), written from the app's calls.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AsyncWorkloadHelper
{
    public class WorkloadInfo<TItem, TResult>
    {
        private readonly AsyncWorkManager<TItem, TResult> _manager;

        internal WorkloadInfo(AsyncWorkManager<TItem, TResult> manager, TItem item)
        {
            _manager = manager;
            Item = item;
        }

        public TItem Item { get; }

        public void NotifySuccess(TResult result) => _manager.Reported(null);

        public void NotifyFailure(Exception ex) => _manager.Reported(ex);
    }

    public class AsyncWorkManager<TItem, TResult>
    {
        private readonly object _gate = new object();
        private int _open;
        private Exception _error;

        public void AddWorkItem(Action<TItem, WorkloadInfo<TItem, TResult>> work, TItem item)
        {
            lock (_gate)
                _open++;
            ThreadPool.QueueUserWorkItem(_ => work(item, new WorkloadInfo<TItem, TResult>(this, item)));
        }

        /// <summary>Blocks until every item has reported, then rethrows a failure reported.</summary>
        public void WaitAll()
        {
            lock (_gate)
            {
                while (_open > 0)
                    Monitor.Wait(_gate);
            }
            if (_error != null)
                ExceptionDispatchInfo.Capture(_error).Throw();
        }

        internal void Reported(Exception error)
        {
            lock (_gate)
            {
                _error ??= error;
                _open--;
                Monitor.PulseAll(_gate);
            }
        }
    }
}
