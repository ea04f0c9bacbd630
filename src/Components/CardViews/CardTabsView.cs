/*
 * Renders a TabsContainer model as a Syncfusion SfTab, with one TabItem per child TabContainer.
 * Each tab header shows optional icons around the header text, and each tab body hosts a CardView.
 * Header placement, overflow mode and animation effects are parsed from strings on the model.
 * Swipe-driven selection is cancelled, and header clicks select the tab through the captured SfTab
 * reference. A change-tracker subscription, refreshed in OnParametersSet and removed in Dispose,
 * re-renders the view when the model changes.
 */
using Syncfusion.Blazor;
using Silver.Models.Template;
using System.Threading.Tasks;
using Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Navigations;
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Silver.Services;
using Silver.Blazor.Extensions;

namespace Silver.Blazor.Components.CardViews
{
    public class CardTabsView : SilverSolutionComponentBase, IDisposable
    {
        [Inject]
        private IControllerService controllerService { get; set; } = null;

        [Parameter]
        public TabsContainer TabsContainer { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        /// <summary>
        /// Captured by reference capture at render; TabClickHandler relies on it, so clicks can
        /// only work after the first render.
        /// </summary>
        private SfTab tabs;
        /// <summary>
        /// The tracker currently subscribed, kept so its handler can be detached on the next
        /// parameter pass or disposal.
        /// </summary>
        private Silver.Models.EditModel.IChangeTracker tracker;

        /// <summary>
        /// The TryParse result is ignored, so a null or unmatched name leaves 'an' at
        /// default(AnimationEffect), the enum's zero value. For example, "xyz" yields that default
        /// rather than an error.
        /// </summary>
        private AnimationEffect GetAnimation(string animationName)
        {
            Enum.TryParse(animationName, out AnimationEffect an);

            return an;
        }

        /// <summary>
        /// Same fallback: an unparsable placement string gives default(HeaderPosition).
        /// </summary>
        private HeaderPosition GetHeaderPosition(string hpStr)
        {
            Enum.TryParse(hpStr, out HeaderPosition hp);

            return hp;
        }

        /// <summary>
        /// An unparsable ShowMoreStyle gives default(OverflowMode).
        /// </summary>
        private OverflowMode GetShowMoreStyle(string ofStr)
        {
            Enum.TryParse(ofStr, out OverflowMode overflowMode);

            return overflowMode;
        }

        /// <summary>
        /// Hooked to the Selecting event; only swipe-initiated selections are cancelled, so clicks
        /// and SelectAsync still switch tabs.
        /// </summary>
        public void DisableSwiping(SelectingEventArgs args)
        {
            if (args.IsSwiped)
            {
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Finds the tab item whose ID equals TabId and selects it by its TabIndex, so each TabId
        /// must match the ID given to its TabItem.
        /// </summary>
        private async Task TabClickHandler(TabContainer tabContainer)
        {
            var tab = tabs.GetTabItemById(tabContainer.TabId);
            await tabs.SelectAsync(tab.TabIndex);
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if ((TabsContainer != null) && (SbeEditState.Sbe != null))
            {
                __builder.OpenElement(0, "div");
                // The casts reach Style and ControlId through the BeContainer and BaseCard types.
                __builder.AddAttribute(1, "style", ((BeContainer)TabsContainer).Style.GetStyleString(true));

                __builder.OpenComponent<SfTab>(2);
                __builder.AddComponentParameter(3, "ID", ((BaseCard)TabsContainer).ControlId.ToString());
                __builder.AddComponentParameter(4, "HeaderPlacement", GetHeaderPosition(TabsContainer.HeaderPlacement));
                __builder.AddComponentParameter(5, "OverflowMode", GetShowMoreStyle(TabsContainer.ShowMoreStyle));
                __builder.AddComponentParameter(6, "Width", "100%");
                __builder.AddComponentParameter(7, "CssClass", "cardTabContainer");
                __builder.AddComponentParameter(8, "Height", "100%");
                __builder.AddAttribute(9, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<TabEvents>(10);
                    // Routes every Selecting event through DisableSwiping before a tab change
                    // takes effect.
                    __builder2.AddComponentParameter(11, "Selecting", EventCallback.Factory.Create<SelectingEventArgs>(this, new Action<SelectingEventArgs>(DisableSwiping)));
                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(12, "\n\n            ");
                    __builder2.OpenComponent<TabAnimationSettings>(13);
                    __builder2.AddAttribute(14, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenComponent<TabAnimationNext>(15);
                        __builder3.AddComponentParameter(16, "Duration", TabsContainer.AnimationNextDuration);
                        __builder3.AddComponentParameter(17, "Effect", GetAnimation(TabsContainer.AnimationNextEffect));
                        __builder3.CloseComponent();

                        __builder3.AddMarkupContent(18, "\n                ");
                        __builder3.OpenComponent<TabAnimationPrevious>(19);
                        __builder3.AddComponentParameter(20, "Duration", TabsContainer.AnimationPreviousDuration);
                        __builder3.AddComponentParameter(21, "Effect", GetAnimation(TabsContainer.AnimationPreviousEffect));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(22, "\n            ");
                    __builder2.OpenComponent<TabItems>(23);
                    __builder2.AddAttribute(24, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        // Children are rendered in list order, and the loop position becomes each
                        // tab's TabIndex.
                        for (int current = 0; ((TabsContainer.Controls.Count) > (current)); (current) = ((current) + (1)))
                        {
                            // The explicit cast throws InvalidCastException if a child is not a
                            // TabContainer. Declaring the variable inside the loop gives each
                            // header closure its own tab rather than a shared variable.
                            Silver.Models.Template.TabContainer tabContainer = (Silver.Models.Template.TabContainer)(TabsContainer.Controls[current]);
                            __builder3.OpenComponent<TabItem>(25);
                            __builder3.AddComponentParameter(26, "TabIndex", current);
                            __builder3.AddComponentParameter(27, "ID", tabContainer.TabId);
                            __builder3.AddAttribute(28, "HeaderTemplate", (RenderFragment)((__builder4) =>
                            {
                                __builder4.OpenElement(29, "div");

                                // Stops the header click from bubbling to enclosing elements, so
                                // selection is driven by TabClickHandler.
                                __builder4.AddEventStopPropagationAttribute(30, "onclick", true);

                                __builder4.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TabClickHandler(tabContainer)));
                                __builder4.AddAttribute(32, "style", "padding: 5px 10px; height: 100%; width: 100%; ");

                                // An icon element is emitted only for a non-empty class string;
                                // BeforeIcon precedes the text and AfterIcon follows it.
                                if (!string.IsNullOrEmpty(tabContainer.BeforeIcon))
                                {
                                    __builder4.OpenElement(33, "span");
                                    __builder4.OpenElement(34, "i");
                                    __builder4.AddAttribute(35, "class", tabContainer.BeforeIcon);
                                    __builder4.CloseElement();
                                    __builder4.CloseElement();
                                }

                                // AddContent renders HeaderText as encoded text, not markup.
                                __builder4.AddContent(36, tabContainer.HeaderText);

                                if (!string.IsNullOrEmpty(tabContainer.AfterIcon))
                                {
                                    __builder4.OpenElement(37, "span");
                                    __builder4.OpenElement(38, "i");
                                    __builder4.AddAttribute(39, "class", tabContainer.AfterIcon);
                                    __builder4.CloseElement();
                                    __builder4.CloseElement();
                                }

                                __builder4.CloseElement();
                            }));
                            __builder3.AddAttribute(40, "ContentTemplate", (RenderFragment)((__builder4) =>
                            {
                                // The wrapper fills the tab body so the CardView can size itself
                                // to the tab.
                                __builder4.OpenElement(41, "div");
                                __builder4.AddAttribute(42, "style", "height:100%; width:100%;");

                                __builder4.OpenComponent<CardView>(43);
                                __builder4.AddComponentParameter(44, "Container", tabContainer);
                                __builder4.CloseComponent();

                                __builder4.CloseElement();
                            }));
                            __builder3.CloseComponent();
                        }
                    }));
                    __builder2.CloseComponent();
                }));
                // The capture sits on the SfTab component itself, which is the instance
                // TabClickHandler calls.
                __builder.AddComponentReferenceCapture(45, (__value) => { tabs = (Syncfusion.Blazor.Navigations.SfTab)__value; });
                __builder.CloseComponent();

                __builder.CloseElement();
            }
        }

        /// <summary>
        /// Detaches the change handler so the tracker no longer calls back into this component.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (tracker is not null)
            {
                tracker.Changed -= StateHasChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the previous tracker first so reassigning TabsContainer never leaves a
        /// stale or doubled subscription.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (tracker is not null)
            {
                tracker.Changed -= StateHasChanged;
            }

            if (TabsContainer is not null)
            {
                // Only a TabsContainer that is a BaseEditModel provides a tracker to subscribe to.
                if (TabsContainer is Silver.Models.EditModel.BaseEditModel m)
                {
                    tracker = m.ChangeTracker;
                    tracker.Changed += StateHasChanged;
                }
            }
        }
    }
}
