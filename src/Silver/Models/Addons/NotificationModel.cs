namespace Silver.Models.Addons;

/// <summary>A notification shown to a user.</summary>
public class NotificationModel
{
    public string Message { get; set; }
    public string Details { get; set; }
    public string Link { get; set; }
    public DateTime? Created { get; set; }
    public DateTime? SeenAt { get; set; }
}
