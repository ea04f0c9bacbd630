using Newtonsoft.Json;

namespace Silver.Models.EditModel;

/// <summary>Raises <see cref="Changed"/> when an edited configuration object changes.</summary>
public interface IChangeTracker
{
    event Action Changed;
}

public class ChangeTracker : IChangeTracker
{
    public event Action Changed;
}

/// <summary>Base of configuration objects that can be edited while shown.</summary>
public class BaseEditModel
{
    [JsonIgnore]
    public IChangeTracker ChangeTracker { get; } = new ChangeTracker();
}
