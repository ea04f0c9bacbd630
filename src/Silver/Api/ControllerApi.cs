namespace Silver.Api;

/// <summary>Imported with <c>using static</c> by the Kanban board; the UI calls no controller API member.</summary>
public static class ControllerApi
{
}
