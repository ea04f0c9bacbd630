/*
 * A user notification with a title, a message and one of four types nested in the interface;
 * Notification is a settable implementation whose type defaults to Information.
 */
namespace Silver.Core;

public interface INotification
{
    string Title { get; }

    string Message { get; }

    NotificationType TypeOfNotification { get; }

    public enum NotificationType
    {
        Information,
        Success,
        Error,
        Danger
    }
}

public class Notification : INotification
{
    public string Title { get; set; }

    public string Message { get; set; }

    public INotification.NotificationType TypeOfNotification { get; set; }
}
