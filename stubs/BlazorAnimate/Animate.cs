// Stand-in for BlazorAnimate, written from the project's calls: Animate shows its content in a div, without animating it.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorAnimate;

public class Animate : ComponentBase
{
    [Parameter] public Animations Animation { get; set; }
    [Parameter] public Easings Easing { get; set; }
    [Parameter] public TimeSpan Duration { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddContent(1, ChildContent);
        b.CloseElement();
    }
}

public enum Animations { Fade }

public enum Easings { EaseInOut }
