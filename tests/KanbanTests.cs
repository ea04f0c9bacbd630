/*
 * Renders the Tasks controller page as a Kanban board with one column per value of the Status
 * lookup, on a temp copy of the sample so that moving cards can write Task.json. The constructor
 * signs in as admin before any render, and Dispose deletes the copy. Board flattens the columns
 * into a string such as "To do:1,3,5|Doing:2|Done:4,6" so a whole layout can be compared in one
 * assertion. StoredStatus reads the saved status key straight from disk, which separates what was
 * persisted from what is drawn. The last test runs a grouped count method through the method
 * evaluator without rendering.
 */
using System.Data;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Silver.Blazor.Components.Pages;
using Silver.Models.Actions;
using Silver.Services;

namespace Silver.Tests;

/// <summary>the Tasks page as a Kanban board of its Status lookup, on a temp copy of the sample (moves write records).</summary>
[Collection(TestApp.Name)]
public class KanbanTests : IDisposable
{
    private readonly string solutions = TestApp.LoadCopy();
    private readonly BunitContext context;

    public KanbanTests()
    {
        context = TestApp.Context(solutions);
        // Authorization and sign-in must be in place before any render, since the board is built
        // for the signed-in user.
        context.AddAuthorization().SetAuthorized("admin");
        TestApp.SignIn(context).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        context.Dispose();
        Directory.Delete(solutions, true);
    }

    private IRenderedComponent<SilverControllerPage> RenderTasks(string query = "")
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Tasks" + query);
        var page = context.Render<SilverControllerPage>(p => p.Add(x => x.ControllerName, "Tasks"));
        // The sample's Status lookup has three values, so three columns mean the board has
        // finished loading.
        page.WaitForState(() => page.FindAll(".e-kanban-column").Count == 3);
        return page;
    }

    /// <summary>Each column as "title:card ids".</summary>
    private static string Board(IRenderedComponent<SilverControllerPage> page) =>
        string.Join("|", page.FindAll(".e-kanban-column").Select(c =>
            c.QuerySelector(".header-text").TextContent + ":" + string.Join(",", c.QuerySelectorAll(".e-card .p-2").Select(x => x.Id))));

    /// <summary>
    /// Status is stored as the lookup key ("1", "2", "3"), while the columns show the lookup text.
    /// </summary>
    private string StoredStatus(int id) =>
        (string)JArray.Parse(File.ReadAllText(Path.Combine(solutions, "Sample", "data", "Task.json"))).Single(r => (int)r["TaskId"] == id)["Status"];

    [Theory]
    [InlineData("", "To do:1,3,5|Doing:2|Done:4,6")]
    [InlineData("?operatorTitle=Contains&Title=order", "To do:3|Doing:|Done:")]
    public void TasksStandInTheColumnOfTheirStatusTextWithinTheSearch(string query, string board)
    {
        var page = RenderTasks(query);

        page.WaitForAssertion(() => Assert.Equal(board, Board(page)));
    }

    [Fact]
    public void ACardTemplateDrawsEachTaskFromItsRecord()
    {
        var solution = Silver.Application.SilverApplication.Instance.Solutions[0];
        var card = new Silver.Models.Template.BeCard { ControlId = Guid.NewGuid(), HtmlContent = "<b class=\"task-card\">Task {TaskId}: {Title}</b>" };
        solution.SolutionConfigurations.BusinessEntityCards.Add(card);
        solution.Controllers.Single(c => c.Configuration.Name == "Tasks").Configuration.Kanban.CardTemplate = card.ControlId.ToString();

        var page = RenderTasks();

        page.WaitForAssertion(() => Assert.Equal(6, page.FindAll(".e-card b.task-card").Count));
        Assert.StartsWith("Task 1: ", page.Find(".e-card b.task-card").TextContent);
    }

    [Fact]
    public void ATaskWithoutAStatusLeavesTheOtherTasksOnTheBoard()
    {
        string file = Path.Combine(solutions, "Sample", "data", "Task.json");
        var tasks = JArray.Parse(File.ReadAllText(file));
        // Task 7 has no Status at all, and the board must skip it without failing or dropping
        // tasks 1 to 6.
        tasks.Add(new JObject { ["TaskId"] = 7, ["Title"] = "No status" });
        File.WriteAllText(file, tasks.ToString());

        var page = RenderTasks();

        page.WaitForAssertion(() => Assert.Equal("To do:1,3,5|Doing:2|Done:4,6", Board(page)));
    }

    /// <summary>To do may go to Doing only, Doing anywhere, Done back to Doing only (the columns' TransitionValues).</summary>
    [Theory]
    [InlineData(2, "Done", "3", "To do:1,3,5|Doing:|Done:2,4,6")]
    [InlineData(4, "Doing", "2", "To do:1,3,5|Doing:2,4|Done:6")]
    [InlineData(1, "Done", "1", "To do:1,3,5|Doing:2|Done:4,6")]
    [InlineData(6, "To do", "3", "To do:1,3,5|Doing:2|Done:4,6")]
    public void MovingACardStoresTheColumnsStatusKeyUnlessItsColumnForbidsTheMove(int id, string column, string stored, string board)
    {
        var page = RenderTasks();

        // Each card's select sets the column; WaitForAssertion retries until the card is rendered.
        page.WaitForAssertion(() => page.FindAll(".e-card").Single(c => c.QuerySelector(".p-2").Id == id.ToString()).QuerySelector("select").Change(column));

        page.WaitForAssertion(() => Assert.Equal(board, Board(page)));
        Assert.Equal(stored, StoredStatus(id));
        // Rendering the page again checks that the layout comes from stored data and not only from
        // the page's state.
        Assert.Equal(board, Board(RenderTasks()));
    }

    [Fact]
    public void DoubleClickOpensTheTaskAndSavingAnEditUpdatesItsCard()
    {
        var page = RenderTasks();

        // The :has selector picks the card whose inner element has id 3, so a double click on it
        // opens task 3 in a dialog.
        page.Find(".e-card:has([id='3'])").DoubleClick();
        page.WaitForAssertion(() => page.FindAll(".e-dialog button").First(b => b.TextContent == "Edit").Click());
        page.WaitForAssertion(() => page.Find(".e-dialog input[type=text]").Change("Check the Umbrella order twice"));
        page.FindAll(".e-dialog button").First(b => b.TextContent.Trim() == "Update").Click();
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".e-dialog")));
        page.WaitForAssertion(() => Assert.Equal("Check the Umbrella order twice", page.Find("[id='3']").TextContent));
        // Editing the title must not move the card; it stays in To do.
        Assert.Equal("To do:1,3,5|Doing:2|Done:4,6", Board(page));
    }

    [Fact]
    public async Task DashboardsTasksPerStatusGroupsByTheStatusText()
    {
        // Counts TaskId per Status; ReturnParameters gives the single result a name.
        var method = new MethodAction { IsActive = true, Controller = "Tasks", GroupBy = "Status", Expression = "Count(TaskId)", ReturnParameters = [new() { ID = "s", Name = "PerStatus" }] };

        var result = await context.Services.GetRequiredService<IMethodEvaluator>().RunMethodCaller<ReturnAction>(null, method, "test");

        var rows = ((DataTable)result.ReturnResults[0].Variable).Rows.Cast<DataRow>().Select(r => $"{r["Status"]}={r["Value"]}");
        // Rows carry the status text, not the stored key, and the test expects them in this order.
        Assert.Equal(["Doing=1", "Done=2", "To do=3"], rows);
    }
}
