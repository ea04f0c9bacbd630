/*
 * Renders a switch that lets the user show only required fields or all of them, two-way bound to
 * the shared SbeEditState.PeriorityState.RequiredOnly flag through Checked, CheckedChanged and
 * CheckedExpression. When no property of the entity is required, it renders nothing.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Buttons;



namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class BeViewRequiredFieldVisibilitySwitch : SilverSolutionComponentBase
{
    //i know i force these, so i'm ok with nullwarnings
    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no required property, both switch positions would show the same fields, so the
        // control is left out.
        if (!SbeEditState.Sbe.Data.Properties.Any(x => x.Required))
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "read-only-container");
        builder.AddMarkupContent(2, "<label>Visibility</label>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class");
        builder.OpenComponent<SfSwitch<bool>>(5);
        builder.AddComponentParameter(6, "CssClass", "mr-1 required-switch");
        builder.AddComponentParameter(7, "OnLabel", "Required");
        builder.AddComponentParameter(8, "OffLabel", "All");
        builder.AddComponentParameter(9, "Checked", SbeEditState.PeriorityState.RequiredOnly);
        // Writes the new value back to the shared edit state; other components reading
        // RequiredOnly see it on their next render.
        builder.AddComponentParameter(10, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value =>
        {
            SbeEditState.PeriorityState.RequiredOnly = value;
        }));
        // Identifies the bound property to the switch, as the form binding pattern expects
        // alongside Checked and CheckedChanged.
        builder.AddComponentParameter(11, "CheckedExpression", (Expression<Func<bool>>)(() => SbeEditState.PeriorityState.RequiredOnly));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
