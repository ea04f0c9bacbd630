// Stand-in for Blazored.Modal, written from the project's calls: the host that renders the open modals.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazored.Modal;

/// <summary>Placed once in a layout: shows each open modal with its title, a close button and its component.</summary>
public class BlazoredModal : ComponentBase, IDisposable
{
    [Inject] private IModalService Service { get; set; }

    private ModalService Modals => (ModalService)Service;

    protected override void OnInitialized() => Modals.Changed += Refresh;

    private void Refresh() => InvokeAsync(StateHasChanged);

    public void Dispose() => Modals.Changed -= Refresh;

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        // Each open modal is drawn as a plain div with no background overlay, so only the header's
        // close button cancels it; Blazored.Modal also draws an overlay whose click cancels the
        // modal by default.
        foreach (var modal in Modals.Open)
        {
            b.OpenElement(0, "div");
            b.SetKey(modal);
            b.AddAttribute(1, "class", "blazored-modal");
            b.AddAttribute(2, "role", "dialog");
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "blazored-modal-header d-flex justify-content-between");
            b.OpenElement(5, "h5");
            b.AddContent(6, modal.Title);
            b.CloseElement();
            b.OpenElement(7, "button");
            b.AddAttribute(8, "type", "button");
            b.AddAttribute(9, "class", "btn-close");
            b.AddAttribute(10, "aria-label", "Close");
            b.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, modal.CancelAsync));
            b.CloseElement();
            b.CloseElement();
            b.OpenComponent<CascadingValue<BlazoredModalInstance>>(12);
            b.AddComponentParameter(13, "Value", modal);
            b.AddComponentParameter(14, "IsFixed", true);
            b.AddComponentParameter(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent(16, modal.Component);
                foreach (var p in modal.Parameters ?? new Dictionary<string, object>())
                    content.AddComponentParameter(17, p.Key, p.Value);
                content.CloseComponent();
            }));
            b.CloseComponent();
            b.CloseElement();
        }
    }
}
