/*
 * Renders the contents of one floor. If the service marks the floor as a root link, this is a
 * strip of nav links; otherwise it is a nested accordion with one item per room that passes
 * ValidateRoom. Rooms marked as root links show their links directly, and the others open into a
 * BuildingMenuRoom. Room open state uses the same local storage scheme as the floor menu but under
 * an Expand_Room_ prefix, so a room and a floor that share an id keep separate flags. Stored flags
 * are loaded onto the Room objects after the first render, followed by one forced re-render.
 */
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
    public class BuildingMenuFloor : ComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        [Inject]
        private ILocalStorageService localStorage { get; set; }

        [Inject]
        private IBuildingMenuService BMS { get; set; }

        /// <summary>
        /// Supplied by the parent accordion item; its Rooms list is both the source for rendering
        /// and the set whose flags are loaded.
        /// </summary>
        [Parameter]
        public Floor Floor { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The root-link branch and the accordion branch use separate sequence numbers, so
            // switching between them replaces the whole subtree.
            if (BMS.IsRootLink(Floor))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "nav-wrapper");
                foreach (var controller in BMS.GetRootControllers(Floor))
                {
                    builder.OpenComponent<BuildingMenuNavLink>(2);
                    builder.AddAttribute(3, "Controller", controller);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<SfAccordion>(4);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(accordion =>
                {
                    accordion.OpenComponent<AccordionEvents>(6);
                    accordion.AddAttribute(7, "Expanded", EventCallback.Factory.Create<ExpandedEventArgs>(this, OnAccordionExpanded));
                    accordion.AddAttribute(8, "Collapsed", EventCallback.Factory.Create<CollapsedEventArgs>(this, OnAccordionCollaps));
                    accordion.CloseComponent();

                    accordion.OpenComponent<AccordionItems>(9);
                    accordion.AddAttribute(10, "ChildContent", (RenderFragment)(items =>
                    {
                        // Rooms are filtered on every render, so a room that stops passing
                        // ValidateRoom drops out on the next render without any change to
                        // Floor.Rooms.
                        foreach (Room room in Floor.Rooms.Where(x => BMS.ValidateRoom(x)))
                        {
                            if (BMS.IsRootLink(room))
                            {
                                items.OpenElement(11, "div");
                                items.AddAttribute(12, "class", "nav-wrapper");
                                foreach (var controller in BMS.GetRootControllers(room))
                                {
                                    items.OpenComponent<BuildingMenuNavLink>(13);
                                    items.AddAttribute(14, "Controller", controller);
                                    items.CloseComponent();
                                }
                                items.CloseElement();
                            }
                            else
                            {
                                items.OpenComponent<AccordionItem>(15);
                                items.AddAttribute(16, "Id", room.RoomID);
                                // Starts false and takes the stored flag once OnAfterRenderAsync
                                // has run and rendered again.
                                items.AddAttribute(17, "Expanded", room.Expanded);
                                items.AddAttribute(18, "HeaderTemplate", (RenderFragment)(header =>
                                {
                                    header.OpenElement(19, "label");
                                    header.AddContent(20, appState.Translate(room.UiName));
                                    header.CloseElement();
                                }));
                                items.AddAttribute(21, "ContentTemplate", (RenderFragment)(content =>
                                {
                                    content.OpenComponent<BuildingMenuRoom>(22);
                                    content.AddAttribute(23, "Room", room);
                                    content.CloseComponent();
                                }));
                                items.CloseComponent();
                            }
                        }
                    }));
                    accordion.CloseComponent();
                }));
                // Ties this accordion to the Floor object, so if the parent passes a different
                // Floor the accordion is rebuilt instead of reused.
                builder.SetKey(Floor);
                builder.CloseComponent();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Loads flags for every room in Floor.Rooms, including rooms that ValidateRoom
                // hides; each lookup is awaited in turn, so StateHasChanged runs once after all
                // flags are set.
                foreach (Room room in Floor.Rooms)
                {
                    room.Expanded = await IsExpanded(room.RoomID);
                }
                StateHasChanged();
            }
        }

        protected async Task OnAccordionExpanded(ExpandedEventArgs arg)
        {
            // Example: expanding room R5 stores Expand_Room_R5 = true; collapsing it removes that
            // key, and IsExpanded then returns false.
            await localStorage.SetItemAsync($"Expand_Room_{arg.Item.Id}", true);
        }
        protected async Task OnAccordionCollaps(CollapsedEventArgs arg)
        {
            await localStorage.RemoveItemAsync($"Expand_Room_{arg.Item.Id}");
        }

        private async Task<bool> IsExpanded(string Id)
        {
            return await localStorage.ContainKeyAsync($"Expand_Room_{Id}");
        }
    }
}
