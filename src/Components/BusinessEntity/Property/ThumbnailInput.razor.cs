/*
 * Shows an image property as a thumbnail. On each parameter update it finds the entity property
 * whose MappingPropertyName equals this property's DataStorage mapping. It compresses that
 * property's bytes to the input control's MaxWidth, MaxHeight and Quality with centered
 * positioning, and stores the result in Sbep.Value. Rendering hands Sbep.Value to ThumbnailImage:
 * as a bare image when a BepCard is given, and otherwise as a labelled form field shown only when
 * the edit state marks the property visible.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.Enums;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class ThumbnailInput : SilverSolutionComponentBase
    {
        [Inject]
        IImageCompressor imageCompressor { get; set; } = null;
        [Inject]
        IAppState? appState { get; set; } = null;
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; }
        [CascadingParameter(Name = "SbeEditState")]
        public Silver.Blazor.ExtendedServices.SbeEditState SbeEditState { get; set; }
        [Parameter]
        public SilverBusinessEntity Sbe { get; set; }
        [Parameter]
        public BepCard BepCard { get; set; }
        [Parameter]
        public BusinessEntityProperty Sbep { get; set; } = null;

        /// <summary>
        /// Holds the latest compressed image, or null when the stored value is null.
        /// </summary>
        byte[] ImageFile { get; set; } = null;

        protected override Task OnParametersSetAsync()
        {
            // When no property matches, Sbep.Value keeps its previous content, and the thumbnail
            // shows that.
            var file = Sbe.Data.Properties.FirstOrDefault(x => x.MappingPropertyName == Sbep.Base.Mapping.DataStorage);
            if (file != null)
            {
                // The stored value must be a byte array or null; a value of any other type makes
                // this cast throw.
                var fileBytes = (byte[])file.Value;
                if (fileBytes == null)
                {
                    this.ImageFile = null;
                }
                else
                {
                    // Compression repeats on every parameter update, reading the bytes from the
                    // matched entity property each time.
                    this.ImageFile = this.imageCompressor.CompressImage(fileBytes, Sbep.Base.Mapping.InputControl.MaxWidth, Sbep.Base.Mapping.InputControl.MaxHeight, true, false, Sbep.Base.Mapping.InputControl.Quality, ImageCompressPositioning.Center);

                }
                // Sbep.Value is overwritten with the compressed bytes, so the property now holds
                // the thumbnail version rather than the stored original.
                Sbep.Value = this.ImageFile;
            }
            return base.OnParametersSetAsync();
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (BepCard != null)
            {
                __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.ThumbnailImage>(0);
                // A single space replaces ThumbnailImage's default "img-thumbnail" class, so card
                // layouts get no styling from that class.
                __builder.AddComponentParameter(1, "ThumbnailCss", " ");
                __builder.AddComponentParameter(2, "Bytes", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Byte[]>(((byte[])(this.Sbep.Value))));
                __builder.CloseComponent();
            }
            else
            {
                // Outside card layouts, the edit state decides visibility, and a hidden property
                // renders nothing.
                if (SbeEditState.IsVisible(Sbep))
                {
                    __builder.OpenElement(3, "div");
                    // FormViewMode.Form is inserted by its name, so the container gets that name
                    // as a CSS class next to the label style.
                    __builder.AddAttribute(4, "class", "sbep-container " + Silver.Blazor.ExtendedServices.FormViewMode.Form + " " + Sbep.Mapping.Label.ControlStyleAttribute);


                    __builder.OpenElement(5, "div");
                    __builder.AddAttribute(6, "class", "label ");
                    __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.SbepLabelViewer>(7);
                    __builder.AddComponentParameter(8, "Sbep", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.BusinessEntities.BusinessEntityProperty>(this.Sbep));
                    __builder.CloseComponent();
                    __builder.CloseElement();



                    __builder.AddMarkupContent(9, "\n            ");
                    __builder.OpenElement(10, "div");
                    __builder.AddAttribute(11, "class", "value thumbnail");

                    __builder.OpenElement(12, "div");
                    __builder.AddAttribute(13, "class", "value-viewer-wrapper");
                    __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.ThumbnailImage>(14);
                    // No Href is passed, so ThumbnailImage renders nothing while Sbep.Value is
                    // null.
                    __builder.AddComponentParameter(15, "Bytes", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Byte[]>(((byte[])(this.Sbep.Value))));
                    __builder.CloseComponent();
                    __builder.CloseElement();



                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
        }
    }
}
