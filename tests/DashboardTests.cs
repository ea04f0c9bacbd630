/*
 * Tests the dashboard page, its panels and the methods those panels run. xUnit builds a new
 * instance for each test, so each test gets its own copy of the sample and its own context.
 * Dispose removes both. The solution is taken from SilverApplication.Instance, and several tests
 * change its records or dashboard layouts before rendering. Expected chart rows are computed from
 * the stored order records, so they follow any change a test makes to those records.
 */
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor;
using Silver.Blazor.Components.General.Dashboard;
using Silver.Blazor.Components.Pages;
using Silver.BusinessEntities;
using Silver.Market;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Models.ViewModels;
using Silver.Services;

namespace Silver.Tests;

/// <summary>/dashboard, its panels and the methods they run, on a temp copy of the sample (tests change records).</summary>
[Collection(TestApp.Name)]
public class DashboardTests : IDisposable
{
    private readonly string solutions = TestApp.LoadCopy();
    private readonly BunitContext context;

    public DashboardTests() => context = TestApp.Context(solutions);

    public void Dispose()
    {
        context.Dispose();
        // Deletes the copy recursively, including any records a test wrote.
        Directory.Delete(solutions, true);
    }

    private static SilverSolution Solution => SilverApplication.Instance.Solutions[0];

    private Task SignIn() =>
        context.Services.GetRequiredService<IUserService>().Login(new LoginViewModel { UserName = "admin", Password = "silver" }, "", "");

    /// <summary>Customer and sum of totals per customer, as the data file holds them.</summary>
    private static string[] TotalsPerCustomer() =>
        RecordStore.Read(Solution, "Order").GroupBy(r => (string)r["Customer"]).OrderBy(g => g.Key)
            .Select(g => g.Key + g.Sum(r => Convert.ToDecimal(r["Total"]))).ToArray();

    [Fact]
    public void ALinkPanelWithoutASourceMethodShowsItsOwnTitleAndAddress()
    {
        var item = new GridLinkItem { Title = new() { Value = "All orders" }, NavigationUrl = new() { Value = "/Orders" } };

        var view = context.Render<GridLinkView>(p => p.Add(x => x.GridLinkItem, item));

        // With no source method, the link panel shows the title and address it was given.
        view.WaitForAssertion(() => Assert.Equal("All orders", view.Find("a[href='/Orders']").TextContent));
    }

    /// <summary>
    /// Renders the Overview chart next to a text panel whose method sums a column that does not
    /// exist. The test checks that the chart rows equal the per-customer totals, and that the error
    /// shows inside the panel placed at row 2. It then changes a stored total and renders again to
    /// show the chart follows the data.
    /// </summary>
    [Fact]
    public void ChartPanelShowsTotalsPerCustomerOfTheStoredOrdersAndAFailingPanelItsErrorInItsFrame()
    {
        var chart = Solution.SolutionConfigurations.UserDashboardLayouts.Single(d => d.LayoutName == "Overview").LayoutItems.OfType<GridChartItem>().Single();
        var failing = new GridTextItem
        {
            RowStart = "2", TextValue = "{Discounts}",
            SourceMethodAction = new MethodAction { Controller = "Orders", Expression = "Sum(Discount)", ReturnParameters = [new() { ID = "d", Name = "Discounts" }] },
        };
        var dashboard = new GridLayoutModel { Columns = "2", LayoutItems = [chart, failing] };
        // Skip(1) drops the header row. Each remaining row's text is customer followed by total,
        // e.g. "Acme" with totals 10.1 and 20.2 reads "Acme30.3", matching TotalsPerCustomer.
        string[] Rows(IRenderedComponent<DashboardView> view) => view.FindAll(".e-chartwizard tr").Skip(1).Select(r => r.TextContent).ToArray();

        var view = context.Render<DashboardView>(p => p.Add(x => x.Dashboard, dashboard));
        view.WaitForAssertion(() => Assert.Equal(TotalsPerCustomer(), Rows(view)));
        Assert.Equal("Order totals per customer", view.Find(".grid-layout-item .title").TextContent);
        view.WaitForAssertion(() => Assert.Equal("Cannot find column [Discount].", view.Find(".grid-layout-item[style*='grid-row-start:2'] .text-danger").TextContent));

        string[] before = TotalsPerCustomer();
        RecordStore.Change(Solution, "Order", records => records[0]["Total"] = 1000.5);
        var reloaded = context.Render<DashboardView>(p => p.Add(x => x.Dashboard, dashboard));
        reloaded.WaitForAssertion(() => Assert.Equal(TotalsPerCustomer(), Rows(reloaded)));
        // Confirms the change actually moved a total, so the equal rows above are not equal by
        // chance.
        Assert.NotEqual(before, TotalsPerCustomer());
    }

    /// <summary>
    /// Signs in as admin, expects the Overview and Sales dashboards, and opens Sales by clicking
    /// the second header button.
    /// </summary>
    [Fact]
    public async Task PageOffersTheSampleDashboardsTheSignedInUserMaySee()
    {
        await SignIn();
        var page = context.Render<DashboardPage>();
        page.WaitForAssertion(() => Assert.Equal(["Overview", "Sales"], page.FindAll(".dashboards-header button").Select(b => b.TextContent)));

        await page.InvokeAsync(() => page.FindAll(".dashboards-header button")[1].Click());
        page.WaitForAssertion(() => Assert.Contains("Orders per status", page.Find(".dashboardContainer").TextContent));
    }

