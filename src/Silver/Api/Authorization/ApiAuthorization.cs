namespace Silver.Api.Authorization;

/// <summary>The sub-controller page imports this namespace; the UI uses no API authorization type.</summary>
public static class ApiAuthorization
{
}
