/*
 * Renders the edit form for the record held by the cascaded SbeEditState. When a card or grid
 * template applies and the state is not in edit mode, it renders a template view instead. Visible
 * properties are grouped by label header, and each becomes an input component chosen by its mapped
 * control type; most inputs are handed back to the edit state through reference capture. The
 * component re-renders when the app state, the priority state or the edit mode changes, and a
 * parent can call Reload to force a redraw after changing the state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Extensions;
using Silver.Models.Addons.Enums;
using Silver.Models.Dashboard.Grid;
using Silver.Models.EditModel;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.Template;
using Silver.Services;
using Silver.Services.BusinessEntityModules;
using Silver.Services.BusinessEntityModules.Events;
using System.Data;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
   
    public class BeViewForm : SilverSolutionComponentBase, IDisposable
    {
        [Inject]
        private IValueEvaluatorService valEvaluatorService { get; set; }

        [Inject]
        private ExtendedServices.IAppState appState { get; set; }

        [Inject]
        private ExtendedServices.ISilverJsHandler silverJsHandler { get; set; }

        [Inject]
        private IControllerService controllerService { get; set; }

        /// <summary>
        /// Holds the record, the edit mode, the priority filter and the setters that collect
        /// rendered inputs; the render dereferences it without a null check.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public ExtendedServices.SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "PreserveUrl")]
        public bool PreserveUrl { get; set; }
        
        /// <summary>
        /// Only its TemplateId is read, and a null item counts as having no template.
        /// </summary>
        [CascadingParameter(Name = "GridBusinessEntityItem")]
        public GridBusinessEntityItem GridBusinessEntityItem { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Emitted before the branch, so it sits above either the template view or the form.
            builder.OpenComponent<ErrorsView>(0);
            builder.CloseComponent();

            // Without a template the form is always shown, otherwise only while editing
            bool showForm = (SbeEditState.Card == null && GridBusinessEntityItem?.TemplateId == null) || SbeEditState.EditMode;

            // The template view replaces the whole form and the method returns early, so none of
            // the grouping below runs.
            if (!showForm)
            {
                builder.OpenComponent<BeTemplateView>(30);
                builder.CloseComponent();
                return;
            }

            // Keeps the properties visible under the current priority and required-only flags,
            // then groups them by label header. Ordering by key puts the empty header first:
            // headers "", "Address" and "Contact" render as a block with no header, followed by
            // two headed blocks.
            var groups = SbeEditState.Sbe.Data.Properties
                .Where(x => x.IsVisible(SbeEditState.Sbe.Data, SbeEditState.PeriorityState.Periority, SbeEditState.PeriorityState.RequiredOnly))
                .GroupBy(x => x.Mapping.Label.HeaderText)
                .OrderBy(x => x.Key);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "BeViewForm-container " + GetFormClass());

            foreach (var group in groups)
            {
                // Only the empty header skips HeaderView; every group still gets its own be-outer
                // and be-inner wrappers.
                if (group.Key != "")
                {
                    builder.OpenComponent<HeaderView>(3);
                    builder.AddComponentParameter(4, "Header", group.Key);
                    builder.CloseComponent();
                }

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "be-outer");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "be-inner");

                // Within a group, properties render in the order of their mapped ordinal position.
                foreach (BusinessEntityProperty bep in group.OrderBy(x => x.Mapping.OrdinalPosition))
                {
                    string controlType = bep.Mapping.Input.ControlType;

                    // Branches are tested in order, so any control type that contains CSSilver
                    // becomes a lookup before the exact names below are checked; unmatched types
                    // fall through to SilverInput.
                    if (controlType.Contains("CSSilver"))
                    {
                        builder.OpenComponent<LookupInput>(9);
                        builder.AddComponentParameter(10, "Sbep", bep);
                        // Reference capture hands each rendered instance to the edit state through
                        // this setter, so the state can reach the input after rendering.
                        builder.AddComponentReferenceCapture(11, value => SbeEditState.AddToLookupInput = (LookupInput)value);
                        builder.CloseComponent();
                    }
                    else if (controlType == "SilverFileUploader" && controlType != "Thumbnail")
                    {
                        builder.OpenComponent<FileInput>(12);
                        builder.AddComponentParameter(13, "LabelBep", bep);
                        // The file input pairs the label property with a second property named by
                        // DataStorage, which GetBep resolves on the current record.
                        builder.AddComponentParameter(14, "DataBep", GetBep(bep.Mapping.DataStorage));
                        builder.AddComponentReferenceCapture(15, value => SbeEditState.AddToFileInput = (FileInput)value);
                        builder.CloseComponent();
                    }
                    else if (controlType == "SliderRange")
                    {
                        builder.OpenComponent<SilverSliderRange>(16);
                        builder.AddComponentParameter(17, "Sbep", bep);
                        // The range starts at this property and ends at the one named by
                        // RangeEndProperty; the date range picker below uses the same pairing.
                        builder.AddComponentParameter(18, "EndRangeSbep", GetBep(bep.Mapping.RangeEndProperty));
                        builder.AddComponentReferenceCapture(19, value => SbeEditState.AddToSilverSliderRanges = (SilverSliderRange)value);
                        builder.CloseComponent();
                    }
                    else if (controlType == "DateRangePicker")
                    {
                        builder.OpenComponent<SilverDateRangePicker>(20);
                        builder.AddComponentParameter(21, "Sbep", bep);
                        builder.AddComponentParameter(22, "EndRangeSbep", GetBep(bep.Mapping.RangeEndProperty));
                        builder.AddComponentReferenceCapture(23, value => SbeEditState.AddToDateRangePicker = (SilverDateRangePicker)value);
                        builder.CloseComponent();
                    }
                    else if (controlType == "Thumbnail")
                    {
                        // Thumbnails get the whole entity and no reference capture, so the edit
                        // state holds no handle to them.
                        builder.OpenComponent<ThumbnailInput>(24);
                        builder.AddComponentParameter(25, "Sbe", SbeEditState.Sbe);
                        builder.AddComponentParameter(26, "Sbep", bep);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<SilverInput>(27);
                        builder.AddComponentParameter(28, "Sbep", bep);
                        builder.AddComponentReferenceCapture(29, value => SbeEditState.AddInputToList = (SilverInput)value);
                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Each handler re-renders through InvokeAsync, because these events can fire off the
        /// renderer's thread. The app state handler is removed on dispose, so appState does not
        /// keep this component reachable.
        /// </summary>
        protected override void OnInitialized()
        {
            appState.OnChange += OnAppStateChange;
        }

        private void OnAppStateChange() => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            appState.OnChange -= OnAppStateChange;
        }

        /// <summary>
        /// The last edit state this form subscribed to, compared by reference.
        /// </summary>
        private ExtendedServices.SbeEditState subscribedState;

        /// <summary>
        /// The page hands on a new edit state after a save reloads the record, so the form listens
        /// to each state it is given.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Parameters are set again on every parent render, so returning on the same state
            // keeps handlers from being added more than once.
            if (subscribedState == SbeEditState) return;
            subscribedState = SbeEditState;
            // Listen for changes in the IPeriorityHandler's Periority property
            SbeEditState.PeriorityState.PeriorityChanged += () => InvokeAsync(StateHasChanged);
            // Edit mode decides between the template view and the form, so a change in it must
            // trigger a redraw.
            SbeEditState.OnEditModeChange += () => InvokeAsync(StateHasChanged);
        }

        private bool HasImage
        {
            get
            {
                var prop = SbeEditState.Sbe.Data.Properties.FirstOrDefault(x => x.Mapping.DataType == "oledbimage");

                if (prop is null)
                    return false;

                if (SilverFileService.IsValidImage((byte[])prop.Value))
                    return true;

                return false;
            }
        }

        // Used by the css class, has to match in the scss/css!
        private string GetFormClass() 
        {
            switch (appState.FormView)
            { 
                case ExtendedServices.FormViewMode.Table:
                    return "Table";
                case ExtendedServices.FormViewMode.CompactTable:
                    return "Table Compact";
                case ExtendedServices.FormViewMode.Form:
                    return "Form";
                default:
                    return "Table";
            }
        }

        /// <summary>
        /// Reads from SbeEditState.Sbe at call time, so it follows a record that a parent has
        /// swapped in.
        /// </summary>
        private BusinessEntityProperty GetBep(string propertyName)
        {
            return SbeEditState.Sbe.Data.Property(propertyName);
        }

        private List<BusinessEntityProperty> GetImages()
        {
            List<BusinessEntityProperty> beImagePeroperties = SbeEditState.Sbe.Data.Properties.Where(x => x.Mapping.DataType == "oledbimage" && x.Mapping.Input.ControlType == "Thumbnail").ToList();
            return beImagePeroperties;
        }

        /// <summary>
        /// Called by a parent after it changes EditMode or Sbe; InvokeAsync runs StateHasChanged on
        /// the renderer's dispatcher.
        /// </summary>
        public async Task Reload()
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
