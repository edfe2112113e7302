/*
 * Plain data holder for one row of string fields, Charge and N_Sc included, plus a MAUI Color in
 * Clr. It has no logic.
 */
using System;
using Microsoft.Maui.Graphics;

namespace SOLDETRO.Models
{
    public class ReplaceItem
    {
        public string Matiere_id { get; set; }
        public string Matiere { get; set; }
        public string Semestre { get; set; }
        public string Replaced { get; set; }
        public string Classe { get; set; }
        public string Type { get; set; }
        public string N_Sc { get; set; }
        public string Charge { get; set; }
        public string Remarque { get; set; }
        public Color Clr { get; set; }
    }
}
