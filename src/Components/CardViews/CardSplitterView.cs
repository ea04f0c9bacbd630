/*
 * Renders a two-pane Syncfusion splitter from a SplitterContainer model, with a CardView inside
 * each pane bound to one side container. OnParametersSet subscribes StateHasChanged to the model's
 * change tracker so edits re-render the view. It also takes the first two Controls as sides A and
 * B and copies their min, size and max onto the pane components. Those pane instances are only
 * captured during rendering, so the first parameter pass finds them null and sizing is applied
 * from later passes. Dispose detaches the tracker handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Extensions;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Core;
using Silver.Models.Template;
using Silver.Services;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Layouts;
using System;

namespace Silver.Blazor.Components.CardViews
{
    public class CardSplitterView : SilverSolutionComponentBase, IDisposable
    {
        [Inject]
        private IControllerService controllerService { get; set; } = null;

        [Parameter]
        public SplitterContainer Splitter { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        /// <summary>
        /// Positional sides read from Splitter.Controls in OnParametersSet and passed to each
        /// pane's CardView.
        /// </summary>
        public SplitterSideContainer SideA { get; set; }
        public SplitterSideContainer SideB { get; set; }
        /// <summary>
        /// Filled by reference capture during rendering; null until the first render completes.
        /// </summary>
        public SplitterPane SideAPane;
        public SplitterPane SideBPane;

        /// <summary>
        /// The tracker currently holding the StateHasChanged handler, kept so the handler can be
        /// removed before resubscribing or on disposal.
        /// </summary>
        private Silver.Models.EditModel.IChangeTracker tracker;

        /// <summary>
        /// Unsubscribing here stops a tracker that outlives this component from calling
        /// StateHasChanged on a disposed instance.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (tracker is not null)
            {
                tracker.Changed -= StateHasChanged;
            }
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Nothing renders until both the model and the cascaded Sbe exist; SbeEditState itself
            // is dereferenced, so the cascading value must be supplied.
            if ((Splitter != null) && (SbeEditState.Sbe != null))
            {
                __builder.OpenElement(0, "div");
                // The integer first arguments are fixed sequence numbers the renderer uses to
                // match frames between renders.
                __builder.AddAttribute(1, "style", Splitter.Style.GetStyleString(true));

                __builder.OpenComponent<SfSplitter>(2);
                __builder.AddComponentParameter(3, "ID", Splitter.ViewId);
                __builder.AddComponentParameter(4, "Width", "100%");
                __builder.AddComponentParameter(5, "CssClass", "card-splitter");
                __builder.AddComponentParameter(6, "Height", "100%");
                // IsHorizontal true gives a horizontal splitter, false a vertical one.
                __builder.AddComponentParameter(7, "Orientation", Splitter.IsHorizontal ? Orientation.Horizontal : Orientation.Vertical);
                __builder.AddAttribute(8, "ChildContent", new RenderFragment((__builder2) =>
                {
                    __builder2.OpenComponent<SplitterPanes>(9);
                    __builder2.AddAttribute(10, "ChildContent", new RenderFragment((__builder3) =>
                    {
                        __builder3.OpenComponent<SplitterPane>(11);
                        // Collapsible and Resizable come from the side model, so SideA must be set
                        // before rendering.
                        __builder3.AddComponentParameter(12, "Collapsible", SideA.Collapsable);
                        __builder3.AddComponentParameter(13, "Resizable", SideA.Resizable);
                        __builder3.AddAttribute(14, "ChildContent", new RenderFragment((__builder4) =>
                        {
                            __builder4.OpenComponent<CardView>(15);
                            __builder4.AddComponentParameter(16, "Container", SideA);
                            __builder4.CloseComponent();
                        }));
                        // Keeps the pane instance so OnParametersSet can write Min, Size and Max
                        // on it directly.
                        __builder3.AddComponentReferenceCapture(17, (__value) => { SideAPane = (Syncfusion.Blazor.Layouts.SplitterPane)__value; });
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(18, "\n                ");
                        __builder3.OpenComponent<SplitterPane>(19);
                        __builder3.AddComponentParameter(20, "Collapsible", SideB.Collapsable);
                        __builder3.AddComponentParameter(21, "Resizable", SideB.Resizable);
                        __builder3.AddAttribute(22, "ChildContent", new RenderFragment((__builder4) =>
                        {
                            __builder4.OpenComponent<CardView>(23);
                            __builder4.AddComponentParameter(24, "Container", SideB);
                            __builder4.CloseComponent();
                        }));
                        __builder3.AddComponentReferenceCapture(25, (__value) => { SideBPane = (Syncfusion.Blazor.Layouts.SplitterPane)__value; });
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();

                __builder.CloseElement();
            }
        }

        protected override void OnParametersSet()
        {
            // Removing the old handler first means repeated parameter passes never stack several
            // subscriptions on one tracker.
            if (tracker is not null)
            {
                tracker.Changed -= StateHasChanged;
            }

            if (Splitter is not null)
            {
                // A tracker subscription is made only when the splitter is a BaseEditModel.
                if (Splitter is Silver.Models.EditModel.BaseEditModel m)
                {
                    tracker = m.ChangeTracker;
                    tracker.Changed += StateHasChanged;
                }

                // Side A is Controls[0] and side B is Controls[1]; 'as' yields null when the item
                // is another type.
                SideA = Splitter.Controls[0] as SplitterSideContainer;
                SideB = Splitter.Controls[1] as SplitterSideContainer;

                // Pane sizing is skipped while the pane references are still null.
                if (SideAPane != null)
                {
                    FillWithStyles(SideAPane, SideA);
                }

                if (SideBPane != null)
                {
                    FillWithStyles(SideBPane, SideB);
                }
            }
        }

        /// <summary>
        /// Copies each dimension only when HasActiveSize is true; an inactive dimension leaves the
        /// pane's current value unchanged, so Min can be set while Max stays untouched.
        /// </summary>
        private void FillWithStyles(SplitterPane pane, SplitterSideContainer side)
        {
            if (side.Min.HasActiveSize)
            {
                pane.Min = side.Min.GetStyleValueString();
            }

            if (side.Size.HasActiveSize)
            {
                pane.Size = side.Size.GetStyleValueString();
            }

            if (side.Max.HasActiveSize)
            {
                pane.Max = side.Max.GetStyleValueString();
            }
        }
    }
}
