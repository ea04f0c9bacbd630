/*
 * Lays out an entity view: a control bar, action buttons with edit, user action, action and method
 * buttons all enabled, and then either tabs or a plain form. Tabs appear only when there is no
 * Card, the state is not in edit mode and the controller has at least one sub-controller. The
 * first tab holds the entity form and replies, and each sub-controller gets its own tab. The
 * layout subscribes to the cascaded edit state's OnEditModeChange so that entering or leaving edit
 * mode re-renders it and switches between tabs and form. It removes that handler when the state
 * instance changes or the layout is disposed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessController;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;
public class DefaultBeViewLayout : SilverSolutionComponentBase, IDisposable
{
    /// <summary>
    /// The edit state the handler is attached to; comparing it with the current parameter detects a
    /// new cascaded instance.
    /// </summary>
    private SbeEditState subscribedEditState;

    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "businessEntity-container  ");
        builder.OpenComponent<BeViewControlBar>(2);
        builder.CloseComponent();
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "outer-wrapper");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "action-buttons");
        builder.OpenComponent<BeViewActionButtons>(7);
        builder.AddComponentParameter(8, "ShowEditButtons", true);
        builder.AddComponentParameter(9, "ShowUserActionButtons", true);
        builder.AddComponentParameter(10, "ShowActionButtons", true);
        builder.AddComponentParameter(11, "ShowMethodButtons", true);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "inner-wrapper");
        // In edit mode, or with a Card, only the form is shown, so sub-controller tabs cannot be
        // switched to mid-edit.
        if (SbeEditState.Card is null
            && !SbeEditState.EditMode
            && SbeEditState.SilverBc.Configuration.SubControllers.Count > 0)
        {
            builder.OpenComponent<SfTab>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)BuildTabContent);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<BeViewForm>(16);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildTabContent(RenderTreeBuilder builder)
    {
        // Both tab directions use no animation effect, with a 50 ms duration.
        builder.OpenComponent<TabAnimationSettings>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(animation =>
        {
            animation.OpenComponent<TabAnimationPrevious>(2);
            animation.AddComponentParameter(3, "Effect", AnimationEffect.None);
            animation.AddComponentParameter(4, "Duration", 50);
            animation.CloseComponent();
            animation.OpenComponent<TabAnimationNext>(5);
            animation.AddComponentParameter(6, "Effect", AnimationEffect.None);
            animation.AddComponentParameter(7, "Duration", 50);
            animation.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<TabEvents>(8);
        builder.AddComponentParameter(9, "Selecting", EventCallback.Factory.Create<SelectingEventArgs>(this, DisableSwiping));
        builder.CloseComponent();
        builder.OpenComponent<TabItems>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildTabItems);
        builder.CloseComponent();
    }

    private void BuildTabItems(RenderTreeBuilder builder)
    {
        // The first tab is the entity itself, titled with the controller's UiName.
        builder.OpenComponent<TabItem>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenComponent<TabHeader>(2);
            header.AddComponentParameter(3, "Text", SbeEditState.SilverBc.Configuration.UiName);
            header.CloseComponent();
        }));
        builder.AddAttribute(4, "ContentTemplate", (RenderFragment)(content =>
        {
            content.OpenComponent<BeViewForm>(5);
            content.CloseComponent();
            content.OpenComponent<ReplyView>(6);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        // Each sub-controller is captured per iteration, so every tab's page receives its own
        // controller.
        foreach (var subController in SbeEditState.SilverBc.Configuration.SubControllers)
        {
            builder.OpenComponent<TabItem>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<TabHeader>(9);
                header.AddComponentParameter(10, "Text", subController.UiName);
                header.CloseComponent();
            }));
            builder.AddAttribute(11, "ContentTemplate", (RenderFragment)(content =>
            {
                content.OpenComponent<SubControllerPage>(12);
                content.AddComponentParameter(13, "BusinessSubController", subController);
                // With its title, as in a layout's List view, the child list shows its toolbar (Bulk Actions).
                content.AddComponentParameter(14, "ShowTitle", true);
                content.AddComponentParameter(15, "Title", subController.UiName);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Subscribes once per edit state; the handler is removed when the state changes or the
    /// layout is disposed.
    /// </summary>
    protected override void OnParametersSet()
    {
        // OnParametersSet runs on every parent render; without this check the handler would be
        // added again each time and run several times per change.
        if (subscribedEditState == SbeEditState) return;
        if (subscribedEditState != null) subscribedEditState.OnEditModeChange -= OnEditModeChange;
        SbeEditState.OnEditModeChange += OnEditModeChange;
        subscribedEditState = SbeEditState;
    }

    /// <summary>
    /// InvokeAsync runs StateHasChanged on the renderer's context, in case the event is raised from
    /// another one.
    /// </summary>
    private void OnEditModeChange() => InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        // Removes the handler so the edit state no longer calls into a disposed layout.
        if (subscribedEditState != null) subscribedEditState.OnEditModeChange -= OnEditModeChange;
    }
    
    public void DisableSwiping(SelectingEventArgs args)
    {
        // Cancelling swipe-driven selection means tabs change only when a header is clicked.
        if (args.IsSwiped)
        {
            args.Cancel = true;
        }
    }
    
}
