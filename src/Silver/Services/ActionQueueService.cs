using Silver.BusinessEntities;
using Silver.Models.Actions;

namespace Silver.Services;

/// <summary>The application-wide queue of running user actions, grouped by user.</summary>
public interface IActionQueueService
{
    Dictionary<string, List<ActionHandler>> InQueueActions { get; }
    event Action<ActionHandler> OnActionHandlerStarted;
    event Action<ActionHandler> OnActionHandlerCompleted;
    event Action<string> OnUserDebounceCompletion;
    Task<List<ActionHandler>> GetUsersActiveActions(SilverUserSession user, string actionId, string entityKey);
    Task CancelAction(ActionHandler handler);
    Task CleanCompletedTasks();
}

public class ActionQueueService : IActionQueueService
{
    public Dictionary<string, List<ActionHandler>> InQueueActions { get; } = new();
    public event Action<ActionHandler> OnActionHandlerStarted;
    public event Action<ActionHandler> OnActionHandlerCompleted;
    public event Action<string> OnUserDebounceCompletion;

    /// <summary>The user's unfinished handlers of that action on that record.</summary>
    public Task<List<ActionHandler>> GetUsersActiveActions(SilverUserSession user, string actionId, string entityKey)
    {
        lock (InQueueActions)
        {
            if (user?.CurrentUserName == null || !InQueueActions.TryGetValue(user.CurrentUserName, out List<ActionHandler> handlers))
                return Task.FromResult(new List<ActionHandler>());
            return Task.FromResult(handlers.Where(h => !h.IsCompleted && h.UserAction?.ActionId == actionId
                && h.BusinessEntity?.KeyProperty?.ValueToString == entityKey).ToList());
        }
    }

    public Task CancelAction(ActionHandler handler) => handler.CancelAsync();

    public Task CleanCompletedTasks()
    {
        lock (InQueueActions)
        {
            foreach (string user in InQueueActions.Keys.ToList())
            {
                InQueueActions[user].RemoveAll(h => h.IsCompleted);
                if (InQueueActions[user].Count == 0)
                    InQueueActions.Remove(user);
            }
        }
        return Task.CompletedTask;
    }
}

/// <summary>One queued or running user action.</summary>
public class ActionHandler
{
    public UserAction UserAction { get; set; }
    public SilverUserSession User { get; set; }
    public IBusinessEntity BusinessEntity { get; set; }
    public DateTime StartedAt { get; set; } = DateTime.Now;
    public string DisplayLabel { get; set; }
    public Task Task { get; set; }
    public CancellationTokenSource Cancellation { get; } = new();
    public bool IsCompleted => Task?.IsCompleted ?? false;

    public Task CancelAsync() => Cancellation.CancelAsync();
}
