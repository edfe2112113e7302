/*
 * Groups the scheduling data types: an exam session with its date windows and publication flags, a
 * room, a week entry keyed by its Monday date, a dated timetable slot, a free slot that lists
 * available rooms, and the excluded days of one calendar. None of them has logic. Rooms appear on
 * their own and inside the free-slot list, and calendars are linked through integer Calendrier_id
 * values.
 */
using System;
using System.Collections.Generic;

namespace SOLDETRO.Models
{

    public class SessionExamens
    {
        /// <summary>
        /// This is a public field, unlike every other member here, so code or serializers that only
        /// look at properties will not see it.
        /// </summary>
        public int id;
        public string Nom { get; set; }
        public List<string> Seances { get; set; }
        public DateTime date_debut_tirage { get; set; }
        public DateTime date_fin_tirage { get; set; }
        public DateTime date_debut { get; set; }
        public DateTime date_fin { get; set; }
        public bool pub_ens { get; set; }
        public bool pub_etu { get; set; }
        public bool pub_surv { get; set; }
    }
    public class Salle
    {
        public int id { get; set; }
        public SalleType type { get; set; }
        public string capacite { get; set; }
        public string dispo { get; set; }
        public string nom { get; set; }
        public string abrev { get; set; }
    }
    public class Lundi
    {
        /// <summary>
        /// The initializer gives the same 0 an unset int property would have, so a new Lundi reads
        /// 0 until Semestre is assigned.
        /// </summary>
        public int Semestre { get; set; } =0;
        public int Calendrier_id { get; set; }
        public DateTime Date_Lundi { get; set; }
        public string Titre { get; set; }
        public string Short { get; set; }
    }
    public class Cell
    {
        public DateTime date { get; set; }
        public int seance { get; set; }
        public DateTime hfrom { get; set; }
        public DateTime hto { get; set; }
        public string Titre { get; set; }
    }
    public class freecell
    {
        public DateTime ladate { get; set; }
        public int seance { get; set; }
        public string Titre { get; set; }
        public List<Salle> salleslibres { get; set; }
    }
    public class DatesExclues
    {
        public int Calendrier_id { get; set; }
        public List<DateTime> Jours_Exclus { get; set; }
    }
}
