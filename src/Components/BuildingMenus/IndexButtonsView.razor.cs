/*
 * Lays out a list of IndexButton entries as IndexButtonView components inside one flex container.
 * They are stacked and centred when Direction is Vertical, and placed in a centred row otherwise.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Extensions;
using Silver.Configuration;
using Syncfusion.Blazor.Navigations;


namespace Silver.Blazor.Components.BuildingMenus {
    public class IndexButtonsView : SilverSolutionComponentBase {
        [Parameter] public List<IndexButton> IndexButtons { get; set; }

        [Parameter] public IndexButtonDirection Direction { get; set; } =
            IndexButtonDirection.Horizontal;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            // Horizontal, the default, keeps the flex row and only centres items vertically;
            // Vertical switches to a column centred along its length.
            var layout = Direction == IndexButtonDirection.Vertical
                ? "flex-column justify-content-center"
                : "align-items-center";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"index-button-container d-flex {layout} ");
            // IndexButtons must be set; an empty list renders an empty container.
            foreach (var indexButton in IndexButtons) {
                builder.OpenComponent<IndexButtonView>(3);
                builder.AddAttribute(4, "IndexButton", indexButton);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        public enum IndexButtonDirection {
            Horizontal,
            Vertical
        }
    }
}
