// Stand-in for the phone (not the product): Microsoft.Phone.Tasks. Each launcher and chooser that is
// shown is recorded for the host; the photo chooser completes when the host gives the person's answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Phone.Tasks;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public enum MarketplaceContentType
    {
        Applications,
        Music
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs()
        {
        }

        public TaskEventArgs(TaskResult taskResult)
        {
            TaskResult = taskResult;
        }

        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult()
        {
        }

        public PhotoResult(TaskResult taskResult) : base(taskResult)
        {
        }

        public Stream ChosenPhoto { get; internal set; }
        public string OriginalFileName { get; internal set; }
    }

    public sealed class MarketplaceDetailTask
    {
        public void Show()
        {
            StandIn.Launchers.Record(this);
        }
    }

    public sealed class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            StandIn.Launchers.Record(this);
        }
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show()
        {
            StandIn.Launchers.Record(this);
        }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            StandIn.Launchers.Record(this);
        }
    }

    public sealed class ShareLinkTask
    {
        public string Title { get; set; }
        public Uri LinkUri { get; set; }
        public string Message { get; set; }

        public void Show()
        {
            StandIn.Launchers.Record(this);
        }
    }

    public sealed class PhotoChooserTask
    {
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
        public bool ShowCamera { get; set; }

        public event EventHandler<PhotoResult> Completed;

        /// <summary>Opens the chooser: it waits for the person's answer (StandIn.Launchers.ChoosePhoto).</summary>
        public void Show()
        {
            StandIn.Launchers.Record(this);
            StandIn.Launchers.PendingChooser = this;
        }

        internal void Complete(PhotoResult result)
        {
            if (Completed != null)
                Completed(this, result);
        }
    }
}

namespace StandIn
{
    /// <summary>Stand-in only: the launchers and choosers the app showed, and the person's answers to them.</summary>
    public static class Launchers
    {
        private static readonly List<object> _shown = new List<object>();

        /// <summary>Stand-in only: every launcher and chooser shown, in order.</summary>
        public static List<object> Shown
        {
            get { return _shown; }
        }

        internal static PhotoChooserTask PendingChooser { get; set; }

        internal static void Record(object task)
        {
            lock (_shown)
                _shown.Add(task);
        }

        /// <summary>
        /// Stand-in only: the person picks a photo (null: presses Back). The open chooser's Completed is
        /// raised on the UI thread with OK and the photo, or with Cancel.
        /// </summary>
        public static void ChoosePhoto(Stream photo)
        {
            var chooser = PendingChooser;
            if (chooser == null)
                throw new InvalidOperationException("No photo chooser is open.");
            PendingChooser = null;
            PhotoResult result;
            if (photo == null)
                result = new PhotoResult(TaskResult.Cancel);
            else
            {
                var file = photo as FileStream;
                result = new PhotoResult(TaskResult.OK)
                {
                    ChosenPhoto = photo,
                    OriginalFileName = file != null ? file.Name : null
                };
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => chooser.Complete(result));
        }

        /// <summary>Forgets what was shown and any open chooser.</summary>
        internal static void Reset()
        {
            lock (_shown)
                _shown.Clear();
            PendingChooser = null;
        }
    }
}
