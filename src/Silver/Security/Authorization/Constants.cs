namespace Silver.Security.Authorization;

/// <summary>Imported with <c>using static</c> by the dynamic menu items; no constant is read yet.</summary>
public static class Constants
{
}
