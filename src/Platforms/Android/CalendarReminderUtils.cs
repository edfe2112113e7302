/*
 * Reads and writes events in the Android calendar provider through its content URIs.
 * addCalendarEvent and readCalendarEvent first resolve a calendar id via
 * CheckAndAddCalendarAccount. That helper returns the first calendar row, or inserts a local
 * calendar as a sync adapter and queries again when none exists. Events written by
 * addCalendarEvent and UpdateCalendarEvent carry an organizer tag built from "soldetro" and
 * Tools.AU.first_year, plus the caller's own id in original_id. readCalendarEvent filters on that
 * tag and builds CalItem objects. Their EventId is the provider row id that DeleteCalendarEvent
 * and UpdateCalendarEvent take.
 */
using Android.Content.Res;
using Android.Database;
using Android.Gms.Common;
using Android.Media;
using Android.OS;
using Android.Runtime;
using OneSignalSDK.DotNet;
using System;
using System.Collections.Generic;
using SOLDETRO.Models;
using Android.Icu.Util;
using Microsoft.Maui.Controls;

using Context = Android.Content.Context;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Provider;
using Calendar = Android.Icu.Util.Calendar;
using Uri = Android.Net.Uri;
using Color = Android.Graphics.Color;
using Java.Sql;
using SOLDETRO.ViewModels;
using CommunityToolkit.Maui.Behaviors;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace SOLDETRO.Platforms.Android
{
    [global::Android.App.Service(Exported = false)]
    class CalendarReminderUtils
    {
        /// <summary>
        /// Content URIs of the calendar provider's calendars, events and reminders tables.
        /// </summary>
        static string CALENDER_URL = "content://com.android.calendar/calendars";
        static string CALENDER_EVENT_URL = "content://com.android.calendar/events";
        static string CALENDER_REMINDER_URL = "content://com.android.calendar/reminders";

        /// <summary>
        /// Values written into a new calendar row by addCalendarAccount.
        /// </summary>
        static string CALENDARS_NAME = "Google";
        static string CALENDARS_ACCOUNT_TYPE = "com.android.google";
        static string CALENDARS_DISPLAY_NAME = "googleAccount";

        /// <summary>
        /// Returns an existing calendar id or creates one; -1 means none could be found or
        /// inserted. After a successful insert, the id is re-read with CheckCalendarAccount rather
        /// than taken from the insert result.
        /// </summary>
        private static int CheckAndAddCalendarAccount(Context context, string accountName)
        {
            var oldId = CheckCalendarAccount(context);
            if (oldId >= 0) {
                return oldId;
            } else {
                var addId = addCalendarAccount(context, accountName);
                if (addId >= 0)
                {
                    return CheckCalendarAccount(context);
                }
                else
                    return -1;
            }
        }

        /**
     * 检查是否存在日历账户，若有则返回第一个账户的id
     *
     * @return
     */
        private static int CheckCalendarAccount(Context context)
        {
            // All calendars are queried with no projection, selection or sort. The "first" row is
            // therefore the provider's own order, not filtered by account.
            ICursor userCursor = context.ContentResolver.Query(Uri.Parse(CALENDER_URL), null,
                null, null, null);
            try
            {
                if (userCursor == null)//查询返回空值
                    return -1;
                var count = userCursor.Count;
                if (count > 0)//存在现有账户，取第一个账户的id返回
                {
                    userCursor.MoveToFirst();
                    return userCursor.GetInt(userCursor.GetColumnIndex("_id"));
                }
                else
                {
                    return -1;
                }
            }
            finally
            {
                // The cursor is closed on every path, including the early returns inside the try
                // block.
                if (userCursor != null)
                {
                    userCursor.Close();
                }
            }
        }

        /**
 * 添加Google账户，创建新的日历提醒
 * 需要添加权限  <uses-permission android:name="android.permission.WRITE_CALENDAR" />
 */
        static long addCalendarAccount(Context context, string accountName)
        {
            var timeZone = global::Android.Icu.Util.TimeZone.Default;
            var value = new ContentValues();
            value.Put("name", CALENDARS_NAME);
            value.Put("account_name", accountName);
            value.Put("account_type", CALENDARS_ACCOUNT_TYPE);
            value.Put("calendar_displayName", CALENDARS_DISPLAY_NAME);
            value.Put("visible", 1);
            value.Put("calendar_color", (int)Color.Blue);
            value.Put("sync_events", 1);
            value.Put("calendar_timezone", timeZone.ID);
            value.Put("ownerAccount", accountName);
            value.Put("canOrganizerRespond", 0);

            Uri calendarUri = Uri.Parse(CALENDER_URL);
            // Inserting a calendar row requires the sync-adapter query parameters, with an account
            // name and type matching the values being inserted.
            calendarUri = calendarUri.BuildUpon()
                .AppendQueryParameter("caller_is_syncadapter", "true")
                .AppendQueryParameter("account_name", accountName)
                .AppendQueryParameter("account_type", CALENDARS_ACCOUNT_TYPE)
                .Build();

            var result = context.ContentResolver.Insert(calendarUri, value);
            
            // The insert returns the new row's URI, and ParseId reads the id from its last
            // segment. A null URI yields -1.
            return result == null ? -1 : ContentUris.ParseId(result);
        }

        /**
         * 添加日历事件
         * 需要权限 <uses-permission android:name="android.permission.WRITE_CALENDAR" />
         */
        public static void addCalendarEvent(Context context, string Id, string title, string description, long startTime, long endTime, string accountName, bool AllDay, global::Android.Graphics.Color clr)
        {
            if (context == null)
            {
                return;
            }
            // The account name comes from Tools.CurrentUser.GMail, so any calendar created here is
            // tied to the current user's stored address.
            var calId = CheckAndAddCalendarAccount(context, Tools.CurrentUser.GMail);
            if (calId < 0)
            { // 获取日历账户的id
                return;
            }
            // startTime and endTime are epoch milliseconds. Setting them on a Calendar and reading
            // Time.Time gives back the same millisecond values.
            Calendar startCalendar = Calendar.Instance;
            startCalendar.TimeInMillis = startTime;
            long evSTime = startCalendar.Time.Time;
            startCalendar.TimeInMillis = endTime;
            long evETime = startCalendar.Time.Time;

            ContentValues value = new ContentValues();
            value.Put("title", title);
            value.Put("description", description);
            value.Put("calendar_id", calId);
            value.Put("allDay", AllDay);
            // readCalendarEvent matches on this tag. With first_year 5 the organizer is
            // "soldetro5", and events written under another first_year are not returned.
            value.Put("organizer", "soldetro"+Tools.AU.first_year.ToString());
            // The caller's id is stored as text. readCalendarEvent parses it back to an int,
            // giving 0 when it is not numeric.
            value.Put("original_id", Id);
            value.Put("eventColor", (int)clr);
            value.Put("dtstart", evSTime);
            value.Put("dtend", evETime);
            value.Put("hasAlarm", 1); // 设置有闹钟提醒
            // The event time zone is a fixed zone ID rather than the device's. dtstart and dtend
            // are still absolute UTC milliseconds.
            value.Put("eventTimezone", "Africa/Lagos"); // 这个是时区，必须有，
            //添加日历事件
            try { 
                // Any exception from the insert is caught and dropped, and the new event URI is
                // not handed back to the caller.
                Uri newEvent = context.ContentResolver.Insert(Uri.Parse(CALENDER_EVENT_URL), value);
                context.ContentResolver.Dispose();
            } catch (Exception) { 
                
            }
        }
        /**
     * 删除指定日历id的项
     *
     * @param eventID
     */
        public static void DeleteCalendarEvent(Context context, int eventID)
        {
            // eventID is the provider _id, as found in CalItem.EventId. The number of deleted rows
            // is not used.
            Uri deleteUri = ContentUris.WithAppendedId(Uri.Parse(CALENDER_EVENT_URL), eventID);
            int rows = context.ContentResolver.Delete(deleteUri, null, null);
        }
        /**
 * 更新日历事件
 * 需要权限 <uses-permission android:name="android.permission.WRITE_CALENDAR" />
 */
        public static void UpdateCalendarEvent(Context context, int eventID, string Id, string title, string description, long startTime, long endTime, string accountName, bool AllDay, string clr)
        {
            // Targets one event row by its provider _id, the same id readCalendarEvent puts into
            // CalItem.EventId.
            Uri updateUri = ContentUris.WithAppendedId(Uri.Parse(CALENDER_EVENT_URL), eventID);

            Calendar startCalendar = Calendar.Instance;
            startCalendar.TimeInMillis = startTime;
            long evSTime = startCalendar.Time.Time;
            startCalendar.TimeInMillis = endTime;
            long evETime = startCalendar.Time.Time;

            // Only these columns change; calendar_id and eventColor keep their stored values. The
            // organizer is rewritten with the same tag, so the event stays visible to
            // readCalendarEvent.
            ContentValues value = new ContentValues();
            value.Put("title", title);
            value.Put("description", description);
            value.Put("allDay", AllDay);
            value.Put("organizer", "soldetro" + Tools.AU.first_year.ToString());
            value.Put("original_id", Id);
            value.Put("dtstart", evSTime);
            value.Put("dtend", evETime);
            //更新日历事件
            try
            {
                int rows = context.ContentResolver.Update(updateUri, value, null, null);
                context.ContentResolver.Dispose();
            }
            catch (Exception) { 
            
            }
        }
        /// <summary>
        /// Returns the tagged events of the resolved calendar, sorted by start time. The list is
        /// empty when context is null or no calendar id can be obtained. Resolving the id may
        /// insert a new calendar.
        /// </summary>
        public static List<CalItem> readCalendarEvent(Context context, string accountName, long startTime, long endTime)
        {
            List < CalItem > calitems = new List<CalItem>();
            if (context == null)
            {
                return calitems;
            }
            var calId = CheckAndAddCalendarAccount(context,accountName) ;
            if (calId < 0) // 获取日历账户的id
                return calitems;
            // The loop reads columns by position: 0 _id, 1 title, 2 description, 3 dtstart, 4
            // dtend, 6 original_id.
            string[] eventProjection = { "_id", "title", "description",
                                                    "dtstart", "dtend", "organizer","original_id"};

            ICursor eventCursor = context.ContentResolver.Query(Uri.Parse(CALENDER_EVENT_URL),
                                            eventProjection,
                                            "calendar_id = ? AND organizer = ?", new[] { calId.ToString(), "soldetro" + Tools.AU.first_year.ToString() }, "dtstart ASC");
            context.ContentResolver.Dispose();
            try
            {
                while (eventCursor.MoveToNext())
                {
                    DateTime startTimeEv, endTimeEv;
                    int oid, _oid;
                    // Converts epoch milliseconds to local time. For example, 3,600,000 ms is one
                    // hour past the epoch in UTC, and ToLocalTime then shifts it to the device
                    // zone.
                    System.DateTime dtime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
					dtime = dtime.AddMilliseconds(eventCursor.GetLong(3));
					startTimeEv= dtime.ToLocalTime();
                    dtime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
					dtime = dtime.AddMilliseconds(eventCursor.GetLong(4));
					endTimeEv= dtime.ToLocalTime();
                    oid = 0;
                    _oid = 0;
                    if (Int32.TryParse(eventCursor.GetString(6), out _oid))
                        oid = _oid;
					// Nom is the description or empty. Concerned is the title with the description
					// text removed and trimmed, e.g. title "Exam Room 4" with description "Room 4"
					// gives "Exam".
					calitems.Add(new CalItem() { EventId = eventCursor.GetInt(0), id=oid, Nom = eventCursor.GetString(2) ?? "", Concerned = (string.IsNullOrEmpty(eventCursor.GetString(2)) ? eventCursor.GetString(1) : eventCursor.GetString(1).Replace(eventCursor.GetString(2), "")).Trim(), dfrom=startTimeEv,dto=endTimeEv });
				}
            }
            catch (Exception)
            {
 
            }
            finally
            {
                // An exception while reading ends the loop, but items added so far are still
                // returned. The cursor is closed here in every case.
                eventCursor.Close();
            }
			return calitems;
		}
    }
}
