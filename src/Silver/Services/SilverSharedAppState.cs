using Silver.Models.Addons;

namespace Silver.Services;

/// <summary>State shared by every user of the application.</summary>
public interface ISilverSharedState
{
    List<NotificationModel> GlobalNotifications { get; }
}

public class SilverSharedAppState : ISilverSharedState
{
    public List<NotificationModel> GlobalNotifications { get; } = new();
}
