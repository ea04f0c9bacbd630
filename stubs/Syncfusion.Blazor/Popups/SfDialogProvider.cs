// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Popups;

/// <summary>Shows the first pending SfDialogService request as a modal dialog with OK (and Cancel) buttons.</summary>
public class SfDialogProvider : ComponentBase, IDisposable
{
    [Inject] private SfDialogService Service { get; set; }

    protected override void OnInitialized() => Service.Changed += Refresh;

    public void Dispose() => Service.Changed -= Refresh;

    private void Refresh() => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var request = Service.Current;
        if (request == null)
        {
            return;
        }
        builder.OpenComponent<SfDialog>(0);
        builder.SetKey(request);
        builder.AddComponentParameter(1, nameof(SfDialog.IsModal), true);
        builder.AddComponentParameter(2, nameof(SfDialog.CloseOnEscape), false);
        builder.AddComponentParameter(3, nameof(SfDialog.Width), "400px");
        // Options.Position is never read, so every service dialog is centred and 400px wide, where
        // the library places it at the requested X and Y.
        builder.AddComponentParameter(4, nameof(SfDialog.Header), request.Title);
        builder.AddComponentParameter(5, nameof(SfDialog.Content), request.Content);
        builder.AddComponentParameter(6, nameof(SfDialog.ChildContent), (RenderFragment)(footer =>
        {
            footer.OpenElement(7, "div");
            footer.AddAttribute(8, "class", "e-footer-content d-flex justify-content-end mt-3");
            AddButton(footer, 10, request.Options?.PrimaryButtonOptions, "OK", "btn btn-primary ml-2", () => Service.Complete(request, true));
            if (request.IsConfirm)
            {
                AddButton(footer, 20, request.Options?.CancelButtonOptions, "Cancel", "btn btn-secondary ml-2", () => Service.Complete(request, false));
            }
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void AddButton(RenderTreeBuilder builder, int sequence, DialogButtonOptions options, string text, string css, Action onClick)
    {
        builder.OpenElement(sequence, "button");
        builder.AddAttribute(sequence + 1, "type", "button");
        builder.AddAttribute(sequence + 2, "class", css);
        builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        if (!string.IsNullOrEmpty(options?.IconCss))
        {
            builder.OpenElement(sequence + 4, "span");
            builder.AddAttribute(sequence + 5, "class", options.IconCss + " mr-1");
            builder.CloseElement();
        }
        builder.AddContent(sequence + 6, options?.Content ?? text);
        builder.CloseElement();
    }
}
