/*
 * Data holder for one grid cell placed by integer jour and seance, with its text and separate
 * background and foreground colours.
 */
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class Cellule
    {
        public int jour { get; set; }
        public int seance { get; set; }
        public string Texte { get; set; }
        public Color clr_bck { get; set; }
        public Color clr_for { get; set; }
    }
}
