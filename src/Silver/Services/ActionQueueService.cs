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
    Task Run(ActionHandler handler, Func<Task> work);
    Task<List<ActionHandler>> GetUsersActiveActions(SilverUserSession user, string actionId, string entityKey);
    Task CancelAction(ActionHandler handler);
    Task CleanCompletedTasks();
}

/// <summary>Keeps its handlers in the ActionHandlerRegistry, under the user's name.</summary>
public class ActionQueueService(ActionHandlerRegistry registry) : IActionQueueService
{
    public Dictionary<string, List<ActionHandler>> InQueueActions => registry.Handlers;
    public event Action<ActionHandler> OnActionHandlerStarted;
    public event Action<ActionHandler> OnActionHandlerCompleted;
    public event Action<string> OnUserDebounceCompletion;

    /// <summary>Queues the handler while work runs (work's task becomes the handler's Task); the queue forgets it when done.</summary>
    public async Task Run(ActionHandler handler, Func<Task> work)
    {
        lock (InQueueActions)
        {
            if (!InQueueActions.TryGetValue(UserKey(handler.User), out List<ActionHandler> handlers))
                InQueueActions[UserKey(handler.User)] = handlers = new();
            handlers.Add(handler);
        }
        OnActionHandlerStarted?.Invoke(handler);
        try
        {
            handler.Task = work();
            await handler.Task;
        }
        finally
        {
            await CleanCompletedTasks();
            OnActionHandlerCompleted?.Invoke(handler);
        }
    }

    /// <summary>The user's unfinished handlers of that action on that record.</summary>
    public Task<List<ActionHandler>> GetUsersActiveActions(SilverUserSession user, string actionId, string entityKey)
    {
        lock (InQueueActions)
        {
            if (!InQueueActions.TryGetValue(UserKey(user), out List<ActionHandler> handlers))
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

    private static string UserKey(SilverUserSession user) => user?.CurrentUserName ?? "";
}

/// <summary>The running user actions of the application by user name; the action queue keeps its handlers here.</summary>
public class ActionHandlerRegistry
{
    public Dictionary<string, List<ActionHandler>> Handlers { get; } = new();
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
