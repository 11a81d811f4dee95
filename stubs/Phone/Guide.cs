// Stand-in for XNA's GamerServices on the phone (not the product): the asynchronous message box.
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
        private static volatile Box _pending;

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return _pending = new Box { Title = title, Text = text, Buttons = buttons.ToList(), Callback = callback, AsyncState = state };
        }

        /// <summary>Waits for the answer: the button's index, or null for Back.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return ((Box)result).Button;
        }

        /// <summary>Stand-in only: the open message box's title, text and buttons (null when none is open).</summary>
        public static string PendingTitle => _pending?.Title;
        public static string PendingText => _pending?.Text;
        public static IList<string> PendingButtons => _pending?.Buttons;

        /// <summary>Stand-in only: the person presses the button of that index (null: Back).</summary>
        public static void Answer(int? button)
        {
            var box = _pending;
            _pending = null;
            box.Button = button;
            box.IsCompleted = true;
            box.Done.Set();
            // The callback runs on the thread pool, as XNA's does; the answer returns once it has run.
            if (box.Callback != null)
                System.Threading.Tasks.Task.Run(() => box.Callback(box)).Wait();
        }

        internal static void Reset() => _pending = null;

        private sealed class Box : IAsyncResult
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public string Title;
            public string Text;
            public List<string> Buttons;
            public AsyncCallback Callback;
            public int? Button;

            public object AsyncState { get; set; }
            public bool IsCompleted { get; set; }
            public WaitHandle AsyncWaitHandle => Done;
            public bool CompletedSynchronously => false;
        }
    }
}
