/*
 * Holds the value, display text, group and icon CSS class of one combo box entry.
 */
namespace Silver.Blazor.Models
{
    public class SilverBlazorComboBoxModel
    {
        public string ComboValue { get; set; } = default!;
        public string ComboText { get; set; } = default!;
        public string Group { get; set; } = default!;
        public string CssIcon { get; set; } = default!;
    }
}
