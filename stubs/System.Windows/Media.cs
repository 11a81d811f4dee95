// Stand-in for the phone's Silverlight runtime (not the product): brushes, projections, storyboards
// and visual states are kept as values; rendering and animation are not rebuilt.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Media
{
    public class Brush { }

    public class ImageSource { }
    public class Transform { }
    public class Projection { }

    public class PlaneProjection : Projection
    {
        public double RotationX { get; set; }
        public double LocalOffsetZ { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? 0 : element.LogicalChildren.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).LogicalChildren.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline
    {
        public string Name { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        private readonly List<Timeline> _children = new List<Timeline>();

        public List<Timeline> Children { get { return _children; } }

        /// <summary>True from Begin to Stop; the animation itself is not played.</summary>
        public bool IsRunning { get; private set; }

        public void Begin() { IsRunning = true; }
        public void Stop() { IsRunning = false; }
    }
}

namespace System.Windows
{
    [ContentProperty("Storyboard")]
    public class VisualState
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public class VisualStateGroup
    {
        private readonly List<VisualState> _states = new List<VisualState>();

        public string Name { get; set; }
        public List<VisualState> States { get { return _states; } }
        public VisualState CurrentState { get; internal set; }
    }

    public static class VisualStateManager
    {
        private static readonly DependencyProperty VisualStateGroupsProperty =
            DependencyProperty.RegisterAttached("VisualStateGroups", typeof(List<VisualStateGroup>), typeof(VisualStateManager), null);

        public static List<VisualStateGroup> GetVisualStateGroups(DependencyObject obj)
        {
            var groups = (List<VisualStateGroup>)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null)
                obj.SetValue(VisualStateGroupsProperty, groups = new List<VisualStateGroup>());
            return groups;
        }

        /// <summary>Moves the control's root to the named state and begins its storyboard.</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            var root = Media.VisualTreeHelper.GetChildrenCount(control) > 0 ? Media.VisualTreeHelper.GetChild(control, 0) : null;
            if (root == null)
                return false;
            foreach (var group in GetVisualStateGroups(root))
            {
                var state = group.States.FirstOrDefault(s => s.Name == stateName);
                if (state == null)
                    continue;
                if (group.CurrentState != null && group.CurrentState.Storyboard != null)
                    group.CurrentState.Storyboard.Stop();
                group.CurrentState = state;
                if (state.Storyboard != null)
                    state.Storyboard.Begin();
                return true;
            }
            return false;
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        private static readonly Queue<MessageBoxResult> _answers = new Queue<MessageBoxResult>();
        private static readonly List<string> _shown = new List<string>();

        /// <summary>Stand-in only: each text shown, "caption: text", for the host to read.</summary>
        public static List<string> Shown { get { return _shown; } }

        /// <summary>Stand-in only: the button the person will press at the next message box.</summary>
        public static void WillAnswer(MessageBoxResult result)
        {
            lock (_answers)
                _answers.Enqueue(result);
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        /// <summary>Without an answer given, the person presses OK on an OK box and Back (Cancel) on the other.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            lock (_answers)
            {
                _shown.Add(caption + ": " + messageBoxText);
                if (_answers.Count > 0)
                    return _answers.Dequeue();
            }
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        internal static void Reset()
        {
            lock (_answers)
            {
                _answers.Clear();
                _shown.Clear();
            }
        }
    }
}
