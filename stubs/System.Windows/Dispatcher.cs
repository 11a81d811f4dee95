// Stand-in for the phone's Silverlight runtime (not the product): one dedicated UI thread that runs
// what is queued to it, in order.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherOperation
    {
    }

    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly object _idle = new object();
        private readonly Thread _thread;
        private int _pending;

        internal Dispatcher()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            _thread.Start();
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == _thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (_idle)
                _pending++;
            _queue.Add(a);
            return new DispatcherOperation();
        }

        /// <summary>
        /// Stand-in only, for the host and tests: runs the action on the UI thread and waits until
        /// it and all that it queued have run. An exception of the action itself is rethrown here.
        /// </summary>
        public void Run(Action action)
        {
            if (CheckAccess())
            {
                action();
                return;
            }
            Exception error = null;
            BeginInvoke(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            WaitIdle();
            if (error != null)
                throw new InvalidOperationException("The action failed on the UI thread.", error);
        }

        /// <summary>Stand-in only: waits until nothing is queued to the UI thread.</summary>
        public void WaitIdle()
        {
            lock (_idle)
                while (_pending > 0)
                    Monitor.Wait(_idle);
        }

        private void Loop()
        {
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Application.RaiseUnhandledException(ex);
                }
                lock (_idle)
                {
                    _pending--;
                    Monitor.PulseAll(_idle);
                }
            }
        }
    }

    public class DispatcherTimer
    {
        private Timer _timer;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get { return _timer != null; } }
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var dispatcher = Deployment.Current.Dispatcher;
            _timer = new Timer(state => dispatcher.BeginInvoke(() =>
            {
                if (IsEnabled && Tick != null)
                    Tick(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            if (_timer != null)
                _timer.Dispose();
            _timer = null;
        }
    }
}

namespace System.Windows
{
    public class Deployment
    {
        private static readonly Deployment _current = new Deployment();
        private readonly Threading.Dispatcher _dispatcher = new Threading.Dispatcher();

        public static Deployment Current
        {
            get { return _current; }
        }

        public Threading.Dispatcher Dispatcher
        {
            get { return _dispatcher; }
        }
    }
}
