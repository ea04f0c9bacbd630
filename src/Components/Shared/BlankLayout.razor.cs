using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.Shared;

/// <summary>
/// Layout without any chrome, for the sign-in, redirect, error and maintenance pages.
/// </summary>
public class BlankLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, Body);
    }
}
