/*
 * Binds a file to a business entity being edited by keeping two properties in step: DataBep holds
 * the file bytes or the server's file key, and LabelBep holds the file name. Changes flow through
 * the Value and FileName setters, which push them into the cascaded SbeEditState, while edit-state
 * events trigger re-renders. A file arrives either read whole in the browser (OnChange, storing
 * bytes) or as a chunked upload whose server reply supplies a key and name (BeforeUploadHandler,
 * SuccessHandler, FailedChunk). The shared Uploading flag spans these handlers so Validate can
 * block submission mid-upload. DownloadFile either serves the bytes or navigates to the file
 * server, depending on the mapping's storage type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Silver.Services.TempFile;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.General;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Syncfusion.Blazor.Inputs;
using FileInfo = Syncfusion.Blazor.Inputs.FileInfo;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public partial class FileInput
    {
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [Parameter] public string CssStyle { get; set; }
        [Parameter] public BusinessEntityProperty LabelBep { get; set; }
        [Parameter] public BusinessEntityProperty DataBep { get; set; }
        [Inject] private NavigationManager navManager { get; set; }
        [Inject] private ITempFileService tempFileService { get; set; }
        [Inject] private IAppState appState { get; set; }
        [Inject] private ISilverJsHandler silverJsHandler { get; set; }

        private bool Invalid { get; set; }
        private string ValidationError { get; set; }

        public string Style { get; set; } = "form-control";

        private SfUploader fileUploader;
        /// <summary>
        /// Generated once in OnInitialized, so every upload request from this component instance
        /// carries the same session value.
        /// </summary>
        private string uploadSession;
        private string fileLinkId;
        private SfUploader chunkUploader;

        private string fileName;
        /// <summary>
        /// The setter notifies the edit state on every assignment, even when the name is unchanged.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                NotifyNameChange();
            }
        }
        private object value;
        public object Value
        {
            get { return value; }
            set
            {
                // Object inequality compares references, so a fresh byte array or a newly boxed
                // value always counts as a change and is pushed to the edit state, while
                // reassigning the same instance does nothing.
                if (this.value != value)
                {
                    this.value = value;
                    NotifyDataChange();
                }
            }
        }
        private void NotifyDataChange()
        {
            SbeEditState.UpdateItem(DataBep.BaseMappingBaseEntityPropertyName, value);
        }
        private void NotifyNameChange()
        {
            SbeEditState.UpdateItem(LabelBep.BaseMappingBaseEntityPropertyName, FileName);
        }
        public Dictionary<string, object> BepAttributes { get; set; }
        protected override void OnInitialized()
        {
            uploadSession = Guid.NewGuid().ToString();
            SbeEditState.OnFormValidated += ()=>InvokeAsync(StateHasChanged);

            SbeEditState.OnSbeChange += (x) =>
            {
                // Re-renders only when the entity's stored value is no longer the same reference
                // as the local Value.
                if (DataBep.Value != Value)
                {
                    InvokeAsync(StateHasChanged);
                }
            };
            SbeEditState.OnEditModeChange += ()=>InvokeAsync(StateHasChanged);
        }        
        protected override void OnParametersSet()
        {
            if(DataBep != null)
            {
                // Goes through the setter, so a value that differs by reference is written back
                // into the edit state under the data property.
                Value = DataBep.Value;
            }
        }
        private string GetFileLink()
        {
            // Joins endpoint and stored value with a forward slash, e.g. endpoint E and key abc
            // give E/abc.
            var path = LabelBep.Mapping.FileServerEndpoint + "/" + DataBep.ValueToString;
            return path;

        }
        public bool Validate()
        {
            bool isValid = true;
            // An active upload is checked first, so a required, empty field that is still
            // uploading reports Uploading rather than Required. The required check reads
            // DataBep.Value, not the local Value.
            if (Uploading)
            {
                isValid = false;
                ValidationError = DataBep.Name + " is Uploading";
            }
            else if (LabelBep.Required && DataBep.Value == null)
            {
                isValid =false;
                ValidationError = DataBep.Name + " is Required!";
            }
            // ValidationError is left as it was when the field is valid, so only Invalid signals
            // the state.
            Invalid = !isValid;
            return isValid;
        }
        private async Task OnChange(UploadChangeEventArgs args)
        {
            // Each file is read fully into memory, so when several files are chosen the last one
            // read sets both Value and FileName.
            foreach(var uploadFile in args.Files)
            {
                // OpenReadStream fails for a file larger than this byte cap.
                await using var readStream = uploadFile.File.OpenReadStream(419430400L);
                // The size is clamped to int.MaxValue so the capacity cast cannot overflow; the
                // capacity only pre-sizes the buffer.
                using var ms = new MemoryStream((int)Math.Min(uploadFile.FileInfo.Size, int.MaxValue));
                await readStream.CopyToAsync(ms);
                Value = ms.ToArray();
                FileName = uploadFile.FileInfo.Name;
            }
            Uploading = false;
        }
        private double GetFileSize()
        {
            return 2300;
        }
        private async Task DownloadFile()
        {
            var fileName = LabelBep.ValueToString;
            if (LabelBep.Mapping.DataStorageType == "Database")
            {
                // For database storage, Value holds the bytes read in OnChange; any other type
                // yields null here.
                var bytes = Value as byte[];
                await silverJsHandler.DownloadFileFromByteArray(fileName, bytes);
            }
            else
            {
                // Otherwise Value is taken as the server's file key, and the browser goes to the
                // endpoint joined by a backslash, with the label passed as the fileName query.
                navManager.NavigateTo(LabelBep.Mapping.FileServerEndpoint + "\\" + Value.ToString() + "?fileName=" + LabelBep.ValueToString,forceLoad:false);
            }
        }
        private void EmptyFileStorage()
        {
            // Both setters run, so the edit state receives null for both the data property and the
            // label property.
            Value = null;
            FileName = null;
        }
        public bool Uploading { get; set; }
        private void BeforeUploadHandler(BeforeUploadEventArgs args)
        {
            // Set before every upload and cleared on success, on failure or after a database read, so
            // Validate rejects the form while a chunked upload is still in progress.
            Uploading = true;
            // Add new custom parameters in FormData.
            args.CustomFormData = new List<object>() { new { uploadSession = uploadSession }, new { chunkSaveMethod = LabelBep.Mapping.DataStorageMethod }, new { chunkSavePath = LabelBep.Mapping.DataStorageFileDirectory }, new { namingEncryption = LabelBep.Mapping.StorageNamingEncryption } };
        }
        private void SuccessHandler(SuccessEventArgs args)
        {
            // Invoked when the chunk upload is successful.
            using var responseData = System.Text.Json.JsonDocument.Parse(args.Response.ResponseText);
            // A missing fileKey leaves Value unchanged; a present one goes through the setter and
            // is recorded in the edit state.
            if (responseData.RootElement.TryGetProperty("fileKey", out var key))
            {
                string value = key.GetString();
                Console.WriteLine("Uploaded fileKey: " + value);
                Value = value;
            }
            if (responseData.RootElement.TryGetProperty("fileName", out var name))
            {
                string value = name.GetString();
                // Assigned straight to LabelBep rather than through FileName, so NotifyNameChange
                // is not called here.
                LabelBep.Value = value;
            }
            Uploading = false;
        }
        private async Task FailedChunk(FailureEventArgs args)
        {
            // Any failure ends the upload. Only HTTP 400 failures surface a server message.
            Uploading = false;
            // The status code is compared by its string form. A missing response yields null and
            // skips this branch, so no re-render happens here.
            if (args?.Response?.StatusCode.ToString() == "400")
            {
                if (!string.IsNullOrWhiteSpace(args.Response.ResponseText))
                {
                    using var responseData = System.Text.Json.JsonDocument.Parse(args.Response.ResponseText);
                    // Only a status property in the JSON body becomes the validation message;
                    // otherwise the earlier error text and Invalid stay as they were.
                    if (responseData.RootElement.TryGetProperty("status", out var status))
                    {
                        Invalid = true;
                        ValidationError = status.GetString();
                    }
                }

                // Cancels the remaining chunks, then re-renders so the error appears.
                await chunkUploader.CancelAsync(null);
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
