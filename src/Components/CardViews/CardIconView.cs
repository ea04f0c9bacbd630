/*
 * Renders a card's icon as an i element whose class joins the card's style class with its icon
 * class, and whose inline style comes from the card's style. In editor mode an empty icon is
 * replaced by a generic placeholder icon. Outside editor mode an empty icon yields an element
 * carrying only the style class.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessControllers;
using Silver.Models.Event;
using Silver.Models.Template;
using System.Linq.Expressions;

namespace Silver.Blazor.Components.CardViews
{
    public class CardIconView : SilverSolutionComponentBase
    {
        [Parameter]
        public IconCard IconCard { get; set; }
        [Parameter]
        public bool IsEditorMode { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {   
            // Nothing is rendered without an IconCard. Style is read in both branches, so it must
            // be set.
            if (IconCard != null)
            {
                if (IsEditorMode && String.IsNullOrEmpty(this.IconCard.Icon))
                {
                    __builder.OpenElement(0, "i");
                    __builder.AddAttribute(1, "class", IconCard.Style.Class + " fas fa-icons");
                    __builder.AddAttribute(2, "style", IconCard.Style.GetStyleString(true));
                    __builder.CloseElement();
                }
                else
                {          
                    __builder.OpenElement(3, "i");
                    __builder.AddAttribute(4, "class", IconCard.Style.Class + " " + this.IconCard.Icon);
                    __builder.AddAttribute(5, "style", IconCard.Style.GetStyleString(true));
                    __builder.CloseElement();
                }
            }
        }
    }
}
