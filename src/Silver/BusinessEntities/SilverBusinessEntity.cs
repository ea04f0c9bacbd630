/*
 * Wraps one record with its controller configuration, its linked lists and per-record status:
 * errors, a not-found flag and a selection flag. Name is null when there is no configuration.
 */
using Silver.Core;

namespace Silver.BusinessEntities;

/// <summary>A business entity record together with its configuration and linked lists.</summary>
public class SilverBusinessEntity
{
    public SilverBusinessEntityConfiguration Configuration { get; set; }

    public SilverBusinessEntityConfigurationMapping ConfigurationMapping { get; set; } = new();

    public IBusinessEntity Data { get; set; }

    public List<SilverBusinessEntityList> LinkedLists { get; set; } = new();

    public Errors Errors { get; set; } = new();

    public bool NotFound { get; set; }

    public bool IsSelected { get; set; }

    public string Name => Configuration?.Name;
}
