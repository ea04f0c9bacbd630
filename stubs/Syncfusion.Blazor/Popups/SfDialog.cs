// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

/// <summary>
/// A dialog box drawn only while Visible: optional overlay, a header with the close control, then
/// Content and ChildContent (templates, buttons and body render where they stand).
/// </summary>
public class SfDialog : ComponentBase
{
    internal const string OverlayStyle = "position:fixed;inset:0;background:rgba(0,0,0,.4);z-index:1000;";
    internal const string BoxStyle = "position:fixed;top:50%;left:50%;transform:translate(-50%,-50%);z-index:1001;background:#fff;max-width:95vw;max-height:95vh;overflow:auto;padding:1rem;";

    [Parameter] public bool Visible { get; set; } = true;
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public Expression<Func<bool>> VisibleExpression { get; set; }
    [Parameter] public bool IsModal { get; set; }
    [Parameter] public bool ShowCloseIcon { get; set; }
    [Parameter] public bool CloseOnEscape { get; set; } = true;
    /// <summary>
    /// AllowDragging and Target are accepted and never read, so the box can't be dragged by its
    /// header and is centred in the window rather than in the Target element as in the library.
    /// </summary>
    [Parameter] public bool AllowDragging { get; set; }
    [Parameter] public string Header { get; set; }
    [Parameter] public string Content { get; set; }
    [Parameter] public string Width { get; set; } = "auto";
    [Parameter] public string Height { get; set; } = "auto";
    [Parameter] public string MinHeight { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Target { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal DialogEvents Events { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible)
        {
            return;
        }
        if (IsModal)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-dlg-overlay");
            builder.AddAttribute(2, "style", OverlayStyle);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OverlayClick));
            builder.CloseElement();
        }
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "e-dialog " + CssClass);
        builder.AddAttribute(6, "role", "dialog");
        builder.AddAttribute(7, "tabindex", "-1");
        builder.AddAttribute(8, "style", $"{BoxStyle}width:{Width};height:{Height};" + (MinHeight == null ? "" : $"min-height:{MinHeight};"));
        builder.AddAttribute(9, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        if (Header != null || ShowCloseIcon)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "e-dlg-header-content d-flex");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-dlg-header flex-grow-1");
            builder.AddContent(14, Header);
            builder.CloseElement();
            if (ShowCloseIcon)
            {
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "type", "button");
                builder.AddAttribute(17, "class", "e-dlg-closeicon-btn btn btn-light");
                builder.AddAttribute(18, "title", "Close");
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                builder.AddContent(20, "×");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "e-dlg-content");
        builder.AddContent(23, Content);
        builder.OpenComponent<CascadingValue<SfDialog>>(24);
        builder.AddComponentParameter(25, "Value", this);
        builder.AddComponentParameter(26, "IsFixed", true);
        builder.AddComponentParameter(27, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private Task OverlayClick() =>
        Events?.OnOverlayModalClick.InvokeAsync(new OverlayModalClickEventArgs()) ?? Task.CompletedTask;

    private Task OnKeyDown(KeyboardEventArgs e) =>
        CloseOnEscape && e.Key == "Escape" ? CloseAsync() : Task.CompletedTask;

    /// <summary>Raises OnClose (which may cancel), hides the dialog, reports Visible, then raises Closed.</summary>
    private async Task CloseAsync()
    {
        var events = Events;
        var before = new BeforeCloseEventArgs();
        if (events != null)
        {
            await events.OnClose.InvokeAsync(before);
        }
        if (before.Cancel)
        {
            return;
        }
        Visible = false;
        await VisibleChanged.InvokeAsync(false);
        if (events != null)
        {
            await events.Closed.InvokeAsync(new CloseEventArgs());
        }
    }
}
