// Stand-in for the phone (not the product): Microsoft.Phone.Scheduler. Scheduled alarms and tasks are
// kept in a file of the isolated store, so that every process of the app sees the same ones; the host
// runs a background agent by calling its Invoke. Nothing rings and nothing is run on a schedule.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using StandIn;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        internal ScheduledAction(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            Name = name;
            ExpirationTime = DateTime.MaxValue;
        }

        public string Name { get; private set; }
        public DateTime BeginTime { get; set; }
        public DateTime ExpirationTime { get; set; }

        /// <summary>True while the action is added to the service and has not run out.</summary>
        public bool IsScheduled { get; internal set; }

        internal virtual bool RunsOutBy(DateTime now)
        {
            return ExpirationTime <= now;
        }
    }

    public abstract class ScheduledNotification : ScheduledAction
    {
        internal ScheduledNotification(string name) : base(name)
        {
        }

        public string Content { get; set; }
        public string Title { get; set; }

        /// <summary>A notification that does not repeat is over once it has gone off.</summary>
        internal override bool RunsOutBy(DateTime now)
        {
            return BeginTime <= now || base.RunsOutBy(now);
        }
    }

    public sealed class Alarm : ScheduledNotification
    {
        public Alarm(string name) : base(name)
        {
        }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        internal ScheduledTask(string name) : base(name)
        {
        }

        public string Description { get; set; }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name)
        {
        }
    }

    public static class ScheduledActionService
    {
        private const string FileName = "__StandIn.ScheduledActions.xml";

        /// <summary>The action added under the name, read anew from the store, or null.</summary>
        public static ScheduledAction Find(string name)
        {
            var document = StoreFiles.Read(FileName);
            if (document == null)
                return null;
            var element = document.Root.Elements("Action").FirstOrDefault(e => (string)e.Attribute("name") == name);
            return element == null ? null : Read(element);
        }

        public static void Add(ScheduledAction action)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            if (action is ScheduledNotification && action.BeginTime <= DateTime.Now)
                throw new InvalidOperationException("BeginTime must be in the future.");
            StoreFiles.Change(FileName, "Actions", root =>
            {
                if (root.Elements("Action").Any(e => (string)e.Attribute("name") == action.Name))
                    throw new InvalidOperationException("A scheduled action named '" + action.Name + "' exists already.");
                root.Add(Write(action));
            });
            action.IsScheduled = true;
        }

        public static void Remove(string name)
        {
            StoreFiles.Change(FileName, "Actions", root =>
            {
                var element = root.Elements("Action").FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (element == null)
                    throw new InvalidOperationException("No scheduled action is named '" + name + "'.");
                element.Remove();
            });
        }

        private static XElement Write(ScheduledAction action)
        {
            var element = new XElement("Action",
                new XAttribute("kind", action.GetType().Name),
                new XAttribute("name", action.Name),
                new XElement("BeginTime", action.BeginTime.ToString("o", CultureInfo.InvariantCulture)),
                new XElement("ExpirationTime", action.ExpirationTime.ToString("o", CultureInfo.InvariantCulture)));
            var notification = action as ScheduledNotification;
            if (notification != null)
            {
                element.Add(new XElement("Content", notification.Content), new XElement("Title", notification.Title));
                SetNull(element, "Content", notification.Content);
                SetNull(element, "Title", notification.Title);
            }
            var task = action as ScheduledTask;
            if (task != null)
            {
                element.Add(new XElement("Description", task.Description));
                SetNull(element, "Description", task.Description);
            }
            return element;
        }

        private static void SetNull(XElement action, string name, string value)
        {
            if (value == null)
                action.Element(name).SetAttributeValue("null", true);
        }

        private static string GetText(XElement action, string name)
        {
            var element = action.Element(name);
            return element == null || element.Attribute("null") != null ? null : element.Value;
        }

        private static ScheduledAction Read(XElement element)
        {
            var name = (string)element.Attribute("name");
            ScheduledAction action;
            switch ((string)element.Attribute("kind"))
            {
                case "Alarm":
                    action = new Alarm(name) { Content = GetText(element, "Content"), Title = GetText(element, "Title") };
                    break;
                case "PeriodicTask":
                    action = new PeriodicTask(name) { Description = GetText(element, "Description") };
                    break;
                default:
                    throw new InvalidOperationException("Unknown kind of scheduled action: " + (string)element.Attribute("kind"));
            }
            action.BeginTime = DateTime.Parse(element.Element("BeginTime").Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            action.ExpirationTime = DateTime.Parse(element.Element("ExpirationTime").Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            action.IsScheduled = !action.RunsOutBy(DateTime.Now);
            return action;
        }
    }

    public abstract class BackgroundAgent
    {
        /// <summary>Stand-in only: true once the agent has called NotifyComplete.</summary>
        public bool IsCompleted { get; private set; }

        protected void NotifyComplete()
        {
            IsCompleted = true;
        }

        internal void Restart()
        {
            IsCompleted = false;
        }
    }

    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected abstract void OnInvoke(ScheduledTask task);

        /// <summary>Stand-in only: the phone runs the agent for the task; OnInvoke runs on the calling thread.</summary>
        public void Invoke(ScheduledTask task)
        {
            Restart();
            OnInvoke(task);
        }
    }
}
