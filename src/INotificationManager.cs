/*
 * Local notification contract. Initialize prepares the platform. SendNotification shows or
 * schedules a message routed to a PageId. ReceiveNotification takes an incoming message, and
 * DeleteNotification removes one by id.
 */
namespace SOLDETRO;
public interface INotificationManager
{
    event EventHandler NotificationReceived;

    void Initialize();

    /// <summary>
    /// When notifyTime is omitted it is null, since the default of a nullable DateTime is null.
    /// </summary>
    void SendNotification(int id, string title, string message, PageId page, string ExtraInfo, DateTime? notifyTime = default);

    // Permet de réceptionner un message avec les paramètres :
    // id : identifiant de la notification
    // title : titre de la notification
    // message : message de la notification
    // page : page où sera affichée la notification
    // ExtraInfo : valeur du paramètre envoyé à partir de la page d'ou a été envoyee la notification
    void ReceiveNotification(int id, string title, string message, PageId page, string ExtraInfo);
    void DeleteNotification(int id);

}
