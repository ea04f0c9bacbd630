// Stand-in for the Syncfusion package, written from the project's calls: the button enums the project names.
namespace Syncfusion.Blazor.Buttons;

/// <summary>How chips are selected; None (the default) makes them not selectable.</summary>
public enum SelectionType { None, Single, Multiple }

public enum FabPosition { BottomRight }

public class ChangeEventArgs<T>
{
    public T Checked { get; set; }
}
