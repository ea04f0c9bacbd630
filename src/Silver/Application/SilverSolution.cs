using Newtonsoft.Json;
using Silver.BusinessControllers;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;

namespace Silver.Application;

/// <summary>A loaded solution: solution.json, the optional building.json, configurations.json and actions.json of its folder.</summary>
public class SilverSolution
{
    public SolutionConfiguration Configuration { get; set; } = new();
    public BuildingConfiguration BuildingConfiguration { get; set; } = new();
    public SolutionConfigurations SolutionConfigurations { get; set; } = new();
    public SolutionConfigurationManager ConfigurationManager { get; set; } = new();
    /// <summary>The controllers of the solution as configured (controllers/*.json); the controller service hands out copies.</summary>
    public List<SilverBusinessController> Controllers { get; set; } = new();
    /// <summary>The user actions of the solution (the optional actions.json).</summary>
    public List<UserAction> UserActions { get; set; } = new();
    public Errors Errors { get; } = new();

    public string GetLogo() =>
        string.IsNullOrEmpty(Configuration.Logo) ? "/content/SilverLogo/AppLogo.png" : Configuration.Logo;

    /// <summary>Null when the folder has no solution.json or it cannot be read (then the error is in errors).</summary>
    internal static SilverSolution Load(string folder, Errors errors)
    {
        string file = Path.Combine(folder, "solution.json");
        if (!File.Exists(file))
            return null;
        SolutionConfiguration configuration = SilverApplication.ReadJson<SolutionConfiguration>(file, errors);
        if (configuration == null)
            return null;
        // A relative directory path is taken from the solution's folder.
        foreach (var directory in configuration.DirectoryManagement.Directories)
            directory.Path = Path.GetFullPath(Path.Combine(folder, directory.Path ?? ""));
        return new SilverSolution
        {
            Configuration = configuration,
            BuildingConfiguration = ReadOptional<BuildingConfiguration>(folder, "building.json", errors),
            SolutionConfigurations = ReadOptional<SolutionConfigurations>(folder, "configurations.json", errors),
            ConfigurationManager = new SolutionConfigurationManager { Path = folder },
            Controllers = LoadControllers(Path.Combine(folder, "controllers"), errors),
            UserActions = ReadOptional<List<UserAction>>(folder, "actions.json", errors),
        };
    }

    private static List<SilverBusinessController> LoadControllers(string folder, Errors errors) =>
        Directory.Exists(folder)
            ? Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                .Select(file => SilverApplication.ReadJson<SilverBusinessController>(file, errors)).Where(c => c != null).ToList()
            : new();

    private static T ReadOptional<T>(string folder, string name, Errors errors) where T : class, new()
    {
        string file = Path.Combine(folder, name);
        return File.Exists(file) ? SilverApplication.ReadJson<T>(file, errors) ?? new T() : new T();
    }
}

/// <summary>Where a solution's files are, and the problems met with them.</summary>
public class SolutionConfigurationManager
{
    public string Path { get; set; }
    [JsonIgnore] public Errors Errors { get; } = new();
}
