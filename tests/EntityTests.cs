/*
 * Drives the Orders entity page end to end on a private copy of the sample solutions, then reads
 * the JSON data files on disk to confirm what was written. The constructor gives each test its own
 * copy and bunit context, and Dispose deletes both, so tests can add, change and delete records
 * without affecting one another. Helpers navigate and render the page, find a field's input by its
 * label text and click an enabled button by its caption. Confirmations go through the dialog's
 * primary button. The last tests call the controller service, method evaluator and edit state
 * directly to check permission expressions and the Total trigger without the page.
 */
using AngleSharp.Dom;
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Silver.Application;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Tests;

/// <summary>Open, edit, save, create and delete an Order of a temp copy of the sample, through BusinessEntityPage.</summary>
[Collection(TestApp.Name)]
public class EntityTests : IDisposable
{
    /// <summary>
    /// A fresh temp copy per test instance, so every test starts from the same sample data and
    /// Dispose can delete it recursively.
    /// </summary>
    private readonly string solutions = TestApp.LoadCopy();
    private readonly BunitContext context;

    public EntityTests()
    {
        // The context is built over this copy, so every read and write by the rendered page goes
        // to the copy's data files.
        context = TestApp.Context(solutions);
        context.AddAuthorization();
    }

    public void Dispose()
    {
        context.Dispose();
        Directory.Delete(solutions, true);
    }

