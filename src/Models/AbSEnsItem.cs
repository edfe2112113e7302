/*
 * Holds one absence record as plain settable properties, with no logic of its own. Most values,
 * the date included, are strings. rdate, rSeance and rSalle are typed as DateTime, int and Salle,
 * Clr holds a MAUI colour, and grps_ids is a single string.
 */
using System;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class AbSEnsItem
    {
        public string id { get; set; }
        public string blok { get; set; }
        public int sem { get; set; }
        public string date { get; set; }
        public string seance { get; set; }
        public string cours { get; set; }
        public string matiere { get; set; }
        public int Calendrier_id { get; set; }
        public string groupes { get; set; }
        public string justifie { get; set; }
        public string motif { get; set; }
        public string remplacant { get; set; }
        public string rattrapage { get; set; }
        public string rid { get; set; }
        public DateTime rdate { get; set; }
        public int rSeance { get; set; }
        public Salle rSalle { get; set; }
        public Color Clr { get; set; }
        public string grps_ids { get; set; }
    }
}
