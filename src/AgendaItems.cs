/*
 * Holds one agenda's calendar items plus separate lists of items to add, delete and update.
 */
using SOLDETRO.Models;

namespace SOLDETRO;

public class AgendaItems
{
    public List<CalItem> Agenda_Items { get; set; }
    public List<CalItem> Items_Add { get; set; }
    public List<CalItem> Items_Delete { get; set; }
    public List<CalItem> Items_Update { get; set; }
}
