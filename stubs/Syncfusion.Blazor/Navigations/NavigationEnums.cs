// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.Navigations;

/// <summary>Where the tab headers stand.</summary>
public enum HeaderPosition
{
    Top,
    Left
}

/// <summary>How extra tab headers are shown; read by name from configuration, ignored by the plain tab strip.</summary>
public enum OverflowMode
{
}

/// <summary>Direction of a menu bar.</summary>
public enum Orientation
{
    Horizontal,
    Vertical
}
