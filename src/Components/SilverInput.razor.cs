/*
 * Renders one business entity property as either an editable Syncfusion widget or a read-only
 * label, with the widget chosen from the mapping's data type. OnParametersSet copies the entity
 * value into the untyped Value and into a typed backing field (int, double, string or DateTime?).
 * BuildRenderTree binds the chosen widget to the matching typed property. Each typed setter writes
 * through to Value, and Value's setter raises OnUpdated with the mapping property name and the new
 * value, so edits reach the parent. Validate sets the invalid flag, which the next render turns
 * into an "invalid" class and an error line below the field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Silver.Blazor.Components
{
    /// <summary>
    /// Sbep must be set before the first render: BuildRenderTree and its helpers read it without a
    /// null check, while OnParametersSet skips its work when it is null.
    /// </summary>
    public class SilverInput : ComponentBase
    {
        /// <summary>
        /// Supplies Translate, which is used for the label text and for every placeholder.
        /// </summary>
        [Inject]
        private IAppState appState { get; set; }
        /// <summary>
        /// Define the Input CSS , for defined the Change the Input CSS , define Input CSS name
        /// </summary>
        [Parameter]
        public string CssStyle { get; set; }
        public string Style { get; set; } = "form-control";
        /// <summary>
        /// Ref for DatePickerObj
        /// </summary>
        private SfDatePicker<DateTime?> DatePickerObj;
        /// <summary>
        /// Ref for DateTimePickerObj
        /// </summary>
        private SfDateTimePicker<DateTime?> DateTimePickerObj;
        //binding fields
        private string stringValue;
        /// <summary>
        /// Properties for Get Set StringValue
        /// </summary>
        public string StringValue
        {
            get { return this.stringValue; }
            set
            {
                // The chained assignment stores the field first and then hands the same string to
                // Value, whose setter may raise OnUpdated.
                Value = this.stringValue = value;
            }
        }
        private int intValue;
        /// <summary>
        /// Properties for Get Set IntValue
        /// </summary>
        public int IntValue
        {
            get { return this.intValue; }
            set
            {
                // The int is boxed into a new object on each set, so Value's reference comparison
                // sees a change and notifies even when the number is the same, e.g. setting 5 over
                // 5.
                Value = this.intValue = value;
            }
        }
        private double doubleValue;
        /// <summary>
        /// Properties for Get Set DoubleValue
        /// </summary>
        public double DoubleValue
        {
            get { return this.doubleValue; }
            set
            {
                // As with IntValue, each double is boxed anew, so every set notifies.
                Value = this.doubleValue = value;
            }
        }
        /// <summary>
        /// Field Declaration for DateTimValue
        /// </summary>
        private DateTime? dateTimeValue;
        /// <summary>
        /// Properties for Get Set DateTimeValue
        /// </summary>
        public DateTime? DateTimeValue
        {
            get { return this.dateTimeValue; }
            set
            {
                // A null DateTime? boxes to null, so setting null over null raises no
                // notification, while each non-null date boxes to a new object and notifies.
                Value = this.dateTimeValue = value;
            }
        }
        /// <summary>
        /// The untyped current value that is sent to the parent; the typed fields above are kept in
        /// step with it only through their setters and OnParametersSet.
        /// </summary>
        private object value;
        /// <summary>
        /// Properties for Get Set Value
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set
            {
                // Reassigning the same reference raises no notification.
                if (this.value != value)
                {
                    this.value = value;
                    NotifyChange();
                }
            }
        }
        /// <summary>
        /// Parameter for OnUpdated notification
        /// </summary>
        [Parameter]
        public EventCallback<Tuple<string, object>> OnUpdated { get; set; }
        /// <summary>
        /// Master switch: when false, IsEditMode returns false and the field renders as a read-only
        /// label whatever the mapping says.
        /// </summary>
        [Parameter]
        public bool EditMode { get; set; }
        /// <summary>
        /// Packs the mapping property name and the current Value into the tuple for OnUpdated; the
        /// returned task is not awaited, so the caller continues before the parent's handler
        /// finishes.
        /// </summary>
        private void NotifyChange()
        {
            var arg = new Tuple<string, object>(this.Sbep.MappingPropertyName, this.Value);
            this.OnUpdated.InvokeAsync(arg).ConfigureAwait(false);
        }
        /// <summary>
        /// Stores the raw event value in Value without touching the typed field, so Value and e.g.
        /// IntValue can differ until the widget's ValueChanged fires; it then notifies again, so a
        /// changed value produces two OnUpdated calls and an unchanged one produces one.
        /// </summary>
        private void OnInput(ChangeEventArgs arg)
        {
            Value = arg.Value;
            NotifyChange();
        }
        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }
        [Parameter]
        public bool CompactView { get; set; } = false;
        /// <summary>
        /// Rebuilt on every parameter set: "disabled" when the property is read-only or not
        /// editable on update, and "required" when it is required.
        /// </summary>
        public Dictionary<string, object> BepAttributes { get; set; }
        /// <summary>
        /// Runs whenever the parent passes parameters and seeds the fields directly, bypassing the
        /// setters, so reloading from the entity raises no OnUpdated; any edit not yet written back
        /// into Sbep.Value is replaced here.
        /// </summary>
        protected override void OnParametersSet()
        {
            this.BepAttributes = new Dictionary<string, object>();
            if (this.Sbep != null)
            {
                //populate validation attributes
                if (!this.Sbep.Mapping.Input.EditableOnUpdate || this.Sbep.Mapping.Input.ReadOnly)
                    this.BepAttributes.Add("disabled", true);

                //assign value accordingly
                this.value = this.Sbep.Value;
                // Only the typed field matching the data type is seeded; an unknown type keeps
                // just the untyped value.
                switch (this.Sbep.Mapping.DataType)
                {
                    case "int":
                        // TryParse writes 0 when the text does not parse, e.g. "abc", an empty
                        // string or null gives IntValue 0 while Value keeps the entity's raw
                        // value.
                        int.TryParse(this.Sbep.ValueToString, out intValue);
                        break;
                    case "float":
                        // Reset first because the parse below is skipped for a null value, which
                        // would otherwise leave the previous number in place.
                        this.doubleValue = 0;
                        if (this.Sbep.Value != null)
                            Double.TryParse(this.Sbep.ValueToString, out doubleValue);
                        break;
                    case "string":
                        this.stringValue = this.Sbep.ValueToString;
                        break;
                    case "password":
                        // A direct cast: null stays null and any non-string value throws
                        // InvalidCastException.
                        this.stringValue = (string)this.Sbep.Value;
                        break;
                    case "datetime":
                    case "date":
                        // An unboxing cast: null gives a null date, a boxed DateTime gives that
                        // date, and any other type throws InvalidCastException; the value field is
                        // assigned the same object again.
                        value = this.dateTimeValue = (DateTime?)this.Sbep.Value;
                        break;
                    default:
                        break;
                }

                //Acquire attributes
                if (this.Sbep.Required)
                {
                    this.BepAttributes.Add("required", "required");
                }
            }
        }
        /// <summary>
        /// Set only by Validate; while true, the text and numeric widgets get the "invalid" class
        /// and the message is rendered below the field.
        /// </summary>
        private bool Invalid { get; set; }
        private string ValidationError { get; set; }
        /// <summary>
        /// Checks only the required rule, against the untyped Value: a required property whose
        /// Value is null fails, e.g. Name "Email" gives "Email is Required!", while an empty string
        /// or 0 passes. The message is not cleared on success, but Invalid turns false so it is no
        /// longer shown, and either change appears only on the next render.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            if (this.Sbep.Required)
            {
                if (this.Value == null)
                {
                    result = false;
                    ValidationError = $"{this.Sbep.Name} is Required!";
                }
            }
            this.Invalid = !result;
            return result;
        }
        /// <summary>
        /// Each check can only switch editing off, in this order: the EditMode parameter, the
        /// read-only flag, ShowOnAddNew for new entities and EditableOnUpdate for updates. Example:
        /// EditMode true, UpdateMode and EditableOnUpdate false return false, so the read-only
        /// label is drawn. Any other property mode passes the last two checks.
        /// </summary>
        private bool IsEditMode() 
        {
            if (!this.EditMode)
                return false;

            if (Sbep.Mapping.Input.ReadOnly)
                return false;

            if (Sbep.EditMode == BusinessEntityPropertyEditModes.AddNewMode && !Sbep.Mapping.Input.ShowOnAddNew)
                return false;

            if (Sbep.EditMode == BusinessEntityPropertyEditModes.UpdateMode && !Sbep.Mapping.Input.EditableOnUpdate)
                return false;

            return true;
        }
        /// <summary>
        /// Opens the popup through the reference captured in RenderDateInput; the field stays null
        /// until that picker has been rendered in edit mode, hence the check.
        /// </summary>
        async void OpenDatePicker()
        {
            if (this.DatePickerObj != null)
                await this.DatePickerObj?.ShowPopupAsync();
        }

        /// <summary>
        /// Same as OpenDatePicker for the picker captured in RenderDateTimeInput.
        /// </summary>
        async void OpenDateTimePicker()
        {
            if (this.DateTimePickerObj != null)
                await this.DateTimePickerObj?.ShowPopupAsync();
        }

        /// <summary>
        /// An outer div with the CssStyle class holds the label, an inner div with either the
        /// editor or the read-only value, and the error text when Invalid. Each call site keeps a
        /// constant sequence number so the renderer can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssStyle);
            builder.OpenElement(2, "label");
            // Example: CompactView false with Required true gives "col-form-label required";
            // CompactView true and not required gives "  d-table-cell " with the spaces kept.
            builder.AddAttribute(3, "class", (CompactView ? "  d-table-cell" : "col-form-label") + " " + (Sbep.Required ? "required" : ""));
            // The label shows the translated base property name, not the mapping property name
            // sent in OnUpdated.
            builder.AddContent(4, appState.Translate(Sbep.BaseMappingBaseEntityPropertyName));
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n\r\n\r\n    ");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", CompactView ? "d-table-cell" : "");
            if (IsEditMode())
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "input-wrapper py-1");
                // The "password" type is seeded in OnParametersSet and rendered as a masked text
                // box in edit mode.
                switch (Sbep.Mapping.DataType)
                {
                    case "int":
                        RenderIntInput(builder);
                        break;
                    case "float":
                        RenderFloatInput(builder);
                        break;
                    case "string":
                        RenderStringInput(builder);
                        break;
                    case "datetime":
                        RenderDateTimeInput(builder);
                        break;
                    case "date":
                        RenderDateInput(builder);
                        break;
                    case "password":
                        RenderPasswordInput(builder);
                        break;
                    // Any other data type leaves the wrapper div empty.
                    default:
                        break;
                }
                builder.CloseElement();
            }
            else
            {
                RenderReadOnlyValue(builder);
            }
            builder.CloseElement();
            // The message div follows the inner div, so it appears below both the editor and the
            // read-only value.
            if (Invalid)
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "invalid-feedback d-block");
                builder.AddContent(79, ValidationError);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Ints flagged TreatAsBoolean become a switch that stores 1 for on and 0 for off, and any
        /// non-zero number shows as on, e.g. 2 shows on and flipping it off and on again leaves 1.
        /// Other ints get a numeric text box bound to IntValue.
        /// </summary>
        private void RenderIntInput(RenderTreeBuilder builder)
        {
            if (Sbep.Base.Mapping.TreatAsBoolean)
            {
                // EntryHelper is read through Length, so it must be non-null here; when it has
                // text, the switch is wrapped in a mouse-following tooltip that shows EntryHelper
                // untranslated.
                if (Sbep.Mapping.Input.EntryHelper.Length > 0)
                {
                    builder.OpenComponent<SfTooltip>(10);
                    builder.AddAttribute(11, "MouseTrail", true);
                    builder.AddAttribute(12, "Content", Sbep.Mapping.Input.EntryHelper);
                    builder.AddAttribute(13, "ChildContent", (RenderFragment)(tooltipBuilder =>
                    {
                        tooltipBuilder.OpenComponent<SfSwitch<bool>>(14);
                        tooltipBuilder.AddAttribute(15, "Checked", IntValue != 0);
                        tooltipBuilder.AddAttribute(87, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool isOn) => IntValue = isOn ? 1 : 0));
                        tooltipBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<SfSwitch<bool>>(16);
                    builder.AddAttribute(17, "Checked", IntValue != 0);
                    builder.AddAttribute(88, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool isOn) => IntValue = isOn ? 1 : 0));
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenComponent<SfNumericTextBox<int>>(18);
                builder.AddAttribute(19, "Width", "100%");
                builder.AddAttribute(20, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
                builder.AddAttribute(21, "CssClass", Invalid ? "invalid" : "");
                // oninput sends each raw input value through OnInput, while ValueChanged updates
                // IntValue when the widget reports a new number; ValueExpression names IntValue as
                // the bound field for form validation.
                builder.AddAttribute(22, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                builder.AddAttribute(23, "Value", IntValue);
                builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<int>(this, (int newValue) => IntValue = newValue));
                builder.AddAttribute(25, "ValueExpression", (Expression<Func<int>>)(() => IntValue));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Wired like the numeric int box but bound to DoubleValue, with the display format taken
        /// from the base mapping's ValueFormat and the currency set to EUR.
        /// </summary>
        private void RenderFloatInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfNumericTextBox<double>>(26);
            builder.AddAttribute(27, "Format", Sbep.Base.Mapping.ValueFormat);
            builder.AddAttribute(28, "Width", "100%");
            builder.AddAttribute(29, "Currency", "EUR");
            builder.AddAttribute(30, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
            builder.AddAttribute(31, "CssClass", Invalid ? "invalid" : "");
            builder.AddAttribute(32, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddAttribute(33, "Value", DoubleValue);
            builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<double>(this, (double newValue) => DoubleValue = newValue));
            builder.AddAttribute(35, "ValueExpression", (Expression<Func<double>>)(() => DoubleValue));
            builder.CloseComponent();
        }

        /// <summary>
        /// A non-empty InputMask takes precedence over TreatAsBoolean; InputMask must be non-null
        /// because its Length is read.
        /// </summary>
        private void RenderStringInput(RenderTreeBuilder builder)
        {
            if (Sbep.Base.Mapping.InputMask.Length > 0)
            {
                // Unlike the plain text box, the masked box has no oninput handler, so Value
                // changes only through ValueChanged.
                builder.OpenComponent<SfMaskedTextBox>(36);
                builder.AddAttribute(37, "Mask", Sbep.Base.Mapping.InputMask);
                builder.AddAttribute(38, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
                builder.AddAttribute(39, "CssClass", Invalid ? "invalid" : "");
                builder.AddAttribute(40, "Value", StringValue);
                builder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, (string newValue) => StringValue = newValue));
                builder.AddAttribute(42, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                // Keying on the mask makes Blazor replace the masked box rather than reuse it when
                // the mask changes.
                builder.SetKey(Sbep.Base.Mapping.InputMask);
                builder.CloseComponent();
            }
            else if (Sbep.Base.Mapping.TreatAsBoolean)
            {
                builder.OpenComponent<SfSwitch<bool>>(43);
                // Checked for "1" or "true" in any case, e.g. "TRUE"; toggling writes "1" or "0",
                // so a stored "true" becomes "0" after the first change.
                builder.AddAttribute(44, "Checked", StringValue == "1" || string.Equals(StringValue, "true", StringComparison.OrdinalIgnoreCase));
                builder.AddAttribute(89, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool isOn) => StringValue = isOn ? "1" : "0"));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SfTextBox>(45);
                builder.AddAttribute(46, "Multiline", Sbep.Mapping.Input.TextBoxMultiLine);
                builder.AddAttribute(47, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
                builder.AddAttribute(48, "CssClass", Invalid ? "invalid" : "");
                builder.AddAttribute(49, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                builder.AddAttribute(50, "Value", StringValue);
                builder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, (string newValue) => StringValue = newValue));
                builder.AddAttribute(52, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Binds DateTimeValue to a nullable date-time picker; clearing it sets null, which reaches
        /// OnUpdated only if the previous date was non-null. The events child is added with no
        /// handlers, and the reference capture stores the picker for OpenDateTimePicker.
        /// </summary>
        private void RenderDateTimeInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDateTimePicker<DateTime?>>(53);
            builder.AddAttribute(54, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
            builder.AddAttribute(55, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddAttribute(56, "Value", DateTimeValue);
            builder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? newValue) => DateTimeValue = newValue));
            builder.AddAttribute(58, "ValueExpression", (Expression<Func<DateTime?>>)(() => DateTimeValue));
            builder.AddAttribute(59, "ChildContent", (RenderFragment)(pickerBuilder =>
            {
                pickerBuilder.OpenComponent<DateTimePickerEvents<DateTime?>>(60);
                pickerBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(61, picker => DateTimePickerObj = (SfDateTimePicker<DateTime?>)picker);
            builder.CloseComponent();
        }

        /// <summary>
        /// Same as RenderDateTimeInput with a date-only picker, whose reference is stored for
        /// OpenDatePicker.
        /// </summary>
        private void RenderDateInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDatePicker<DateTime?>>(62);
            builder.AddAttribute(63, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
            builder.AddAttribute(64, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            builder.AddAttribute(65, "Value", DateTimeValue);
            builder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? newValue) => DateTimeValue = newValue));
            builder.AddAttribute(67, "ValueExpression", (Expression<Func<DateTime?>>)(() => DateTimeValue));
            builder.AddAttribute(68, "ChildContent", (RenderFragment)(pickerBuilder =>
            {
                pickerBuilder.OpenComponent<DatePickerEvents<DateTime?>>(69);
                pickerBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(70, picker => DatePickerObj = (SfDatePicker<DateTime?>)picker);
            builder.CloseComponent();
        }

        /// <summary>
        /// A text box of password type bound to StringValue; with no oninput handler, Value changes
        /// only through ValueChanged.
        /// </summary>
        private void RenderPasswordInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTextBox>(80);
            builder.AddAttribute(81, "Type", InputType.Password);
            builder.AddAttribute(82, "Placeholder", appState.Translate(Sbep.Mapping.Input.EntryHelper));
            builder.AddAttribute(83, "CssClass", Invalid ? "invalid" : "");
            builder.AddAttribute(84, "Value", StringValue);
            builder.AddAttribute(85, "ValueChanged", EventCallback.Factory.Create<string>(this, (string newValue) => StringValue = newValue));
            builder.AddAttribute(86, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
            builder.CloseComponent();
        }

        /// <summary>
        /// Used when IsEditMode is false. A non-null LookUpValue takes precedence and is shown
        /// through ToString; otherwise properties flagged TreatAsBoolean show an icon and all
        /// others show ValueToString.
        /// </summary>
        private void RenderReadOnlyValue(RenderTreeBuilder builder)
        {
            builder.OpenElement(71, "label");
            builder.AddAttribute(72, "class", "form-control border-verylightgray");
            if (Sbep.LookUpValue != null)
            {
                builder.AddContent(73, Sbep.LookUpValue.ToString());
            }
            else if (Sbep.Mapping.Base.TreatAsBoolean)
            {
                // "1" or "true" shows the green check and anything else the red cross.
                if (Sbep.ValueToString == "1" || string.Equals(Sbep.ValueToString, "true", StringComparison.OrdinalIgnoreCase))
                    builder.AddMarkupContent(74, "<i class=\"fas fa-check text-success\"></i>");
                else
                    builder.AddMarkupContent(75, "<i class=\"fas fa-times text-danger\"></i>");
            }
            else
            {
                builder.AddContent(76, Sbep.ValueToString);
            }
            builder.CloseElement();
        }
    }
}
