using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Models.EditModel.Controller;

namespace Silver.BusinessControllers;

/// <summary>Configuration of a business controller.</summary>
public class BusinessControllerConfiguration
{
    public string Name { get; set; }

    public string UiName { get; set; }

    public string Icon { get; set; }

    public bool ShowSaveAndNew { get; set; }

    public bool ShowSaveAndCopy { get; set; }

    public BusinessEntityListConfiguration MainListConfiguration { get; set; } = new();

    /// <summary>Other lists of the controller, chosen by name (?listname=) instead of the main list.</summary>
    public List<BusinessEntityListConfiguration> ListConfigurations { get; set; } = new();

    /// <summary>Filters a list opens with when its address names no search field.</summary>
    public List<SearchFieldModel> DefaultSearchFields { get; set; } = new();

    public List<BusinessSubController> SubControllers { get; set; } = new();

    public KanbanModel Kanban { get; set; }

    public EventTriggers EventTriggers { get; set; }

    public PermissionRules Permissions { get; set; }
}

/// <summary>Who may do what with a record: expressions over it (Silver.Services.Expressions); an empty rule allows.</summary>
public class PermissionRules
{
    public string Create { get; set; }
    public string Retrieve { get; set; }
    public string Update { get; set; }
    public string Delete { get; set; }
}

public class EventTriggers
{
    public List<EventTrigger> EventTrigger { get; set; } = new();
}
