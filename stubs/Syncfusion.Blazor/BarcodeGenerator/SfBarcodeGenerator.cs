// Stand-in for Syncfusion.Blazor, written from the project's calls: barcode and QR code generators shown as the text they encode.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.BarcodeGenerator;

public class SfBarcodeGenerator : ComponentBase
{
    [Parameter] public string Height { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public string ForeColor { get; set; }
    [Parameter] public BarcodeType Type { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Here and in SfQRCodeGenerator only Value is written, as text; Width, Height, Type and the
    /// display-text and logo children are ignored, where Syncfusion draws the encoded code.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "span");
        b.AddAttribute(1, "class", "e-barcode");
        b.AddAttribute(2, "style", $"color:{ForeColor}");
        b.AddContent(3, Value);
        b.CloseElement();
    }
}

public class SfQRCodeGenerator : ComponentBase
{
    [Parameter] public string Width { get; set; }
    [Parameter] public string Height { get; set; }
    [Parameter] public string ForeColor { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "span");
        b.AddAttribute(1, "class", "e-qrcode");
        b.AddAttribute(2, "style", $"color:{ForeColor}");
        b.AddContent(3, Value);
        b.CloseElement();
    }
}

public class BarcodeGeneratorDisplayText : ComponentBase
{
    [Parameter] public bool Visibility { get; set; }
}

public class QRCodeGeneratorDisplayText : ComponentBase
{
    [Parameter] public bool Visibility { get; set; }
}

public class QRCodeLogo : ComponentBase
{
    [Parameter] public string ImageSource { get; set; }
}

public enum BarcodeType { Code39, Code39Extension, Code11, Codabar, Code32, Code93, Code128 }
