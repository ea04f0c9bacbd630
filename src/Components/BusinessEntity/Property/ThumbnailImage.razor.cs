/*
 * Renders an image from a URL or from raw bytes, styled by an optional PictureCard, and re-renders
 * whenever that card's change tracker fires. Href wins over Bytes; with neither set, nothing is
 * rendered. The tracker subscription moves in OnParametersSet and is dropped in Dispose, so the
 * component listens only to its current card.
 */
namespace Silver.Blazor.Components.BusinessEntity.Property
{
    using Microsoft.AspNetCore.Components;
    using Silver.Models;
    using Silver.Models.EditModel;
    using Silver.Models.Template;
    using System.Text;

    public class ThumbnailImage : SilverSolutionComponentBase, IDisposable
    {
        [Inject]
        Silver.Services.TempFile.ITempFileService tempFileService { get; set; } = null;

        [Parameter]
        public string? Href { get; set; }

        [Parameter]
        public byte[]? Bytes { get; set; }

        [Parameter]
        public EventCallback OnImageClick { get; set; }
        [Parameter]
        public PictureCard PictureCard { get; set; }
        [Parameter]
        public string? ThumbnailCss { get; set; } = "img-thumbnail";

        /// <summary>
        /// The tracker currently subscribed, kept so that the handler is removed from the same
        /// object it was added to.
        /// </summary>
        IChangeTracker tracker;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (Bytes != null || Href != null)
            {
                __builder.OpenElement(0, "img");
                __builder.AddAttribute(1, "src", GetImage());
                __builder.AddAttribute(2, "style", GetStylingString());

                __builder.AddAttribute(3, "class", ThumbnailCss + " " + PictureCard?.Style?.Class);
                __builder.AddAttribute(4, "alt", "");
                // Clicks are passed to the parent through OnImageClick.
                __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => { return OnImageClick.InvokeAsync(); }));
                __builder.CloseElement();
            }
        }

        protected override void OnParametersSet()
        {
            // Unsubscribing from the previous card first means a replaced PictureCard does not
            // leave this component listening to two trackers.
            if (tracker != null)
            {
                tracker.Changed -= StateHasChanged;
            }
            if (PictureCard != null)
            {
                tracker = PictureCard.ChangeTracker;
                tracker.Changed += StateHasChanged;
            }
        }

        private string GetImage()
        {
            if (Href == null)
            {
                // The bytes are labelled image/gif in the data URI whatever format they actually
                // hold.
                return "data:image/gif;base64," + Convert.ToBase64String(Bytes);
            }
            else
                return Href;
        }

        private string GetStylingString()
        {
            StringBuilder cssBuilder = new StringBuilder();
            if (PictureCard != null)
            {
                cssBuilder.AppendLine(PictureCard.Style.GetStyleString(true));

                // CoverType becomes the object-fit value, e.g. "cover" gives "object-fit: cover
                // !important;", which overrides any object-fit in the card's style string.
                if (!String.IsNullOrEmpty(PictureCard.CoverType))
                {
                    cssBuilder.AppendLine($"object-fit: {PictureCard.CoverType} !important;");
                }


            }
            return cssBuilder.ToString();
        }

        void IDisposable.Dispose()
        {
            if (tracker != null)
            {
                tracker.Changed -= StateHasChanged;
            }
        }
    }
}
