// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.DropDowns;

/// <summary>Raised after the value of a dropdown/combobox changed; ItemData is null when cleared.</summary>
public class ChangeEventArgs<TValue, TItem>
{
    public TValue Value { get; set; }
    public TItem ItemData { get; set; }
}

/// <summary>Raised when an item is chosen from the list.</summary>
public class SelectEventArgs<TItem>
{
    public TItem ItemData { get; set; }
}

/// <summary>Raised after the values of a multi-select changed.</summary>
public class MultiSelectChangeEventArgs<TValue>
{
    public TValue Value { get; set; }
}
