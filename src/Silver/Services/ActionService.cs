using System.Globalization;
using System.Text;
using Newtonsoft.Json;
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

/// <summary>
/// User actions are configured in the solution's actions.json (SilverSolution.UserActions), each for the controller it
/// names as TargetController; running one runs its steps in order and asks the UI through the events.
/// </summary>
public class ActionService(IControllerService controllerService, IUserService userService, IActionQueueService actionQueue) : IActionService
{
    public event Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource> OnConfirmActionRequest;
    public event Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
    public event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;
    public event Action<Guid, string, byte[], TaskCompletionSource<bool>, CancellationTokenSource> OnDownloadFile;
    public event Action<bool, string, Guid, CancellationTokenSource> OnLoading;
    public event Action OnRefreshRequest;

    /// <summary>The actions whose TargetController's main business entity is businessEntityName.</summary>
    public List<UserAction> GetUserActions(SilverSolution solution, string businessEntityName) =>
        solution.UserActions.Where(a => solution.Controllers.Any(c => c.Configuration.Name == a.TargetController
            && c.MainBusinessEntity?.Configuration?.Name == businessEntityName)).ToList();

    public Task<bool> EvaluateUserActionVisibility(SilverSolution solution, UserAction action, IBusinessEntity data) =>
        Task.FromResult(Expressions.IsTrue(action.Visible, data));

    public Task<bool> EvaluateUserActionEnable(SilverSolution solution, UserAction action, IBusinessEntity data) =>
        Task.FromResult(Expressions.IsTrue(action.Enable, data));

    /// <summary>
    /// Runs the steps in the action queue under the signed-in user; a refused confirm or input, a cancelled form or a
    /// cancel of the queued action ends it. The page is asked to refresh afterwards.
    /// </summary>
    public async Task RunUserAction(SilverSolution solution, UserAction action, IBusinessEntity data, Guid stateId)
    {
        var handler = new ActionHandler { UserAction = action, User = userService.GetLoggedInUser(), BusinessEntity = data,
            DisplayLabel = $"{data?.Configuration?.Name} {data?.EntityIdentifier}" };
        try
        {
            await actionQueue.Run(handler, () => RunSteps(action, data, stateId, handler.Cancellation));
        }
        catch (OperationCanceledException) { }
        OnRefreshRequest?.Invoke();
    }

    private async Task RunSteps(UserAction action, IBusinessEntity data, Guid stateId, CancellationTokenSource cancel)
    {
        // A copy per run: the inputs write their answers into the steps.
        var steps = JsonConvert.DeserializeObject<List<object>>(JsonConvert.SerializeObject(action.Steps, SilverApplication.JsonSettings), SilverApplication.JsonSettings);
        var context = new BaseAction();
        foreach (object step in steps)
        {
            cancel.Token.ThrowIfCancellationRequested();
            switch (step)
            {
                case AlertAction alert:
                    // Every entity form of the page listens and would open its own dialog for the one answer: the newest asks.
                    var ask = OnConfirmActionRequest?.GetInvocationList().Last() as Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource>;
                    if (!await Ask<bool>(answer => ask?.Invoke(alert, answer, cancel), cancel))
                        return;
                    break;
                case InputAction input:
                    input.IncomingVariable.AddRange(context.LocalVariables);
                    if (!await Ask<bool>(answer => OnInputActionRequest?.Invoke(action.ActionId, input, answer, cancel), cancel))
                        return;
                    context.LocalVariables.AddRange(input.InputParameters.Select(p => new ActionVariable(context, p.Id, p.InputValue, ActionVariableTypes.String)));
                    break;
                case IEntityFormAction form:
                    var sbc = controllerService.GetController(data);
                    var sbe = await controllerService.GetSbeAsync(sbc, data.EntityIdentifier);
                    sbe.Data = data;
                    var request = new SilverActionRequest { Parameters = { ["SilverBusinessController"] = sbc, ["SilverBusinessEntity"] = sbe, ["IEntityFormAction"] = form } };
                    var result = await Ask<SilverActionResult>(answer => OnSbeFormSubmit?.Invoke(action.ActionId, request, answer, cancel), cancel);
                    if (result.Result == SilverActionResult.SilverActionsResults.error)
                        return;
                    break;
                case ReturnAction returned:
                    foreach (var value in returned.ReturnResults)
                        data.Property(value.Name).Value = context.LocalVariables.FirstOrDefault(v => v.ID == value.ID)?.Variable ?? value.Variable;
                    OnLoading?.Invoke(true, $"Saving {data.Configuration.Name}", stateId, cancel);
                    await controllerService.UpdateSbeAsync(data);
                    OnLoading?.Invoke(false, null, stateId, cancel);
                    if (controllerService.Errors.Count > 0)
                        return;
                    break;
                case DownloadFileAction download:
                    byte[] file = Encoding.UTF8.GetBytes(Convert.ToString(Expressions.Compute(download.Content, data), CultureInfo.InvariantCulture));
                    await Ask<bool>(answer => OnDownloadFile?.Invoke(stateId, download.FileName, file, answer, cancel), cancel);
                    break;
                case WaitAction wait:
                    await Task.Delay(TimeSpan.FromSeconds(wait.Seconds), cancel.Token);
                    break;
            }
        }
    }

    /// <summary>Raises a request to the UI and waits for its answer, or for the action to be cancelled.</summary>
    private static async Task<T> Ask<T>(Action<TaskCompletionSource<T>> raise, CancellationTokenSource cancel)
    {
        var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        raise(answer);
        return await answer.Task.WaitAsync(cancel.Token);
    }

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

    private static readonly object BackgroundActionsLock = new();

    private static string BackgroundActionsFile(SilverSolution solution) =>
        Path.Combine(solution.ConfigurationManager.Path ?? "", "backgroundactions.json");

    /// <summary>The solution's backgroundactions.json, read anew on every call; none when the file is missing (a broken one is reported as the loader does).</summary>
    public List<BackgroundAction> GetBackgroundActions(SilverSolution solution)
    {
        string file = BackgroundActionsFile(solution);
        lock (BackgroundActionsLock)
            return File.Exists(file) ? SilverApplication.ReadJson<List<BackgroundAction>>(file, solution.ConfigurationManager.Errors) ?? [] : [];
    }

    /// <summary>Adds the action's record as the signed-in user (the owner); an unknown controller or property or a wrong expression throws, so the run is not recorded.</summary>
    public async Task RunBackgroundAction(SilverSolution solution, BackgroundAction action)
    {
        var owner = await userService.GetUserControllerEntity();
        var record = await controllerService.GetNewSbe(action.Controller);
        object value = Expressions.Compute(action.Expression, owner?.Data);
        record.Data.Property(action.PropertyName).Value = value is DBNull ? null : value;
        await controllerService.InsertSbeAsync(record.Data);
    }

    /// <summary>Writes the action back into backgroundactions.json in place of the one with its Name.</summary>
    public Task SaveAction(SilverSolution solution, BackgroundAction action)
    {
        lock (BackgroundActionsLock)
        {
            var actions = GetBackgroundActions(solution);
            int index = actions.FindIndex(a => a.Name == action.Name);
            if (index >= 0) actions[index] = action; else actions.Add(action);
            File.WriteAllText(BackgroundActionsFile(solution), JsonConvert.SerializeObject(actions, SilverApplication.JsonSettings));
        }
        return Task.CompletedTask;
    }
}
