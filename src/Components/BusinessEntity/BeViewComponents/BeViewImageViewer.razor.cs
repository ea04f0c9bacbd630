/*
 * Shows one large image and, when more than one image property is given, a row of clickable
 * thumbnails beneath it. OnParametersSet puts the first property's value in SelectedImage every
 * time parameters arrive, so a new parameter set resets the choice to the first image.
 * BuildRenderTree passes SelectedImage to the main ThumbnailImage, and each thumbnail's click
 * handler replaces SelectedImage, which triggers a re-render showing that image large.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class BeViewImageViewer : SilverSolutionComponentBase
{
    /// <summary>
    /// Added without a value to each rendered element, so every element carries the same scope
    /// marker.
    /// </summary>
    private const string ScopeAttribute = "b-b625zbwb6i";

    [Parameter]
    public List<BusinessEntityProperty> ImageBeps { get; set; }

    public byte[] SelectedImage { get; set; }
    
    protected override void OnParametersSet()
    {
        // With an empty list nothing is assigned, and SelectedImage keeps its previous value (null
        // on first render).
        var image = ImageBeps.FirstOrDefault();
        if (image != null)
        {
            SelectedImage = (byte[])image.Value;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.AddAttribute(2, ScopeAttribute);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-12");
        builder.AddAttribute(5, ScopeAttribute);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "main-photo-container");
        builder.AddAttribute(8, ScopeAttribute);
        builder.OpenComponent<ThumbnailImage>(9);
        builder.AddComponentParameter(10, "Bytes", SelectedImage);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // With a single image the strip would only repeat the main image, so thumbnails need at
        // least two.
        if (ImageBeps.Count > 1)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col-12");
            builder.AddAttribute(13, ScopeAttribute);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");
            builder.AddAttribute(16, ScopeAttribute);
            foreach (var imageBep in ImageBeps)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col-3 p-0");
                builder.AddAttribute(19, ScopeAttribute);
                // A fresh imageBep is captured per iteration, so each click selects its own image;
                // creating the callback with this makes the component re-render after the
                // assignment.
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create(this, () => SelectedImage = (byte[])imageBep.Value));
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "sub-photo-container flex");
                builder.AddAttribute(22, ScopeAttribute);
                builder.OpenComponent<ThumbnailImage>(23);
                builder.AddComponentParameter(24, "Bytes", (byte[])imageBep.Value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
