namespace Silver.Security;

/// <summary>Claims of a login (the Login component holds one; nothing reads it yet).</summary>
public class SilverClaims
{
}
