/*
 * Exercises the program's actions through bunit against a temporary copy of the sample solutions.
 * It covers an input form filled from a data table, the order's Review action (inputs,
 * confirmation, write-back and file download), a controller method button, a visibility rule, and
 * the action queue with cancel. Each test builds its own signed-in context. Results are read back
 * through the controller service rather than from markup. Membership of the TestApp collection
 * keeps these tests from running in parallel with the other classes in that collection.
 */
using Silver.Models.ViewModels;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.Components.User;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Actions;
using Silver.Models.Template;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Tests;

[Collection(TestApp.Name)]
public class ActionTests
{
    /// <summary>
    /// Upper bound for every WaitForElement and WaitForAssertion here, since actions render and
    /// finish asynchronously.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>A bunit context with the program's services over a temp copy of the sample solutions.</summary>
    private static BunitContext Context()
    {
        // LoadCopy gives a fresh copy, so records written by a test do not leak into the sample or
        // into other tests. SignIn is awaited synchronously because this helper is not async.
        var context = TestApp.Context(TestApp.LoadCopy());
        context.AddAuthorization();
        TestApp.SignIn(context).GetAwaiter().GetResult();
        return context;
    }

    /// <summary>
    /// Builds the edit state that BEView reads, for the Orders record with the given id, from the
    /// controller service's current solution.
    /// </summary>
    private static async Task<SbeEditState> OrderState(BunitContext context, string id)
    {
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var sbc = controllers.GetController("Orders");
        // A card keeps the entity view from drawing the form's inputs, which this test does not need.
        return new SbeEditState(controllers.GetCurrentSolution(), sbc, await controllers.GetSbeAsync(sbc, id), new BeCard { HtmlContent = "<p>order</p>" }, context.Services);
    }

    /// <summary>
    /// Cascades the solution under the name Solution and the state under the name SbeEditState,
    /// then renders BEView inside both.
    /// </summary>
    private static IRenderedComponent<CascadingValue<SilverSolution>> RenderView(BunitContext context, SbeEditState state) =>
        context.Render<CascadingValue<SilverSolution>>(p => p.Add(x => x.Name, "Solution").Add(x => x.Value, state.Solution)
            .AddChildContent<CascadingValue<SbeEditState>>(s => s.Add(x => x.Name, "SbeEditState").Add(x => x.Value, state).AddChildContent<BEView>()));

    /// <summary>
    /// Fetches the record again from the controller service, so the assertion sees what was stored
    /// rather than what the view shows. ValueToString gives the value as text, e.g. "5" for the
    /// quantity written as the number 5.
    /// </summary>
    private static async Task<string> Stored(BunitContext context, string id, string property) =>
        (await context.Services.GetRequiredService<IControllerService>().GetSbeAsync("Orders", id)).Data.Property(property).ValueToString;

    /// <summary>
    /// The dropdown takes its rows from the variable "rows", which the action brings in as a
    /// DataTable. Ids come from Code and labels from the text column. With the misspelt "Nmae" no
    /// label matches, so "Alpha" never appears in the markup.
    /// </summary>
    [Theory]
    [InlineData("Name", true)]
    [InlineData("Nmae", false)]
    public void AnInputListedFromATableShowsItsRowsAndNoneWhenAColumnNameIsMisspelt(string textColumn, bool listed)
    {
        using var context = Context();
        var table = new System.Data.DataTable();
        table.Columns.Add("Code");
        table.Columns.Add("Name");
        table.Rows.Add("A", "Alpha");
        var parameter = new InputActionParameter { Id = "pick", InputType = InputActionTypes.Dropdown, InputValue = "",
            InputSettings = new SourceBaseSettings { SourceType = InputSourceType.Variable, TargetVariable = "rows", DataTableIdColumn = "Code", DataTableTextColumn = textColumn } };
        var action = new InputAction { InputParameters = [parameter], IncomingVariable = [new ActionVariable(null, "rows", table, ActionVariableTypes.DataTable)] };

        var form = context.Render<Silver.Blazor.Components.General.InputForm.InputFormComponent>(p => p.Add(x => x.InputAction, action).Add(x => x.InputParameter, parameter));

        Assert.Equal(listed, form.Markup.Contains("Alpha"));
    }

