// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.Popups;

/// <summary>Options of a dialog opened through SfDialogService.</summary>
public class DialogOptions
{
    public DialogButtonOptions PrimaryButtonOptions { get; set; }
    public DialogButtonOptions CancelButtonOptions { get; set; }
    public Position Position { get; set; }
}

public class DialogButtonOptions
{
    public string Content { get; set; }
    public string IconCss { get; set; }
}

/// <summary>Where a service dialog is placed; the stand-in always centres it.</summary>
public class Position
{
    public string X { get; set; }
    public string Y { get; set; }
}

/// <summary>Named only by a using alias in the project.</summary>
public enum Color
{
}
