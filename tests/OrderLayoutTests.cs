/*
 * Renders order 3 on the entity page and checks that its layout shows the card, the lines list,
 * the comments form and the action buttons. It then checks that Edit swaps the card for the form
 * and the buttons for Update, Cancel and Delete. It saves nothing, and its context comes from
 * TestApp.Context() with no folder argument.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Silver.Blazor.Components.Pages;

namespace Silver.Tests;

/// <summary>The Orders details layout (OrderLayout): card, buttons, lines and comments on one page.</summary>
[Collection(TestApp.Name)]
public class OrderLayoutTests : IDisposable
{
    private readonly BunitContext context = TestApp.Context();

    public OrderLayoutTests()
    {
        context.AddAuthorization();
        TestApp.SignIn(context).GetAwaiter().GetResult();
    }

    public void Dispose() => context.Dispose();

    [Fact]
    public void AnOrderShowsItsCardButtonsLinesAndCommentsAndEditTurnsTheCardIntoTheForm()
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Orders/3");
        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, "Orders").Add(x => x.Id, "3"));
        // Re-queries on each call, so it reports the buttons of the current render.
        var buttons = () => string.Join(",", page.FindAll(".grid-layout-item .BeView-Buttons-Wrapper button").Select(b => b.TextContent.Trim()));

        // Lines load asynchronously, so the first check waits up to five seconds.
        page.WaitForAssertion(() => Assert.Contains("Canopy", page.Find(".grid-layout-item .business-controller").TextContent), TimeSpan.FromSeconds(5));
        Assert.Contains("Order 3 for Umbrella", page.Find(".grid-layout-item .order-card").TextContent);
        Assert.Contains("Comments", page.Find(".grid-layout-item:has(.reply-form)").TextContent);
        page.WaitForAssertion(() => Assert.Equal("Edit,Delete,Ship,Review,Long job,Close", buttons()));

        page.Find("button:contains('Edit')").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".order-card")));
        Assert.NotNull(page.Find(".grid-layout-item .BeViewForm-container select"));
        Assert.Equal("Update,Cancel,Delete", buttons());
    }
}
