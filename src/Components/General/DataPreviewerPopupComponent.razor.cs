/*
 * Renders a label with a small preview button and a modal SfDialog holding a DataPreviewComponent,
 * but only when Data or Link is set. showPreview is the only state. The button sets it to true,
 * the dialog's VisibleChanged copies the dialog's own visibility back into it, and a click on the
 * modal overlay sets it to false. FileName, Link, Data and CssStyle are handed straight through to
 * the preview.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.General;

public class DataPreviewerPopupComponent : SilverSolutionComponentBase
{
    [Parameter]
    public byte[]? Data { get; set; }

    [Parameter]
    public string? Link { get; set; }

    [Parameter]
    public string? FileName { get; set; }

    /// <summary>Given by FileInput for file-server files; not passed on to the preview.</summary>
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? CssStyle { get; set; }

    [Parameter]
    public string? Label { get; set; }

    /// <summary>
    /// A Font Awesome class list for the icon inside the button.
    /// </summary>
    [Parameter]
    public string? ButtonIcon { get; set; } = "fas fa-eye";

    /// <summary>
    /// Bound to the dialog's Visible parameter, so each change here is seen by SfDialog on the next
    /// render.
    /// </summary>
    private bool showPreview = false;

    [Inject]
    private IAppState appState { get; set; } = default!;
    [Inject]
    private Silver.Services.TempFile.ITempFileService tempFileService { get; set; } = default!;
    [Inject]
    private NavigationManager navManager { get; set; } = default!;
    [Inject] 
    private ISilverJsHandler silverJsHandler { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A FileName or Id given alone renders nothing at all.
        if (Data != null || Link != null)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "value");
            // Keeps clicks on the label and button from reaching click handlers on ancestor
            // elements.
            builder.AddEventStopPropagationAttribute(2, "onclick", true);
            builder.AddContent(3, Label);
            builder.AddMarkupContent(4, " ");
            builder.OpenElement(5, "span");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "class", "btn btn-secondary btn-sm");
            // The EventCallback makes Blazor re-render after setting the flag, and that render
            // passes Visible = true to the dialog.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showPreview = true));
            builder.AddAttribute(9, "type", "button");
            builder.AddAttribute(10, "title", "Preview");
            builder.OpenElement(11, "i");
            builder.AddAttribute(12, "class", ButtonIcon);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<SfDialog>(14);
            builder.AddComponentParameter(15, "IsModal", true);
            builder.AddComponentParameter(16, "Width", "auto");
            builder.AddComponentParameter(17, "ShowCloseIcon", true);
            builder.AddComponentParameter(18, "Visible", showPreview);
            // Keeps showPreview in step when the dialog closes itself, for example through its
            // close icon. Otherwise the next render would reopen it.
            builder.AddComponentParameter(19, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showPreview = value));
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<DialogEvents>(21);
                // A click on the modal backdrop closes the dialog as well.
                dialogContent.AddComponentParameter(22, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, () => showPreview = false));
                dialogContent.CloseComponent();
                dialogContent.OpenComponent<DialogTemplates>(24);
                dialogContent.AddAttribute(25, "Content", (RenderFragment)(templateContent =>
                {
                    templateContent.OpenElement(26, "div");
                    templateContent.AddAttribute(27, "class", "row ");
                    templateContent.OpenComponent<DataPreviewComponent>(28);
                    templateContent.AddComponentParameter(29, "FileName", FileName);
                    templateContent.AddComponentParameter(30, "Link", Link);
                    templateContent.AddComponentParameter(31, "Data", Data);
                    templateContent.AddComponentParameter(32, "CssStyle", CssStyle);
                    templateContent.CloseComponent();
                    templateContent.CloseElement();
                }));
                dialogContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
