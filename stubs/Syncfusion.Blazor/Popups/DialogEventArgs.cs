// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.Popups;

/// <summary>Raised before a dialog closes; setting Cancel keeps it open.</summary>
public class BeforeCloseEventArgs
{
    public bool Cancel { get; set; }
}

/// <summary>Raised after a dialog closed.</summary>
public class CloseEventArgs
{
}

/// <summary>Raised when the modal overlay behind a dialog is clicked.</summary>
public class OverlayModalClickEventArgs
{
}
