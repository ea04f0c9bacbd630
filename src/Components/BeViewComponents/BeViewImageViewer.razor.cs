/*
 * Shows a large preview of one image and, when there is more than one, a row of clickable
 * thumbnails beneath it. Clicking a thumbnail stores its bytes in SelectedImage, which then drives
 * the preview.
 */
using Silver.BusinessEntities;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace Silver.Blazor.Components.BeViewComponents
{
    public class BeViewImageViewer : ComponentBase
    {
        [Parameter]
        public List<BusinessEntityProperty> ImageBeps { get; set; }
        public byte[] SelectedImage { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "main-photo-container");
            builder.OpenComponent<ThumbnailImage>(6);
            builder.AddAttribute(7, "Bytes", (object)SelectedImage);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            // With a single image the thumbnail strip is skipped and only the preview is shown.
            if (ImageBeps.Count > 1)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "col-12");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "row");
                foreach (var imageBep in ImageBeps)
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "col-3 p-0");
                    // The click handler captures this iteration's property, so each thumbnail
                    // selects its own image; the EventCallback re-renders the component
                    // afterwards.
                    builder.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, () => SelectedImage = (byte[])imageBep.Value));
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "sub-photo-container flex");
                    builder.OpenComponent<ThumbnailImage>(16);
                    builder.AddAttribute(17, "Bytes", (object)(byte[])imageBep.Value);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// This runs on every parameter update, so whenever the parent re-renders, the preview goes
        /// back to the first image. An empty list leaves SelectedImage as it was.
        /// </summary>
        protected override void OnParametersSet()
        {
            var firstBep = ImageBeps.FirstOrDefault();
            if (firstBep != null)
            {
                SelectedImage = (byte[])firstBep.Value;
            }
        }
      
    }
}
