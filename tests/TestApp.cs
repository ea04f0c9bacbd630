using System.Reflection;
using Silver.Application;

namespace Silver.Tests;

/// <summary>
/// The application object is process-wide: tests that load it run one at a time in this collection.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class TestApp
{
    public const string Name = "SilverApplication";

    public static string SolutionsPath => Path.Combine(AppContext.BaseDirectory, "Solutions");

    /// <summary>Forgets the loaded application, so the next start loads it again as a fresh process would.</summary>
    public static void Forget() =>
        typeof(SilverApplication).GetProperty(nameof(SilverApplication.Instance))!.SetValue(null, null);
}
