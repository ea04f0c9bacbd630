using System.Collections.Concurrent;
using Newtonsoft.Json;
using Silver.Application;

namespace Silver.Services;

/// <summary>
/// The records of one business entity: a JSON array of objects (property name to value) in the solution's data folder,
/// data/&lt;entity&gt;.json. Every read and write of a file holds that file's lock.
/// </summary>
public static class RecordStore
{
    private static readonly ConcurrentDictionary<string, object> Locks = new();

    public static string FilePath(SilverSolution solution, string entityName) =>
        Path.Combine(solution.ConfigurationManager.Path ?? "", "data", entityName + ".json");

    public static List<Dictionary<string, object>> Read(SilverSolution solution, string entityName)
    {
        string file = FilePath(solution, entityName);
        lock (Locks.GetOrAdd(file, _ => new object()))
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(file)) ?? new() : new();
    }

    /// <summary>Reads the records, lets change alter them and writes them back, all under the file's lock.</summary>
    public static T Change<T>(SilverSolution solution, string entityName, Func<List<Dictionary<string, object>>, T> change)
    {
        string file = FilePath(solution, entityName);
        lock (Locks.GetOrAdd(file, _ => new object()))
        {
            var records = File.Exists(file) ? JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(file)) ?? new() : new();
            T result = change(records);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(records, Formatting.Indented));
            return result;
        }
    }
}