    [Fact]
    public async Task ReviewButtonAsksForInputsRefusesAnEmptyOneConfirmsWritesTheOrderAndDownloadsTheFile()
    {
        using var context = Context();
        // Renders the provider that shows the dialog service's pending confirm. The Write button
        // clicked later lives in its markup, not in the view's.
        var dialogs = context.Render<SfDialogProvider>();
        var view = RenderView(context, await OrderState(context, "3"));

        // The click task is kept rather than awaited, because its handler only finishes once the
        // whole action has run. That needs the form submissions and the Write click below to
        // happen first.
        var run = view.WaitForElement("button:contains('Review')", Wait).ClickAsync(new());
        // The first submit is deliberately empty, so the form refuses it with the "Status field is
        // empty" message before the fields are filled.
        view.WaitForElement("form", Wait).Submit();
        view.WaitForAssertion(() => Assert.Contains("Status field is empty", view.Markup), Wait);
        view.Find("form input[type=number]").Change("5");
        view.Find("form input[type=text]").Change("Packed");
        view.Find("form").Submit();
        dialogs.WaitForElement("button:contains('Write')", Wait).Click();
        await run;

        Assert.Equal("5", await Stored(context, "3", "Quantity"));
        Assert.Equal("Packed", await Stored(context, "3", "Status"));
        // The download goes through the JS call downloadFromByteArray. Its first argument's
        // fileName property is read by reflection because its type is not named here.
        var download = context.JSInterop.VerifyInvoke("downloadFromByteArray").Arguments[0];
        Assert.Equal("order-review.txt", download.GetType().GetProperty("fileName").GetValue(download));
    }

    /// <summary>
    /// Runs the order's Ship button and checks the status it stores. It also checks that the
    /// state's refresh event is raised.
    /// </summary>
    [Fact]
    public async Task MethodButtonRunsTheControllersExtendedMethod()
    {
        using var context = Context();
        var state = await OrderState(context, "3");
        bool refreshed = false;
        state.OnRefreshRequest += () => refreshed = true;
        var view = RenderView(context, state);
        // The order's layout loads its lines too; the button is clicked once they are shown.
        view.WaitForAssertion(() => Assert.Contains("Canopy", view.Markup), Wait);

        view.WaitForElement("button:contains('Ship')", Wait).Click();

        view.WaitForAssertion(() => Assert.True(refreshed), Wait);
        Assert.Equal("Shipped", await Stored(context, "3", "Status"));
    }

    /// <summary>
    /// The Review action's visibility rule holds for order 3 and fails for order 2. The rule is
    /// evaluated directly through the action service.
    /// </summary>
    [Theory]
    [InlineData("3", true)]
    [InlineData("2", false)]
    public async Task ReviewShowsOnlyWhereItsVisibilityRuleHolds(string id, bool visible)
    {
        using var context = Context();
        var state = await OrderState(context, id);
        var review = state.UserActions.Single(a => a.ActionId == "review-order");

        Assert.Equal(visible, await context.Services.GetRequiredService<IActionService>().EvaluateUserActionVisibility(state.Solution, review, state.Sbe.Data));
    }

