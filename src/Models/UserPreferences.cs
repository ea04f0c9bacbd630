/*
 * Per-user settings: user id, theme defaulting to "Auto", and the system dark-mode flag.
 */
namespace Silver.Blazor.Models
{
    public class UserPreferences
    {
        public string UserId { get; set; }
        public string Theme { get; set; } = "Auto";

        public bool SystemIsDarkMode { get; set; }
    }
}
