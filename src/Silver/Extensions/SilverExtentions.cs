namespace SilverExtentions;

/// <summary>The bulk-action dialog imports this namespace (sic); the built UI calls none of its helpers.</summary>
public static class BusinessEntityExtentions
{
}
