/*
 * Loads the application from a Solutions folder into one static instance. application.json gives
 * the configuration, and each sub-folder, read in ordinal name order, may yield a solution.
 * Problems are collected in Errors instead of thrown, so a broken file leaves a partly filled
 * application. Calling InitiateInstance again replaces Instance and then raises OnAppReload with
 * the path that was passed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Silver.Configuration;
using Silver.Core;

namespace Silver.Application;

/// <summary>The process-wide application: its configuration, its solutions and the problems met while loading them.</summary>
public class SilverApplication
{
    public static SilverApplication Instance { get; private set; }

    /// <summary>
    /// TypeNameHandling.Auto lets the JSON carry $type names for polymorphic members, and enums are
    /// read and written as names.
    /// </summary>
    public static JsonSerializerSettings JsonSettings { get; set; } = new()
    {
        Formatting = Formatting.Indented,
        DefaultValueHandling = DefaultValueHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        TypeNameHandling = TypeNameHandling.Auto,
        Converters = { new StringEnumConverter() },
    };

    /// <summary>Raised after a second InitiateInstance replaced the loaded application.</summary>
    public static event Action<string> OnAppReload;

    public SilverApplicationConfiguration Configuration { get; private set; } = new();
    public List<SilverSolution> Solutions { get; } = new();
    public Errors Errors { get; } = new();

    /// <summary>Loads basePath/application.json and every sub-folder holding a solution.json; never throws.</summary>
    public static void InitiateInstance(string basePath = null)
    {
        // Reload is decided before Instance is replaced, so the first load raises no event. The
        // event receives basePath as passed, which may be null.
        bool reload = Instance != null;
        Instance = Load(basePath ?? Path.Combine(Directory.GetCurrentDirectory(), "Solutions"));
        if (reload)
            OnAppReload?.Invoke(basePath);
    }

    /// <summary>
    /// Name matching ignores case; the first match wins, and no match gives null.
    /// </summary>
    public SilverSolution GetCurrentSolution(string solutionName) =>
        Solutions.FirstOrDefault(s => string.Equals(s.Configuration.Name, solutionName, StringComparison.OrdinalIgnoreCase));

    private static SilverApplication Load(string basePath)
    {
        var application = new SilverApplication();
        try
        {
            string file = Path.Combine(basePath, "application.json");
            if (!File.Exists(file))
            {
                application.Errors.Add(new Error("SilverApplication Not found!"));
                return application;
            }
            application.Configuration = ReadJson<SilverApplicationConfiguration>(file, application.Errors) ?? new();
            // Ordinal sorting keeps the solution order stable. Folders without a readable
            // solution.json yield null and are skipped.
            foreach (string folder in Directory.GetDirectories(basePath).OrderBy(f => f, StringComparer.Ordinal))
            {
                SilverSolution solution = SilverSolution.Load(folder, application.Errors);
                if (solution != null)
                    application.Solutions.Add(solution);
            }
        }
        catch (Exception e)
        {
            application.Errors.Add(new Error($"Loading the application from {basePath} failed: {e.Message}"));
        }
        return application;
    }

    /// <summary>Reads a JSON file with JsonSettings; a missing, empty or broken file adds an error naming it and gives null.</summary>
    internal static T ReadJson<T>(string file, Errors errors) where T : class
    {
        try
        {
            // An empty file or a JSON null deserializes to null, which is turned into an exception
            // so that it is reported like a parse failure.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(file), JsonSettings)
                ?? throw new JsonException("the file is empty");
        }
        catch (Exception e)
        {
            errors.Add(new Error($"{file}: {e.Message}"));
            return null;
        }
    }
}
