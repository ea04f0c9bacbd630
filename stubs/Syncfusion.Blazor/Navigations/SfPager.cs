// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations;

/// <summary>Previous/next and page-number buttons (1-based), an optional page-size list and the page and item counts.</summary>
public class SfPager : ComponentBase
{
    [Parameter] public int PageSize { get; set; } = 12;
    [Parameter] public List<int> PageSizes { get; set; }
    [Parameter] public int CurrentPage { get; set; } = 1;
    [Parameter] public int TotalItemsCount { get; set; }
    [Parameter] public EventCallback<PagerItemClickEventArgs> ItemClick { get; set; }
    [Parameter] public EventCallback<PageSizeChangedArgs> PageSizeChanged { get; set; }

    private int PageCount => Math.Max(1, (TotalItemsCount + Math.Max(PageSize, 1) - 1) / Math.Max(PageSize, 1));

    private Task GoTo(int page)
    {
        CurrentPage = page;
        return ItemClick.InvokeAsync(new PagerItemClickEventArgs { CurrentPage = page });
    }

    private Task ChangeSize(ChangeEventArgs e)
    {
        if (!int.TryParse(e.Value?.ToString(), out var size))
        {
            return Task.CompletedTask;
        }
        PageSize = size;
        return PageSizeChanged.InvokeAsync(new PageSizeChangedArgs { CurrentPageSize = size });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The window of number buttons is fixed at ten in this stub, with the current page kept
        // fifth where it can be (page 7 of 20 gives buttons 3 to 12); the library takes that count
        // from a PageCount parameter, while PageCount here is the total number of pages.
        var first = Math.Max(1, Math.Min(CurrentPage - 4, PageCount - 9));
        var last = Math.Min(PageCount, first + 9);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-pager d-flex align-items-center");
        AddButton(builder, "‹", CurrentPage - 1, CurrentPage <= 1, false);
        for (var page = first; page <= last; page++)
        {
            AddButton(builder, page.ToString(), page, false, page == CurrentPage);
        }
        AddButton(builder, "›", CurrentPage + 1, CurrentPage >= PageCount, false);
        if (PageSizes != null)
        {
            builder.OpenElement(10, "select");
            builder.AddAttribute(11, "class", "e-pagesizes ml-2");
            builder.AddAttribute(12, "value", PageSize.ToString());
            builder.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangeSize));
            foreach (var size in PageSizes)
            {
                builder.OpenElement(14, "option");
                builder.AddAttribute(15, "value", size.ToString());
                builder.AddContent(16, size);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "e-parentmsgbar ml-2");
        builder.AddContent(19, $"{CurrentPage} of {PageCount} pages ({TotalItemsCount} items)");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void AddButton(RenderTreeBuilder builder, string text, int page, bool disabled, bool active)
    {
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "class", active ? "e-link e-currentitem btn btn-primary btn-sm" : "e-link btn btn-light btn-sm");
        builder.AddAttribute(5, "disabled", disabled);
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoTo(page)));
        builder.AddContent(7, text);
        builder.CloseElement();
    }
}
