/*
 * Lists the links of one room inside a single nav-wrapper div. A root-link room shows only what
 * GetRootControllers returns. Any other room shows the controllers of each group in
 * ControllerList, in list order, keeping only those that pass ValidateController.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Configuration;
using Silver.Services;

namespace Silver.Blazor.Components.BuildingMenus
{
    public class BuildingMenuRoom : ComponentBase
    {
        [Inject]
        private IBuildingMenuService BMS { get; set; }

        [Parameter]
        public Room Room { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "nav-wrapper");
            if (BMS.IsRootLink(Room))
            {
                foreach (var controller in BMS.GetRootControllers(Room))
                {
                    builder.OpenComponent<BuildingMenuNavLink>(2);
                    builder.AddAttribute(3, "Controller", controller);
                    builder.CloseComponent();
                }
            }
            else
            {
                // Groups are flattened into one run of links with no separator or heading between
                // them.
                foreach (var list in Room.ControllerList)
                {
                    foreach (ControllerReference controller in list.Controllers.Where(x => BMS.ValidateController(x)))
                    {
                        builder.OpenComponent<BuildingMenuNavLink>(4);
                        builder.AddAttribute(5, "Controller", controller);
                        builder.CloseComponent();
                    }
                }
            }
            builder.CloseElement();
        }
    }
}
