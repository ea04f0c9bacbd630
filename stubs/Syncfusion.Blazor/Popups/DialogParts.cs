// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

/// <summary>Header, content and footer templates of a dialog, rendered in that order where they stand.</summary>
public class DialogTemplates : ComponentBase
{
    [Parameter] public RenderFragment Header { get; set; }
    [Parameter] public RenderFragment Content { get; set; }
    [Parameter] public RenderFragment FooterTemplate { get; set; }

    /// <summary>
    /// Unlike the library, which puts these templates into the dialog's own header, body and footer
    /// areas, this stub draws them inside SfDialog's content div, below any header bar SfDialog
    /// draws from its Header text or close icon.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        Part(builder, 0, "e-dlg-header", Header);
        Part(builder, 10, "e-dlg-body", Content);
        Part(builder, 20, "e-footer-content", FooterTemplate);
    }

    private static void Part(RenderTreeBuilder builder, int sequence, string css, RenderFragment fragment)
    {
        if (fragment == null)
        {
            return;
        }
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", css);
        builder.AddContent(sequence + 2, fragment);
        builder.CloseElement();
    }
}

/// <summary>The footer holding the dialog's buttons.</summary>
public class DialogButtons : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-footer-content d-flex justify-content-end");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}

/// <summary>A footer button of a dialog.</summary>
public class DialogButton : ComponentBase
{
    [Parameter] public string Content { get; set; }
    [Parameter] public bool IsPrimary { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", IsPrimary ? "e-btn e-primary btn btn-primary ml-2" : "e-btn btn btn-secondary ml-2");
        builder.AddAttribute(3, "onclick", OnClick);
        builder.AddContent(4, Content);
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}

/// <summary>Open/close animation of a dialog; the stand-in does not animate.</summary>
public class DialogAnimationSettings : ComponentBase
{
    [Parameter] public double Duration { get; set; }
}
