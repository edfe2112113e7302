/*
 * Plain data holder. Every value but id and Clr is a string, NJours included, so no count or date
 * is parsed.
 */
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class CongeItem
    {
        public int id { get; set; }
        public string N { get; set; }
        public string Motif { get; set; }
        public string NJours { get; set; }
        public string From { get; set; }
        public string Reprise { get; set; }
        public Color Clr { get; set; }
    }
}
