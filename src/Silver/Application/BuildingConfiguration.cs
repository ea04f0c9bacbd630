using Silver.Configuration;

namespace Silver.Application;

/// <summary>The solution's navigation: start pages, building menu floors and omni-box searches.</summary>
public class BuildingConfiguration
{
    public Reception Reception { get; set; } = new();
    public List<Floor> Floors { get; set; } = new();
    public List<OmniBoxSearch> OmniBoxSearches { get; set; } = new();
}

/// <summary>Start pages: a URL ("/x", "http…") or a component type name with an optional query.</summary>
public class Reception
{
    public string InternalStartpage { get; set; }
    public string ExternalStartpage { get; set; }
}
