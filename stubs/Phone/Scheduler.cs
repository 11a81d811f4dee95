// Stand-in for the phone (not the product): Microsoft.Phone.Scheduler, kept in the isolated store so
// every process sees the same actions. Nothing runs on a schedule: the host calls Invoke.
using System;
using System.Linq;
using System.Xml.Linq;
using StandIn;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        internal ScheduledAction(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public DateTime BeginTime { get; set; }
    }

    public abstract class ScheduledNotification : ScheduledAction
    {
        internal ScheduledNotification(string name) : base(name)
        {
        }

        public string Content { get; set; }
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
            var e = Find(StoreFiles.Read(FileName), name);
            if (e == null)
                return null;
            ScheduledAction action = (string)e.Attribute("Kind") == nameof(Alarm)
                ? new Alarm(name) { Content = (string)e.Attribute("Content") }
                : new PeriodicTask(name) { Description = (string)e.Attribute("Description") };
            action.BeginTime = (DateTime)e.Attribute("BeginTime");
            return action;
        }

        public static void Add(ScheduledAction action)
        {
            // Unlike the phone, which refuses to add a PeriodicTask whose Description is null or
            // empty, this stub stores the task with any Description.
            if (action is ScheduledNotification && action.BeginTime <= DateTime.Now)
                throw new InvalidOperationException("BeginTime must be in the future.");
            StoreFiles.Change(FileName, root =>
            {
                if (Find(root, action.Name) != null)
                    throw new InvalidOperationException("A scheduled action named '" + action.Name + "' exists already.");
                var e = new XElement("Action", new XAttribute("Name", action.Name), new XAttribute("Kind", action.GetType().Name),
                    new XAttribute("BeginTime", action.BeginTime));
                e.SetAttributeValue("Content", (action as ScheduledNotification)?.Content);
                e.SetAttributeValue("Description", (action as ScheduledTask)?.Description);
                root.Add(e);
            });
        }

        public static void Remove(string name)
        {
            StoreFiles.Change(FileName, root =>
            {
                var e = Find(root, name);
                if (e == null)
                    throw new InvalidOperationException("No scheduled action is named '" + name + "'.");
                e.Remove();
            });
        }

        private static XElement Find(XElement root, string name) => root.Elements().FirstOrDefault(e => (string)e.Attribute("Name") == name);
    }

    public abstract class BackgroundAgent
    {
        /// <summary>Stand-in only: true once the agent has called NotifyComplete.</summary>
        public bool IsCompleted { get; internal set; }

        /// <summary>
        /// Here NotifyComplete only sets IsCompleted; on the phone it also ends the agent's run.
        /// </summary>
        protected void NotifyComplete() => IsCompleted = true;
    }

    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected abstract void OnInvoke(ScheduledTask task);

        /// <summary>Stand-in only: the phone runs the agent for the task, here on the calling thread.</summary>
        public void Invoke(ScheduledTask task)
        {
            IsCompleted = false;
            OnInvoke(task);
        }
    }
}
