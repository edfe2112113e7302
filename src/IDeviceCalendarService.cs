/*
 * Platform calendar access: add CalItem events, list them for one academic year, delete them and
 * update them.
 */
namespace SOLDETRO;

using SOLDETRO.Models;

public interface IDeviceCalendarService
{
	void AddItemCalendar(List<CalItem> evs);
    List<CalItem> GetEventList(AnneeUniv AU);
    void DeleteEventList(List<CalItem> evs);
    void UpdateEvents(List<CalItem> evs);
}
