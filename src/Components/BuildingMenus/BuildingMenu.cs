/*
 * Builds the top level of a collapsible building menu as a Syncfusion accordion. It starts with an
 * omni search box, then shows one entry per floor that the building menu service accepts. Floors
 * the service marks as root links are drawn as a plain strip of nav links; every other floor
 * becomes an accordion item whose body is a BuildingMenuFloor. Which items are open is kept in
 * browser local storage: expand and collapse events write or delete an Expand_ key, and after the
 * first render the stored keys are read back onto each Floor and the menu renders again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Services;
using Syncfusion.Blazor.Navigations;

namespace Silver.Blazor.Components.BuildingMenus
{
    public class BuildingMenu : ComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }
        [Inject]
        private ILocalStorageService localStorage { get; set; }
        [Inject]
        private IBuildingMenuService BMS { get; set; }

        /// <summary>
        /// Filled once in OnInitialized and passed unchanged to the search box at the head of the
        /// accordion items.
        /// </summary>
        public List<OmniBoxSearch> OmniSearches { get; set; }
        /// <summary>
        /// Holds only floors that pass ValidateFloor, in the order the service returns them; the
        /// list is built once in OnInitialized, so this component does not rebuild it on later
        /// renders.
        /// </summary>
        public List<Floor> Floors { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, one per source call, so the renderer's diff can
            // match nodes between renders; inside the floor loop the same numbers repeat for each
            // floor.
            builder.OpenComponent<SfAccordion>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(accordion =>
            {
                accordion.OpenComponent<AccordionEvents>(2);
                // Both callbacks are raised by this accordion, so the item Id they receive is the
                // FloorID set on each item below.
                accordion.AddAttribute(3, "Expanded", EventCallback.Factory.Create<ExpandedEventArgs>(this, OnAccordionExpanded));
                accordion.AddAttribute(4, "Collapsed", EventCallback.Factory.Create<CollapsedEventArgs>(this, OnAccordionCollaps));
                accordion.CloseComponent();

                accordion.OpenComponent<AccordionItems>(5);
                accordion.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<BuildingMenuOmniSearchBox>(7);
                    items.AddAttribute(8, "OmniBoxSearches", OmniSearches);
                    items.CloseComponent();
                    foreach (Floor floor in Floors)
                    {
                        // A root-link floor gets no accordion item, only a div of links, so it
                        // cannot be expanded and never gets a storage key.
                        if (BMS.IsRootLink(floor))
                        {
                            items.OpenElement(9, "div");
                            items.AddAttribute(10, "class", "nav-wrapper");
                            foreach (var controller in BMS.GetRootControllers(floor))
                            {
                                items.OpenComponent<BuildingMenuNavLink>(11);
                                items.AddAttribute(12, "Controller", controller);
                                items.CloseComponent();
                            }
                            items.CloseElement();
                        }
                        else
                        {
                            items.OpenComponent<AccordionItem>(13);
                            items.AddAttribute(14, "Id", floor.FloorID);
                            // This is false on the first render; OnAfterRenderAsync then sets the
                            // stored value and forces a second render that opens the item.
                            items.AddAttribute(15, "Expanded", floor.Expanded);
                            items.AddAttribute(16, "HeaderTemplate", (RenderFragment)(header =>
                            {
                                header.OpenElement(17, "label");
                                header.AddContent(18, appState.Translate(floor.UiName));
                                header.CloseElement();
                            }));
                            items.AddAttribute(19, "ContentTemplate", (RenderFragment)(content =>
                            {
                                content.OpenComponent<BuildingMenuFloor>(20);
                                content.AddAttribute(21, "Floor", floor);
                                content.CloseComponent();
                            }));
                            // Keys the item by the Floor object, so the diff follows floors by
                            // identity rather than by position.
                            items.SetKey(floor);
                            items.CloseComponent();
                        }
                    }
                }));
                accordion.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            Floors = BMS.GetFloors().Where(x => BMS.ValidateFloor(x)).ToList();
            OmniSearches = BMS.GetOmniBoxSearches(null);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Local storage is reached through JavaScript interop, so it is read here after the
            // first render rather than in OnInitialized; later renders skip this block.
            if (firstRender)
            {
                foreach (Floor floor in Floors)
                {
                    // Example: a floor with FloorID A2 counts as expanded when the key Expand_A2
                    // exists, whatever value the key holds.
                    floor.Expanded = await IsExpanded(floor.FloorID);

                }

                StateHasChanged();
            }
        }

        protected async Task OnAccordionExpanded(ExpandedEventArgs arg)
        {
            // Stores true, but only the key's presence matters, because IsExpanded checks
            // ContainKey; collapsing deletes the key.
            await localStorage.SetItemAsync($"Expand_{arg.Item.Id}", true);
        }
        protected async Task OnAccordionCollaps(CollapsedEventArgs arg)
        {
            await localStorage.RemoveItemAsync($"Expand_{arg.Item.Id}");
        }

        private async Task<bool> IsExpanded(string Id)
        {
            return await localStorage.ContainKeyAsync($"Expand_{Id}");
        }
    }
}
