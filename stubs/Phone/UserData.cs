// Stand-in for the phone (not the product): Microsoft.Phone.UserData. The phone's calendar is a list
// the host fills (StandIn.Calendar); a search answers on the UI thread, as the phone does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.UserData;

namespace Microsoft.Phone.UserData
{
    /// <summary>An entry of the calendar. Stand-in only: the setters are public so the host can fill the calendar.</summary>
    public sealed class Appointment
    {
        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Location { get; set; }
    }

    public sealed class AppointmentsSearchEventArgs : EventArgs
    {
        internal AppointmentsSearchEventArgs(IEnumerable<Appointment> results, DateTime start, DateTime end, object state)
        {
            Results = results;
            StartTimeInclusive = start;
            EndTimeInclusive = end;
            State = state;
        }

        public IEnumerable<Appointment> Results { get; private set; }
        public DateTime StartTimeInclusive { get; private set; }
        public DateTime EndTimeInclusive { get; private set; }
        public object State { get; private set; }
    }

    public sealed class Appointments
    {
        public event EventHandler<AppointmentsSearchEventArgs> SearchCompleted;

        /// <summary>Finds the appointments that start in [start, end]; SearchCompleted follows on the UI thread.</summary>
        public void SearchAsync(DateTime start, DateTime end, object state)
        {
            List<Appointment> found;
            lock (StandIn.Calendar.Appointments)
                found = StandIn.Calendar.Appointments
                    .Where(a => a.StartTime >= start && a.StartTime <= end)
                    .OrderBy(a => a.StartTime)
                    .ToList();
            var args = new AppointmentsSearchEventArgs(found, start, end, state);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (SearchCompleted != null)
                    SearchCompleted(this, args);
            });
        }
    }
}

namespace StandIn
{
    /// <summary>Stand-in only: the person's calendar on the phone.</summary>
    public static class Calendar
    {
        private static readonly List<Appointment> _appointments = new List<Appointment>();

        /// <summary>Stand-in only: the appointments the calendar holds; the host fills it.</summary>
        public static List<Appointment> Appointments
        {
            get { return _appointments; }
        }

        /// <summary>Empties the calendar.</summary>
        internal static void Reset()
        {
            lock (_appointments)
                _appointments.Clear();
        }
    }
}
