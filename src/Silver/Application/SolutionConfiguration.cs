using Newtonsoft.Json;
using Silver.Core;
using Silver.Models.EditModel.Solution;

namespace Silver.Application;

/// <summary>A solution's own settings (its solution.json).</summary>
public class SolutionConfiguration
{
    public string ID { get; set; }
    public string Name { get; set; }
    public string Logo { get; set; }
    public SolutionUserManagement SolutionUserManagement { get; set; } = new();
    public DirectoryManagement DirectoryManagement { get; set; } = new();
    [JsonIgnore] public Errors Errors { get; } = new();
}

public class SolutionUserManagement
{
    /// <summary>Name of the controller whose records are the solution's users.</summary>
    public string UserController { get; set; }
    /// <summary>Name of the controller whose records (with a Code) are the roles a user's Roles name.</summary>
    public string RoleController { get; set; }
    /// <summary>Outside sign-in providers; null when there are none.</summary>
    public List<OAuth2Authentication> ExternalAuthentications { get; set; }
}

public class DirectoryManagement
{
    public List<DirectoryConfiguration> Directories { get; set; } = new();
}

/// <summary>A folder holding the solution's files, shown under DirectoryName.</summary>
public class DirectoryConfiguration
{
    public string DirectoryName { get; set; }
    public string Path { get; set; }
}
