namespace Silver.Services.Authorizations;

/// <summary>Registered by Startup; the UI calls no member of it.</summary>
public interface IAccessControllerNewFacadeFactory
{
}

public class AccessControllerNewFacadeFactory : IAccessControllerNewFacadeFactory
{
}