    /// <summary>
    /// Reads an entity's stored records straight from the copy's data folder, bypassing the
    /// services, so assertions see what was persisted. A missing file yields an empty list; this
    /// lets event tests count OrderEvent records before any exist.
    /// </summary>
    private List<JObject> Records(string entity)
    {
        string file = Path.Combine(solutions, "Sample", "data", entity + ".json");
        return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).Cast<JObject>().ToList() : [];
    }

    private IRenderedComponent<BusinessEntityPage> Open(string id, string query = "")
    {
        // Navigating first makes the NavigationManager URI match the rendered record, which the
        // delete and add tests later compare against.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo($"/Orders/{id}{query}");
        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, "Orders").Add(x => x.Id, id));
        // Blocks until either the edit form or the read-only order card is present, so callers
        // never query a page that is still loading.
        page.WaitForState(() => page.FindAll(".BeViewForm-container, .order-card").Count > 0);
        return page;
    }

    /// <summary>The input of the labelled field.</summary>
    private static IElement Input<T>(IRenderedComponent<T> page, string label) where T : IComponent =>
        page.FindAll(".sbep-container").First(d => d.QuerySelector(".label-inner .label").TextContent.Trim() == label).QuerySelector(".value input, .value textarea");

    /// <summary>
    /// The click runs inside WaitForAssertion, so a missing or still disabled button makes First
    /// throw and the lookup retries for up to three seconds.
    /// </summary>
    private static void Press<T>(IRenderedComponent<T> page, string text) where T : IComponent =>
        page.WaitForAssertion(() => page.FindAll("button:not([disabled])").First(b => b.TextContent.Trim() == text).Click(), TimeSpan.FromSeconds(3));

    [Fact]
    public void OpeningEditingAndSavingWritesTheFieldsAndRunsOnUpdateOnce()
    {
        var page = Open("3");
        Assert.Contains("Umbrella", page.Markup);

        Press(page, "Edit");
        // Changing the input fires the bound change event, which updates the record held by the
        // page's edit state.
        Input(page, "Customer").Change("Umbrella Corp");
        Input(page, "Quantity").Change("3");
        // The trigger recalculates Total from the new quantity; 107.7 on the page shows it ran
        // before Update is pressed.
        page.WaitForAssertion(() => Assert.Contains("107.7", page.Markup), TimeSpan.FromSeconds(3));
        Press(page, "Update");
        // Update only asks for confirmation; nothing is written until the dialog's primary button
        // is clicked.
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        page.WaitForAssertion(() =>
        {
            var order = Records("Order").Single(r => (int)r["OrderId"] == 3);
            Assert.Equal("Umbrella Corp", (string)order["Customer"]);
            Assert.Equal(107.7, (double)order["Total"], 3);
            // A Revision of 1 after a single save is the evidence that the update logic ran
            // exactly once.
            Assert.Equal(1, (int)order["Revision"]);
        });
        page.WaitForAssertion(() => Assert.Contains("Umbrella Corp", page.Find(".order-card").TextContent));

        // The saved record's new edit state still turns the card into the form.
        Press(page, "Edit");
        // After the save the page has a new edit state for the record, and Edit must still switch
        // to a form holding the saved value.
        page.WaitForAssertion(() => Assert.Equal("Umbrella Corp", Input(page, "Customer").GetAttribute("value")));
    }

    [Fact]
    public void AddNewWithPrefillCreatesARecordWithTheNextKeyAndRunsOnCreateOnce()
    {
        // Records already on disk before the page opens, so the test can check that exactly one
        // record was added.
        int count = Records("Order").Count;
        // Query string values prefill fields of the new record; the customer field is checked
        // right after rendering.
        var page = Open("new", "?Customer=Acme&Status=Open");
        Assert.Equal("Acme", Input(page, "Customer").GetAttribute("value"));

        Input(page, "Quantity").Change("2");
        Input(page, "Price").Change("5.5");
        Press(page, "Add");
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        page.WaitForAssertion(() =>
        {
            // The new record is expected at the end of the file and to carry the highest OrderId,
            // e.g. 6 if ids 1 to 5 already exist.
            var order = Records("Order").Last();
            Assert.Equal(count + 1, Records("Order").Count);
            Assert.Equal(Records("Order").Max(r => (int)r["OrderId"]), (int)order["OrderId"]);
            // Total is derived by the trigger: quantity 2 times price 5.5 gives 11.0.
            Assert.Equal(("Acme", 11.0), ((string)order["Customer"], (double)order["Total"]));
            // The equality on the whole sequence proves the creation logic wrote exactly one
            // event, with the new key in its text.
            Assert.Equal([$"Order {order["OrderId"]} created for Acme"], Records("OrderEvent").Select(r => (string)r["Text"]));
            // After a plain Add the page returns to the Orders list.
            Assert.EndsWith("/Orders", context.Services.GetRequiredService<NavigationManager>().Uri);
        });
    }

    [Theory]
    [InlineData("Save And New", "")]
    [InlineData("Save And Copy", "Acme")]
    public void SaveAndNewStartsBlankAndSaveAndCopyKeepsTheValuesForAnotherRecord(string button, string customerAfter)
    {
        int count = Records("Order").Count;
        var page = Open("new");
        Input(page, "Customer").Change("Acme");
        Input(page, "Quantity").Change("1");
        Press(page, button);

        page.WaitForAssertion(() => Assert.Equal(count + 1, Records("Order").Count));
        // Save And New should leave an empty customer input and Save And Copy should keep the
        // customer value. A missing value attribute is treated as empty so both cases compare as
        // strings.
        page.WaitForAssertion(() => Assert.Equal(customerAfter, Input(page, "Customer").GetAttribute("value") ?? ""));
        Input(page, "Customer").Change("Acme 2");
        Input(page, "Quantity").Change("4");
        Press(page, "Add");
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());
        page.WaitForAssertion(() =>
        {
            Assert.Equal(count + 2, Records("Order").Count);
            // Two events for the two records show that the creation logic ran once per save on
            // either path.
            Assert.Equal(2, Records("OrderEvent").Count);
        });
    }

    [Theory]
    [InlineData("", "Quantity", "2", "Customer is required!")]
    [InlineData("?Quantity=2&Price=abc", "Customer", "Acme", "Datatype is float and the given value is: abc")]
    public void SavingWithARequiredFieldEmptyOrAValueOfTheWrongTypeShowsWhyAndSavesNothing(string query, string label, string value, string message)
    {
        // The raw file text is kept so the test can prove later that a refused save changed
        // nothing on disk.
        string before = File.ReadAllText(Path.Combine(solutions, "Sample", "data", "Order.json"));
        var page = Open("new", query);
        Input(page, label).Change(value);
        Press(page, "Add");

        page.WaitForAssertion(() => Assert.Contains(message, page.Markup));
        // No dialog means validation stopped the save before any confirmation was asked for.
        Assert.Empty(page.FindAll(".e-dialog"));
        Assert.Equal(before, File.ReadAllText(Path.Combine(solutions, "Sample", "data", "Order.json")));
    }

    [Fact]
    public void DeletingWithTheConfirmRemovesTheRecordRunsOnDeleteAndReturnsToTheList()
    {
        var page = Open("3");
        Press(page, "Delete");
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        page.WaitForAssertion(() =>
        {
            Assert.DoesNotContain(Records("Order"), r => (int)r["OrderId"] == 3);
            Assert.Equal(["Order 3 deleted"], Records("OrderEvent").Select(r => (string)r["Text"]));
            Assert.EndsWith("/Orders", context.Services.GetRequiredService<NavigationManager>().Uri);
        });
    }

    [Fact]
    public async Task ADeleteThatFailsShowsItsErrorRunsNoOnDeleteAndStaysOnTheRecord()
    {
        var page = Open("3");
        Press(page, "Delete");
        // Deletes record 3 through the service while the confirm is still open, so the page's own
        // delete then finds nothing and fails.
        var controllers = context.Services.GetRequiredService<IControllerService>();
        controllers.DeleteSbe((await controllers.GetSbeAsync(controllers.GetController("Orders"), "3")).Data, true, false);
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        page.WaitForAssertion(() => Assert.Contains("Orders with id 3 not found!", page.Markup));
        // A failed delete must not run the delete logic, so no event file or record appears.
        Assert.Empty(Records("OrderEvent"));
        // The page stays on the record's address instead of returning to the list.
        Assert.EndsWith("/Orders/3", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void AnUnknownIdShowsNotFound()
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Orders/999");
        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, "Orders").Add(x => x.Id, "999"));
        page.WaitForAssertion(() => Assert.Contains("Orders with id 999 not found!", page.Markup));
    }

    [Theory]
    [InlineData("Open", null, true)]
    [InlineData("Open", "ISNULL({Status}, '') <> 'Closed'", true)]
    [InlineData(null, "ISNULL({Status}, '') <> 'Closed'", true)]
    [InlineData("Closed", "ISNULL({Status}, '') <> 'Closed'", false)]
    [InlineData("Open", "{Status} +", false)]
    public async Task PermissionRulesAreExpressionsOverTheRecord(string status, string rule, bool allowed)
    {
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var sbc = controllers.GetController("Orders");
        // Sets only the Update rule; a null rule is expected to allow the update.
        sbc.Configuration.Permissions = new() { Update = rule };
        var sbe = await controllers.GetNewSbe(sbc);
        // With a null Status, ISNULL maps it to the empty string, which differs from Closed, so
        // the update is allowed. The malformed rule "{Status} +" must be treated as not allowed
        // and must not throw.
        sbe.Data.Property("Status").Value = status;

        Assert.Equal(allowed, await context.Services.GetRequiredService<IMethodEvaluator>().EvaluateUpdate(sbc, sbe.Data));
    }

    [Theory]
    [InlineData("Quantity", 3, 107.7)]
    [InlineData("Price", 10.0, 20.0)]
    [InlineData("Quantity", 2000, 10000.0)]
    [InlineData("Quantity", -1, 0.0)]
    public async Task ATriggerRecomputesTotalFromQuantityAndPriceWithinItsLimits(string source, object value, double total)
    {
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var sbe = await controllers.GetSbeAsync("Orders", "3");
        // Constructing the edit state over the loaded record attaches the Total trigger, so
        // setting a property below recalculates without rendering anything.
        var state = new SbeEditState(SilverApplication.Instance.Solutions[0], controllers.GetController("Orders"), sbe, null, context.Services);

        // The expected totals show the trigger's limits: Price 10 on record 3 gives 20.0; Quantity
        // 2000 stops at 10000.0; Quantity -1 gives 0.0.
        state.Sbe.Data.Property(source).Value = value;

        Assert.Equal(total, (double)state.Sbe.Data.Property("Total").Value, 3);
    }

    [Fact]
    public async Task MyProfileShowsTheSignedInUsersRecordAndSavesAnEdit()
    {
        // Signing in sets the user whose own record the Account page edits.
        await TestApp.SignIn(context);
        var page = context.Render<Account>();
        page.WaitForAssertion(() => Assert.Contains("Ada", page.Markup));

        Press(page, "Edit");
        Input(page, "Last name").Change("Byron");
        Press(page, "Update");
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        page.WaitForAssertion(() =>
        {
            var admin = Records("User").Single(u => (string)u["UserName"] == "admin");
            // The edited last name is stored, while a field not touched on the form keeps its
            // stored value.
            Assert.Equal(("Byron", "admin@sample.example"), ((string)admin["LastName"], (string)admin["Email"]));
        });
    }
}
