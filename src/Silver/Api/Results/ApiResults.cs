namespace Silver.Api.Results;

/// <summary>The sub-controller page imports this namespace; the UI uses no API result type.</summary>
public static class ApiResults
{
}
