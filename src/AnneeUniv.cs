/*
 * Academic year record holding an id, the AU label, first_year, week dates for two semesters, week
 * and Monday lists, session string arrays, a Ramadan date range, calendars and two flags.
 */
using SOLDETRO.Helpers;
using Microsoft.Maui.ApplicationModel.Communication;
using SkiaSharp;
using Microsoft.Maui.Graphics;
using SOLDETRO.Models;

namespace SOLDETRO;
public struct AnneeUniv
{
    public int first_year;
    private int m_id;
    public int id { get { return m_id; } set { m_id = value; } }

    private string m_Name;
    public string AU { get { return m_Name; } set { m_Name = value; } }

    /// <summary>
    /// The list fields start null, and copies of the struct share the same list objects.
    /// </summary>
    public List<DateTime> Semaines_semestre1, Semaines_semestre2;
    public List<Semaine> LesSemaines;
    public List<Lundi> AllLundis;

    public List<string[]> Seances_semestre1, Seances_semestre2, Seances_Ramadan;
    public DateTime Date_Debut_Ramadan, Date_Fin_Ramadan;
    public List<Calendrier> Calendriers;
    public bool S3S4, NoMercrediSoir; 
}
