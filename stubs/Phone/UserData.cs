// Stand-in for the phone (not the product): Microsoft.Phone.UserData, on a calendar the host fills.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.UserData;

namespace Microsoft.Phone.UserData
{
    /// <summary>Stand-in only: the setters are public so that the host can fill the calendar.</summary>
    public sealed class Appointment
    {
        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
    }

    public sealed class AppointmentsSearchEventArgs : EventArgs
    {
        internal AppointmentsSearchEventArgs(IEnumerable<Appointment> results)
        {
            Results = results;
        }

        public IEnumerable<Appointment> Results { get; }
    }

    public sealed class Appointments
    {
        public event EventHandler<AppointmentsSearchEventArgs> SearchCompleted;

        /// <summary>Finds the appointments that start in [start, end]; SearchCompleted follows on the UI thread.</summary>
        public void SearchAsync(DateTime start, DateTime end, object state)
        {
            var args = new AppointmentsSearchEventArgs(StandIn.Calendar.Appointments
                .Where(a => a.StartTime >= start && a.StartTime <= end).OrderBy(a => a.StartTime).ToList());
            Deployment.Current.Dispatcher.BeginInvoke(() => SearchCompleted?.Invoke(this, args));
        }
    }
}

namespace StandIn
{
    /// <summary>Stand-in only: the person's calendar.</summary>
    public static class Calendar
    {
        /// <summary>The host fills it.</summary>
        public static List<Appointment> Appointments { get; } = new List<Appointment>();

        internal static void Reset() => Appointments.Clear();
    }
}
