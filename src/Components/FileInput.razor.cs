/*
 * Renders one file field backed by two business entity properties: LabelBep supplies the caption,
 * required flag, displayed file name and edit rules, while DataBep holds the file bytes.
 * OnParametersSet reloads the bytes from DataBep and inspects their content to choose a preview
 * kind. In edit mode an uploader replaces the bytes and name and a button clears them. Otherwise
 * download and preview buttons are shown, and the preview opens in a modal dialog. Every change to
 * Value or FileName is reported through OnUpdated as a pair of mapping property name and new
 * value, and Validate checks the required rule and shows the message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Services;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using static Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers;

namespace Silver.Blazor.Components
{
    public class FileInput : ComponentBase
    {
        /// <summary>
        /// The preview kind is picked from the file content in OnParametersSet and selects which
        /// body the dialog renders.
        /// </summary>
        private enum PreviewType { Image, Pdf, Text, None }
        /// <summary>
        /// Dialog visibility is set to true by the preview button and kept in sync by
        /// VisibleChanged and by overlay clicks.
        /// </summary>
        private bool ShowPreview = false;

        [Inject]
        IAppState appState { get; set; }

        [Inject]
        ISilverJsHandler silverJsHandler { get; set; }

        PreviewType previewType = PreviewType.None;

        [Parameter]
        public string CssStyle { get; set; }

        public string Style { get; set; } = "form-control";

        [Parameter]
        public bool CompactView { get; set; }

        [Parameter]
        public BusinessEntityProperty LabelBep { get; set; }

        [Parameter]
        public BusinessEntityProperty DataBep { get; set; }

        [Parameter]
        public bool EditMode { get; set; }

        private bool Invalid { get; set; }
        private string ValidationError { get; set; }

        #region Two Way Data Binding

        /// <summary>
        /// A single callback serves both properties, with the tuple's first item naming which
        /// mapping property the value belongs to.
        /// </summary>
        [Parameter]
        public EventCallback<Tuple<string, object>> OnUpdated { get; set; }

        private string fileName;
        /// <summary>
        /// This setter notifies on every assignment, including an unchanged name, unlike the Value
        /// setter.
        /// </summary>
        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                NotifyNameChange();
            }
        }

        private byte[] value;
        public byte[] Value
        {
            get => value;
            set
            {
                // This is a reference comparison, so a new array with identical bytes still counts
                // as a change. Reassigning the same array, as OnParametersSet does when
                // DataBep.Value is unchanged, raises no event.
                if (this.value == value)
                    return;
                this.value = value;
                NotifyDataChange();
            }
        }

        private void NotifyDataChange()
        {
            // The callback task is not awaited, so the setter returns before the parent has
            // handled the update.
            var args = Tuple.Create(DataBep.MappingPropertyName, (Object)Value);
            OnUpdated.InvokeAsync(args).ConfigureAwait(false);
        }

        private void NotifyNameChange()
        {
            // The file name is reported under LabelBep's mapping name, which is why the name is
            // later read back from LabelBep.ValueToString.
            var args = Tuple.Create(LabelBep.MappingPropertyName, (Object)FileName);
            OnUpdated.InvokeAsync(args).ConfigureAwait(false);
        }

        #endregion

        public Dictionary<string, Object> BepAttributes { get; set; }

        /// <summary>
        /// The layout is the label, then an input area that depends on IsEditMode and Value, then
        /// the validation message. The preview dialog is always rendered, and its Visible attribute
        /// follows ShowPreview.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssStyle);

            builder.OpenElement(2, "label");
            // CompactView switches both the label and the input area to table-cell layout, and the
            // required class is added when LabelBep is required.
            builder.AddAttribute(3, "class", (CompactView ? "  d-table-cell" : "col-form-label") + " " + (LabelBep.Required ? "required" : ""));
            builder.AddContent(4, appState.Translate(LabelBep.BaseMappingBaseEntityName));
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n\r\n    ");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", CompactView ? "d-table-cell" : "");
            // In read mode with no file, only the empty wrapper div is rendered.
            if (IsEditMode())
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "input-wrapper py-1");

                builder.OpenComponent<SfUploader>(10);
                // Uploads start as soon as a file is picked, and OnChange reads the selected
                // file's stream into Value.
                builder.AddAttribute(11, "AutoUpload", true);
                builder.AddAttribute(12, "AllowMultiple", false);
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(uploaderBuilder =>
                {
                    uploaderBuilder.OpenComponent<UploaderEvents>(14);
                    uploaderBuilder.AddAttribute(15, "ValueChange", EventCallback.Factory.Create<UploadChangeEventArgs>(this, OnChange));
                    uploaderBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                // The clear button appears only when a file is present, and the name shown comes
                // from the LabelBep parameter, not the local FileName.
                if (Value != null)
                {
                    builder.OpenElement(16, "button");
                    builder.AddAttribute(17, "type", "button");
                    builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EmptyFileStorage));
                    builder.AddAttribute(19, "class", "btn btn-outline-dark");
                    builder.AddMarkupContent(20, "<i class=\"fas fa-times text-danger\"></i>");
                    builder.CloseElement();
                    builder.AddMarkupContent(21, "\r\n                ");
                    builder.OpenElement(22, "span");
                    builder.AddContent(23, LabelBep.ValueToString);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (Value != null)
            {
                builder.AddContent(24, LabelBep.ValueToString);
                builder.AddContent(25, " ");
                builder.OpenElement(26, "span");

                builder.OpenElement(27, "button");
                builder.AddAttribute(28, "class", "btn btn-secondary btn-sm");
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadFile));
                builder.AddAttribute(30, "type", "button");
                builder.AddMarkupContent(31, "<i class=\"fas fa-download\"></i> ");
                builder.AddContent(32, appState.Translate("Download"));
                builder.CloseElement();
                builder.AddMarkupContent(33, "\r\n                    ");

                builder.OpenElement(34, "button");
                builder.AddAttribute(35, "class", "btn btn-secondary btn-sm");
                // An EventCallback re-renders the component after the handler runs, which is what
                // makes the dialog appear.
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPreview = true));
                builder.AddAttribute(37, "type", "button");
                builder.AddAttribute(38, "title", "Preview");
                builder.AddMarkupContent(39, "<i class=\"fas fa-eye\"></i>");
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            if (Invalid)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "invalid-feedback d-block");
                builder.AddContent(42, ValidationError);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n\r\n");

            builder.OpenComponent<SfDialog>(44);
            builder.AddAttribute(45, "IsModal", true);
            builder.AddAttribute(46, "Width", "auto");
            builder.AddAttribute(47, "ShowCloseIcon", true);
            builder.AddAttribute(48, "Visible", ShowPreview);
            // Without this, closing through the close icon would leave ShowPreview true, and the
            // next render would reopen the dialog.
            builder.AddAttribute(49, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => ShowPreview = visible));
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogEvents>(51);
                dialogBuilder.AddAttribute(52, "OnOverlayModalClick", EventCallback.Factory.Create<OverlayModalClickEventArgs>(this, () => ShowPreview = false));
                dialogBuilder.CloseComponent();
                dialogBuilder.AddMarkupContent(53, "\r\n    ");

                dialogBuilder.OpenComponent<DialogTemplates>(54);
                dialogBuilder.AddAttribute(55, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(56, "div");
                    contentBuilder.AddAttribute(57, "class", "row ");

                    contentBuilder.OpenElement(58, "div");
                    contentBuilder.AddAttribute(59, "class", "col-12 text-center");
                    // previewType reflects the bytes seen at the last OnParametersSet.
                    switch (previewType)
                    {
                        case PreviewType.Image:
                            contentBuilder.OpenElement(60, "img");
                            contentBuilder.AddAttribute(61, "class", "img-fluid preview-img");
                            // The whole file is inlined as base64, which makes it about a third
                            // larger than the raw bytes.
                            contentBuilder.AddAttribute(62, "src", "data:image/gif;base64," + Convert.ToBase64String(Value));
                            contentBuilder.AddAttribute(63, "alt");
                            contentBuilder.CloseElement();
                            break;
                        case PreviewType.Pdf:
                            contentBuilder.OpenElement(64, "embed");
                            contentBuilder.AddAttribute(65, "style", "min-height:25vh; min-width:25vw;");
                            contentBuilder.AddAttribute(66, "src", GetPdFDocumentPath());
                            contentBuilder.CloseElement();
                            break;
                        case PreviewType.Text:
                            contentBuilder.OpenElement(67, "textarea");
                            // The bytes are decoded as UTF-8 text for display.
                            contentBuilder.AddContent(68, System.Text.Encoding.UTF8.GetString(Value));
                            contentBuilder.CloseElement();
                            break;
                        default:
                            contentBuilder.OpenElement(69, "h3");
                            contentBuilder.AddContent(70, appState.Translate("Preview is not available for this file type."));
                            contentBuilder.CloseElement();
                            break;
                    }
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(71, "\r\n                ");

                    contentBuilder.OpenElement(72, "div");
                    contentBuilder.AddAttribute(73, "class", "col-12 text-center mt-2");
                    contentBuilder.OpenElement(74, "button");
                    contentBuilder.AddAttribute(75, "class", "btn btn-secondary btn-sm");
                    contentBuilder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadFile));
                    contentBuilder.AddAttribute(77, "type", "button");
                    contentBuilder.AddMarkupContent(78, "<i class=\"fas fa-download\"></i> ");
                    contentBuilder.AddContent(79, appState.Translate("Download"));
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();

                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// This runs each time the parent supplies parameters. Assigning through the Value setter
        /// fires OnUpdated only when the array reference differs. A null DataBep resets the preview
        /// kind but leaves Value as it was.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (DataBep != null)
            {
                Value = DataBep.Value as byte[];
                // The checks run in order, and the first match wins: image, then PDF, then text,
                // otherwise no preview.
                previewType = SilverFileService.IsValidImage(Value) ? PreviewType.Image
                            : SilverFileService.IsPDFHeader(Value) ? PreviewType.Pdf
                            : SilverFileService.IsTextfile(Value) ? PreviewType.Text
                            : PreviewType.None;
            }
            else
            {
                previewType = PreviewType.None;
            }
        }

        /// <summary>
        /// The only rule is that a required LabelBep must have a non-null Value. The message uses
        /// DataBep.Name, and Invalid takes effect on the next render.
        /// </summary>
        public bool Validate()
        {
            var isValid = true;
            if (LabelBep.Required && Value == null)
            {
                isValid = false;
                ValidationError = DataBep.Name + " is Required!";
            }

            Invalid = !isValid;

            return isValid;
        }

        /// <summary>
        /// Multiple selection is turned off, so the loop normally runs once, and if it ran more
        /// than once the last file would win. Setting Value before FileName raises two OnUpdated
        /// events in that order.
        /// </summary>
        void OnChange(UploadChangeEventArgs args)
        {
            foreach (var file in args.Files)
            {
                Value = file.Stream.ToArray();
                FileName = file.FileInfo.Name;
            }
        }

        private double GetFileSize()
        {

            return 2300;
        }

        /// <summary>
        /// The download is named after LabelBep.ValueToString and is handed to the JavaScript
        /// helper together with the current bytes.
        /// </summary>
        private async Task DownloadFile()
        {
            var fileName = LabelBep.ValueToString;
            await silverJsHandler.DownloadFileFromByteArray(fileName, Value);
        }

        /// <summary>
        /// The PDF is embedded as a base64 data URI built from the current Value.
        /// </summary>
        public string GetPdFDocumentPath()
        {
            return "data:application/pdf;base64," + Convert.ToBase64String(Value);
        }

        /// <summary>
        /// Editing requires the EditMode parameter and a mapping that is not read-only. When
        /// adding, it also requires ShowOnAddNew, and when updating, EditableOnUpdate. Any other
        /// edit mode passes once the first two checks succeed.
        /// </summary>
        private bool IsEditMode()
        {
            if (!EditMode) return false;
            if (LabelBep.Mapping.Input.ReadOnly) return false;
            if (LabelBep.EditMode == BusinessEntityPropertyEditModes.AddNew && !LabelBep.Mapping.Input.ShowOnAddNew) return false;
            if (LabelBep.EditMode == BusinessEntityPropertyEditModes.Update && !LabelBep.Mapping.Input.EditableOnUpdate) return false;

            return true;
        }

        /// <summary>
        /// Both setters fire, so the parent receives a null for the data property and a null for
        /// the name property.
        /// </summary>
        private void EmptyFileStorage()
        {
            Value = null;
            FileName = null;
        }

    }
}
