/*
 * Exercises the Orders and Contacts lookups on a fresh sample copy through the rendered entity
 * page. It covers the customer drop-down and its link, the contact list filtered by the chosen
 * customer, the searchable item selector, a key given in the address, the list search dialog and
 * IControllerService.GetLookup itself. Helpers find fields by exact label text and read records
 * straight from disk, so saves are checked where they land.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Silver.Blazor.Components.Pages;
using Silver.BusinessEntities;
using Silver.Services;

namespace Silver.Tests;

/// <summary>Orders' lookups on a temp copy of the sample: CustomerId (drop-down on Customers) and ContactId (combo box on Contacts, filtered by CustomerId).</summary>
[Collection(TestApp.Name)]
public class LookupTests : IDisposable
{
    private readonly string solutions = TestApp.LoadCopy();
    private readonly BunitContext context;

    public LookupTests()
    {
        // Orders show their card in view mode; these tests read the fields' own view, so the copy has no card.
        string orders = Path.Combine(solutions, "Sample", "controllers", "Orders.json");
        // The restart must follow the edit and come before the context, so that the changed
        // Orders.json is the one loaded.
        File.WriteAllText(orders, File.ReadAllText(orders).Replace("\"CardTemplate\"", "\"NoCardTemplate\""));
        Silver.Blazor.Startup.RestartSilverApplication(solutions);
        context = TestApp.Context(solutions);
        context.AddAuthorization();
    }

    public void Dispose()
    {
        context.Dispose();
        Directory.Delete(solutions, true);
    }

    private IRenderedComponent<BusinessEntityPage> Open(string id, string controller = "Orders")
    {
        // Navigating first makes the address match the controller and id before the page renders.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo($"/{controller}/{id}");
        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, controller).Add(x => x.Id, id));
        // Waits until the form container appears, since the entity loads asynchronously.
        page.WaitForState(() => page.FindAll(".BeViewForm-container").Count > 0);
        return page;
    }

    /// <summary>
    /// Matches the trimmed text exactly and retries until such a button exists.
    /// </summary>
    private static void Press(IRenderedComponent<BusinessEntityPage> page, string text) =>
        page.WaitForAssertion(() => page.FindAll("button").First(b => b.TextContent.Trim() == text).Click());

    /// <summary>
    /// Single throws if the key is missing from the stored file or appears in it more than once.
    /// </summary>
    private static JObject Record(string solutions, string entity, string key, int id) =>
        JArray.Parse(File.ReadAllText(Path.Combine(solutions, "Sample", "data", entity + ".json"))).Cast<JObject>().Single(r => (int)r[key] == id);

    /// <summary>
    /// Takes the first container whose label matches exactly, not by prefix.
    /// </summary>
    private static IElement Field(IRenderedComponent<BusinessEntityPage> page, string label) =>
        page.FindAll(".sbep-container").First(d => d.QuerySelector(".label-inner .label").TextContent.Trim() == label);

    /// <summary>Chooses the option with the given text in the labelled field's select.</summary>
    private static void Choose(IRenderedComponent<BusinessEntityPage> page, string label, string text) =>
        page.WaitForAssertion(() => Field(page, label).QuerySelector("select").Change(Options(page, label).IndexOf(text).ToString()));

    /// <summary>
    /// Skips the blank placeholder option, so positions match the indexes that Choose sends as the
    /// select's value; the third option is sent as 2.
    /// </summary>
    private static List<string> Options(IRenderedComponent<BusinessEntityPage> page, string label) =>
        Field(page, label).QuerySelectorAll("option[value]:not([value=''])").Select(o => o.TextContent).ToList();

    [Fact]
    public void PickingACustomerStoresItsKeyAndShowsItsNameAsTheLabelsLinkAfterSave()
    {
        var page = Open("3");
        // Before editing, the customer shows as a link to its own page, here customer 5.
        page.WaitForAssertion(() => Assert.Equal("/Customers/5", Field(page, "Customer account").QuerySelector("a").GetAttribute("href")));
        Assert.Equal("Umbrella", Field(page, "Customer account").QuerySelector("a").TextContent);

        Press(page, "Edit");
        page.WaitForAssertion(() => Assert.Equal(["Acme", "Globex", "Initech", "Stark", "Umbrella"], Options(page, "Customer account")));
        Choose(page, "Customer account", "Initech");
        Press(page, "Update");
        // Confirms the save in the dialog that Update opens.
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        // The stored key becomes 3, and after the save the link text and address follow the new
        // customer.
        page.WaitForAssertion(() => Assert.Equal(3, (int)Record(solutions, "Order", "OrderId", 3)["CustomerId"]));
        page.WaitForAssertion(() => Assert.Equal("Initech", Field(page, "Customer account").QuerySelector("a")?.TextContent));
        Assert.Equal("/Customers/3", Field(page, "Customer account").QuerySelector("a").GetAttribute("href"));
    }

    [Fact]
    public void TheContactsAreTheChosenCustomersAndChangingTheCustomerEmptiesAndReloadsThem()
    {
        var page = Open("3");
        Press(page, "Edit");
        // Only the contacts of the order's current customer are offered.
        page.WaitForAssertion(() => Assert.Equal(["Albert Wesker"], Options(page, "Contact")));

        Choose(page, "Customer account", "Initech");
        page.WaitForAssertion(() => Assert.Equal(["Bill Lumbergh", "Peter Gibbons"], Options(page, "Contact")));
        Choose(page, "Contact", "Peter Gibbons");
        Choose(page, "Customer account", "Acme");
        page.WaitForAssertion(() => Assert.Equal(["Wile Coyote", "Road Runner"], Options(page, "Contact")));
        // Changing the customer clears the chosen contact and reloads the options.
        Assert.Equal("", Field(page, "Contact").QuerySelector("select").GetAttribute("value"));
    }

    [Fact]
    public void TheBrowserInputsSelectorShowsTheRowsHoldingTheTypedTextAfterAPauseAndStoresThePickedKey()
    {
        var page = Open("5", "Contacts");
        Press(page, "Edit");
        page.WaitForAssertion(() => Field(page, "Customer").QuerySelector("button.form-control").Click());
        // The selector opens listing all five customers.
        page.WaitForAssertion(() => Assert.Equal(5, page.FindAll(".ItemSelector tbody tr").Count));

        page.Find(".ItemSelector input").Change("GLO");
        // Filtering starts only after a pause in typing, so this wait gets three seconds; the
        // upper-case text still finds its match.
        page.WaitForAssertion(() => Assert.Equal(["Globex"], page.FindAll(".ItemSelector tbody tr").Select(r => r.TextContent)), TimeSpan.FromSeconds(3));
        page.Find(".ItemSelector tbody tr").Click();
        page.WaitForAssertion(() =>
        {
            // Picking a row hides the selector with d-none and puts the row's name on the button.
            Assert.Contains("d-none", page.Find(".ItemSelector").ClassName);
            Assert.Equal("Globex", Field(page, "Customer").QuerySelector("button.form-control").TextContent);
        });
        Press(page, "Update");
        page.WaitForAssertion(() => page.Find(".e-dialog button.e-primary").Click());

        // The picked customer's key, 2, is stored on contact 5.
        page.WaitForAssertion(() => Assert.Equal(2, (int)Record(solutions, "Contact", "ContactId", 5)["CustomerId"]));
    }

    [Fact]
    public void ABrowserInputGivenOnlyAKeyShowsTheNameOfItsRecord()
    {
        // A new contact whose address carries only CustomerId=2 must still show that customer's
        // name.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Contacts/new?CustomerId=2");
        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, "Contacts").Add(x => x.Id, "new"));

        page.WaitForAssertion(() => Assert.Equal("Globex", Field(page, "Customer").QuerySelector("button.form-control").TextContent));
    }

    [Fact]
    public void TheListsSearchDialogFiltersByTheCustomerPickedInItsLookup()
    {
        // Only this test signs in, before opening the Orders list.
        TestApp.SignIn(context).GetAwaiter().GetResult();
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Orders");
        var page = context.Render<SilverControllerPage>(p => p.Add(x => x.ControllerName, "Orders"));
        page.WaitForAssertion(() => page.Find(".search-btn").Click());

        // Picks the customer by its option text and changes the option's parent select to value 1.
        page.WaitForAssertion(() => page.FindAll(".e-dialog option").First(o => o.TextContent == "Globex").ParentElement.Change("1"));
        page.FindAll(".e-dialog button").First(b => b.TextContent == "Search").Click();

        // Only that customer's orders remain, identified by the ids in their first column.
        page.WaitForAssertion(() => Assert.Equal(["1", "6", "11", "16", "21"], page.FindAll("table tbody tr").Select(r => r.QuerySelector("td").TextContent.Trim())));
    }

    /// <summary>The Contacts lookup (filtered by its append on CustomerId) through the service the lookup input calls.</summary>
    [Theory]
    [InlineData("Contacts", "BusinessEntityProperty:CustomerId", "1", "=", "1:Wile Coyote,2:Road Runner")]
    [InlineData("contacts", "BusinessEntityProperty:CustomerId", "3", "EQ", "4:Bill Lumbergh,5:Peter Gibbons")]
    [InlineData("Contacts", "BusinessEntityProperty:CustomerId", "1", "NE", "3:Hank Scorpio,4:Bill Lumbergh,5:Peter Gibbons,6:Pepper Potts,7:Albert Wesker")]
    [InlineData("Contacts", "BusinessEntityProperty:CustomerId", "", "=", "")]
    [InlineData("Contacts", "BusinessEntityProperty:Other", "1", "=", "1:Wile Coyote,2:Road Runner,3:Hank Scorpio,4:Bill Lumbergh,5:Peter Gibbons,6:Pepper Potts,7:Albert Wesker")]
    [InlineData("NoSuchLookup", "BusinessEntityProperty:CustomerId", "1", "=", "")]
    public async Task GetLookupKeepsTheRecordsTheAppendsFiltersAllow(string lookup, string function, string value, string op, string expected)
    {
        // The lookup name matches regardless of case, and =, EQ and NE all filter on CustomerId.
        // An empty value leaves no rows, a filter on another property keeps every row, and an
        // unknown lookup returns no rows.
        var service = context.Services.GetRequiredService<IControllerService>();

        var table = await service.GetLookup(lookup, [new SilverLookUpFilter(function, value, op)], "Sample");

        Assert.Equal(expected, string.Join(",", table.Rows.Cast<System.Data.DataRow>().Select(r => r["ContactId"] + ":" + r["Contact"])));
        // An error naming the lookup is expected only for the unknown one.
        Assert.Equal(lookup == "NoSuchLookup", service.Errors.Any(e => e.Message.Contains(lookup)));
    }
}
