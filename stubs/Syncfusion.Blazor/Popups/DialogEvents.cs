// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Popups;

/// <summary>Hands its callbacks to the enclosing SfDialog; renders nothing.</summary>
public class DialogEvents : ComponentBase
{
    [CascadingParameter] private SfDialog Dialog { get; set; }

    [Parameter] public EventCallback<BeforeCloseEventArgs> OnClose { get; set; }
    [Parameter] public EventCallback<CloseEventArgs> Closed { get; set; }
    [Parameter] public EventCallback<OverlayModalClickEventArgs> OnOverlayModalClick { get; set; }

    protected override void OnParametersSet()
    {
        if (Dialog != null)
        {
            Dialog.Events = this;
        }
    }
}
