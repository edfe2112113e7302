/*
 * Adds, updates, reads and deletes events in the device calendar through CalendarReminderUtils,
 * turning CalItem dates into epoch milliseconds with ICU calendars. Only the year, month and day
 * of each CalItem are copied, so the time of day comes from the moment the ICU calendar instance
 * is created. After adding or updating, it opens the calendar app at the start date of the first
 * item in the list. Reading covers a fixed academic-year window and returns an empty list when the
 * utility returns null.
 */
using Android.App;
using Android.Content;
using Android.Provider;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using SOLDETRO.Models;

namespace SOLDETRO.Platforms.Android
{
    [Service(Exported = true)]
    public class CalendarService : IDeviceCalendarService
    {
        /// <summary>
        /// Inserts each item as a new event under the current user's GMail account. An empty list
        /// adds nothing and opens no app, and a null list throws at the foreach.
        /// </summary>
        public void AddItemCalendar(List<CalItem> evs)
        {

            // Add and update read dates in the zone looked up by this fixed ID, while GetEventList
            // uses the device default zone.
            var tz = global::Android.Icu.Util.TimeZone.GetTimeZone("GMT + 01:00");
            global::Android.Icu.Util.Calendar beginTime;

            string nom;
            long startMillis, endMillis;
            Random rnd;
            global::Android.Graphics.Color couleur;
            foreach (var ev in evs)
            {
                beginTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
                var endTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
                // ICU months start at 0 and DateTime months start at 1, hence the minus one: a
                // dfrom in March (Month 3) is set as 2. Set with three arguments keeps the hour,
                // minute and second that GetInstance took from the current clock.
                beginTime.Set(ev.dfrom.Year, ev.dfrom.Month - 1, ev.dfrom.Day);
                endTime.Set(ev.dto.Year, ev.dto.Month - 1, ev.dto.Day);
                // Students see only the event name. Other users also get Concerned appended after
                // a space.
                nom = Tools.CurrentUser.Type == TypeUser.Etudiant ? ev.Nom : ev.Nom + " " + ev.Concerned;
                startMillis = beginTime.TimeInMillis;
                endMillis = endTime.TimeInMillis;
                rnd = new Random();
                // Each event gets a new Random and so a random hue from 0 to 358, at full
                // saturation, 0.75 brightness and alpha 240.
                couleur = global::Android.Graphics.Color.HSVToColor(240, new float[] { rnd.Next(359), 1f, 0.75f });
                CalendarReminderUtils.addCalendarEvent(global::Android.App.Application.Context, ev.id.ToString(), nom, ev.Nom, startMillis, endMillis, Tools.CurrentUser.GMail, true, couleur);
            }
            // Opens the calendar app's time view through the calendar content URI with
            // "time/<millis>" appended. evs[0] is the first item in list order, which is not
            // necessarily the earliest.
            if (evs.Count > 0)
            {
                beginTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
                beginTime.Set(evs[0].dfrom.Year, evs[0].dfrom.Month - 1, evs[0].dfrom.Day);
                startMillis = beginTime.TimeInMillis;
                var builder = CalendarContract.ContentUri.BuildUpon();
                builder.AppendPath("time");
                ContentUris.AppendId(builder, startMillis);
                var intent = new Intent(Intent.ActionView)
                    .SetData(builder.Build());
                MainActivity.Instance.StartActivity(intent);
            }
        }
        /// <summary>
        /// Follows the same flow as AddItemCalendar, but finds each existing event by EventId and
        /// rewrites it with the fixed colour "#69b2c3" instead of a random one.
        /// </summary>
        public void UpdateEvents(List<CalItem> evs)
        {

            var tz = global::Android.Icu.Util.TimeZone.GetTimeZone("GMT + 01:00");
            global::Android.Icu.Util.Calendar beginTime;

            string nom;
            long startMillis, endMillis;
            foreach (var ev in evs)
            {
                beginTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
                var endTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
                beginTime.Set(ev.dfrom.Year, ev.dfrom.Month - 1, ev.dfrom.Day);
                endTime.Set(ev.dto.Year, ev.dto.Month - 1, ev.dto.Day);
                nom = Tools.CurrentUser.Type == TypeUser.Etudiant ? ev.Nom : ev.Nom + " " + ev.Concerned;
                startMillis = beginTime.TimeInMillis;
                endMillis = endTime.TimeInMillis;
                CalendarReminderUtils.UpdateCalendarEvent(global::Android.App.Application.Context, ev.EventId, ev.id.ToString(), nom, ev.Nom, startMillis, endMillis, Tools.CurrentUser.GMail, true, "#69b2c3");
            }
            if (evs.Count > 0)
            {
                beginTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
                beginTime.Set(evs[0].dfrom.Year, evs[0].dfrom.Month - 1, evs[0].dfrom.Day);
                startMillis = beginTime.TimeInMillis;
                var builder = CalendarContract.ContentUri.BuildUpon();
                builder.AppendPath("time");
                ContentUris.AppendId(builder, startMillis);
                var intent = new Intent(Intent.ActionView)
                    .SetData(builder.Build());
                MainActivity.Instance.StartActivity(intent);
            }
        }
        /// <summary>
        /// Reads the current user's events between two fixed points around the academic year that
        /// begins in AU.first_year.
        /// </summary>
        public List<CalItem> GetEventList(AnneeUniv AU)
        {
            var calItems = new List<CalItem>();
            var tz = global::Android.Icu.Util.TimeZone.Default;
            var beginTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
            // ICU months start at 0, so month 8 is September and the window runs from 1 September
            // of first_year at 00:00 to 15 August of the next year (month 7). Seconds and
            // milliseconds keep their current clock values because Set is not given them.
            beginTime.Set(AU.first_year, 8, 1, 0, 0);
            var endTime = global::Android.Icu.Util.Calendar.GetInstance(tz);
            endTime.Set(AU.first_year + 1, 7, 15, 0, 0);
            long startMillis = beginTime.TimeInMillis;
            long endMillis = endTime.TimeInMillis;
            var events = CalendarReminderUtils.readCalendarEvent(global::Android.App.Application.Context, Tools.CurrentUser.GMail, startMillis, endMillis);
            if (events != null)
                calItems.AddRange(events);
            return calItems;
        }
        /// <summary>
        /// Removes each item's device event by its EventId. No other field of the item is used.
        /// </summary>
        public void DeleteEventList(List<CalItem> evs)
        {
            foreach (var p in evs)
                CalendarReminderUtils.DeleteCalendarEvent(global::Android.App.Application.Context, p.EventId);
        }
    }
}
