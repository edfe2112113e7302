/*
 * Plain data holder for one list entry. Every value is text except ListClr, which is a colour.
 */
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class DemandeItem
    {
        public string Id { get; set; }
        public Color ListClr { get; set; }
        public string Title { get; set; }
        public string Statut { get; set; }
        public string Creation { get; set; }
        public string Icon { get; set; }

    }
}
