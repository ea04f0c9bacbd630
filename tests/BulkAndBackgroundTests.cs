/*
 * Tests bulk actions in the Orders list and the BackgroundActionService scheduler, each on its own
 * copy of the sample that is deleted in finally. The bulk tests render the controller page in
 * bUnit as admin, open the Bulk Actions dialog and choose an action by its label. They then
 * compare either the listed row ids or the statuses written to Order.json. The background tests
 * write or edit the background actions and start the hosted service from the context's services
 * themselves. WaitFor polls until the expected runs are recorded, then the service is stopped and
 * disposed.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Silver.Application;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration.Models;
using Silver.Models.Actions;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Tests;

/// <summary>Bulk actions on the order list, and the background actions the program runs on their schedule.</summary>
[Collection(TestApp.Name)]
public class BulkAndBackgroundTests
{
    /// <summary>
    /// Upper limit for every wait and poll in this class.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Marks admin as authorized in bUnit's test authorization and also signs in through TestApp.
    /// The helper is synchronous, so it blocks on the sign-in.
    /// </summary>
    private static BunitContext Context(string copy)
    {
        var context = TestApp.Context(copy);
        context.AddAuthorization().SetAuthorized("admin");
        TestApp.SignIn(context).GetAwaiter().GetResult();
        return context;
    }

    /// <summary>
    /// The query string becomes the list's search. The action is picked by its visible option text,
    /// and the select is changed to that option's value attribute.
    /// </summary>
    private static IRenderedComponent<SilverControllerPage> OpenBulkActions(BunitContext context, string query, string action)
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Orders" + query);
        var page = context.Render<SilverControllerPage>(p => p.Add(x => x.ControllerName, "Orders"));
        page.WaitForElement("button[title='Bulk Actions']", Wait).Click();
        var select = page.WaitForElement(".e-dialog select", Wait);
        select.Change(select.QuerySelectorAll("option").First(o => o.TextContent == action).GetAttribute("value"));
        return page;
    }

    /// <summary>
    /// Only rows with an id attribute are counted, and each row's id is the order id.
    /// </summary>
    private static List<string> BulkRows(IRenderedComponent<SilverControllerPage> page) =>
        page.FindAll(".e-dialog tbody tr[id]").Select(r => r.Id).ToList();

    /// <summary>
    /// Reads the statuses straight from the copy's Order.json, so the comparison reflects what was
    /// saved to disk. The result maps OrderId to Status.
    /// </summary>
    private static Dictionary<string, string> Statuses(string copy) =>
        JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(File.ReadAllText(Path.Combine(copy, "Sample", "data", "Order.json")))
            .ToDictionary(r => r["OrderId"].ToString(), r => r["Status"].ToString());

    [Fact]
    public void BulkActionClosesExactlyTheTickedOrders()
    {
        string copy = TestApp.LoadCopy();
        try
        {
            using var context = Context(copy);
            var dialogs = context.Render<SfDialogProvider>();
            var before = Statuses(copy);
            var page = OpenBulkActions(context, "", "Close");
            // With no search, the dialog lists 15 orders before any is ticked.
            page.WaitForAssertion(() => Assert.Equal(15, BulkRows(page).Count), Wait);

            // Clicking a row ticks it.
            page.Find(".e-dialog tr[id='3']").Click();
            page.Find(".e-dialog tr[id='9']").Click();
            page.Find(".e-dialog button:contains('Run Action')").Click();
            // The confirmation is rendered by SfDialogProvider, so its Run button is found in that
            // render, not in the page.
            dialogs.WaitForElement("button:contains('Run')", Wait).Click();

            // Only orders 3 and 9 may change, both to Closed. Every other status must match its
            // value before the action.
            before["3"] = before["9"] = "Closed";
            page.WaitForAssertion(() => Assert.Equal(before, Statuses(copy)), Wait);
        }
        finally { Directory.Delete(copy, true); }
    }

    /// <summary>The dialog lists the rows of the list's search that the action is visible for, less (for Auto actions) those queued.</summary>
    [Theory]
    [InlineData("", ActionRunType.Auto, null, "1 3 4 6 7 9 10 12 13 15 16 18 19 21 22")]
    [InlineData("?operatorCustomer=EQ&Customer=Globex", ActionRunType.Auto, null, "1 6 16 21")]
    [InlineData("?operatorCustomer=EQ&Customer=Globex", ActionRunType.Auto, "6", "1 16 21")]
    [InlineData("?operatorCustomer=EQ&Customer=Globex", ActionRunType.SingleRun, "6", "1 6 16 21")]
    public void BulkRowsFollowTheSearchTheVisibilityAndTheQueue(string query, ActionRunType runType, string queued, string expected)
    {
        string copy = TestApp.LoadCopy();
        try
        {
            using var context = Context(copy);
            // Changes the run type on the loaded configuration of the close-order action.
            SilverApplication.Instance.Solutions[0].UserActions.First(a => a.ActionId == "close-order").ActionRunType = runType;
            if (queued != null)
            {
                // Loads order `queued` and puts an action handler for it into admin's queue. For
                // an Auto action that order drops out of the dialog; for a SingleRun action it
                // stays. For example, with the Globex search, 1 6 16 21 becomes 1 16 21.
                var order = context.Services.GetRequiredService<IControllerService>().GetSbeAsync("Orders", queued).Result;
                context.Services.GetRequiredService<IActionQueueService>().InQueueActions["admin"] = [new ActionHandler { BusinessEntity = order.Data,
                    UserAction = SilverApplication.Instance.Solutions[0].UserActions[1], User = context.Services.GetRequiredService<IUserService>()._loggedInUser }];
            }

            var page = OpenBulkActions(context, query, "Close");

            page.WaitForAssertion(() => Assert.Equal(expected, string.Join(" ", BulkRows(page))), Wait);
        }
        finally { Directory.Delete(copy, true); }
    }

    [Fact]
    public async Task ProgramRunsThePublishedBackgroundActionAsItsOwnerAndRecordsTheRun()
    {
        string copy = TestApp.LoadCopy();
        try
        {
            using var context = TestApp.Context(copy);
            // The test starts and stops this hosted service itself.
            var service = context.Services.GetServices<IHostedService>().OfType<BackgroundActionService>().Single();
            var solution = SilverApplication.Instance.Solutions[0];
            var actions = context.Services.GetRequiredService<IActionService>();
            var controllers = context.Services.GetRequiredService<IControllerService>();
            // Counts the Checks rows before the run, reading up to 1000.
            int checks = (await controllers.GetSbelAsync("Checks", take: 1000)).Count;
            // The tests' copy of the sample may hold runs of the program started by other tests.
            var sample = actions.GetBackgroundActions(solution).Single();
            // Clears the recorded runs and saves them, so the single run awaited below is the one
            // made by this test.
            sample.SuccessFullRuns.Clear();
            await actions.SaveAction(solution, sample);

            await service.StartAsync(default);
            try
            {
                WaitFor(() => Assert.Single(actions.GetBackgroundActions(solution).Single().SuccessFullRuns));
            }
            finally { await service.StopAsync(default); service.Dispose(); }

            var after = await controllers.GetSbelAsync("Checks", take: 1000);
            // The run adds exactly one Check. Its text shows the owner's name, which shows the
            // action ran as its owner.
            Assert.Equal(checks + 1, after.Count);
            Assert.Equal("Checked by Ada Admin", after.Last().Data.Property("Text").ValueToString);
        }
        finally { Directory.Delete(copy, true); }
    }

    /// <summary>
    /// One pass of the scheduler over the action and a due one-time action of the same owner listed after it: once that
    /// one has run, the action has run or been skipped. Offsets are minutes from now; runs are minutes ago.
    /// </summary>
    [Theory]
    [InlineData("1", true, 60, null, BackgroundWorkerRecurrentTypes.minutes, 1, 0, "", false)]    // not started
    [InlineData("1", true, -60, -1, BackgroundWorkerRecurrentTypes.minutes, 1, 0, "", false)]     // ended
    [InlineData("1", true, -60, 60, BackgroundWorkerRecurrentTypes.minutes, 1, 0, "", true)]      // before its end
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.minutes, 0, 0, "30", false)] // one-time, done
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.minutes, 1, 2, "10 5", false)] // tries used up
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.minutes, 1, 3, "10 5", true)]  // tries left, due
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.hours, 1, 0, "30", false)]   // not due yet
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.hours, 1, 0, "61", true)]    // due
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.weekly, 1, 0, "8640", false)] // 6 days ago
    [InlineData("1", true, -60, null, BackgroundWorkerRecurrentTypes.weekly, 1, 0, "11520", true)] // 8 days ago
    [InlineData("1", false, -60, null, BackgroundWorkerRecurrentTypes.minutes, 1, 0, "", false)]  // unpublished
    [InlineData("99", true, -60, null, BackgroundWorkerRecurrentTypes.minutes, 1, 0, "", false)]  // no such owner
    public async Task SchedulerRunsAnActionOnlyWhenItIsDue(string owner, bool published, int startAt, int? endAt,
        BackgroundWorkerRecurrentTypes type, int every, int tries, string runsAgo, bool runs)
    {
        string copy = TestApp.LoadCopy();
        try
        {
            // Every time is taken from this single now. For example, "10 5" gives two runs, 10 and
            // 5 minutes ago. With tries 2 those two runs use the tries up, and with tries 3 one is
            // left. For hourly runs, a run 30 minutes ago is not yet due, while one 61 minutes ago
            // is. For weekly runs, 8640 minutes is 6 days and 11520 is 8 days.
            var now = DateTime.Now;
            var runs0 = runsAgo.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(m => now.AddMinutes(-int.Parse(m))).ToList();
            // Case writes 'case' to Checks whenever it runs. Last started a day ago and comes
            // after Case in the file, so its first run marks that the pass has already dealt with
            // Case.
            var action = new BackgroundAction { Name = "Case", UserId = owner, Published = published, StartAt = now.AddMinutes(startAt),
                EndAt = endAt == null ? null : now.AddMinutes(endAt.Value), RecurrentType = type, RecurrentValue = every,
                NumberOfTries = tries, SuccessFullRuns = runs0, Controller = "Checks", PropertyName = "Text", Expression = "'case'" };
            var last = new BackgroundAction { Name = "Last", UserId = "1", Published = true, StartAt = now.AddDays(-1),
                Controller = "Checks", PropertyName = "Text", Expression = "'last'" };
            // The file is written before the context is built on the copy, so the actions below
            // are read from it.
            File.WriteAllText(Path.Combine(copy, "Sample", "backgroundactions.json"), JsonConvert.SerializeObject(new[] { action, last }, SilverApplication.JsonSettings));
            using var context = TestApp.Context(copy);
            var service = context.Services.GetServices<IHostedService>().OfType<BackgroundActionService>().Single();
            var actions = context.Services.GetRequiredService<IActionService>();
            var solution = SilverApplication.Instance.Solutions[0];

            await service.StartAsync(default);
            try
            {
                WaitFor(() => Assert.Single(actions.GetBackgroundActions(solution).Single(a => a.Name == "Last").SuccessFullRuns));
                // Once Last has run, Case must hold its earlier runs plus one more only when it
                // was due.
                WaitFor(() => Assert.Equal(runs0.Count + (runs ? 1 : 0), actions.GetBackgroundActions(solution).Single(a => a.Name == "Case").SuccessFullRuns.Count));
            }
            finally { await service.StopAsync(default); service.Dispose(); }
            var checks = await context.Services.GetRequiredService<IControllerService>().GetSbelAsync("Checks", take: 1000);
            // A Check with the text 'case' exists only if Case ran.
            Assert.Equal(runs ? 1 : 0, checks.Count(c => c.Data.Property("Text").ValueToString == "case"));
        }
        finally { Directory.Delete(copy, true); }
    }

    [Fact]
    public async Task AnActionThatFailsLeavesTheOthersOfThePassToRun()
    {
        string copy = TestApp.LoadCopy();
        try
        {
            // Failing names a controller that does not exist, so running it fails.
            var failing = new BackgroundAction { Name = "Failing", UserId = "1", Published = true, StartAt = DateTime.Now.AddDays(-1),
                Controller = "NoSuch", PropertyName = "Text", Expression = "'x'" };
            var last = new BackgroundAction { Name = "Last", UserId = "1", Published = true, StartAt = DateTime.Now.AddDays(-1),
                Controller = "Checks", PropertyName = "Text", Expression = "'last'" };
            File.WriteAllText(Path.Combine(copy, "Sample", "backgroundactions.json"), JsonConvert.SerializeObject(new[] { failing, last }, SilverApplication.JsonSettings));
            using var context = TestApp.Context(copy);
            var service = context.Services.GetServices<IHostedService>().OfType<BackgroundActionService>().Single();
            var actions = context.Services.GetRequiredService<IActionService>();
            var solution = SilverApplication.Instance.Solutions[0];

            await service.StartAsync(default);
            try
            {
                // Last still runs after Failing in the same pass.
                WaitFor(() => Assert.Single(actions.GetBackgroundActions(solution).Single(a => a.Name == "Last").SuccessFullRuns));
            }
            finally { await service.StopAsync(default); service.Dispose(); }
            // The failed action records no successful run.
            Assert.Empty(actions.GetBackgroundActions(solution).Single(a => a.Name == "Failing").SuccessFullRuns);
        }
        finally { Directory.Delete(copy, true); }
    }

    /// <summary>
    /// Retries the assertion every 50 ms. Failures are swallowed until the deadline; after that,
    /// the exception filter no longer matches and the last failure propagates.
    /// </summary>
    private static void WaitFor(Action assertion)
    {
        for (var until = DateTime.Now + Wait; ; Thread.Sleep(50))
        {
            try { assertion(); return; }
            catch (Exception) when (DateTime.Now < until) { }
        }
    }
}
