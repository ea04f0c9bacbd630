// Stand-in for Syncfusion.Blazor, written from the project's calls: a toast that lists the messages shown until they time out or are hidden.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Notifications;

public class SfToast : ComponentBase
{
    private sealed record Message(string Title, string Content, string CssClass, string Icon);

    private readonly List<Message> shown = new();

    [Parameter] public string Title { get; set; }
    [Parameter] public string CssClass { get; set; }
    /// <summary>
    /// Timeout defaults to 0 in this stub, which keeps each message until HideAsync, unlike the
    /// library, whose default is 5000 milliseconds.
    /// </summary>
    [Parameter] public int Timeout { get; set; }
    [Parameter] public string Icon { get; set; }
    [Parameter] public string Content { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal ToastEvents Events { get; set; }

    /// <summary>Shows the current title and content; it goes away after Timeout milliseconds (0 keeps it).</summary>
    public Task ShowAsync() => InvokeAsync(() =>
    {
        var message = new Message(Title, Content, CssClass, Icon);
        shown.Add(message);
        StateHasChanged();
        if (Timeout > 0)
            _ = HideLater(message);
    });

    /// <summary>Hides every shown message (the project passes "All").</summary>
    public Task HideAsync(string key) => InvokeAsync(() =>
    {
        // The key is ignored and every shown message is cleared, unlike the library, which hides
        // all toasts only for "All" and otherwise a single one.
        shown.Clear();
        StateHasChanged();
    });

    private async Task HideLater(Message message)
    {
        await Task.Delay(Timeout);
        await InvokeAsync(() =>
        {
            shown.Remove(message);
            StateHasChanged();
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenComponent<CascadingValue<SfToast>>(0);
        b.AddComponentParameter(1, "Value", this);
        b.AddComponentParameter(2, "IsFixed", true);
        b.AddComponentParameter(3, "ChildContent", ChildContent);
        b.CloseComponent();
        foreach (var m in shown)
        {
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", $"e-toast {m.CssClass}");
            b.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => Events?.OnClick.InvokeAsync(new ToastClickEventArgs()) ?? Task.CompletedTask));
            b.OpenElement(7, "i");
            b.AddAttribute(8, "class", m.Icon);
            b.CloseElement();
            b.OpenElement(9, "div");
            b.AddAttribute(10, "class", "e-toast-title");
            b.AddContent(11, m.Title);
            b.CloseElement();
            b.OpenElement(12, "div");
            b.AddAttribute(13, "class", "e-toast-content");
            b.AddContent(14, m.Content);
            b.CloseElement();
            b.CloseElement();
        }
    }
}

public class ToastEvents : ComponentBase
{
    [CascadingParameter] internal SfToast Toast { get; set; }
    [Parameter] public EventCallback<ToastClickEventArgs> OnClick { get; set; }

    protected override void OnInitialized() => Toast.Events = this;
}

public class ToastClickEventArgs { }
