// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations;

/// <summary>Holds the TabItem components of a tab.</summary>
public class TabItems : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>One tab: registers with SfTab for the header strip and draws ContentTemplate while selected.</summary>
public class TabItem : ComponentBase, IDisposable
{
    [CascadingParameter] private SfTab Tab { get; set; }

    [Parameter] public int TabIndex { get; set; }
    [Parameter] public string ID { get; set; }
    [Parameter] public RenderFragment HeaderTemplate { get; set; }
    [Parameter] public RenderFragment ContentTemplate { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal string HeaderText { get; set; }

    protected override void OnInitialized() => Tab?.Add(this);

    public void Dispose() => Tab?.Remove(this);

    internal void SetHeaderText(string text)
    {
        if (HeaderText != text)
        {
            HeaderText = text;
            Tab?.Refresh();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<TabItem>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
        if (Tab != null && Tab.IsSelected(this))
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", ID);
            builder.AddAttribute(6, "class", "e-item e-active");
            builder.AddAttribute(7, "role", "tabpanel");
            builder.AddContent(8, ContentTemplate);
            builder.CloseElement();
        }
    }
}

/// <summary>Header text of the enclosing TabItem.</summary>
public class TabHeader : ComponentBase
{
    [CascadingParameter] private TabItem Item { get; set; }

    [Parameter] public string Text { get; set; }

    protected override void OnParametersSet() => Item?.SetHeaderText(Text);
}

/// <summary>Hands its callbacks to the enclosing SfTab; renders nothing.</summary>
public class TabEvents : ComponentBase
{
    [CascadingParameter] private SfTab Tab { get; set; }

    [Parameter] public EventCallback<SelectingEventArgs> Selecting { get; set; }

    protected override void OnParametersSet()
    {
        if (Tab != null)
        {
            Tab.Events = this;
        }
    }
}

/// <summary>Tab switch animation; the stand-in does not animate.</summary>
public class TabAnimationSettings : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
}

public class TabAnimationNext : ComponentBase
{
    [Parameter] public int Duration { get; set; }
    [Parameter] public AnimationEffect Effect { get; set; }
}

public class TabAnimationPrevious : ComponentBase
{
    [Parameter] public int Duration { get; set; }
    [Parameter] public AnimationEffect Effect { get; set; }
}
