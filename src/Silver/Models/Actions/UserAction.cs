using Silver.Models.SilverModels;

namespace Silver.Models.Actions;

/// <summary>An action a user starts from a button or in bulk on a list.</summary>
public class UserAction
{
    public string ActionId { get; set; }
    public string Name { get; set; }
    public string TargetController { get; set; }
    public bool Published { get; set; }
    public ActionRunType ActionRunType { get; set; }
    public bool AllowBulk { get; set; }
    public bool AllowCancel { get; set; }
    public bool SingleRun { get; set; }
    public SilverButtonStyle ButtonStyle { get; set; } = new();
    /// <summary>Where the button shows: an expression over the record (Silver.Services.Expressions); empty is everywhere.</summary>
    public string Visible { get; set; }
    /// <summary>Where the button can be clicked; read as Visible.</summary>
    public string Enable { get; set; }
    /// <summary>What the action does, step by step: AlertAction, ConfirmAction, InputAction, UpdateEntityFormAction, ReturnAction, DownloadFileAction, WaitAction.</summary>
    public List<object> Steps { get; set; } = new();
}

public enum ActionRunType { UserClicked, Auto, OnNavigate, SingleRun }

/// <summary>Older name of <see cref="ActionRunType"/>; its members are ActionRunType values.</summary>
public static class UserActionRunType
{
    public const ActionRunType UserClicked = ActionRunType.UserClicked;
}
