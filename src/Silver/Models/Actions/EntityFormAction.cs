namespace Silver.Models.Actions;

/// <summary>An action step that opens an entity form.</summary>
public interface IEntityFormAction
{
    bool UpsertOnConfirm { get; }
}

public class UpdateEntityFormAction : IEntityFormAction
{
    public bool UpsertOnConfirm { get; set; }
}
