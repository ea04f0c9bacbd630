/*
 * Table selection modes: single, multiple or inline.
 */
namespace Silver.Blazor.Models;

public enum TableSelectionMode
{
    Single, Multiple, Inline
}
