/*
 * Renders an editable form for the cascaded business entity, with an optional image column beside
 * it. Visible properties are filtered by priority and the required-only flag, sorted by ordinal
 * position, and each one is drawn as a lookup, file or plain input. Every rendered input is
 * captured into one of three lists that ValidateForm walks on submit. Field edits write straight
 * into MainSbe.Data, mark the entity changed, notify the parent through OnSbeChange and then
 * rewrite the browser URL. A submit reaches OnFormValidate only after a change has been made and
 * every plain and lookup input validates.
 */
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using Silver.Extentions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BeViewComponents
{
    public class BeViewForm : ComponentBase
    {
        [Inject] private IAppState appState { get; set; }
        [Inject] private ISilverJsHandler silverJsHandler { get; set; }
        [Inject] private IControllerService controllerService { get; set; }
        [CascadingParameter(Name = "MainSbe")]
        public SilverBusinessEntity MainSbe { get; set; }
        [CascadingParameter(Name = "FormId")]
        public string FormId { get; set; }
        [CascadingParameter(Name = "SbeChanged")]
        public bool SbeChanged { get; set; }
        [CascadingParameter(Name = "Periority")]
        public int Periority { get; set; }
        [Parameter]
        public bool RequiredOnly { get; set; }
        [Parameter]
        public EventCallback OnSbeChange { get; set; }
        [Parameter]
        public EventCallback<IBusinessEntity> OnFormValidate { get; set; }
       
        [Parameter]
        public bool EditMode { get; set; }
       
        /// <summary>
        /// Only the first property mapped as oledbimage is checked: its value is cast to a byte
        /// array and passed to SilverFileService.IsValidImage. An entity with no image property, or
        /// whose first one fails that check, gets no image column, even if later image properties
        /// hold data.
        /// </summary>
        private bool HasImage
        {
            get
            {
                var prop = MainSbe.Data.Properties.FirstOrDefault(x => x.Mapping.DataType == "oledbimage");

                if (prop == null)
                {
                    return false;
                }
                else if (SilverFileService.IsValidImage((byte[])prop.Value))
                {
                    return true;
                }
                else return false;

            }
        }

        /// <summary>
        /// These hold the inputs captured during rendering and are read only by ValidateForm; the
        /// Add* setters below keep at most one entry per property.
        /// </summary>
        private List<SilverInput> FormSilverInputs = new List<SilverInput>();
        private List<LookupInput> FormSilverLookupInputs = new List<LookupInput>();
        private List<FileInput> FormFileInputs = new List<FileInput>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row m-0");
            // HasImage is read again below, so the col-3 image column and the form's col-9 class
            // come from two separate evaluations of the same lookup.
            if (HasImage)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-3 ");
                builder.OpenComponent<BeViewImageViewer>(4);
                builder.AddAttribute(5, "ImageBeps", GetImages());
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(6, "div");
            // Without an image the class starts with a space instead of a column width, so the
            // form takes the whole row; compact view swaps the fixed-height class for
            // overflow-hidden.
            builder.AddAttribute(7, "class", (HasImage ? "col-9" : " ") + " beview-form  " + (appState.CompactView ? "overflow-hidden pr-2" : "beview-height"));
            builder.OpenComponent<EditForm>(8);
            builder.AddAttribute(9, "Model", (object)MainSbe);
            builder.AddAttribute(10, "id", FormId);
            // Submitting the EditForm goes to ConfirmSave. The EditContext handed to the child
            // content is ignored, because RenderFormFields reads MainSbe directly.
            builder.AddAttribute(11, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, new Action<EditContext>(ConfirmSave)));
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormFields));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFormFields(RenderTreeBuilder builder)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", (appState.CompactView ? "d-table w-100" : "row mx-0") + " ");

            // Visibility depends on the cascaded Periority and on RequiredOnly, so changing either
            // one on the parent changes which inputs exist after the next render.
            var visibleBeps = MainSbe.Data.Properties
                .Where(x => x.IsVisible(MainSbe.Data, Periority, RequiredOnly))
                .OrderBy(x => x.Mapping.OrdinalPosition);

            foreach (var bep in visibleBeps)
            {
                // A non-empty HeaderText starts a new titled section above this property.
                if (bep.Mapping.Label.HeaderText.Length > 0)
                {
                    if (appState.CompactView)
                    {
                        builder.OpenElement(15, "div");
                        builder.AddAttribute(16, "class", "d-table-row");
                        builder.OpenElement(17, "h5");
                        builder.AddAttribute(18, "class", "d-table-cell py-3 bg-verylightgray border-lightgray border-bottom border-top mt-3");
                        builder.AddContent(19, bep.Mapping.Label.HeaderText);
                        builder.CloseElement();
                        // In compact view the header sits in a table row, and this empty second
                        // h5, styled like the first, gives that row two cells.
                        builder.AddMarkupContent(20, "<h5 class=\"d-table-cell py-3 bg-verylightgray border-lightgray border-bottom border-top mt-3\"></h5>");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(21, "h5");
                        builder.AddAttribute(22, "class", "col-12 py-3 bg-verylightgray border-lightgray border-bottom border-top mt-3");
                        builder.AddContent(23, bep.Mapping.Label.HeaderText);
                        builder.CloseElement();
                    }
                }

                var inputCss = appState.CompactView ? "d-table-row my-1" : "col-12 col-xs-12 col-md-6 col-lg-3 compact";

                // Dropdown and browser control types are matched by substring, but the file
                // uploader only by exact name; anything else falls through to a plain SilverInput.
                if (bep.Mapping.Input.ControlType.Contains("CSSilverDropDownList") || bep.Mapping.Input.ControlType.Contains("CSSilverBrowserInput"))
                {
                    builder.OpenComponent<LookupInput>(24);
                    builder.AddAttribute(25, "CompactView", appState.CompactView);
                    builder.AddAttribute(26, "CssStyle", inputCss);
                    builder.AddAttribute(27, "EditMode", EditMode);
                    builder.AddAttribute(28, "Sbep", (object)bep);
                    builder.AddAttribute(29, "ItemUpdated", EventCallback.Factory.Create<Tuple<string, string, string>>(this, OnLookupUpdated));
                    // The reference is captured again on every render, and the setter replaces any
                    // earlier entry for the same Sbep.PrimaryKey, so repeated renders do not grow
                    // the list.
                    builder.AddComponentReferenceCapture(30, component => AddToLookupInput = (LookupInput)component);
                    builder.CloseComponent();
                }
                else if (bep.Mapping.Input.ControlType == "SilverFileUploader")
                {
                    builder.OpenComponent<FileInput>(31);
                    builder.AddAttribute(32, "CompactView", appState.CompactView);
                    builder.AddAttribute(33, "CssStyle", inputCss);
                    builder.AddAttribute(34, "EditMode", EditMode);
                    builder.AddAttribute(35, "LabelBep", (object)bep);
                    // The file input gets two properties: this one for its label, and the property
                    // named in Mapping.DataStorage for the stored data, looked up through GetBep.
                    builder.AddAttribute(36, "DataBep", (object)GetBep(bep.Mapping.DataStorage));
                    builder.AddAttribute(37, "OnUpdated", EventCallback.Factory.Create<Tuple<string, object>>(this, UpdateItem));
                    builder.AddComponentReferenceCapture(38, component => AddToFileInput = (FileInput)component);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<SilverInput>(39);
                    builder.AddAttribute(40, "CompactView", appState.CompactView);
                    builder.AddAttribute(41, "CssStyle", inputCss);
                    builder.AddAttribute(42, "EditMode", EditMode);
                    builder.AddAttribute(43, "Sbep", (object)bep);
                    builder.AddAttribute(44, "OnUpdated", EventCallback.Factory.Create<Tuple<string, object>>(this, UpdateItem));
                    builder.AddComponentReferenceCapture(45, component => AddInputToList = (SilverInput)component);
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
        }

        public SilverInput AddInputToList
        {
            set
            {
                FormSilverInputs.RemoveAll(x => x.Sbep.PrimaryKey == value.Sbep.PrimaryKey);
                FormSilverInputs.Add(value);
            }
        }

        public LookupInput AddToLookupInput
        {
            set
            {
                FormSilverLookupInputs.RemoveAll(x => x.Sbep.PrimaryKey == value.Sbep.PrimaryKey);
                FormSilverLookupInputs.Add(value);
            }
        }

        public FileInput AddToFileInput
        {
            set
            {
                // File inputs are keyed by their label property, not by the data property they
                // store into.
                FormFileInputs.RemoveAll(x => x.LabelBep.PrimaryKey == value.LabelBep.PrimaryKey);
                FormFileInputs.Add(value);
            }
        }
       

        /// <summary>
        /// Nothing is raised while SbeChanged is false, so submitting an untouched form does
        /// nothing. OnFormValidate receives the entity's Data, and its task is not awaited.
        /// </summary>
        private void ConfirmSave(EditContext context)
        {
            if (SbeChanged && ValidateForm())
            {
                OnFormValidate.InvokeAsync(((SilverBusinessEntity)context.Model).Data);
            }
        }
        /// <summary>
        /// All inputs are validated without stopping at the first failure, so each one can show its
        /// own state. File inputs are validated too, but their results do not change the returned
        /// value.
        /// </summary>
        private bool ValidateForm()
        {
            var validForm = true;

            foreach (var input in FormSilverInputs)
            {
                if (!input.Validate())
                {
                    validForm = false;
                }
            }
            foreach (var input in FormSilverLookupInputs)
            {
                if (!input.Validate())
                {
                    validForm = false;
                }
            }
            foreach (var input in FormFileInputs)
            {
                input.Validate();
            }


            return validForm;
        }

        /// <summary>
        /// Item1 names the property, Item2 is its stored value and Item3 is the display text kept
        /// for the lookup.
        /// </summary>
        private async Task OnLookupUpdated(Tuple<string, string, string> result)
        {
            MainSbe.Data.Property(result.Item1).Value = result.Item2;
            MainSbe.Data.Property(result.Item1).LookUpValue = result.Item3;
            // SbeChanged is set here and again in SetSbeChange. As a cascading parameter, it is
            // replaced whenever the parent supplies it again.
            SbeChanged = true;
            await SetSbeChange();
            await UpdateUrl();

        }
        /// <summary>
        /// For a new entity, the URL carries each visible non-empty field; only the values are
        /// URL-encoded, not the names. For example, Name "A B" and Code "7" on entity Customer give
        /// /new/Customer?Name=A+B&amp;Code=7, and with nothing filled in the URL ends in a bare
        /// "?".
        /// </summary>
        private async Task UpdateUrl()
        {
            if (MainSbe.Data.EditMode == EditModes.New)
            {
                List<string> items = new List<string>();
                foreach (var prop in MainSbe.Data.Properties.Where(x => x.IsVisible(MainSbe.Data, Periority, RequiredOnly) && x.ValueToString != ""))
                {
                    items.Add(prop.Base.Name + "=" + System.Net.WebUtility.UrlEncode(prop.ValueToString));

                }
                await silverJsHandler.UpdateUrl("/new/" + MainSbe.Name + "?" + String.Join('&', items));
            }
            else
            {
                // For an existing entity only the key is carried, e.g. key 42 on Customer gives
                // /Customer?id=42.
                await silverJsHandler.UpdateUrl("/" + MainSbe.Name + "?id=" + MainSbe.Data.KeyProperty.ValueToString);
            }

        }

        /// <summary>
        /// Used by plain and file inputs: Item1 is the property name and Item2 its new value, with
        /// no lookup text.
        /// </summary>
        private async Task UpdateItem(Tuple<string, object> result)
        {
            MainSbe.Data.Property(result.Item1).Value = result.Item2;
            await SetSbeChange();
            await UpdateUrl();
        }

        private BusinessEntityProperty GetBep(string propertyName)
        {

            return MainSbe.Data.Property(propertyName);

        }

       

        /// <summary>
        /// Marks the form dirty so that ConfirmSave will proceed, then awaits the parent's
        /// OnSbeChange before the caller updates the URL.
        /// </summary>
        private async Task SetSbeChange()
        {
            SbeChanged = true;
           await OnSbeChange.InvokeAsync();
        }
       

        /// <summary>
        /// Returns every oledbimage property, valid or not, even though HasImage checked only the
        /// first one.
        /// </summary>
        private List<BusinessEntityProperty> GetImages()
        {
            var images = MainSbe.Data.Properties
                .Where(x => x.Mapping.DataType == "oledbimage").ToList();
            return images;
        }
    }
}
