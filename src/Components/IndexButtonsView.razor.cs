/*
 * Lays out a list of index buttons in one flex container, either stacked vertically or aligned in
 * a row according to Direction. A LogOut component is always appended after the last button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Silver.Blazor.Components.User;
using Silver.Configuration;

using System.Collections.Generic;

namespace Silver.Blazor.Components
{
    public class IndexButtonsView : ComponentBase
    {
        [Parameter]
        public List<IndexButton> IndexButtons { get; set; }

        [Parameter]
        public IndexButtonDirection Direction { get; set; } = IndexButtonDirection.Horizontal;

        public enum IndexButtonDirection
        {
            Horizontal,
            Vertical
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Vertical adds flex-column with centred content, while Horizontal only centres items
            // along the row's cross axis.
            builder.AddAttribute(1, "class", "index-button-container d-flex " + (Direction == IndexButtonDirection.Vertical ? "flex-column justify-content-center" : "align-items-center") + " ");
            // Adds one IndexButtonView per entry, in list order. They all share sequence number 2
            // because they come from the same loop site.
            foreach (IndexButton indexButton in IndexButtons)
            {
                builder.OpenComponent<IndexButtonView>(2);
                builder.AddAttribute(3, "IndexButton", indexButton);
                builder.CloseComponent();
            }
            builder.OpenComponent<LogOut>(4);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
