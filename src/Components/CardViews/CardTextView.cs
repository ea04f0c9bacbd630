/*
 * Renders a TextCard as a p or div element carrying the card's class and inline style. In editor
 * mode, a card with null or empty text gets placeholder content: a lorem ipsum paragraph when
 * TextType is "p", or the quoted word Text otherwise. This gives an empty card something to
 * display while editing. Outside editor mode the text is rendered as-is, even when empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.WebCore;
using Silver.Blazor.Elements;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Core;
using Silver.Models.Core.TagTypes;
using Silver.Models.Template;
using Silver.Services;
using Syncfusion.Blazor;
using Syncfusion.Blazor.RichTextEditor;

namespace Silver.Blazor.Components.CardViews
{
    public class CardTextView : SilverSolutionComponentBase
    {
        [Parameter]
        public TextCard TextCard { get; set; }

        [Parameter]
        public bool IsEditorMode { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (TextCard != null)
            {
                // The placeholder applies only when both conditions hold; a non-empty Text always
                // renders normally, even in editor mode.
                if (IsEditorMode && string.IsNullOrEmpty(TextCard.Text))
                {
                    // Only the exact string "p" produces a paragraph; any other TextType,
                    // including null, falls back to a div.
                    if (TextCard.TextType == "p")
                    {
                        __builder.OpenElement(0, "p");
                        __builder.AddAttribute(1, "class", TextCard.Style.Class);
                        __builder.AddAttribute(2, "style", TextCard.Style.GetStyleString(true));
                        // AddMarkupContent inserts its string as raw markup, unlike AddContent
                        // below.
                        __builder.AddMarkupContent(3, "\n                Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.\n            ");
                        __builder.CloseElement();
                    }
                    else
                    {

                        __builder.OpenElement(4, "div");
                        __builder.AddAttribute(5, "class", TextCard.Style.Class);
                        __builder.AddAttribute(6, "style", TextCard.Style.GetStyleString(true));
                        __builder.AddMarkupContent(7, "\n                \"Text\"\n            ");
                        __builder.CloseElement();
                    }
                }
                else
                {
                    // Each branch uses its own sequence numbers, so the renderer treats the p and
                    // div forms as distinct frames.
                    if (TextCard.TextType == "p")
                    {
                        __builder.OpenElement(8, "p");
                        __builder.AddAttribute(9, "class", TextCard.Style.Class);
                        __builder.AddAttribute(10, "style", TextCard.Style.GetStyleString(true));
                        // AddContent HTML-encodes Text, so any tags in it show literally instead
                        // of being interpreted.
                        __builder.AddContent(11, TextCard.Text);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(12, "div");
                        __builder.AddAttribute(13, "class", TextCard.Style.Class);
                        __builder.AddAttribute(14, "style", TextCard.Style.GetStyleString(true));
                        __builder.AddContent(15, TextCard.Text);
                        __builder.CloseElement();
                    }
                }
            }
        }
    }
}
