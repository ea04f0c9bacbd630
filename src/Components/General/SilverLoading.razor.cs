/*
 * Shows a darkened backdrop with a message and spinner while loading is on. The Loading parameter
 * turns the overlay on only after Delay milliseconds but turns it off at once. ShowAsync and
 * HideAsync switch it immediately from code, and UpdateAsync changes only the message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.General;
public class SilverLoading : SilverSolutionComponentBase
{
    [Parameter] public int Delay { get; set; } = 300;
    [Parameter] public bool Loading { get; set; } = false;
    [Parameter] public string Message { get; set; }
    [Parameter] public string Css { get; set; }
    [Parameter] public LoadingPosition Position { get; set; } = LoadingPosition.Screen;
    /// <summary>
    /// The flag that actually gates rendering; Loading alone only requests it.
    /// </summary>
    private bool isLoading = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!isLoading)
            return;

        // Screen centers on the whole viewport and Container within the parent; the same class
        // goes on both the backdrop and the content div.
        var positionClass = Position == LoadingPosition.Screen ? "center-screen" : "center-container";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "bg-draken " + positionClass);
        builder.CloseElement();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", positionClass);
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex flex-column justify-content-center align-items-center  " + Css);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "text-light");
        builder.AddContent(8, Message);
        builder.CloseElement();
        builder.OpenComponent<SilverLoadingIcon>(9);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        if (Loading)
        {
            await Task.Delay(Delay);
        }
        // Loading is read again after the wait, so if the parent sets it back to false within the
        // 300 ms default, the overlay never appears.
        isLoading = Loading;
        StateHasChanged();
    }

    public async Task UpdateAsync(string newText)
    {
        Message = newText;

        // InvokeAsync lets callers outside the renderer's context request the re-render.
        await InvokeAsync(StateHasChanged);
    }

    public async Task ShowAsync(string newText)
    {
        if (newText != null)
            Message = newText;
        Loading = true;
        // Setting isLoading directly skips the Delay wait used by the parameter path.
        isLoading = true;
        await InvokeAsync(StateHasChanged);
    }

    public async Task HideAsync()
    {
        Loading = false;

        isLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    public enum LoadingPosition { Container, Screen }
}
