/*
 * Data holder for one calendar event. The Android calendar service copies only the year, month and
 * day of dfrom and dto, and it updates or deletes device entries through EventId.
 */
using System;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class CalItem
    {
        public int id { get; set; }
        public string semestre { get; set; }
        public string Nom { get; set; }
        public string Concerned { get; set; }
        public string Dates { get; set; }
        public DateTime dfrom { get; set; }
        public DateTime dto { get; set; }
        public Color Clr { get; set; }
        public int larg2 { get; set; }
        public int larg3 { get; set; }
        public int EventId { get; set; }
    }
}
