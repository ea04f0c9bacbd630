// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.Data;

/// <summary>Keeps the namespace that built files import; none of its types is used by them.</summary>
internal static class DataNamespace
{
}
