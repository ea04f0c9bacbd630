/*
 * Shows, as an embeddable demo, how parameters of different kinds are received and displayed:
 * text, a number, a bool, one business entity, an entity list and two plain lists. Each value is
 * written into its own div in a fixed order. The two entity parameters carry BusinessEntityType
 * attributes naming "User" and "Role". ComponentName and ComponentDescription are fixed strings
 * exposed through IEmbbedableComponent. The single user entity is read without a null check, while
 * the entity list and both plain lists are skipped entirely when null.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Navigation.AppNavigation;
using Silver.BusinessEntities;

namespace Silver.Blazor.Components.Pages;

public class DemoCustomComponent: SilverSolutionComponentBase,IEmbbedableComponent
{
    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public decimal Number { get; set; }
    [Parameter]
    public bool IsChecked { get; set; }
    [BusinessEntityType("User")]
    [Parameter]
    public SilverBusinessEntity UserBusinessEntity { get; set; }
    [BusinessEntityType("Role")]
    [Parameter]
    public SilverBusinessEntityList Sbel { get; set; }
    [Parameter]
    public List<string> ListOfString { get; set; }
    [Parameter]
    public List<decimal> ListOfNumbers { get; set; }

    /// <summary>
    /// Get-only with an initializer, so every instance reports the same name and cannot be given
    /// another.
    /// </summary>
    public string ComponentName { get; } = "Demo Component";

    public string ComponentDescription { get; } = "This Is the Description for Demo component";

    /// <summary>
    /// Number and IsChecked are rendered with their default string forms, for example "True" or
    /// "False" for the bool.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddContent(1, Title);
        builder.CloseElement();
        builder.AddMarkupContent(2, "\n");
        builder.OpenElement(3, "div");
        builder.AddContent(4, Number);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenElement(6, "div");
        builder.AddContent(7, IsChecked);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n");
        builder.OpenElement(9, "div");
        // UserBusinessEntity is dereferenced directly, so it must be supplied before the first
        // render. Both name properties are read by name from the entity's data and printed as
        // strings.
        builder.AddContent(10, UserBusinessEntity.Data.Property("FirstName").ValueToString);
        // Each name is followed by a literal ";", and a line break separates the first name from
        // the last name.
        builder.AddMarkupContent(11, ";\n    <br>\n    ");
        builder.AddContent(12, UserBusinessEntity.Data.Property("LastName").ValueToString);
        builder.AddMarkupContent(13, ";\n");
        builder.CloseElement();
        // The count line comes before the items, so an empty list still renders "0 found". Each
        // entity then gets one div showing its DisplayText.
        if (Sbel != null)
        {
            builder.OpenElement(14, "div");
            builder.AddContent(15, Sbel.Count);
            builder.AddContent(16, " found");
            builder.CloseElement();
            foreach (var entity in Sbel)
            {
                // Reusing the same sequence numbers on each loop pass is allowed, because Blazor
                // diffs repeated frames from a loop by position.
                builder.OpenElement(17, "div");
                builder.AddContent(18, entity.Data.DisplayText);
                builder.CloseElement();
            }
        }
        // A null list renders nothing at all, while an empty list still renders its bold heading
        // with no rows.
        if (ListOfString != null)
        {
            builder.OpenElement(19, "div");
            builder.AddMarkupContent(20, "<strong>List of String</strong>");
            foreach (var text in ListOfString)
            {
                builder.OpenElement(21, "div");
                builder.AddContent(22, text);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        if (ListOfNumbers != null)
        {
            builder.OpenElement(23, "div");
            builder.AddMarkupContent(24, "<strong>List of Numbers</strong>");
            foreach (var number in ListOfNumbers)
            {
                builder.OpenElement(25, "div");
                builder.AddContent(26, number);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
