/*
 * Tests how the sample renders card templates, grid layouts, form view modes, field filters and
 * embeddable components, using one bUnit context per test with bUnit's test authorization added.
 * Open navigates to an entity's address, renders BusinessEntityPage for it and waits until a given
 * selector appears. Fields reads the visible field labels in page order. The rest render
 * DynamicHtmlViewer, the component loader and the navigation menu directly.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor.Components.General;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.Components.Shared;
using Silver.Blazor.ExtendedServices;
using Silver.Services;

namespace Silver.Tests;

/// <summary>Card templates, grid layouts, form-view tuning and embeddable components on the sample (Orders card, Documents layout, KPI menu item).</summary>
[Collection(TestApp.Name)]
public class CardTests : IDisposable
{
    /// <summary>
    /// No copy is made here, and none of these tests saves anything.
    /// </summary>
    private readonly BunitContext context = TestApp.Context();

    public CardTests() => context.AddAuthorization();

    public void Dispose() => context.Dispose();

    /// <summary>
    /// Navigates first so the address matches the rendered page, then waits for the `ready`
    /// selector before returning.
    /// </summary>
    private IRenderedComponent<BusinessEntityPage> Open(string controller, string id, string ready)
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo($"/{controller}/{id}");
        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, controller).Add(x => x.Id, id));
        page.WaitForState(() => page.FindAll(ready).Count > 0);
        return page;
    }

    /// <summary>
    /// Only labels that are direct children of a field container count. Their trimmed texts are
    /// joined with commas, in page order.
    /// </summary>
    private static string Fields(IRenderedComponent<BusinessEntityPage> page) =>
        string.Join(",", page.FindAll(".BeViewForm-container .sbep-container > .label").Select(l => l.TextContent.Trim()));

    [Fact]
    public void OrderInViewModeShowsItsCardWithValuesAndTheEmbeddedKpi()
    {
        var page = Open("Orders", "3", ".order-card");

        var card = page.Find(".order-card");
        Assert.Contains("Order 3 for Umbrella", card.TextContent);
        Assert.Contains("2 x 35.9 = 71.8", card.TextContent);
        // The embedded KPI shows the same total as the card, 71.8.
        Assert.Equal("71.8", card.QuerySelector(".kpi-component .kpi-value").TextContent);
        // The only form on the page is the comment box of the layout's replies.
        Assert.All(page.FindAll(".BeViewForm-container"), f => Assert.NotNull(f.Closest(".reply-form")));
    }

    /// <summary>
    /// Cases: placeholders take the entity's values. An unknown placeholder and the braces inside a
    /// style are left as they are. A value is HTML-encoded, so &lt;i&gt;Umbrella&amp;Co&lt;/i&gt;
    /// appears as text. A component tag gets its placeholder filled (Quantity 2). An unknown
    /// component becomes a comment with its name in lower case.
    /// </summary>
    [Theory]
    [InlineData("<p>{Customer}: {Total}</p>", "<p>Umbrella: 71.8</p>")]
    [InlineData("<style>.a{color:red}</style><i>{Nope}</i>", "<style>.a{color:red}</style><i>{Nope}</i>")]
    [InlineData("<b>{Customer}</b>", "<b>&lt;i&gt;Umbrella&amp;Co&lt;/i&gt;</b>", "<i>Umbrella&Co</i>")]
    [InlineData("<component-KPIComponent Title=\"T\" KpiValue=\"{Quantity}\" />", "<div class=\"kpi-value\">2</div>")]
    [InlineData("<div><component-Nothing a=\"1\"></component-Nothing></div>", "<div><!-- Unknown component: nothing --></div>")]
    public async Task DynamicHtmlViewerFillsPlaceholdersAndEmbedsComponents(string template, string expected, string customer = null)
    {
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var sbc = controllers.GetController("Orders");
        var sbe = await controllers.GetSbeAsync("Orders", "3");
        // Changes the customer in memory only, for the encoding case.
        if (customer != null) sbe.Data.Property("Customer").Value = customer;
        var state = new SbeEditState(SilverApplication.Instance.Solutions[0], sbc, sbe, null, context.Services);

        // The viewer gets its state through a cascading value named SbeEditState.
        var viewer = context.Render<CascadingValue<SbeEditState>>(p => p.Add(x => x.Name, "SbeEditState").Add(x => x.Value, state)
            .AddChildContent<DynamicHtmlViewer>(v => v.Add(x => x.Template, template)));

        Assert.Contains(expected, viewer.Markup);
    }

    [Fact]
    public void ComponentLoaderFindsTheEmbeddableComponentsWithTheirParameters()
    {
        var components = new ComponentLoaderService().GetBusinessEntityEmbeddableComponents();

        // The KPI component must be found exactly once. Its KpiValue parameter has the Text type,
        // while DemoCustomComponent has a Number parameter and a parameter typed as a User
        // business entity.
        var kpi = Assert.Single(components, c => c.Name == "KPIComponent");
        Assert.Equal("Kpi Component", kpi.ComponentName);
        Assert.Equal("Text", kpi.Properties.Single(p => p.Name == "KpiValue").PropertyTypeName);
        var demo = Assert.Single(components, c => c.Name == "DemoCustomComponent");
        Assert.Equal("Silver.Blazor.Components.Pages.DemoCustomComponent", demo.FullName);
        Assert.Equal("Number", demo.Properties.Single(p => p.Name == "Number").PropertyTypeName);
        Assert.Equal("User", demo.Properties.Single(p => p.Name == "UserBusinessEntity").BusinessEntityType);
    }

    [Fact]
    public void CustomComponentMenuItemShowsTheKpiTileWithItsParameters()
    {
        // Only the Accordion menus are passed to the navigation menu.
        var menus = SilverApplication.Instance.Solutions[0].SolutionConfigurations.Building.DynamicMenus.Menus.Where(m => m.Type == "Accordion").ToList();

        var nav = context.Render<SilverNavMenu>(p => p.Add(x => x.Menus, menus));

        var tile = nav.Find(".kpi-component");
        Assert.Equal("Open orders", tile.QuerySelector(".kpi-title").TextContent);
        Assert.Equal("3", tile.QuerySelector(".kpi-value").TextContent);
        Assert.Equal("see the order list", tile.QuerySelector(".kpi-footer").TextContent);
    }

    [Fact]
    public void DocumentPageShowsItsGridLayoutAndTheSwitcherTurnsTheFormIntoATable()
    {
        var page = Open("Documents", "1", ".grid-layout-container .BeViewForm-container");
        // The Documents layout has eight grid items.
        Assert.Equal(8, page.FindAll(".grid-layout-container > .grid-layout-item").Count);
        page.WaitForAssertion(() => Assert.Contains("About Welcome", page.Markup));

        // The buttons are found again before each click because every re-render replaces them.
        // Index 0 gives Form, 1 gives Table and 2 gives Compact.
        var buttons = () => page.FindAll(".grid-layout-item .view-modes-container button");
        buttons()[1].Click();
        page.WaitForAssertion(() => Assert.Contains("Table", page.Find(".BeViewForm-container").ClassList));
        buttons()[2].Click();
        page.WaitForAssertion(() => Assert.Contains("Compact", page.Find(".BeViewForm-container").ClassList));
        buttons()[0].Click();
        page.WaitForAssertion(() => Assert.Contains("Form", page.Find(".BeViewForm-container").ClassList));
    }

    [Theory]
    [InlineData("4", false, "Document,Title,Attachment,Picture,Thumbnail,Scan (file server)")]
    [InlineData("2", false, "Document,Title,Attachment")]
    [InlineData("1", false, "Document,Title")]
    [InlineData("1", true, "Title")]
    public void PrioritySliderAndRequiredSwitchFilterTheFields(string priority, bool requiredOnly, string fields)
    {
        var page = Open("Documents", "1", ".grid-layout-container .BeViewForm-container");

        // The last slider and the last switch on the page are the ones used.
        page.FindAll(".grid-layout-item input[type=range]").Last().Input(priority);
        if (requiredOnly) page.FindAll(".grid-layout-item .required-switch input").Last().Change(true);

        page.WaitForAssertion(() => Assert.Equal(fields, Fields(page)));
    }
}
