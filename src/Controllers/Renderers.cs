namespace Silver.Blazor.Controllers;

/// <summary>
/// Renderer registrations that Startup makes for sub-controllers and cards; the components render them directly.
/// </summary>
public interface ISubControllerRenderer { }

public class SubControllerRenderer : ISubControllerRenderer { }

public interface ICardViewRenderer { }

public class CardViewRenderer : ICardViewRenderer { }
