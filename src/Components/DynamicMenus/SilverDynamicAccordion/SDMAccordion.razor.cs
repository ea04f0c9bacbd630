/*
 * Renders a container's menu items as an accordion level. It outputs one div whose CSS class
 * carries the nesting depth. For each item in order, it first works out the item's visibility,
 * then adds an errors component fed with the evaluator's current errors, then adds an
 * SDMAccordionItem only when the item is visible. Visibility comes from the item's Visibility
 * string, and the same depth is passed down to every item.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.Base;
using Silver.Blazor.Components.DynamicMenus.SilverDynamicMenu;
using Silver.Blazor.Components.General;
using Silver.Blazor.Models.Enums;
using Silver.Blazor.Util.Helpers.General;
using Silver.Core;
using Silver.Models.Enums;
using Silver.Models.SilverMenus;
using Silver.Services;
using System.Linq;

namespace Silver.Blazor.Components.DynamicMenus.SilverDynamicAccordion
{
    public class SDMAccordion : SilverSolutionComponentBase
    {
        [Parameter]
        public ISilverMenuItemContainer ItemsContainer { get; set; }

        [Inject]
        private IValueEvaluatorService valEvaluator { get; set; } = null; 

        /// <summary>
        /// Nesting level of this accordion. It is appended to the CSS class and handed to each
        /// item, so Dept 2 gives the class "accordion-item-container accordion-bg-2".
        /// </summary>
        [Parameter]
        public int Dept { get; set; } = 0;

        private bool isHovered { get; set; } = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "accordion-item-container accordion-bg-" + Dept.ToString());
            foreach (SilverMenuItem menuItem in ItemsContainer.Items)
            {
                // Visibility is worked out before the errors component is added, so the error list
                // copied just below is read after any evaluation this item triggered.
                bool visible = CheckBCallOnVisible(menuItem);

                builder.OpenComponent<ErrorsComponent>(2);
                // ToList copies the evaluator's errors at the moment of rendering, and an errors
                // component is added for every item, visible or not.
                builder.AddComponentParameter(3, "Errors", valEvaluator.Errors.ToList());
                builder.CloseComponent();

                if (visible)
                {
                    builder.OpenComponent<SDMAccordionItem>(4);
                    builder.AddComponentParameter(5, "SilverMenuItem", menuItem);
                    builder.AddComponentParameter(6, "Dept", Dept);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// A null or empty Visibility means visible. A literal such as "False" or "true" is parsed
        /// by bool.TryParse, which ignores case, and never reaches the evaluator. Any other text,
        /// for example "x &gt; 1", is handed to the evaluator as a boolean expression.
        /// </summary>
        private bool CheckBCallOnVisible(SilverMenuItem menuItem)
        {
            // Check if Visibility is a boolean string
            if (!string.IsNullOrEmpty(menuItem.Visibility))
            {
                // Try parsing Visibility as a boolean
                if (bool.TryParse(menuItem.Visibility, out bool isVisible))
                {
                    return isVisible;
                }
                else
                {
                    // Otherwise, assume it's an expression and evaluate it
                    return valEvaluator.EvaluateBoolean(menuItem.Visibility);
                }
            }

            return true;
        }

    }
}
