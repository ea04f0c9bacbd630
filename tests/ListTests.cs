/*
 * Drives the Orders controller page through bunit against the sample solution. Each test builds a
 * context from the program's service registrations with the sample user signed in, navigates to
 * /Orders with an optional query and renders the controller page. It then reads the pager text,
 * search chips and grid cells from the markup. Rows flattens the table into trimmed cell texts, so
 * assertions compare strings or parsed numbers. Tests that change the Orders configuration do so
 * on the process-wide application after NewContext has reloaded it and before rendering. Tests
 * that write data work on a temp copy and delete it afterwards.
 */
using System.Reflection;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Silver.Application;
using Silver.Blazor;
using Silver.Blazor.Components.Pages;
using Silver.BusinessControllers;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Services;

namespace Silver.Tests;

/// <summary>A controller's list (/{controller}): paging, sorting, grouping, search from the address, delete, and the search rules.</summary>
[Collection(TestApp.Name)]
public class ListTests
{
    [Fact]
    public void AListInGridViewModeShowsEachRecordThroughItsCard()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        var page = RenderOrders(context, "?listname=OrderCards");

        // The listname query selects the OrderCards list, so records render as .order-card
        // elements: five on the first page, and the first card names the first record's customer.
        page.WaitForAssertion(() => Assert.Equal(5, page.FindAll(".order-card").Count));
        Assert.Contains("Order 1 for Globex", page.FindAll(".order-card")[0].TextContent);
        // Rows reads table body rows, so an empty result shows that no grid rows render in card
        // mode.
        Assert.Empty(Rows(page));
    }

    [Fact]
    public void OrdersListPagesThroughTheStoredRecords()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        var page = RenderOrders(context);

        // With the default page size of 10 and 23 stored records, the pager reports ceil(23 / 10)
        // = 3 pages.
        page.WaitForAssertion(() => Assert.Contains("1 of 3 pages (23 items)", page.Find(".e-parentmsgbar").TextContent));
        Assert.Equal(10, Rows(page).Count);
        page.FindAll(".e-pager button").First(b => b.TextContent == "2").Click();
        // Page 2 skips the first 10 records, so its first row is record 11.
        page.WaitForAssertion(() => Assert.Equal("11", Rows(page)[0][0]));
        page.FindAll(".e-pager button").First(b => b.TextContent == "3").Click();
        page.WaitForAssertion(() => Assert.Contains("3 of 3 pages (23 items)", page.Find(".e-parentmsgbar").TextContent));
        // The last page holds only the remaining 23 - 20 = 3 records.
        Assert.Equal(["21", "22", "23"], Rows(page).Select(r => r[0]));
        // Page 3 at size 25 would start beyond the 23 records: page 1 is shown.
        page.Find(".e-pagesizes").Change("25");
        page.WaitForAssertion(() => Assert.Equal(23, Rows(page).Count));
    }

    [Fact]
    public void EditFromTheRowMenuOpensTheOrder()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        var page = RenderOrders(context);

        // Row menus are details elements keyed by data-target '#' plus the record id. Edit
        // navigates away rather than re-rendering, so the check reads the NavigationManager's
        // address.
        page.WaitForAssertion(() => page.FindAll("details[data-target='#3'] button").First(b => b.TextContent == "Edit").Click());

        Assert.EndsWith("/Orders/3?returnurl=/Orders", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void TheSearchDialogsBetweenWithAnEmptyEndSearchesFromTheStart()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        var page = RenderOrders(context);
        // The Quantity field's container is found again on each call, so it reflects the latest
        // render of the dialog.
        IElement Quantity() => page.FindAll(".e-dialog label").First(l => l.TextContent == "Quantity").ParentElement;
        page.WaitForAssertion(() => page.Find(".search-btn").Click());

        // The option value for 'between' is read from the markup rather than written out, then
        // chosen in the operator select.
        page.WaitForAssertion(() => Quantity().QuerySelector("select").Change(Quantity().QuerySelectorAll("option").First(o => o.TextContent == "between").GetAttribute("value")));
        // Only the start value 5 is entered; the end input stays empty.
        Quantity().QuerySelector("input").Change("5");
        page.FindAll(".e-dialog button").First(b => b.TextContent == "Search").Click();

        // The empty end leaves an open range from 5 upward: 8 records, the same count the operator
        // theory expects for between 5 with no end.
        page.WaitForAssertion(() => Assert.Equal(8, Rows(page).Count));
    }

    [Fact]
    public async Task HeaderClicksSortAscendingDescendingThenOffAndTheHeaderMenuReloadsInItsOrder()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        var page = RenderOrders(context);
        page.WaitForAssertion(() => Assert.Equal(10, Rows(page).Count));
        // Parses one cell per row as a double, so sort order is checked numerically rather than as
        // text.
        List<double> Column(int index) => Rows(page).Select(r => double.Parse(r[index])).ToList();
        // Found and clicked on the renderer's thread: the header menus re-render on their own after each load.
        Task Click(string selector, string text = null) => page.InvokeAsync(() => page.FindAll(selector).First(e => text == null || e.TextContent == text).Click());

        // Three clicks on the Quantity header cycle through ascending, descending and no sort.
        // With no sort the rows return to record ids 1 to 10.
        await Click("th#HeaderMenuQuantity");
        page.WaitForAssertion(() => Assert.Equal(Column(3).Order(), Column(3)));
        await Click("th#HeaderMenuQuantity");
        page.WaitForAssertion(() => Assert.Equal(Column(3).OrderDescending(), Column(3)));
        await Click("th#HeaderMenuQuantity");
        page.WaitForAssertion(() => Assert.Equal([1, 2, 3, 4, 5, 6, 7, 8, 9, 10], Column(0)));

        // After Sort Desc, the Total header's menu is expected to offer Sort Asc in its place. The
        // next wait checks this before that button is clicked.
        await Click("th#HeaderMenuTotal button", "Sort Desc");
        page.WaitForAssertion(() => Assert.Equal([180, 179.5, 107.7, 100, 90, 71.8, 71.8, 71.8, 60, 49], Column(5)));
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("th#HeaderMenuTotal button"), b => b.TextContent == "Sort Asc"));
        await Click("th#HeaderMenuTotal button", "Sort Asc");
        page.WaitForAssertion(() => Assert.Equal(Column(5).Order(), Column(5)));
        // Grouping by Status adds one tr.group-row per distinct value, Closed then Open; Rows
        // skips these rows.
        await Click("th#HeaderMenuStatus button", "Group");
        page.WaitForAssertion(() => Assert.Equal(["Closed", "Open"], page.FindAll("tr.group-row").Select(r => r.TextContent.Trim())));
    }

    /// <summary>The address's search keys filter the list; defaults (configured in memory here) apply when it names no search field.</summary>
    [Theory]
    [InlineData("", "(23 items)", null)]
    [InlineData("?operatorQuantity=between&Quantity=1&QuantityEndValue=5&Bogus=x", "(17 items)", "Quantity between 1 and 5")]
    [InlineData("?operatorCustomer=Contains&Customer=", "(23 items)", null)]
    [InlineData("?Bogus=x", "(17 items)", "Quantity between 1 and 5")]
    public void SearchKeysInTheAddressFilterTheList(string query, string total, string chip)
    {
        using var context = NewContext(TestApp.SolutionsPath);
        // The default search field is added after NewContext has reloaded the application and
        // before the page renders, so this render sees it.
        Orders().Configuration.DefaultSearchFields.Add(new SearchFieldModel { PropertyName = "Quantity", Operator = "between", Value = "1", ValueEnd = "5" });
        var page = RenderOrders(context, query);

        // From the cases: no query shows all 23 with no chip. A lone Bogus key brings in the
        // default (17 items, one chip), and so does an explicit between 1 and 5 with Bogus. An
        // operator with an empty Customer value filters nothing and adds no chip.
        page.WaitForAssertion(() => Assert.Contains(total, page.Find(".e-parentmsgbar").TextContent));
        // SingleOrDefault fails the test if more than one chip shows; a null expectation means no
        // chip.
        Assert.Equal(chip, page.FindAll(".badge").SingleOrDefault()?.TextContent);
    }

    [Fact]
    public void RemovingSearchChipsOfANamedListKeepsTheListNameInTheAddress()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        var nav = context.Services.GetRequiredService<NavigationManager>();
        // The list name plus two range searches, on Quantity and OrderId, give two chips.
        var page = RenderOrders(context, "?listname=OrderCards&operatorQuantity=between&Quantity=1&QuantityEndValue=5&operatorOrderId=between&OrderId=1&OrderIdEndValue=9");

        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".badge.rounded-pill").Count));
        // Removing the first chip is expected to rewrite the address through the replaceURL JS
        // call, keeping listname ahead of the remaining search keys.
        page.FindAll(".badge button.btn-close")[0].Click();
        page.WaitForAssertion(() => Assert.StartsWith("/Orders?listname=OrderCards&", (string)context.JSInterop.Invocations["replaceURL"].Last().Arguments[0]));
        page.WaitForAssertion(() => page.Find(".badge button.btn-close").Click());
        // After the last chip goes, only listname is expected to remain in the NavigationManager
        // address.
        page.WaitForAssertion(() => Assert.EndsWith("/Orders?listname=OrderCards", nav.Uri));
    }

    [Theory]
    [InlineData("{Quantity} > 100", false)]
    [InlineData("{Customer} = 'Globex'", true)]
    public void ListColumnFieldMethodDecidesWhetherTheColumnShows(string expression, bool shown)
    {
        using var context = NewContext(TestApp.SolutionsPath);
        // Sets the Status column's list visibility expression on the shared controller before
        // render. The Quantity expression is expected to hide the column, the Customer one to show
        // it.
        Orders().MainBusinessEntity.Data.Property("Status").Mapping.List.ListColumnFieldMethod = new MethodAction { IsActive = true, Expression = expression };
        var page = RenderOrders(context);

        page.WaitForAssertion(() => Assert.Equal(10, Rows(page).Count));
        Assert.Equal(shown, page.FindAll("th#HeaderMenuStatus").Count == 1);
        // A row is expected to have 7 cells with the Status column shown and 6 without it.
        Assert.Equal(shown ? 7 : 6, Rows(page)[0].Count);
    }

    [Fact]
    public void DeleteFromTheRowMenuRemovesTheRecordFromTheDataFile()
    {
        // Deleting writes the data file, so the test uses a temp copy; NewContext restarts the
        // application on the copy's path.
        string copy = TestApp.LoadCopy();
        try
        {
            using var context = NewContext(copy);
            var page = RenderOrders(context);
            page.WaitForAssertion(() => Assert.Equal(10, Rows(page).Count));

            page.FindAll("details[data-target='#1'] button").First(b => b.TextContent == "Delete").Click();

            // With record 1 gone, the first row is expected to be record 2.
            page.WaitForAssertion(() => Assert.Equal("2", Rows(page)[0][0]));
            // Reads the copy's Order.json directly to confirm the delete reached the file: 23 - 1
            // = 22 records, none with OrderId 1.
            var records = JArray.Parse(File.ReadAllText(Path.Combine(copy, "Sample", "data", "Order.json")));
            Assert.Equal(22, records.Count);
            Assert.DoesNotContain(records, r => (int)r["OrderId"] == 1);
        }
        finally
        {
            // The recursive delete of the copy runs even when an assertion fails.
            Directory.Delete(copy, true);
        }
    }

    [Fact]
    public void UnknownControllerGoesToTheStartPage()
    {
        using var context = NewContext(TestApp.SolutionsPath);
        // An unknown controller name is expected to send the browser to /Orders with
        // invalidpage=true.
        context.Render<SilverControllerPage>(p => p.Add(x => x.ControllerName, "NoSuchController"));

        Assert.EndsWith("/Orders?invalidpage=true", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    /// <summary>Each operator the search inputs offer, on the stored Orders (23 records), as the list service applies it.</summary>
    [Theory]
    [InlineData("Customer", "Contains", "NI", null, 5)]
    [InlineData("Customer", "STARTSWITH", "g", null, 5)]
    [InlineData("Customer", "ENDSWITH", "X", null, 5)]
    [InlineData("Customer", "EQ", "acme", null, 4)]
    [InlineData("Customer", "NE", "Acme", null, 19)]
    [InlineData("Status", "In", "Open,Closed", null, 15)]
    [InlineData("Status", "NotIn", "Open,Closed", null, 8)]
    [InlineData("Quantity", "EQ", "2", null, 6)]
    [InlineData("Quantity", "between", "2", "4", 12)]
    [InlineData("Quantity", "between", "5", null, 8)]
    [InlineData("Total", "between", "20", "100", 16)]
    [InlineData("Total", "NotBetween", "20", "100", 7)]
    [InlineData("OrderDate", "between", "2026-02-01", "03/31/2026 00:00:00", 6)]
    [InlineData("OrderDate", "EQ", "02/06/2026 00:00:00", null, 1)]
    [InlineData("OrderDate", "Contains", "01/01/0001 00:00:00", null, 23)]
    [InlineData("Customer", "Contains", "", null, 23)]
    [InlineData("NoSuchProperty", "EQ", "1", null, 23)]
    public async Task SearchOperatorsFilterTheStoredRecords(string property, string op, string value, string end, int count)
    {
        // Matching is case-insensitive in these cases: 'NI', 'g' and 'X' all match. In and NotIn
        // with the same values split 23 into 15 + 8, and between / NotBetween 20 to 100 split it
        // into 16 + 7. An empty value or a property that does not exist filters nothing.
        using var context = NewContext(TestApp.SolutionsPath);
        var service = context.Services.GetRequiredService<IControllerService>();
        // In and NotIn take a list, so their comma-separated text is split. "NotIn" does not start
        // with "In", which is why it needs its own check.
        var field = new SearchFieldModel { PropertyName = property, Operator = op, ValueEnd = end, Value = op.StartsWith("In") || op.StartsWith("NotIn") ? value.Split(',').ToList() : value };

        // Calls the list service directly, with no rendering, and take 100, so every matching
        // record fits in one load.
        var list = await service.GetSbelAsync(service.GetController("Orders"), [field], take: 100);

        Assert.Equal(count, list.Base.SelectCount);
    }

    [Theory]
    [InlineData("Cards", 6)]
    [InlineData("NoSuchList", 10)]
    public void ListNameChoosesANamedListConfiguration(string listName, int pageSize)
    {
        using var context = NewContext(TestApp.SolutionsPath);
        // Adds a named list configuration to the shared Orders controller. GetController gets
        // lowercase 'orders', and an unknown list name is expected to fall back to a page size of
        // 10.
        Orders().Configuration.ListConfigurations.Add(new() { Name = "Cards", PageSize = 6 });

        var sbc = context.Services.GetRequiredService<IControllerService>().GetController("orders", listName);

        Assert.Equal(pageSize, sbc.Configuration.MainListConfiguration.PageSize);
        // The main list must hold the very configuration object that was chosen.
        Assert.Same(sbc.Configuration.MainListConfiguration, sbc.MainList.Configuration);
    }

    /// <summary>
    /// Reads the controller from the process-wide application's first solution, so changes made
    /// through it reach the next render in the same test.
    /// </summary>
    private static SilverBusinessController Orders() =>
        SilverApplication.Instance.Solutions[0].Controllers.First(c => c.Name == "Orders");

    private static IRenderedComponent<SilverControllerPage> RenderOrders(BunitContext context, string query = "")
    {
        // Navigation comes before render, so the page starts at /Orders plus the query.
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Orders" + query);
        return context.Render<SilverControllerPage>(p => p.Add(x => x.ControllerName, "Orders"));
    }

    /// <summary>
    /// Group header rows are left out; each other row becomes its cells' trimmed texts, in column
    /// order.
    /// </summary>
    private static List<List<string>> Rows(IRenderedComponent<SilverControllerPage> page) =>
        page.FindAll("table tbody tr:not(.group-row)").Select(r => r.QuerySelectorAll("td").Select(td => td.TextContent.Trim()).ToList()).ToList();

    /// <summary>The application's services as the program registers them, with the sample user signed in.</summary>
    private static BunitContext NewContext(string solutionsPath)
    {
        // TestApp.Context restarts the application only for the default path, so a copy's path is
        // restarted here.
        if (solutionsPath != TestApp.SolutionsPath) Startup.RestartSilverApplication(solutionsPath);
        var context = TestApp.Context(solutionsPath);
        // bunit's test authorization marks the context authorized as admin; SignIn then logs the
        // sample user into the user service.
        context.AddAuthorization().SetAuthorized("admin");
        // NewContext is synchronous, so it blocks on the sign-in task before any page renders.
        TestApp.SignIn(context).GetAwaiter().GetResult();
        return context;
    }
}
