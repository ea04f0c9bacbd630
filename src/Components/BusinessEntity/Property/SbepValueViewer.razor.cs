/*
 * Displays one property's value in read mode. It chooses a rendering from the property's mapping
 * and wraps the result in NavigationWrapper so the value can become a link. OnParametersSetAsync
 * awaits the method evaluator's HideFromUi check with IsLoading set, and BuildRenderTree renders
 * nothing while loading or when the property is hidden. The branches are tried in a fixed order
 * and the first match wins: password mask, lookup value, boolean, image bytes, HTML, barcode, QR
 * code, then plain UI value. GetBarcodeType and GetValue turn the configured barcode settings into
 * the generator's type and text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.General;
using Silver.BusinessEntities;
using Silver.BusinessEntities.Transform;
using Silver.Services;
using Syncfusion.Blazor.BarcodeGenerator;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class SbepValueViewer : SilverSolutionComponentBase
    {
        [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null!;

        /// <summary>
        /// This is true only while ValidateHideFromUi is being awaited, and a render during that
        /// wait produces no output.
        /// </summary>
        private bool IsLoading { get; set; } = false;


        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }

        [Parameter]
        public IBusinessEntity BusinessEntity { get; set; }

        public string Link { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // HideFromUI is read after the evaluator has run, so this check sees whatever
            // ValidateHideFromUi left on the property.
            if (!IsLoading && !Sbep.HideFromUI)
            {
                builder.OpenComponent<NavigationWrapper>(0);
                builder.AddComponentParameter(1, "BusinessEntityProperty", Sbep);
                builder.AddComponentParameter(2, "BusinessEntity", this.BusinessEntity);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                {
                    // Password fields show a fixed mask ahead of lookups and every other view
                    // type, so this component does not render their stored value.
                    if (Sbep.Mapping.Input.TextBoxPassword)
                    {
                        content.AddMarkupContent(4, "<span>********</span>");
                    }
                    else if (Sbep.LookUpValue != null)
                    {
                        // A property with a lookup value shows its UI value here, even if its
                        // mapping is also boolean, image or barcode.
                        content.AddContent(5, Sbep.UIValue);
                    }
                    else if (Sbep.Base.Mapping.TreatAsBoolean)
                    {
                        // BooleanIcon shows TrueIcon or FalseIcon, and nothing at all for a null
                        // value. Other view types show a green check only for true and nothing for
                        // false.
                        if (Sbep.Mapping.Label.ViewType == "BooleanIcon")
                        {
                            if (Sbep.Value != null)
                            {
                                if (isBooleanTrue(Sbep.Value))
                                {
                                    content.OpenElement(6, "i");
                                    // Only the true icon gets these extra margin classes.
                                    content.AddAttribute(7, "class", "ms-1 me-4 " + Sbep.Mapping.Label.TrueIcon);
                                    content.CloseElement();
                                }
                                else
                                {
                                    content.OpenElement(8, "i");
                                    content.AddAttribute(9, "class", Sbep.Mapping.Label.FalseIcon);
                                    content.CloseElement();
                                }
                            }
                        }
                        else if (isBooleanTrue(Sbep.Value))
                        {
                            content.AddMarkupContent(10, "<i class=\"fas fa-check-square text-success\"></i>");
                        }
                    }
                    else if (Sbep.Base.Mapping.DataType == "oledbimage")
                    {
                        // Thumbnail controls show an inline thumbnail. Any other control type for
                        // image data opens a preview popup instead.
                        if (Sbep.Base.Mapping.InputControl.ControlType == "Thumbnail")
                        {
                            content.OpenElement(11, "div");
                            content.AddAttribute(12, "class", "column-thumbnail");
                            content.OpenComponent<ThumbnailImage>(13);
                            // The value is cast straight to a byte array. A null value passes
                            // through as null, while a non-null value of another type throws
                            // InvalidCastException.
                            content.AddComponentParameter(14, "Bytes", (byte[])Sbep.Value);
                            content.CloseComponent();
                            content.CloseElement();
                        }
                        else
                        {
                            content.OpenComponent<DataPreviewerPopupComponent>(15);
                            content.AddComponentParameter(16, "Data", (byte[])Sbep.Value);
                            content.CloseComponent();
                        }
                    }
                    else if (Sbep.Mapping.Input.ControlType == "SilverHtmlBox")
                    {
                        content.OpenElement(17, "div");
                        content.AddAttribute(18, "class", "markup-wrapper");
                        // Casting to MarkupString makes Blazor insert the text as raw HTML rather
                        // than encoding it.
                        content.AddContent(19, (MarkupString)Sbep.ValueToString);
                        content.CloseElement();
                    }
                    else if (Sbep.Mapping.Label.ViewType == "BarCode")
                    {
                        content.OpenComponent<SfBarcodeGenerator>(20);
                        content.AddComponentParameter(21, "Height", Sbep.Mapping.Label.BarcodeSettings.Height.GetStyleValueString());
                        content.AddComponentParameter(22, "Width", Sbep.Mapping.Label.BarcodeSettings.Witdh.GetStyleValueString());
                        content.AddComponentParameter(23, "ForeColor", Sbep.Mapping.Label.BarcodeSettings.Color);
                        content.AddComponentParameter(24, "Type", GetBarcodeType());
                        // For Code39 and Code93, GetValue upper-cases the text before it reaches
                        // the generator.
                        content.AddComponentParameter(25, "Value", GetValue());
                        content.AddAttribute(26, "ChildContent", (RenderFragment)(barcodeContent =>
                        {
                            barcodeContent.OpenComponent<BarcodeGeneratorDisplayText>(27);
                            barcodeContent.AddComponentParameter(28, "Visibility", Sbep.Mapping.Label.BarcodeSettings.ShowText);
                            barcodeContent.CloseComponent();
                        }));
                        content.CloseComponent();
                    }
                    else if (Sbep.Mapping.Label.ViewType == "QRCode")
                    {
                        content.OpenComponent<SfQRCodeGenerator>(29);
                        content.AddComponentParameter(30, "Width", Sbep.Mapping.Label.BarcodeSettings.Witdh.GetStyleValueString());
                        content.AddComponentParameter(31, "Height", Sbep.Mapping.Label.BarcodeSettings.Witdh.GetStyleValueString());
                        content.AddComponentParameter(32, "ForeColor", Sbep.Mapping.Label.BarcodeSettings.Color);
                        // Unlike the barcode branch, the QR value is passed on without any case
                        // change.
                        content.AddComponentParameter(33, "Value", Sbep.ValueToString);
                        content.AddAttribute(34, "ChildContent", (RenderFragment)(qrContent =>
                        {
                            qrContent.OpenComponent<QRCodeGeneratorDisplayText>(35);
                            qrContent.AddComponentParameter(36, "Visibility", Sbep.Mapping.Label.BarcodeSettings.ShowText);
                            qrContent.CloseComponent();
                            // A logo is added only when a logo URL is configured. A null or empty
                            // URL leaves the code without a logo.
                            if (!string.IsNullOrEmpty(Sbep.Mapping.Label.BarcodeSettings.LogoUrl))
                            {
                                qrContent.OpenComponent<QRCodeLogo>(37);
                                qrContent.AddComponentParameter(38, "ImageSource", Sbep.Mapping.Label.BarcodeSettings.LogoUrl);
                                qrContent.CloseComponent();
                            }
                            qrContent.OpenComponent<QRCodeGeneratorDisplayText>(39);
                            qrContent.AddComponentParameter(40, "Visibility", Sbep.Mapping.Label.BarcodeSettings.ShowText);
                            qrContent.CloseComponent();
                        }));
                        content.CloseComponent();
                    }
                    else
                    {
                        // This is the fallback for every mapping not matched above.
                        content.AddContent(41, Sbep.UIValue);
                    }
                }));
                builder.CloseComponent();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            // Setting the flag before the await keeps the output empty during the evaluation.
            IsLoading = true;

            await methodEvaluator.ValidateHideFromUi(this.BusinessEntity, this.Sbep);

            IsLoading = false;
            // The explicit re-render after the await shows the value once HideFromUI is settled.
            // InvokeAsync routes the request through the component's dispatcher.
            await InvokeAsync(StateHasChanged);
        }

        private string GetValue()
        {
            var type = Sbep.Mapping.Label.BarcodeSettings.Type;
            // Code39 and Code93 values are upper-cased, so "ab-12" becomes "AB-12". Every other
            // type keeps the text unchanged.
            if (type == "BarcodeType.Code39" || type == "BarcodeType.Code93")
            {
                return Sbep.ValueToString.ToUpper();
            }
            else
            {
                return Sbep.ValueToString;

            }
        }

        public BarcodeType GetBarcodeType()
        {

            // The setting strings carry a "BarcodeType." prefix. Any unlisted or null setting
            // falls back to Codabar, so "Code128" without the prefix also becomes Codabar.
            return Sbep.Mapping.Label.BarcodeSettings.Type switch
            {
                "BarcodeType.Code39" => BarcodeType.Code39,
                "BarcodeType.Code39Extension" => BarcodeType.Code39Extension,
                "BarcodeType.Code11" => BarcodeType.Code11,
                "BarcodeType.Codabar" => BarcodeType.Codabar,
                "BarcodeType.Code32" => BarcodeType.Code32,
                "BarcodeType.Code93" => BarcodeType.Code93,
                "BarcodeType.Code128" => BarcodeType.Code128,
                _ => BarcodeType.Codabar
            };

        }
        private bool isBooleanTrue(object? val)
        {
            // Returns true when the property's current value reads "1" or, ignoring case, "true".
            // A null value, "0" or "False" gives false.
            return Sbep.Value is not null && (Sbep.Value.ToString() == "1" || Sbep.Value.ToString().ToLower() == "true");


        }
    }
}