    /// <summary>
    /// Runs Review without any UI; handlers on the service's events answer the input, confirm and
    /// download requests. When the confirm is declined, order 3 keeps its quantity 2 and status
    /// Open and no file is produced. Refresh is raised and the queue ends empty in both cases.
    /// </summary>
    [Theory]
    [InlineData(true, "5", "Packed", "Order 3: quantity 5, status Packed")]
    [InlineData(false, "2", "Open", null)]
    public async Task RunUserActionWritesTheInputsAndDownloadsOnlyWhenTheConfirmIsAnswered(bool confirm, string quantity, string status, string file)
    {
        using var context = Context();
        var state = await OrderState(context, "3");
        var actions = context.Services.GetRequiredService<IActionService>();
        string downloaded = null;
        bool refreshed = false;
        actions.OnInputActionRequest += (id, input, answer, _) =>
        {
            // The first parameter is the quantity and the second the status. Setting the result on
            // the answer resumes the action.
            input.InputParameters[0].InputValue = 5;
            input.InputParameters[1].InputValue = "Packed";
            answer.SetResult(true);
        };
        actions.OnConfirmActionRequest += (alert, answer, _) => answer.SetResult(confirm);
        // The file bytes are decoded as UTF-8 so the expected text can be compared directly.
        actions.OnDownloadFile += (stateId, name, bytes, answer, _) => { downloaded = System.Text.Encoding.UTF8.GetString(bytes); answer.TrySetResult(true); };
        actions.OnRefreshRequest += () => refreshed = true;

        await actions.RunUserAction(state.Solution, state.UserActions.Single(a => a.ActionId == "review-order"), state.Sbe.Data, state.StateId);

        Assert.Equal(quantity, await Stored(context, "3", "Quantity"));
        Assert.Equal(status, await Stored(context, "3", "Status"));
        Assert.Equal(file, downloaded);
        Assert.True(refreshed);
        Assert.Empty(context.Services.GetRequiredService<IActionQueueService>().InQueueActions);
    }

    /// <summary>
    /// Starts the long job, cancels it from the queue list, and accepts the cancel confirmation.
    /// Afterwards the queue is empty, its toggle button has disappeared, and the order's status is
    /// still Open.
    /// </summary>
    [Fact]
    public async Task LongActionShowsInTheQueueAndCancelStopsIt()
    {
        using var context = Context();
        var dialogs = context.Render<SfDialogProvider>();
        var state = await OrderState(context, "3");
        // Started without awaiting, so the job is still in the queue when the list is rendered and
        // opened.
        var run = context.Services.GetRequiredService<IActionService>().RunUserAction(state.Solution, state.UserActions.Single(a => a.ActionId == "long-job"), state.Sbe.Data, state.StateId);
        var queue = context.Render<UserActionQueueList>(p => p.Add(x => x.AccessType, UserActionQueueList.ActionHandlerAccessLevel.All));

        queue.Find("button[title='Action Queue']").Click();
        queue.WaitForAssertion(() => Assert.Contains("Long job", queue.Find("table").TextContent), Wait);
        queue.Find("table button").Click();
        dialogs.WaitForElement("button:contains('Accept')", Wait).Click();
        await run;

        Assert.Empty(context.Services.GetRequiredService<IActionQueueService>().InQueueActions);
        queue.WaitForAssertion(() => Assert.Empty(queue.FindAll("button[title='Action Queue']")), Wait);
        Assert.Equal("Open", await Stored(context, "3", "Status"));
    }

    /// <summary>
    /// Tests the queue service on its own. While the handler's work is unfinished, the handler is
    /// returned only for its own user and action id, not for another action id or another user.
    /// Completing the work removes it and raises started, then completed.
    /// </summary>
    [Fact]
    public async Task QueueKeepsAHandlerUnderItsUserUntilItsWorkCompletes()
    {
        var queue = new ActionQueueService(new ActionHandlerRegistry());
        var events = new List<string>();
        queue.OnActionHandlerStarted += h => events.Add("started");
        queue.OnActionHandlerCompleted += h => events.Add("completed");
        var user = new SilverUserSession { CurrentUserName = "ann" };
        var handler = new ActionHandler { User = user, UserAction = new UserAction { ActionId = "a" } };
        var work = new TaskCompletionSource();

        // Run is not awaited yet; the TaskCompletionSource keeps the work pending until SetResult
        // below.
        var run = queue.Run(handler, () => work.Task);

        Assert.Same(handler, Assert.Single(await queue.GetUsersActiveActions(user, "a", null)));
        Assert.Empty(await queue.GetUsersActiveActions(user, "b", null));
        Assert.Empty(await queue.GetUsersActiveActions(new SilverUserSession { CurrentUserName = "bob" }, "a", null));
        work.SetResult();
        await run;
        Assert.Empty(queue.InQueueActions);
        Assert.Equal(["started", "completed"], events);
    }
}
