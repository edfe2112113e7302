/*
 * Shared plain data types for the app: a WebClient subclass that applies a per-request timeout,
 * DTOs for server menu entries, login results, alerts, versions and notifications, a download
 * progress record, and static slots holding one selected news, absence and request item so one
 * page can set them and another read them.
 */
using System.Net;
using SOLDETRO.Models;

namespace SOLDETRO
{
    /// <summary>
    /// WebClient avec timeout configurable pour éviter les ANR
    /// </summary>
    public class TimeoutWebClient : WebClient
    {
        /// <summary>
        /// Milliseconds, as WebRequest.Timeout expects; it is copied onto each request when that
        /// request is created, so changing it affects only later requests.
        /// </summary>
        public int Timeout { get; set; } = 30_000; // 30 secondes par défaut

        /// <summary>
        /// WebClient calls this for every request it sends; the base request may be null, so the
        /// timeout is applied only when one exists.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = Timeout;
            }
            return request;
        }
    }
    public class DataField
    {
        public string label { get; set; }
        public string value { get; set; }
        public bool file { get; set; }
    }
    public class MasterPageItemDto
    {
        public int Id { get; set; }
        public int PageId { get; set; }
        public string? UserGroups { get; set; }
        public string? Title { get; set; }
        public string? Title_menu { get; set; }
        public string? Title_ga4 { get; set; }
        public string? Description { get; set; }
        public string? Icon { get; set; }
        public string? Image { get; set; }
        public string? Notif { get; set; }
        public string? FontSize { get; set; }
        public int Ordre { get; set; }
        public string? ActionType { get; set; }
        public string? TargetType { get; set; }
    }

    #region NavigationDataService
    public static class NavigationDataService
    {
        public static NewsItem SelectedNews { get; set; }
        public static AbSEnsItem SelectedAbs { get; set; }
        public static Demande SelectedDemande { get; set; }
    }
    #endregion

    #region Download
    public class DownloadProgress
    {
        public long TotalRead { get; set; }
        public long TotalBytes { get; set; }
        public double Percent
        {
            get
            {
                // Guards against dividing by zero when the total size is unknown (zero) or
                // negative; the result is a fraction from 0 to 1, not a percentage, so 512 bytes
                // read of 2048 gives 0.25.
                if (TotalBytes <= 0) return 0;
                return (double)TotalRead / TotalBytes;
            }
        }
    }

    #endregion
    #region Notifications
    public class NotificationEventArgs : EventArgs
    {
        public int Id { get; set; } // unique identifier for the notification action
        public string Title { get; set; }
        public string Message { get; set; }
        public PageId Page { get; set; } // unique identifier for the page of the notification

        public string? ExtraInfo { get; set; }
    }
    /// <summary>
    /// Pairs a notification type with its count, so unread totals can be kept per type.
    /// </summary>
    public class NotifsNbre : EventArgs
    {
        public notiftype type { get; set; }
        public int nbre { get; set; }
    }
    /// <summary>
    /// Bundles notifications and per-type counts; either list may be null when the matching part is
    /// absent.
    /// </summary>
    public class Notifs : EventArgs
    {
        public List<NotificationEventArgs>? liste { get; set; }
        public List<NotifsNbre>? nbres { get; set; }
    }
    #endregion
    #region Infos User
    /// <summary>
    /// Same shape as LoginUser, but the auth flag, group and password-change flag are kept as
    /// strings instead of bool and enum values.
    /// </summary>
    public class strusr
    {
        public string auth { get; set; }    
        public string user_id { get; set; }
        public string usergroup_id { get; set; }
        public string token { get; set; }
        public Alert alert { get; set; }
        public string? pwdchange { get; set; }
        public List<MasterPageItemDto> Menus { get; set; }
    }
    public class LoginUser : EventArgs
    {
        public bool auth { get; set; }
        public string user_id { get; set; }
        public TypeUser usergroup_id { get; set; }
        public string token { get; set; }
        public Alert alert { get; set; }
        public bool pwdchange { get; set; }
        public List<MasterPageItemDto> Menus { get; set; }
    }
    /// <summary>
    /// Has no parameterless constructor, so every instance starts with a title and message, though
    /// either may be null.
    /// </summary>
    public class Alert
    {
        public Alert(string title, string message)
        {
            this.title = title;
            this.message = message;
        }

        public string? title { get; set; }
        public string? message { get; set; }
    }
    public class version
    {
        public string versionCode { get; set; }
        public string versionName { get; set; }
        /// <summary>
        /// User types listed alongside the version strings, one version string per user kind below.
        /// </summary>
        public List<TypeUser> dests { get; set; }
        public string versionEtu { get; set; }
        public string versionEns { get; set; }
        public string versionGest { get; set; }
    }
    #endregion
}