    [Fact]
    public async Task APanelsErrorStaysWithItsPanelWhenAnotherDashboardIsShown()
    {
        // A text total makes the first dashboard's Sum() fail. Switching to the second dashboard
        // must not carry that error over.
        RecordStore.Change(Solution, "Order", records => records[0]["Total"] = "n/a");
        await SignIn();
        var page = context.Render<DashboardPage>();
        page.WaitForAssertion(() => Assert.Contains("Sum()", page.Find(".dashboardContainer .text-danger").TextContent));

        await page.InvokeAsync(() => page.FindAll(".dashboards-header button")[1].Click());

        page.WaitForAssertion(() => Assert.Contains("Open orders:", page.Find(".dashboardContainer").TextContent));
        Assert.Empty(page.FindAll(".dashboardContainer .text-danger"));
    }

    /// <summary>
    /// A Visible of "true" offers the dashboard unless a rule fails, and "false" hides it even when
    /// the rule holds. An empty Visible falls back to the rule, and with no rule the dashboard is
    /// not offered. The Internal rule holds for the signed-in admin and the External one does not.
    /// </summary>
    [Theory]
    [InlineData("true", null, true)]
    [InlineData("false", "{UserType} = 'Internal'", false)]
    [InlineData("", "{UserType} = 'Internal'", true)]
    [InlineData("true", "{UserType} = 'External'", false)]
    [InlineData("", null, false)]
    public async Task DashboardIsOfferedByItsVisibleValueOrElseItsVisibilityMethod(string visible, string rule, bool offered)
    {
        await SignIn();
        // Replaces every layout with an always-visible First and the Candidate under test.
        Solution.SolutionConfigurations.UserDashboardLayouts =
        [
            new() { LayoutName = "First", Visible = "true" },
            new() { LayoutName = "Candidate", Visible = visible, VisibleMethodAction = rule == null ? null : new MethodAction { IsActive = true, Expression = rule } },
        ];
        // The component receives the solution as a cascading value named Solution.
        var component = context.Render<DashboardsComponent>(p => p.AddCascadingValue("Solution", Solution));
        component.WaitForElement(".dashboardContainer");

        Assert.Equal(offered ? ["First", "Candidate"] : [], component.FindAll(".dashboards-header button").Select(b => b.TextContent));
    }

    /// <summary>Three orders: totals with decimals (exact sums) and one stored as text.</summary>
    private static void StoreOrders() => RecordStore.Change(Solution, "Order", records =>
    {
        records.Clear();
        records.Add(new() { ["OrderId"] = 1, ["Customer"] = "Acme", ["Total"] = 10.1, ["Status"] = "Open" });
        records.Add(new() { ["OrderId"] = 2, ["Customer"] = "Acme", ["Total"] = 20.2, ["Status"] = "Closed" });
        // The third total is stored as text, so sums must convert it: Open orders give 10.1 + 5 =
        // 15.1.
        records.Add(new() { ["OrderId"] = 3, ["Customer"] = "Stark", ["Total"] = "5", ["Status"] = "Open" });
        return 0;
    });

    /// <summary>
    /// Count(OrderId) counts all 3 records. Customer = {Customer} with the context record Acme sums
    /// 10.1 + 20.2 = 30.3. With no controller, the expression works on the context record alone,
    /// giving "Acme!".
    /// </summary>
    [Theory]
    [InlineData("Orders", null, "Count(OrderId)", "3")]
    [InlineData("Orders", "Status = 'Open'", "Sum(Total)", "15.1")]
    [InlineData("Orders", "Customer = {Customer}", "Sum(Total)", "30.3")]
    [InlineData(null, null, "{Customer} + '!'", "Acme!")]
    public async Task MethodComputesItsExpressionOverTheStoredRecordsOrTheContextRecord(string controller, string filter, string expression, string text)
    {
        StoreOrders();
        // Order 1, whose customer is Acme, is the context record that fills {Customer}.
        var acme = (await context.Services.GetRequiredService<IControllerService>().GetSbeAsync("Orders", "1")).Data;
        var method = new MethodAction { IsActive = true, Controller = controller, Filter = filter, Expression = expression, ReturnParameters = [new() { ID = "r", Name = "Result" }] };

        var result = await context.Services.GetRequiredService<IMethodEvaluator>().RunMethodCaller<ReturnAction>(new BusinessEntityMethodEvaluatorContext(acme), method, "test");

        // GetParameterValue replaces {Result} with the method's return parameter named Result.
        Assert.Equal($"Result: {text}", context.Services.GetRequiredService<IValueEvaluatorService>().GetParameterValue("Result: {Result}", result));
    }

    /// <summary>
    /// Without an expression, the filter picks the order whose total is the largest. That is order
    /// 2 at 20.2, since the text "5" and 10.1 are smaller. The BusinessEntity return gets that
    /// record and the other return gets the matching list. An inactive method returns null.
    /// </summary>
    [Fact]
    public async Task MethodWithoutExpressionGivesTheMatchingRecordsOrTheFirstAsEntityAndNothingWhenInactive()
    {
        StoreOrders();
        var evaluator = context.Services.GetRequiredService<IMethodEvaluator>();
        var method = new MethodAction
        {
            IsActive = true, Controller = "Orders", Filter = "Total = Max(Total)",
            ReturnParameters = [new() { ID = "o", Name = "Order", Type = ActionVariableTypes.BusinessEntity }, new() { ID = "l", Name = "Orders" }],
        };

        var result = await evaluator.RunMethodCaller<ReturnAction>(method, "test");

        Assert.Equal("2", ((IBusinessEntity)result.ReturnResults[0].Variable).EntityIdentifier);
        Assert.Equal(["2"], ((SilverBusinessEntityList)result.ReturnResults[1].Variable).Select(x => x.Data.EntityIdentifier));
        method.IsActive = false;
        Assert.Null(await evaluator.RunMethodCaller<ReturnAction>(method, "test"));
    }
}
