/*
 * Holds one news post and derives display values from it. Infos and ByAuteur build caption strings
 * from the author and the creation time. htmlSource wraps Body so a WebView can render it as HTML.
 * The author, group and recipient members are nullable.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;

namespace SOLDETRO.Models
{
    public class NewsItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Time1 { get; set; }
        public string Time2 { get; set; }
        public string Description { get; set; }
        public string Body { get; set; }
        public string? Auteur { get; set; }
        public List<GroupeNews>? Groupes { get; set; }
        public List<string>? dest { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateMdified { get; set; }
        public string Infos
        {
            get
            {
                // When DateCreated equals Tools.DateTimeNulle the date part is empty, so the text
                // ends with "on " and nothing after it. Otherwise it uses a two-digit day and
                // month, a four-digit year and 24-hour time. A null Auteur concatenates as empty
                // text.
                var created = DateCreated == Tools.DateTimeNulle ? "" : DateCreated.ToString("dd/MM/yyyy HH:mm");
                return "Posted By " + Auteur + " on " + created;
            }
        }
        public string ByAuteur
        {
            get
            {
                return "By " + this.Auteur;
            }
        }
        public HtmlWebViewSource htmlSource
        {
            get
            {
                // A new object is built on every get, so a binding sees the current Body, but two
                // reads never return the same instance.
                return new HtmlWebViewSource
                {
                    Html = this.Body
                };
            }
        }
    }
}
