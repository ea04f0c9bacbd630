namespace Silver.Services.Authorizations;

/// <summary>Registered by Startup; the UI calls no member of it.</summary>
public interface IActionAuthorizationResolver
{
}

public class ActionAuthorizationResolver : IActionAuthorizationResolver
{
}
