// Stand-in for XNA's GamerServices on the phone (not the product): the asynchronous message box. It
// stays open until the host gives the person's answer; the callback then runs on a thread-pool thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        private static readonly object _gate = new object();
        private static MessageBoxCall _pending;

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (buttons == null)
                throw new ArgumentNullException("buttons");
            lock (_gate)
            {
                if (_pending != null)
                    throw new InvalidOperationException("A message box is shown already.");
                _pending = new MessageBoxCall(title, text, buttons.ToList(), callback, state);
                return _pending;
            }
        }

        /// <summary>Waits until the person answered; the button's index, or null for Back.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            var box = result as MessageBoxCall;
            if (box == null)
                throw new ArgumentException("The result is not one of BeginShowMessageBox.", "result");
            box.AsyncWaitHandle.WaitOne();
            return box.Button;
        }

        /// <summary>Stand-in only: the open message box's title, or null.</summary>
        public static string PendingTitle
        {
            get { lock (_gate) return _pending == null ? null : _pending.Title; }
        }

        /// <summary>Stand-in only: the open message box's text, or null.</summary>
        public static string PendingText
        {
            get { lock (_gate) return _pending == null ? null : _pending.Text; }
        }

        /// <summary>Stand-in only: the open message box's button texts, or null.</summary>
        public static IList<string> PendingButtons
        {
            get { lock (_gate) return _pending == null ? null : _pending.Buttons.AsReadOnly(); }
        }

        /// <summary>
        /// Stand-in only: the person presses the button of that index (null: Back). The box closes and its
        /// callback runs on a thread-pool thread.
        /// </summary>
        public static void Answer(int? button)
        {
            MessageBoxCall box;
            lock (_gate)
            {
                box = _pending;
                if (box == null)
                    throw new InvalidOperationException("No message box is shown.");
                if (button.HasValue && (button.Value < 0 || button.Value >= box.Buttons.Count))
                    throw new ArgumentOutOfRangeException("button");
                _pending = null;
            }
            box.Complete(button);
            if (box.Callback != null)
                ThreadPool.QueueUserWorkItem(unused => box.Callback(box));
        }

        /// <summary>Closes any open message box unanswered, without its callback.</summary>
        internal static void Reset()
        {
            lock (_gate)
                _pending = null;
        }

        private sealed class MessageBoxCall : IAsyncResult
        {
            private readonly ManualResetEvent _done = new ManualResetEvent(false);

            public MessageBoxCall(string title, string text, List<string> buttons, AsyncCallback callback, object state)
            {
                Title = title;
                Text = text;
                Buttons = buttons;
                Callback = callback;
                AsyncState = state;
            }

            public string Title { get; private set; }
            public string Text { get; private set; }
            public List<string> Buttons { get; private set; }
            public AsyncCallback Callback { get; private set; }
            public int? Button { get; private set; }
            public object AsyncState { get; private set; }
            public bool IsCompleted { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return _done; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public void Complete(int? button)
            {
                Button = button;
                IsCompleted = true;
                _done.Set();
            }
        }
    }
}
