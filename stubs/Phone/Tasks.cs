// Stand-in for the phone (not the product): Microsoft.Phone.Tasks, recording what is shown for the host.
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
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public Stream ChosenPhoto { get; internal set; }
    }

    public sealed class MarketplaceDetailTask
    {
        public void Show() => StandIn.Launchers.Shown.Add(this);
    }

    public sealed class MarketplaceSearchTask
    {
        public string SearchTerms { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show() => StandIn.Launchers.Shown.Add(this);
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show() => StandIn.Launchers.Shown.Add(this);
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show() => StandIn.Launchers.Shown.Add(this);
    }

    public sealed class ShareLinkTask
    {
        public string Title { get; set; }
        public Uri LinkUri { get; set; }

        public void Show() => StandIn.Launchers.Shown.Add(this);
    }

    public sealed class PhotoChooserTask
    {
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }
        public bool ShowCamera { get; set; }

        public event EventHandler<PhotoResult> Completed;

        /// <summary>Opens the chooser until the person answers (StandIn.Launchers.ChoosePhoto).</summary>
        public void Show()
        {
            StandIn.Launchers.Shown.Add(this);
            StandIn.Launchers.Chooser = this;
        }

        internal void Complete(PhotoResult result) => Completed?.Invoke(this, result);
    }
}

namespace StandIn
{
    /// <summary>Stand-in only: the launchers and choosers the app showed, and the person's answers.</summary>
    public static class Launchers
    {
        internal static PhotoChooserTask Chooser;

        /// <summary>Every launcher and chooser shown, in order.</summary>
        public static List<object> Shown { get; } = new List<object>();

        /// <summary>The person picks the photo (null: presses Back); the open chooser completes on the UI thread.</summary>
        public static void ChoosePhoto(Stream photo)
        {
            var chooser = Chooser;
            Chooser = null;
            var result = new PhotoResult { TaskResult = photo == null ? TaskResult.Cancel : TaskResult.OK, ChosenPhoto = photo };
            Deployment.Current.Dispatcher.BeginInvoke(() => chooser.Complete(result));
        }

        internal static void Reset()
        {
            Shown.Clear();
            Chooser = null;
        }
    }
}
