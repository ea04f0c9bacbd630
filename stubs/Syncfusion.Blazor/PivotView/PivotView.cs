// Stand-in for Syncfusion.Blazor, written from the project's calls: the project only imports this namespace.
namespace Syncfusion.Blazor.PivotView;

internal static class PivotViewNamespace { }
