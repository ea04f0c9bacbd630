/*
 * Drives the entity view of a fresh sample copy through bUnit to check child records: lines found
 * through the Orders sub-controller, editing and bulk-deleting lines in dialogs, each layout view
 * type, threaded replies, the quote-to-order copy action and the reply filter rule. Each test
 * instance gets its own folder and signed-in context, and Dispose tears both down. State loads an
 * entity into an SbeEditState, and Render hands it and its solution to the view through named
 * cascading values. Records reads the stored JSON back from disk, so assertions check what was
 * saved and not only what was shown.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Silver.Application;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.Components.CardViews;
using Silver.Blazor.ExtendedServices;
using Silver.Models;
using Silver.Models.Dashboard.Grid;
using Button = Silver.Models.Template.CardButton.CardButton;
using Silver.Services;

namespace Silver.Tests;

/// <summary>Child lists, replies and copy actions on the entity view, over a temp copy of the sample.</summary>
[Collection(TestApp.Name)]
public class ChildrenTests : IDisposable
{
    /// <summary>
    /// Upper bound for every retried wait, because renders that follow async service calls can land
    /// after Find is first tried.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    private readonly string solutions = TestApp.LoadCopy();
    private readonly BunitContext context;

    public ChildrenTests()
    {
        context = TestApp.Context(solutions);
        context.AddAuthorization();
        // Constructors cannot await, so sign-in is blocked on here; it must finish before any test
        // renders.
        TestApp.SignIn(context).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        context.Dispose();
        Directory.Delete(solutions, true);
    }

    private List<JObject> Records(string entity)
    {
        string file = Path.Combine(solutions, "Sample", "data", entity + ".json");
        // A missing data file reads as an empty list instead of throwing; for example,
        // Records("OrderLine") reads Sample/data/OrderLine.json.
        return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).Cast<JObject>().ToList() : [];
    }

    private async Task<SbeEditState> State(string controller, string id)
    {
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var sbc = controllers.GetController(controller);
        // Loads the entity by controller name and id, and wraps it with the current solution and
        // the context's services in the edit state the view consumes.
        return new SbeEditState(controllers.GetCurrentSolution(), sbc, await controllers.GetSbeAsync(sbc, id), null, context.Services);
    }

    /// <summary>
    /// Cascading values are matched by the names "Solution" and "SbeEditState", so with other names
    /// the components would receive nothing. Without content, a bare BEView is rendered.
    /// </summary>
    private IRenderedComponent<CascadingValue<SilverSolution>> Render(SbeEditState state, RenderFragment content = null) =>
        context.Render<CascadingValue<SilverSolution>>(p => p.Add(x => x.Name, "Solution").Add(x => x.Value, state.Solution)
            .AddChildContent<CascadingValue<SbeEditState>>(s => s.Add(x => x.Name, "SbeEditState").Add(x => x.Value, state).AddChildContent(content ?? (b => { b.OpenComponent<BEView>(0); b.CloseComponent(); }))));

    /// <summary>
    /// Find throws until the element is rendered, so the lookup and click are retried until they
    /// pass or Wait runs out.
    /// </summary>
    private static void Click<T>(IRenderedComponent<T> view, string selector) where T : IComponent =>
        view.WaitForAssertion(() => view.Find(selector).Click(), Wait);

    /// <summary>The input of the labelled field under the selector.</summary>
    private static IElement Input<T>(IRenderedComponent<T> view, string scope, string label) where T : IComponent =>
        view.FindAll(scope + " .sbep-container").Last(d => d.QuerySelector(".label-inner .label").TextContent.Trim().StartsWith(label)).QuerySelector("input");

    /// <summary>
    /// The expected ids show that an empty link still yields the order's lines (order 3 gives 3 and
    /// 4), and that an order without lines gives an empty list.
    /// </summary>
    [Theory]
    [InlineData("1", "OrderId", new[] { 1, 2 })]
    [InlineData("3", "", new[] { 3, 4 })]
    [InlineData("2", "OrderId", new int[0])]
    public async Task GetSubControllerReturnsTheChildrenWhoseLinkHoldsTheParentsKey(string id, string link, int[] lines)
    {
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var order = await controllers.GetSbeAsync("Orders", id);
        // Single throws unless Orders has exactly one sub-controller; its link is set before the
        // children are queried.
        var config = controllers.GetController("Orders").Configuration.SubControllers.Single();
        config.LinkProperty = link;

        var children = await controllers.GetSubController(controllers.GetController(config.BusinessController), order.Data, config);

        Assert.Equal(lines, children.Select(c => Convert.ToInt32(c.Data.Property("LineId").Value)));
        Assert.Equal("OrderLinesList", children.Configuration.Name);
    }

    [Fact]
    public async Task ALineOpensInADialogItsEditRefreshesTheListAndTheBulkDialogDeletesLines()
    {
        var view = Render(await State("Orders", "3"));
        // The Orders layout shows the lines as a list titled with the sub-controller's name.
        view.WaitForAssertion(() => Assert.Contains("Canopy", view.Find(".business-controller:has(h5:contains('Lines'))").TextContent), Wait);
        // This item belongs to another order, so its absence shows the list holds only order 3's
        // lines.
        Assert.DoesNotContain("Bolts", view.Markup);

        Click(view, "td:contains('Canopy')");
        Click(view, ".e-dialog button:contains('Edit')");
        Input(view, ".e-dialog", "Pieces").Change("9");
        Click(view, ".e-dialog button:contains('Update')");
        Click(view, ".e-dialog button.e-primary");
        // The third cell of the refreshed row must show 9, and no dialog may remain open.
        view.WaitForAssertion(() => Assert.Equal("9", view.Find("tr:contains('Canopy')").Children[2].TextContent.Trim()), Wait);
        Assert.Empty(view.FindAll(".e-dialog"));

        Click(view, "#bulkActionBtn");
        view.Find(".e-dialog select").Change("0");
        // After choosing the action whose option value is 0, the edited line is selected in the
        // bulk dialog and the action is run.
        Click(view, ".e-dialog td:contains('Canopy') div");
        Click(view, ".e-dialog button:contains('Run')");
        view.WaitForAssertion(() => Assert.Equal([1, 2, 3, 5], Records("OrderLine").Select(r => (int)r["LineId"])), Wait);
        Click(view, ".e-dlg-closeicon-btn");
        // After the dialog closes, the list behind it must no longer show the deleted line.
        view.WaitForAssertion(() => Assert.DoesNotContain("Canopy", view.Markup), Wait);
    }

    [Theory]
    [InlineData(GridSubControllerViewType.List, null)]
    [InlineData(GridSubControllerViewType.Stack, null)]
    [InlineData(GridSubControllerViewType.Collapsible, ".e-acrdn-header")]
    [InlineData(GridSubControllerViewType.Tabs, "[role=tab]:contains('Lines')")]
    public async Task EachViewTypeOfALayoutShowsTheOrdersLines(GridSubControllerViewType type, string open)
    {
        var state = await State("Orders", "1");
        // A layout with a single sub-controller item, so the lines appear only through the view
        // type under test.
        state.SbeDetailsLayout = new GridLayoutModel { LayoutItems = [new GridSubControllerItem { SubControllersViewType = type }] };
        var view = Render(state);
        // Collapsible and tab views hide the lines until their header or the Lines tab is clicked;
        // list and stack views show them at once.
        if (open != null) Click(view, open);

        view.WaitForAssertion(() => Assert.Contains("Bolts", view.Markup), Wait);
        Assert.DoesNotContain("Canopy", view.Markup);
    }

    [Fact]
    public async Task ARepliesRoundTripThroughReplyViewNestsAReplyToAReply()
    {
        var view = Render(await State("Orders", "5"));
        Input(view, ".reply-form", "Comment").Change("First");
        // The save button sits in the button block directly after the reply form.
        Click(view, ".reply-form + .upsert-buttons button");
        view.WaitForAssertion(() => Assert.Contains("First", view.Find(".reply-inner").TextContent), Wait);

        Click(view, ".reply-inner button:contains('Edit')");
        Input(view, ".reply-inner", "Comment").Change("First, edited");
        Click(view, ".reply-inner button:contains('Save')");
        Click(view, ".reply-inner button:contains('Reply')");
        Input(view, ".be-view-inline-reply", "Comment").Change("Answer");
        Click(view, ".be-view-inline-reply button:contains('Save')");
        // A reply to a reply renders inside the first reply's element, so both elements match
        // .reply-inner.
        view.WaitForAssertion(() => Assert.Contains("Answer", view.Find(".reply-inner .reply-inner").TextContent), Wait);
        Assert.Equal(2, view.FindAll(".reply-inner").Count);
        // Replies are stored as a flat list: the edited comment has no parent, and the answer
        // points at comment 1.
        Assert.Equal([("First, edited", null), ("Answer", 1)], Records("Comment").Select(r => ((string)r["Text"], (int?)r["ParentCommentId"])));

        Click(view, ".reply-inner .reply-inner button:contains('Delete')");
        view.WaitForAssertion(() => Assert.Single(view.FindAll(".reply-inner")), Wait);
        Assert.Single(Records("Comment"));
    }

    [Fact]
    public async Task TheCopyActionOpensTheTransformedOrderAndSavingCreatesIt()
    {
        var quote = await State("Quotes", "1");
        var view = Render(quote);
        // A default-style card button in CopyAction mode is the copy action's button.
        var card = Render(quote, b =>
        {
            // The card button takes its controller from a cascading value named SilverBc, so that
            // value is supplied here around the button. Both renders share the quote state, and
            // the copy dialog is then expected in the first render's BEView.
            b.OpenComponent<CascadingValue<Silver.BusinessControllers.SilverBusinessController>>(0);
            b.AddAttribute(1, "Name", "SilverBc");
            b.AddAttribute(2, "Value", quote.SilverBc);
            b.AddAttribute(3, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenComponent<CardButtonView>(0);
                c.AddAttribute(1, "CardButton", new Button { Mode = Button.BeViewButtonMode.CopyAction, ActionSource = "ToOrder", DefaultStyle = true });
                c.CloseComponent();
            }));
            b.CloseComponent();
        });
        card.Find("button:contains('Make an order')").Click();

        view.WaitForAssertion(() => Assert.Contains("Orders - Quotes", view.Find(".e-dialog").TextContent), Wait);
        var copy = view.FindComponent<BEView>().Instance.CopyActionEditState.Sbe.Data;
        // The copy keeps the quote's customer and locks it. Notes carry over, price is hidden and
        // quantity becomes required.
        Assert.Equal(("Hooli", true), (copy.Property("Customer").ValueToString, copy.Property("Customer").ReadOnly));
        Assert.Equal(("Spring offer", true, true), (copy.Property("Notes").ValueToString, copy.Property("Price").HideFromUI, copy.Property("Quantity").Required));
        Input(view, ".e-dialog", "Quantity").Change("6");
        Click(view, ".e-dialog button:contains('Add')");
        Click(view, ".e-dialog button.e-primary");

        view.WaitForAssertion(() => Assert.Empty(view.FindAll(".e-dialog")), Wait);
        var order = Records("Order").Last();
        // The stored order gets quantity 6 at the carried-over hidden price of 12.5, so the total
        // is 6 × 12.5 = 75.0.
        Assert.Equal(("Hooli", "Spring offer", 6, 12.5, 75.0), ((string)order["Customer"], (string)order["Notes"], (int)order["Quantity"], (double)order["Price"], (double)order["Total"]));
    }

    /// <summary>
    /// ISNull matches only a null stored value. EQ compares an int wanted value with a long stored
    /// one, the type integers get when read from JSON, and still matches 5 with 5.
    /// </summary>
    [Theory]
    [InlineData("ISNull", null, null, true)]
    [InlineData("ISNull", null, 3L, false)]
    [InlineData("EQ", 5, 5L, true)]
    [InlineData("EQ", 5, 6L, false)]
    public void ReplyFiltersMatchKeysOfAnyTypeAndEmptyParents(string op, object wanted, object stored, bool matches) =>
        Assert.Equal(matches, SearchRules.Matches(new SearchFieldModel { PropertyName = "ParentCommentId", Operator = op, Value = wanted }, stored));
}
