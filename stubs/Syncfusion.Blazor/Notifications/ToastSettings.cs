// Stand-in for Syncfusion.Blazor, written from the project's calls: toast position and animation settings, accepted and not applied.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Notifications;

public class ToastPosition : ComponentBase
{
    [Parameter] public string X { get; set; }
    [Parameter] public string Y { get; set; }
}

public class ToastAnimationSettings : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
}

public class ToastShowAnimationSettings : ComponentBase
{
    [Parameter] public ToastEffect Effect { get; set; }
}

public class ToastHideAnimationSettings : ComponentBase
{
    [Parameter] public ToastEffect Effect { get; set; }
}

public enum ToastEffect { FadeIn, FadeOut }
