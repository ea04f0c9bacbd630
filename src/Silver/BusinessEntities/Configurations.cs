using Silver.Models.EditModel.BusinessEntity;
using Silver.Configuration;
using Silver.Models.Actions;

namespace Silver.BusinessEntities;

/// <summary>Configuration of a business entity within its controller.</summary>
public class SilverBusinessEntityConfiguration
{
    public string Name { get; set; }

    public string UiName { get; set; }

    public string BusinessControllerName { get; set; }

    public string BusinessEntityName { get; set; }

    public List<SilverCopyAction> CopyActions { get; set; } = new();

    public List<EventAction> EventActions { get; set; } = new();

    public SilverBusinessEntityConfigurationBase Base { get; set; } = new();
}

public class SilverBusinessEntityConfigurationBase
{
    public List<BusinessEntityPropertyMapping> PropertyMappings { get; set; } = new();

    public ReplyModeConfiguration ReplyModeConfiguration { get; set; }
}

public class SilverBusinessEntityConfigurationMapping
{
    /// <summary>Id of the grid layout used by the details page.</summary>
    public string DetailsPageLayout { get; set; }
}

/// <summary>Configuration of the entity data: its name and card template.</summary>
public class BusinessEntityConfiguration
{
    public string Name { get; set; }

    public string CardTemplate { get; set; }
}

/// <summary>Configuration of a list of business entities.</summary>
public class BusinessEntityListConfiguration
{
    public string Name { get; set; }

    public string ListViewMode { get; set; }

    public string GridTemplate { get; set; }

    public string GridContainerClass { get; set; }

    public int PageSize { get; set; } = 15;

    public BusinessEntityListConfigurationBase Base { get; set; } = new();
}

public class BusinessEntityListConfigurationBase
{
    public bool AllowSearch { get; set; }

    public bool ShowTitle { get; set; }

    public List<BusinessEntityPropertyMapping> ListPropertyMappings { get; set; } = new();
}
