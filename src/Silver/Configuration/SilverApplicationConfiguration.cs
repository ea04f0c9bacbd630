/*
 * Holds the maintenance-mode switch and its message text.
 */
namespace Silver.Configuration;

/// <summary>Application-wide settings.</summary>
public class SilverApplicationConfiguration
{
    public bool MaintenanceMode { get; set; }
    public string MaintenanceMessage { get; set; }
}
