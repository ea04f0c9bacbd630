/*
 * Shows a clickable thumbnail image from either a URL or raw bytes, and forwards clicks to
 * OnImageClick. Nothing is rendered when both sources are null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using System;

namespace Silver.Blazor.Components
{
    public class ThumbnailImage : ComponentBase
    {
        [Parameter]
        public string Href { get; set; }

        [Parameter]
        public byte[] Bytes { get; set; }

        [Parameter]
        public EventCallback OnImageClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Bytes != null || Href != null)
            {
                builder.OpenElement(0, "img");
                builder.AddAttribute(1, "src", GetImage());
                builder.AddAttribute(2, "class", "img-thumbnail");
                builder.AddAttribute(3, "alt", "");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnImageClick.InvokeAsync()));
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Href takes precedence when both are set; otherwise the bytes are embedded as a base64
        /// data URI labelled image/gif. For example, bytes {1,2,3} give data:image/gif;base64,AQID.
        /// </summary>
        private string GetImage()
        {
            if (Href == null)
            {
                return "data:image/gif;base64," + Convert.ToBase64String(Bytes);
            }
            return Href;
        }

    }
}
