/*
 * Plain data holder for one row, with an integer id, string fields including the date and seances,
 * and a MAUI Color in Clr.
 */
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class AbSSurvItem
    {
        public int id { get; set; }
        public string N { get; set; }
        public string session { get; set; }
        public string date { get; set; }
        public string seances { get; set; }
        public string justifie { get; set; }
        public Color Clr { get; set; }
    }
}
