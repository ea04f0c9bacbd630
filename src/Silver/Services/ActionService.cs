using Silver.Application;
using Silver.BusinessEntities;
using Silver.Configuration.Models;
using Silver.Core;
using Silver.Models.Actions;

namespace Silver.Services;

/// <summary>Runs user, event and background actions; asks the UI for input through its events.</summary>
public interface IActionService
{
    event Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource> OnConfirmActionRequest;
    event Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
    event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;
    event Action<Guid, string, byte[], TaskCompletionSource<bool>, CancellationTokenSource> OnDownloadFile;
    event Action<bool, string, Guid, CancellationTokenSource> OnLoading;
    event Action OnRefreshRequest;
    List<UserAction> GetUserActions(SilverSolution solution, string businessEntityName);
    Task<bool> EvaluateUserActionVisibility(SilverSolution solution, UserAction action, IBusinessEntity data);
    Task<bool> EvaluateUserActionEnable(SilverSolution solution, UserAction action, IBusinessEntity data);
    Task RunUserAction(SilverSolution solution, UserAction action, IBusinessEntity data, Guid stateId);
    Task RunEventAction(SilverSolution solution, SilverBusinessEntity sbe, EventActionType type);
    List<BackgroundAction> GetBackgroundActions(SilverSolution solution);
    Task RunBackgroundAction(SilverSolution solution, BackgroundAction action);
    Task SaveAction(SilverSolution solution, BackgroundAction action);
}

/// <summary>Runs the entities' event actions; no user or background actions are configured yet.</summary>
public class ActionService(IControllerService controllerService) : IActionService
{
    public event Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource> OnConfirmActionRequest;
    public event Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
    public event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;
    public event Action<Guid, string, byte[], TaskCompletionSource<bool>, CancellationTokenSource> OnDownloadFile;
    public event Action<bool, string, Guid, CancellationTokenSource> OnLoading;
    public event Action OnRefreshRequest;

    public List<UserAction> GetUserActions(SilverSolution solution, string businessEntityName) => [];
    public Task<bool> EvaluateUserActionVisibility(SilverSolution solution, UserAction action, IBusinessEntity data) => Task.FromResult(true);
    public Task<bool> EvaluateUserActionEnable(SilverSolution solution, UserAction action, IBusinessEntity data) => Task.FromResult(true);
    public Task RunUserAction(SilverSolution solution, UserAction action, IBusinessEntity data, Guid stateId) => Task.CompletedTask;

    /// <summary>
    /// Runs the entity's event actions of this type in order. Changes to the entity itself are saved once, then
    /// OnRefreshRequest asks the page to reload it, except after OnCreate: a new entity's page (/new) has no id to reload.
    /// </summary>
    public async Task RunEventAction(SilverSolution solution, SilverBusinessEntity sbe, EventActionType type)
    {
        bool changed = false;
        foreach (var action in sbe?.Configuration?.EventActions.Where(a => a.Type == type) ?? [])
        {
            object value = Expressions.Compute(action.Expression, sbe.Data);
            value = value is DBNull ? null : value;
            if (string.IsNullOrEmpty(action.Controller))
            {
                sbe.Data.Property(action.PropertyName).Value = value;
                changed = true;
                continue;
            }
            var record = await controllerService.GetNewSbe(action.Controller);
            record.Data.Property(action.PropertyName).Value = value;
            await controllerService.InsertSbeAsync(record.Data);
        }
        if (!changed) return;
        await controllerService.UpdateSbeAsync(sbe.Data);
        if (type != EventActionType.OnCreate) OnRefreshRequest?.Invoke();
    }

    public List<BackgroundAction> GetBackgroundActions(SilverSolution solution) => [];
    public Task RunBackgroundAction(SilverSolution solution, BackgroundAction action) => throw new NotSupportedException("Background actions cannot run yet.");
    public Task SaveAction(SilverSolution solution, BackgroundAction action) => Task.CompletedTask;
}
