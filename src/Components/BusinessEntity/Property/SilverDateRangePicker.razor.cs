/*
 * Edits a date range whose start and end live in two separate business entity properties, Sbep and
 * EndRangeSbep, rendered as a labelled form field. OnParametersSet loads both property values into
 * the backing fields directly, so loading reports nothing. Edits from the range picker go through
 * the DateTimeValue and EndDateTime setters into Value and EndValue. Those setters report each
 * change to the shared SbeEditState and write it back to the property. In view mode an edit link
 * and a value viewer are shown instead, and Validate sets the error state drawn under the field.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Template;
using Silver.Services;
using System.Collections.Generic;
using Syncfusion.Blazor.Calendars;
using Silver.Blazor;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class SilverDateRangePicker : SilverSolutionComponentBase
    {
        #region Fields
        /// <summary>
        /// Parse failures from the last OnParametersSet; the list is recreated on every parameter
        /// pass and shown as a list in the error area.
        /// </summary>
        Errors errors;

        SfDateRangePicker<DateTime?> DatePickerObj;
        /// <summary>
        /// Set by the reference capture while the edit-mode picker is rendered, so it stays null
        /// until the component has rendered in edit mode.
        /// </summary>
        SfDateRangePicker<DateTime?> DateTimePickerObj;
        private DateTime? dateTimeValue;
        private DateTime? endDateTime;
        /// <summary>
        /// The setter stores the date and then assigns Value, so a picker change also goes through
        /// Value's change check and notification.
        /// </summary>
        public DateTime? DateTimeValue
        {
            get => dateTimeValue;
            set => Value = dateTimeValue = value;

        }
        /// <summary>
        /// Same chaining as DateTimeValue, ending in EndValue and EndRangeSbep.
        /// </summary>
        public DateTime? EndDateTime
        {
            get => endDateTime;
            set => EndValue = endDateTime = value;

        }
        private object value;
        /// <summary>
        /// Holds the start date as an object so both parsed dates and raw input can be stored. The
        /// check compares object references, so two separately boxed equal dates count as a change
        /// and are reported again.
        /// </summary>
        public object Value
        {
            get => value;
            set
            {
                if (this.value != value)
                {
                    // A null is passed on as well, so clearing the picker clears the start date.
                    this.value = value;
                    // The edit state is told first, under the property's mapping name; writing
                    // Sbep.Value afterwards lets later renders, Validate and the OnSbeChange check
                    // see the new value.
                    NotifyChange(Sbep.BaseMappingBaseEntityPropertyName, value);
                    Sbep.Value = value;

                }


            }
        }
        private object endValue;
        public object EndValue
        {
            get => endValue;
            set
            {



                // Same rule as Value: only a changed end date is accepted and reported.
                if (endValue != value)
                {
                    endValue = value;
                    NotifyChange(EndRangeSbep.BaseMappingBaseEntityPropertyName, value);
                    EndRangeSbep.Value = value;



                }


            }
        }
        private void NotifyChange(string propertyName, object value)
        {
            SbeEditState.UpdateItem(propertyName, value);
        }

        /// <summary>
        /// Takes the raw input event value and stores it in Value without touching dateTimeValue,
        /// so Value may hold whatever object the event carries rather than a DateTime.
        /// </summary>
        private void OnInput(ChangeEventArgs arg)
        {
            Value = arg.Value;
        }

        #endregion Fields
        #region Parameters

        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }
        [Parameter]
        public BusinessEntityProperty EndRangeSbep { get; set; }
        [Parameter]
        public bool CompactView { get; set; }
        [CascadingParameter(Name = "SbeEditState")]
        public Silver.Blazor.ExtendedServices.SbeEditState SbeEditState { get; set; }
        [Inject]
        IAppState appState { get; set; } = null;
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; }
        [Parameter]
        public string CssStyle { get; set; }
        [Parameter]
        public BepCard BepCard { get; set; }
        private bool Invalid { get; set; }
        private string ValidationError { get; set; }
        #endregion Parameters

        #region Component Events

        /// <summary>
        /// Subscribes to edit-state events so the field redraws when the form is validated, the
        /// entity changes or edit mode toggles. InvokeAsync moves each redraw onto the renderer's
        /// context in case the event is raised elsewhere.
        /// </summary>
        protected override void OnInitialized()
        {
            SbeEditState.OnFormValidated += () =>
            {
                InvokeAsync(StateHasChanged);
            };
            SbeEditState.OnSbeChange += (x) =>
            {

                // Only redraws when the property no longer holds the same object as Value, which
                // means the change came from somewhere other than this field.
                if (Sbep.Value != Value)
                {
                    InvokeAsync(StateHasChanged);
                }
            };
            SbeEditState.OnEditModeChange += () =>
            {
                InvokeAsync(StateHasChanged);
            };
        }
        #endregion Component Events
        #region UI Design
        public string Style { get; set; } = "form-control";

        public Dictionary<string, object> BepAttributes { get; set; }

        /// <summary>
        /// Draws nothing at all while the edit state reports the property as hidden. Otherwise it
        /// draws a label row, a value area and an error area inside one container.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!SbeEditState.IsVisible(Sbep))
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sbep-container " + Sbep.Mapping.Label.ControlStyleAttribute);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "label");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "label-inner");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex");
            builder.OpenComponent<SbepLabelViewer>(8);
            builder.AddComponentParameter(9, "Sbep", Sbep);
            builder.CloseComponent();
            builder.CloseElement();
            // The required marker appears only while editing, since the view mode has no input to
            // fill in.
            if (SbeEditState.IsEditMode(Sbep) && Sbep.Required)
            {
                builder.AddMarkupContent(10, "<span class=\"required\">*</span>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n        ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "value");
            // Edit mode gets the range picker; otherwise an edit link and a read-only viewer are
            // drawn.
            if (SbeEditState.IsEditMode(Sbep))
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "input-wrapper");
                builder.OpenComponent<SfDateRangePicker<DateTime?>>(16);
                // Invalid comes from the last Validate call and adds the picker's error styling.
                builder.AddComponentParameter(17, "CssClass", Invalid ? "e-error" : "");
                builder.AddComponentParameter(18, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                builder.AddComponentParameter(19, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
                // Each date is passed as a value, a change callback and an expression, the same
                // three parameters a two-way bind would supply. The callbacks route picker changes
                // through the chaining setters.
                builder.AddComponentParameter(20, "StartDate", DateTimeValue);
                builder.AddComponentParameter(21, "StartDateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? start) => DateTimeValue = start));
                builder.AddComponentParameter(22, "StartDateExpression", (Expression<Func<DateTime?>>)(() => DateTimeValue));
                builder.AddComponentParameter(23, "EndDate", EndDateTime);
                builder.AddComponentParameter(24, "EndDateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? end) => EndDateTime = end));
                builder.AddComponentParameter(25, "EndDateExpression", (Expression<Func<DateTime?>>)(() => EndDateTime));
                builder.AddComponentReferenceCapture(26, picker => DateTimePickerObj = (SfDateRangePicker<DateTime?>)picker);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "value-viewer-wrapper");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "d-flex");
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "d-flex align-items-center me-2");
                builder.OpenComponent<EditButton>(33);
                builder.AddComponentParameter(34, "Title", $"Edit property {Sbep.Mapping.Label.LabelText} Input");
                // The edit link is built from the solution ID, the main business entity's name and
                // the property name. For example, solution 5, entity Order and property Start give
                // /Editor/5/BusinessEntities/Order/Properties/Start/Input.
                builder.AddComponentParameter(35, "Link", $"/Editor/{Solution.Configuration.ID}/BusinessEntities/{SilverBc.MainBusinessEntity.Configuration.Name}/Properties/{Sbep.Mapping.PropertyName}/Input");
                builder.AddComponentParameter(36, "BtnCss", "btn-sm");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(37, "\n                        ");
                builder.OpenComponent<SbepValueViewer>(38);
                builder.AddComponentParameter(39, "Sbep", Sbep);
                // The viewer gets the edited entity from the edit state, cast to IBusinessEntity.
                builder.AddComponentParameter(40, "BusinessEntity", (IBusinessEntity)SbeEditState.Sbe.Data);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n        ");

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "error");
            // ValidationError holds one message at a time, set by Validate.
            if (Invalid)
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "validation-error");
                builder.AddContent(46, ValidationError);
                builder.CloseElement();
            }
            if (errors != null && errors.Count > 0)
            {
                builder.OpenElement(47, "ul");
                builder.AddAttribute(48, "class", "list-group");
                foreach (Error error in errors)
                {
                    builder.OpenElement(49, "li");
                    builder.AddAttribute(50, "class", "list-group-item list-group-item-danger");
                    builder.AddContent(51, error.Message);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion
        /// <summary>
        /// Resets the errors and attributes on each parameter pass, then fills the backing fields
        /// directly instead of through the setters, so loading stored values does not count as an
        /// edit.
        /// </summary>
        protected override void OnParametersSet()
        {
            errors = new();
            BepAttributes = new Dictionary<string, object>();
            if (Sbep is not null)
            {
                // The disabled attribute is added when the mapping disallows editing on update or
                // the property is read-only.
                if (Sbep.Mapping.Input.EditableOnUpdate == false || Sbep.ReadOnly == true)
                {
                    BepAttributes.Add("disabled", true);
                    
                }
                if (Sbep.Value is not null)
                {
                    // ValueToString is parsed with DateTime.TryParse. If the text is not a date,
                    // an error naming the mapping's data type and the text is recorded, and the
                    // fields keep their previous date.
                    if (DateTime.TryParse(Sbep.ValueToString, out DateTime date))
                    {
                        dateTimeValue = date;
                        value = date;
                    }
                    else
                    {
                        errors.Add(new Error($"Datatype is {Sbep.Mapping.DataType} and the given value is: {Sbep.ValueToString}"));
                    }
                }

                // The end property is loaded by the same rules as the start property.
                if (EndRangeSbep.Value is not null)
                {
                    if (DateTime.TryParse(EndRangeSbep.ValueToString, out DateTime date2))
                    {
                        endDateTime = date2;
                        endValue = date2;
                    }
                    else
                    {
                        errors.Add(new Error($"Datatype is {EndRangeSbep.Mapping.DataType} and the given value is: {EndRangeSbep.ValueToString}"));
                    }
                }
                if (Sbep.Required)
                {
                    BepAttributes.Add("required", "required");
                }
            }
        }

        /// <summary>
        /// Both properties are checked even if the first fails. An empty string counts as missing.
        /// When both are missing, ValidationError ends up holding the end property's message
        /// because it is assigned last. Invalid is updated, a redraw is queued and the result
        /// returned.
        /// </summary>
        public bool Validate()
        {
            var valid = true;
            if (Sbep.Required && (Sbep.Value is null || Sbep.Value.ToString().Length == 0))
            {
                valid = false;
                ValidationError = $"{Sbep.Mapping.Label.LabelText} is Required!";
            }
            if (EndRangeSbep.Required && (EndRangeSbep.Value is null || EndRangeSbep.Value.ToString().Length == 0))
            {
                valid = false;
                ValidationError = $"{EndRangeSbep.Mapping.Label.LabelText} is Required!";
            }

            Invalid = !valid;
            InvokeAsync(StateHasChanged);
            return valid;
        }
        private async void OpenDatePicker()
        {
            if (DatePickerObj is not null)
            {
                await DatePickerObj?.ShowPopupAsync();
            }
        }
        /// <summary>
        /// Opens the popup of the picker captured during the last edit-mode render.
        /// </summary>
        private async void OpenDateTimePicker()
        {

            await DateTimePickerObj?.ShowPopupAsync();
        }
    }
}
