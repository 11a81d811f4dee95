// Stand-in for the AsyncWorkloadHelper library (not the product): a small replacement written from the
// app's calls. Each work item runs on the thread pool and reports through its WorkloadInfo; WaitAll
// blocks until every item has reported.
using System;
using System.Collections.Generic;
using System.Threading;

namespace AsyncWorkloadHelper
{
    public class WorkloadInfo<TItem, TResult>
    {
        private readonly AsyncWorkManager<TItem, TResult> _manager;
        private int _reported;

        internal WorkloadInfo(AsyncWorkManager<TItem, TResult> manager, TItem item)
        {
            _manager = manager;
            Item = item;
        }

        public TItem Item { get; private set; }

        internal TResult Result { get; private set; }
        internal Exception Error { get; private set; }

        public void NotifySuccess(TResult result)
        {
            if (Interlocked.Exchange(ref _reported, 1) != 0)
                return;
            Result = result;
            _manager.Reported();
        }

        public void NotifyFailure(Exception ex)
        {
            if (Interlocked.Exchange(ref _reported, 1) != 0)
                return;
            Error = ex ?? new Exception("The work item failed.");
            _manager.Reported();
        }
    }

    public class AsyncWorkManager<TItem, TResult>
    {
        private readonly object _gate = new object();
        private readonly List<WorkloadInfo<TItem, TResult>> _items = new List<WorkloadInfo<TItem, TResult>>();
        private int _open;

        /// <summary>Runs the work for the item on the thread pool; a work that throws reports that failure.</summary>
        public void AddWorkItem(Action<TItem, WorkloadInfo<TItem, TResult>> work, TItem item)
        {
            if (work == null)
                throw new ArgumentNullException("work");
            var info = new WorkloadInfo<TItem, TResult>(this, item);
            lock (_gate)
            {
                _items.Add(info);
                _open++;
            }
            ThreadPool.QueueUserWorkItem(unused =>
            {
                try
                {
                    work(item, info);
                }
                catch (Exception ex)
                {
                    info.NotifyFailure(ex);
                }
            });
        }

        /// <summary>Blocks until every item has reported; the failures reported are thrown together.</summary>
        public void WaitAll()
        {
            var errors = new List<Exception>();
            lock (_gate)
            {
                while (_open > 0)
                    Monitor.Wait(_gate);
                foreach (var info in _items)
                    if (info.Error != null)
                        errors.Add(info.Error);
            }
            if (errors.Count > 0)
                throw new AggregateException("A work item failed.", errors);
        }

        internal void Reported()
        {
            lock (_gate)
            {
                _open--;
                Monitor.PulseAll(_gate);
            }
        }
    }
}
