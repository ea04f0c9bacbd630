/*
 * Renders one business entity property as a label plus either an editor or a read-only viewer, and
 * picks a Syncfusion control from the mapping's data type string. Values are read from Sbep into
 * typed backing fields directly, so loading never runs the change path. User edits go through a
 * typed setter into Value, which writes Sbep.Value at once, sends the value to SbeEditState after
 * a debounce, and revalidates once the field has been marked invalid. The component subscribes to
 * SbeEditState events in OnInitialized and removes them in Dispose. Min and max bounds are pushed
 * onto captured control references after a render, because those controls exist only once
 * rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessEntity.Property.Base;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.Template;
using Syncfusion.Blazor.Inputs;
using System.Runtime.InteropServices;
using System.Timers;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Syncfusion.Blazor.RichTextEditor;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor;


namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Depends on a cascaded SbeEditState: without one, nothing renders and no events are
    /// subscribed.
    /// </summary>
    public class SilverInput : SilverSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Read only to build the edit link in the row layout's view mode.
        /// </summary>
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController? SilverBc { get; set; }

        /// <summary>
        /// Decides visibility and edit mode per property, receives debounced updates, and raises
        /// the events handled in OnInitialized.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState? SbeEditState { get; set; }

        /// <summary>
        /// The property being edited; when null, parameter setup stops early and nothing renders.
        /// </summary>
        [Parameter]
        public BusinessEntityProperty? Sbep { get; set; }

        [Parameter]
        public string? CssStyle { get; set; }

        /// <summary>
        /// When set, the card layout with its label, input and view styles is used; when null, the
        /// label/value row layout is used.
        /// </summary>
        [Parameter]
        public BepCard BepCard { get; set; }

        [Parameter]
        public bool CompactView { get; set; }

        /// <summary>
        /// Rebuilt on every OnParametersSet and spread only onto the two slider controls, so the
        /// disabled and required flags reach sliders but not the other inputs.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> BepAttributes { get; set; } = new System.Collections.Generic.Dictionary<string, object>();
        public string Style { get; set; } = "form-control";

        /// <summary>
        /// Indicates whether the input is invalid based on validation rules.
        /// </summary>
        private bool Invalid { get; set; }

        /// <summary>
        /// Holds the validation error message if validation fails.
        /// </summary>
        private string ValidationError { get; set; }

        /// <summary>
        /// Gets or sets the value of the input field.
        /// </summary>
        public object Value
        {
            get => value;
            set
            {
                // object.Equals compares boxed numbers by value, so setting 5 while 5 is held
                // neither notifies nor revalidates.
                if (Equals(this.value, value))
                    return;

                this.value = value;
                // The property itself changes right away; only the edit state's copy waits for the
                // debounce in NotifyChange.
                Sbep.Value = value;

                // Not awaited: NotifyChange returns at its delay, so the setter does not wait for
                // the debounce.
                NotifyChange();

                // Revalidates only after an earlier Validate marked the field invalid, so the
                // error clears as the user fixes it but is not shown before the first validation.
                if (Invalid)
                    Validate();
            }
        }

        public string StringValue
        {
            get => stringValue;
            set
            {
                // Text controls bind here; StringValue is the field mirror and Value is the
                // shared, untyped result.
                if (stringValue == value)
                    return;
                stringValue = value;
                Value = value;
            }
        }

        public int IntValue
        {
            get => intValue;
            set
            {
                // An unset int is held as intValue 0 with value null, so without the null check a
                // user choosing 0 would be ignored. Example: Sbep.Value null gives intValue 0; the
                // box sends 0; value is null, so Value becomes 0.
                if (intValue == value && this.value != null)
                    return;
                intValue = value;
                Value = value;
            }
        }

        public double DoubleValue
        {
            get => doubleValue;
            set
            {
                // Same null guard as IntValue; double.Epsilon is the smallest positive double, so
                // this is in effect an exact equality test.
                if (Math.Abs(doubleValue - value) < double.Epsilon && this.value != null)
                    return;
                doubleValue = value;
                Value = value;
            }
        }

        public DateTime? DateTimeValue
        {
            get => dateTimeValue;
            set
            {
                // Lifted nullable comparison: null to null returns early, while null to a date
                // goes on to store.
                if (dateTimeValue == value)
                    return;
                dateTimeValue = value;
                Value = value;
            }
        }

        public bool BoolValue
        {
            // No typed field backs this; it is read from Value, which boolean loads store as bool
            // and switch toggles store as int. Example: "TRUE" or "1" gives true, and int 2 gives
            // false.
            get => Value switch
            {
                bool b => b,
                int i => i == 1,
                string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
                _ => false
            };
            // Stores 1 or 0, not a bool, so after the first toggle Value holds an int, and the int
            // case above reads it back.
            set => Value = value ? 1 : 0;
        }

        /// <summary>
        /// Initializes the component and subscribes to form validation, edit mode and entity change events.
        /// </summary>
        protected override void OnInitialized()
        {
            // The handlers are kept in fields so Dispose can remove the same delegate instances;
            // InvokeAsync moves the rerender onto the renderer's context.
            formValidatedHandler = () => InvokeAsync(StateHasChanged);
            editModeChangeHandler = () =>
            {
                // Edit mode can create numeric boxes and sliders, which then need min and max.
                shouldSetMinMax = true;
                InvokeAsync(StateHasChanged);
            };
            sbeChangeHandler = _ =>
            {
                // This component's own edits already set Sbep.Value to the same object in the
                // Value setter, so their echo compares equal and does not reload.
                if (!Equals(Sbep?.Value, Value))
                {
                    LoadValueFromSbep();
                    InvokeAsync(StateHasChanged);
                }
            };

            // Dispose has the same null check, so subscribing and unsubscribing stay paired.
            if (SbeEditState != null)
            {
                SbeEditState.OnFormValidated += formValidatedHandler;
                SbeEditState.OnEditModeChange += editModeChangeHandler;
                SbeEditState.OnSbeChange += sbeChangeHandler;
            }
        }

        /// <summary>
        /// Configures the component when its parameters are set or updated.
        /// Initializes validation errors, input attributes, and loads the initial value
        /// based on the data type of the mapped property.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Reset so parse errors describe only the latest load from Sbep.
            errors = new Errors();
            BepAttributes = new Dictionary<string, object>();

            if (Sbep == null)
                return;

            // Parameters may change the mapping's bounds, so they are reapplied after the next
            // render.
            shouldSetMinMax = true;

            // The disabled flag goes only into BepAttributes, so it reaches slider controls only.
            if (!Sbep.Mapping.Input.EditableOnUpdate || Sbep.ReadOnly)
            {
                BepAttributes["disabled"] = true;
            }

            if (Sbep.Required)
            {
                BepAttributes["required"] = "required";
            }

            // Writes the backing fields directly, bypassing the setters, so loading neither
            // notifies the edit state nor revalidates.
            LoadValueFromSbep();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Cleared before SetMinMax because that method calls StateHasChanged; the rerender
            // runs OnAfterRender again, and a set flag would loop.
            if (shouldSetMinMax)
            {
                shouldSetMinMax = false;
                SetMinMax();
            }
        }

        /// <summary>
        /// Sets the initial value from the mapped property.
        /// </summary>
        private void LoadValueFromSbep()
        {
            if (Sbep == null)
                return;

            // Initialize value to avoid calling parent/trigger sbeChangeHandler during render
            switch (Sbep.Mapping.DataType)
            {
                // Only value is set; BoolValue derives the switch state from it. Unknown data type
                // strings match no case and leave every field as it was.
                case BooleanType:
                    value = Sbep.ValueToString == "1" || Sbep.ValueToString.Equals("true", StringComparison.OrdinalIgnoreCase);
                    break;
                case IntType:
                    LoadIntValue();
                    break;
                case FloatType:
                    LoadDoubleValue();
                    break;
                case StringType:
                    // String reads ValueToString, while password reads Value?.ToString(), so a
                    // null password stays null.
                    stringValue = Sbep.ValueToString;
                    value = stringValue;
                    break;
                case PasswordType:
                    stringValue = Sbep.Value?.ToString();
                    value = stringValue;
                    break;
                // Both date kinds load into the same nullable DateTime field.
                case DateTimeType:
                case DateType:
                    LoadDateValue();
                    break;
            }
        }

        private void LoadIntValue()
        {
            // Null is kept as value null with intValue 0, which IntValue's setter reads as unset.
            if (Sbep.Value == null)
            {
                intValue = 0;
                value = null;
            }
            else if (Sbep.Base.Mapping.TreatAsBoolean)
            {
                value = Sbep.ValueToString == "1" || Sbep.ValueToString.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // On a parse failure, value and intValue keep their earlier contents and an error
                // is listed. Example: "12.5" fails int.TryParse and adds "Datatype is int and the
                // given value is: 12.5".
                if (int.TryParse(Sbep.ValueToString, out var parsedIntForEdit))
                {
                    intValue = parsedIntForEdit;
                    value = parsedIntForEdit;
                }
                else
                {
                    errors.Add(new Error("Datatype is " + Sbep.Mapping.DataType + " and the given value is: " + Sbep.ValueToString));
                }
            }
        }

        private void LoadDoubleValue()
        {
            // Reset first on every path, unlike the int loader, so a null or unparseable value
            // leaves DoubleValue at 0.
            doubleValue = 0;
            if (Sbep.Value == null)
            {
                value = null;
            }
            else if (double.TryParse(Sbep.Value.ToString(), out var parsedDouble))
            {
                doubleValue = parsedDouble;
                value = parsedDouble;
            }
            else
            {
                errors.Add(new Error("Datatype is " + Sbep.Mapping.DataType + " and the given value is: " + Sbep.ValueToString));
            }
        }

        private void LoadDateValue()
        {
            if (Sbep.Value == null)
            {
                dateTimeValue = null;
                value = null;
            }
            else if (DateTime.TryParse(Sbep.ValueToString, out var parsedDateTime))
            {
                dateTimeValue = parsedDateTime;
                value = parsedDateTime;
            }
            else
            {
                errors.Add(new Error("Datatype is " + Sbep.Mapping.DataType + " and the given value is: " + Sbep.ValueToString));
            }
        }

        /// <summary>
        /// Renders the property as a card or as a label/value row, in edit or view mode.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A missing property, a missing edit state, or a hidden property renders nothing at
            // all.
            if (Sbep == null || SbeEditState == null || !SbeEditState.IsVisible(Sbep))
                return;

            if (BepCard != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "silverInput " + BepCard.ViewType);
                // In the card layout, parse errors go above the label and the validation message
                // goes below the value.
                builder.AddContent(2, RenderErrors());
                builder.AddMarkupContent(3, "\n\n            ");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "style", BepCard.Label.GetStyleString(true));
                builder.AddAttribute(6, "class", "label " + BepCard.Label.Class + " " + (Sbep.Required ? "required" : ""));
                // Label text goes through appState translation; the row layout's SbepLabelViewer
                // handles its own label.
                builder.AddContent(7, appState.Translate(Sbep.Mapping.Label.LabelText));
                builder.CloseElement();

                // Edit mode is asked per property, so one card can mix editable and read-only
                // fields.
                if (SbeEditState.IsEditMode(Sbep))
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "input-wrapper " + BepCard.Input.Class);
                    builder.AddAttribute(10, "style", BepCard.Input.GetStyleString(true));
                    builder.AddContent(11, RenderInput());
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "value-wrapper " + BepCard.View.Class);
                    builder.AddAttribute(14, "style", BepCard.View.GetStyleString(true));
                    builder.OpenComponent<SbepValueViewer>(15);
                    builder.AddComponentParameter(16, "Sbep", Sbep);
                    // The viewer gets the whole entity data, not just this property's value.
                    builder.AddComponentParameter(17, "BusinessEntity", SbeEditState.Sbe.Data);
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.AddContent(18, RenderValidationError());
                builder.CloseElement();
            }
            else
            {
                // Row layout: a label column, a value column, then an error block holding
                // validation and parse errors.
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "sbep-container " + Sbep.Mapping.Label.ControlStyleAttribute);

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "label");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "label-inner");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "d-flex");
                builder.OpenComponent<SbepLabelViewer>(27);
                builder.AddComponentParameter(28, "Sbep", Sbep);
                builder.CloseComponent();
                builder.CloseElement();
                // The required asterisk appears only while editing.
                if (SbeEditState.IsEditMode(Sbep) && Sbep.Required)
                {
                    builder.AddMarkupContent(29, "<span class=\"required\">*</span>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(30, "\n\n            ");

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "value");
                if (SbeEditState.IsEditMode(Sbep))
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "input-wrapper");
                    builder.AddContent(35, RenderInput());
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "value-viewer-wrapper");
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "d-flex");
                    builder.OpenElement(40, "div");
                    builder.AddAttribute(41, "class", "d-flex align-items-center me-2");
                    builder.OpenComponent<Silver.Blazor.Components.General.EditButton>(42);
                    builder.AddComponentParameter(43, "Title", "Edit property " + Sbep.Mapping.Label.LabelText + " Input");
                    // Points to the editor page for this property's input settings, built from the
                    // solution ID, the main entity name and the property name.
                    builder.AddComponentParameter(44, "Link", $"/Editor/{Solution.Configuration.ID}/BusinessEntities/{SilverBc.MainBusinessEntity.Configuration.Name}/Properties/{Sbep.Mapping.PropertyName}/Input");
                    builder.AddComponentParameter(45, "BtnCss", "btn-sm");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(46, "\n\n                            ");
                    builder.OpenComponent<SbepValueViewer>(47);
                    builder.AddComponentParameter(48, "Sbep", Sbep);
                    builder.AddComponentParameter(49, "BusinessEntity", SbeEditState.Sbe.Data);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(50, "\n\n            ");

                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "error");
                builder.AddContent(53, RenderValidationError());
                builder.AddMarkupContent(54, "\n                ");
                builder.AddContent(55, RenderErrors());
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders the input control depending on the data type.
        /// </summary>
        private RenderFragment RenderInput() => builder =>
        {
            // Password has a load case but no case here, so a password-type mapping gets an empty
            // input area while editing.
            switch (Sbep.Mapping.DataType)
            {
                case BooleanType:
                    builder.AddContent(0, RenderBooleanInput());
                    break;
                case IntType:
                    builder.AddContent(1, RenderIntInput());
                    break;
                case FloatType:
                    builder.AddContent(2, RenderFloatInput());
                    break;
                case StringType:
                    builder.AddContent(3, RenderStringInput());
                    break;
                case DateTimeType:
                    builder.AddContent(4, RenderDateTimeInput());
                    break;
                case DateType:
                    builder.AddContent(5, RenderDateInput());
                    break;
            }
        };

        private RenderFragment RenderBooleanInput() => builder =>
        {
            // With entry helper text, the switch is wrapped in a tooltip showing the translated
            // text.
            if (HasEntryHelper)
            {
                builder.OpenComponent<SfTooltip>(56);
                builder.AddComponentParameter(57, "MouseTrail", true);
                builder.AddComponentParameter(58, "Content", TranslatedEntryHelper);
                // The switch is built inside the tooltip's own child builder, so its sequence
                // numbers are local to that fragment.
                builder.AddComponentParameter(59, "ChildContent", (RenderFragment)(childBuilder => AddBoolSwitch(childBuilder, 60)));
                builder.CloseComponent();
            }
            else
            {
                AddBoolSwitch(builder, 64);
            }
        };

        /// <summary>
        /// Adds a switch bound to <see cref="BoolValue"/>.
        /// </summary>
        private void AddBoolSwitch(RenderTreeBuilder builder, int sequence)
        {
            // Takes sequence through sequence+3, so callers reserve four numbers;
            // AddBoolSwitch(builder, 148) uses 148 to 151, and the next control starts at 152.
            builder.OpenComponent<SfSwitch<bool>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Checked", BoolValue);
            // Toggling writes through BoolValue, which stores 1 or 0 into Value.
            builder.AddComponentParameter(sequence + 2, "CheckedChanged", EventCallback.Factory.Create<bool>(this, newValue => BoolValue = newValue));
            builder.AddComponentParameter(sequence + 3, "CheckedExpression", (Expression<Func<bool>>)(() => BoolValue));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the tooltip and tick settings shared by the sliders.
        /// </summary>
        private RenderFragment RenderSliderSettings() => builder =>
        {
            // Tooltip and ticks share the mapping's ValueFormat; tick spacing comes from Steps.
            builder.OpenComponent<SliderTooltip>(0);
            builder.AddComponentParameter(1, "IsVisible", true);
            builder.AddComponentParameter(2, "Format", Sbep.Mapping.Base.ValueFormat);
            builder.AddComponentParameter(3, "ShowOn", Syncfusion.Blazor.Inputs.TooltipShowOn.Auto);
            builder.AddComponentParameter(4, "Placement", Syncfusion.Blazor.Inputs.TooltipPlacement.Before);
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\n                ");
            builder.OpenComponent<SliderTicks>(6);
            builder.AddComponentParameter(7, "Placement", Syncfusion.Blazor.Inputs.Placement.Both);
            builder.AddComponentParameter(8, "Format", Sbep.Mapping.Base.ValueFormat);
            builder.AddComponentParameter(9, "LargeStep", Sbep.Mapping.Input.Steps);
            builder.CloseComponent();
        };

        private RenderFragment RenderIntInput() => builder =>
        {
            // Matches LoadIntValue, which stores a bool for these mappings instead of an int.
            if (Sbep.Base.Mapping.TreatAsBoolean)
            {
                builder.AddContent(68, RenderBooleanInput());
            }
            else
            {
                // Exact, case-sensitive string match; any other control type gets a numeric box.
                if (Sbep.Mapping.Input.ControlType == "Slider")
                {
                    builder.OpenComponent<SfSlider<int>>(69);
                    // Spreads the disabled and required flags from OnParametersSet onto the
                    // slider.
                    builder.AddMultipleAttributes(70, BepAttributes);
                    builder.AddComponentParameter(71, "IsImmediateValue", true);
                    // The error class is added only after Validate has failed.
                    builder.AddComponentParameter(72, "CssClass", Invalid ? "e-error" : "");
                    builder.AddComponentParameter(73, "Value", IntValue);
                    builder.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<int>(this, newValue => IntValue = newValue));
                    builder.AddComponentParameter(75, "ValueExpression", (Expression<Func<int>>)(() => IntValue));
                    builder.AddComponentParameter(76, "ChildContent", RenderSliderSettings());
                    // The captured reference lets SetMinMax set Min and Max after render.
                    builder.AddComponentReferenceCapture(87, component => intSlider = (SfSlider<int>)component);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<SfNumericTextBox<int>>(88);
                    builder.AddComponentParameter(89, "Width", "100%");
                    builder.AddComponentParameter(90, "ShowSpinButton", Sbep.Mapping.Input.ShowSpinners);
                    builder.AddComponentParameter(91, "Format", Sbep.Base.Mapping.ValueFormat);
                    // A null Steps gives a step of 1.
                    builder.AddComponentParameter(92, "Step", IntStep);
                    builder.AddComponentParameter(93, "Placeholder", TranslatedEntryHelper);
                    builder.AddComponentParameter(94, "CssClass", InputCssClass);
                    builder.AddComponentParameter(95, "Value", IntValue);
                    builder.AddComponentParameter(96, "ValueChanged", EventCallback.Factory.Create<int>(this, newValue => IntValue = newValue));
                    builder.AddComponentParameter(97, "ValueExpression", (Expression<Func<int>>)(() => IntValue));
                    builder.AddComponentReferenceCapture(98, component => intSfNumeric = (SfNumericTextBox<int>)component);
                    builder.CloseComponent();
                }
            }
        };

        private RenderFragment RenderFloatInput() => builder =>
        {
            if (Sbep.Mapping.Input.ControlType == "Slider")
            {
                builder.OpenComponent<SfSlider<double>>(99);
                builder.AddMultipleAttributes(100, BepAttributes);
                builder.AddComponentParameter(101, "IsImmediateValue", true);
                builder.AddComponentParameter(102, "CssClass", Invalid ? "e-error" : "");
                builder.AddComponentParameter(103, "Value", DoubleValue);
                builder.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<double>(this, newValue => DoubleValue = newValue));
                builder.AddComponentParameter(105, "ValueExpression", (Expression<Func<double>>)(() => DoubleValue));
                builder.AddComponentParameter(106, "ChildContent", RenderSliderSettings());
                builder.AddComponentReferenceCapture(117, component => doubleSlider = (SfSlider<double>)component);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SfNumericTextBox<double>>(118);
                builder.AddComponentParameter(119, "Width", "100%");
                builder.AddComponentParameter(120, "ShowSpinButton", Sbep.Mapping.Input.ShowSpinners);
                builder.AddComponentParameter(121, "Format", Sbep.Base.Mapping.ValueFormat);
                builder.AddComponentParameter(122, "Step", DoubleStep);
                // Decimal places come from the mapping's precision.
                builder.AddComponentParameter(123, "Decimals", (int?)Sbep.Mapping.Input.PrecisionValue);
                builder.AddComponentParameter(124, "Placeholder", TranslatedEntryHelper);
                builder.AddComponentParameter(125, "CssClass", InputCssClass);
                builder.AddComponentParameter(126, "Value", DoubleValue);
                builder.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<double>(this, newValue => DoubleValue = newValue));
                builder.AddComponentParameter(128, "ValueExpression", (Expression<Func<double>>)(() => DoubleValue));
                builder.AddComponentReferenceCapture(129, component => doubleSfNumeric = (SfNumericTextBox<double>)component);
                builder.CloseComponent();
            }
        };

        private RenderFragment RenderStringInput() => builder =>
        {
            // The HTML box control type gets a rich text editor whose toolbar is limited to the
            // configured commands.
            if (Sbep.Mapping.Input.ControlType == "SilverHtmlBox")
            {
                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", "rich-text-editor-wrapper");
                builder.OpenComponent<SfRichTextEditor>(132);
                builder.AddComponentParameter(133, "Placeholder", TranslatedEntryHelper);
                builder.AddComponentParameter(134, "Value", StringValue);
                builder.AddComponentParameter(135, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => StringValue = newValue));
                builder.AddComponentParameter(136, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                builder.AddComponentParameter(137, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.OpenComponent<RichTextEditorToolbarSettings>(138);
                    childBuilder.AddComponentParameter(139, "Items", GetToolbarItems());
                    childBuilder.AddComponentParameter(140, "Type", ToolbarType.MultiRow);
                    childBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (!string.IsNullOrWhiteSpace(Sbep.Base.Mapping.InputMask))
            {
                builder.OpenComponent<SfMaskedTextBox>(141);
                builder.AddComponentParameter(142, "Mask", Sbep.Base.Mapping.InputMask);
                builder.AddComponentParameter(143, "Placeholder", TranslatedEntryHelper);
                builder.AddComponentParameter(144, "CssClass", InputCssClass);
                builder.AddComponentParameter(145, "Value", StringValue);
                builder.AddComponentParameter(146, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => StringValue = newValue));
                builder.AddComponentParameter(147, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                // Keyed on the mask, so a new mask makes the renderer build a new masked box
                // instead of updating the old one.
                builder.SetKey(Sbep.Base.Mapping.InputMask);
                builder.CloseComponent();
            }
            else if (Sbep.Base.Mapping.TreatAsBoolean)
            {
                AddBoolSwitch(builder, 148);
            }
            else
            {
                builder.OpenComponent<SfTextBox>(152);
                // A single text box covers password and multiline modes through flags.
                builder.AddComponentParameter(153, "Type", Sbep.Mapping.Input.TextBoxPassword ? InputType.Password : InputType.Text);
                builder.AddComponentParameter(154, "Multiline", Sbep.Mapping.Input.TextBoxMultiLine);
                builder.AddComponentParameter(155, "Placeholder", TranslatedEntryHelper);
                builder.AddComponentParameter(156, "CssClass", InputCssClass);
                builder.AddComponentParameter(157, "Value", StringValue);
                builder.AddComponentParameter(158, "ValueChanged", EventCallback.Factory.Create<string>(this, newValue => StringValue = newValue));
                builder.AddComponentParameter(159, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                builder.CloseComponent();
            }
        };

        private RenderFragment RenderDateTimeInput() => builder =>
        {
            builder.AddMarkupContent(160, "\n    ");
            builder.OpenComponent<SfDateTimePicker<DateTime?>>(161);
            builder.AddComponentParameter(162, "Format", Sbep.Base.Mapping.ValueFormat);
            builder.AddComponentParameter(163, "Placeholder", TranslatedEntryHelper);
            builder.AddComponentParameter(164, "CssClass", InputCssClass);
            builder.AddComponentParameter(165, "Value", DateTimeValue);
            builder.AddComponentParameter(166, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, newValue => DateTimeValue = newValue));
            builder.AddComponentParameter(167, "ValueExpression", (Expression<Func<DateTime?>>)(() => DateTimeValue));
            builder.AddComponentParameter(168, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<DateTimePickerEvents<DateTime?>>(169);
                childBuilder.CloseComponent();
            }));
            // Kept so OpenDateTimePicker can open its popup.
            builder.AddComponentReferenceCapture(170, component => dateTimePickerObj = (SfDateTimePicker<DateTime?>)component);
            builder.CloseComponent();
            builder.AddMarkupContent(171, "\n");
        };

        private RenderFragment RenderDateInput() => builder =>
        {
            builder.AddMarkupContent(172, "\n    ");
            builder.OpenComponent<SfDatePicker<DateTime?>>(173);
            builder.AddComponentParameter(174, "Format", Sbep.Base.Mapping.ValueFormat);
            builder.AddComponentParameter(175, "Placeholder", TranslatedEntryHelper);
            builder.AddComponentParameter(176, "CssClass", InputCssClass);
            builder.AddComponentParameter(177, "Value", DateTimeValue);
            builder.AddComponentParameter(178, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, newValue => DateTimeValue = newValue));
            builder.AddComponentParameter(179, "ValueExpression", (Expression<Func<DateTime?>>)(() => DateTimeValue));
            builder.AddComponentParameter(180, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<DatePickerEvents<DateTime?>>(181);
                childBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(182, component => datePickerObj = (SfDatePicker<DateTime?>)component);
            builder.CloseComponent();
            builder.AddMarkupContent(183, "\n");
        };

        private RenderFragment RenderValidationError() => builder =>
        {
            // Shows only after Validate has set Invalid and a message.
            if (Invalid)
            {
                builder.OpenElement(184, "div");
                builder.AddAttribute(185, "class", "invalid-feedback d-block validation-error");
                builder.AddContent(186, ValidationError);
                builder.CloseElement();
            }
        };

        private RenderFragment RenderErrors() => builder =>
        {
            // Lists parse errors collected by the load methods, one item per error.
            if (errors != null && errors.Count > 0)
            {
                builder.OpenElement(187, "ul");
                builder.AddAttribute(188, "class", "list-group");
                foreach (var error in errors)
                {
                    builder.OpenElement(189, "li");
                    builder.AddAttribute(190, "class", "list-group-item list-group-item-danger");
                    builder.AddContent(191, error.Message);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        };

        private string InputCssClass => Invalid ? "e-error" : "";
        
        private bool HasEntryHelper => !string.IsNullOrWhiteSpace(Sbep?.Mapping?.Input?.EntryHelper);
        
        private string TranslatedEntryHelper => HasEntryHelper ? appState.Translate(Sbep.Mapping.Input.EntryHelper) : string.Empty;
        
        /// <summary>
        /// A null Steps gives 1; otherwise Steps is converted to int.
        /// </summary>
        private int IntStep => Sbep?.Mapping?.Input?.Steps == null ? 1 : Convert.ToInt32(Sbep.Mapping.Input.Steps);
        
        private double DoubleStep => Sbep?.Mapping?.Input?.Steps == null ? 1 : Convert.ToDouble(Sbep.Mapping.Input.Steps);

        private List<ToolbarItemModel> GetToolbarItems()
        {
            var items = new List<ToolbarItemModel>();
            // The configured command names; null or empty yields an empty toolbar list.
            var allowedCommands = Sbep?.Mapping?.Base?.InputControl?.RichtextEditorToolBars;
            
            if (allowedCommands == null || allowedCommands.Count == 0)
            {
                return items;
            }

            // Walks the enum, not the configured list, so items follow enum order; names match
            // case-sensitively, and unknown names are dropped.
            foreach (ToolbarCommand command in Enum.GetValues(typeof(ToolbarCommand)))
            {
                if (allowedCommands.Any(x => x == command.ToString()))
                {
                    items.Add(new ToolbarItemModel { Command = command });
                }
            }

            return items;
        }

        /// <summary>
        /// Owned per component; replaced on each change and cancelled in Dispose.
        /// </summary>
        private CancellationTokenSource? notifyDebounceCts;

        /// <summary>
        /// Passes the current value on to the edit state after a short debounce.
        /// </summary>
        private async Task NotifyChange()
        {
            // Without a property or edit state, there is nowhere to send the value.
            if (Sbep == null || SbeEditState == null)
                return;

            // Cancel previous debounce task
            notifyDebounceCts?.Cancel();
            // Each call cancels the wait of the call before it. Example: three edits 100 ms apart
            // cancel the first two delays, and only the third sends, 500 ms after it.
            notifyDebounceCts?.Dispose();
            notifyDebounceCts = new CancellationTokenSource();

            var token = notifyDebounceCts.Token;

            try
            {
                await Task.Delay(500, token); // 0.5 second debounce

                // A second check in case cancellation came after the delay had already finished.
                if (!token.IsCancellationRequested)
                {
                    // Reads Value at send time, so the newest value is sent, not the one that
                    // started this wait.
                    SbeEditState.UpdateItem(Sbep.BaseMappingBaseEntityPropertyName, Value);
                }
            }
            catch (TaskCanceledException)
            {
                // Ignore cancellation
            }
        }

        /// <summary>
        /// Validates the current value against the required constraint.
        /// Updates the error state and visual feedback accordingly.
        /// </summary>
        public bool Validate()
        {
            // Only the required rule is checked; range and format are not checked here.
            ValidationError = null;

            // Only null and blank strings count as empty, so 0 and false pass. Example: an unset
            // required int has value null and fails; once the user picks 0 it passes.
            if (Sbep.Required && IsEmpty(Value))
            {
                ValidationError = $"{Sbep.Mapping.Label.LabelText} is required!";
            }

            Invalid = ValidationError != null;
            // Schedules a rerender so the message and the e-error class show or clear.
            InvokeAsync(StateHasChanged);

            // True when valid; the same result is kept in Invalid for rendering and for later
            // revalidation in the Value setter.
            return !Invalid;
        }

        /// <summary>
        /// Checks whether the given value is considered empty.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True if the value is null, an empty string, or whitespace; false otherwise.</returns>
        private static bool IsEmpty(object value) =>
            value is null || (value is string s && string.IsNullOrWhiteSpace(s));


        /// <summary>
        /// Set by OnParametersSet and by edit-mode changes, and read once per render in
        /// OnAfterRender.
        /// </summary>
        private bool shouldSetMinMax;

        private SfNumericTextBox<int>? intSfNumeric;
        private SfNumericTextBox<double>? doubleSfNumeric;
        private SfSlider<int>? intSlider;
        private SfSlider<double>? doubleSlider;

        /// <summary>
        /// Sets Min and Max directly on each captured control that exists, and only for bounds the
        /// mapping defines; sliders take double bounds even for int values.
        /// </summary>
        private void SetMinMax()
        {
            if (Sbep == null)
                return;

            if (intSfNumeric != null)
            {
                if (Sbep.Mapping.Input.MinValue.HasValue)
                {
                    // Convert.ToInt32 rounds a fractional bound to the nearest integer, with
                    // halves going to the even number.
                    intSfNumeric.Min = Convert.ToInt32(Sbep.Mapping.Input.MinValue.Value);
                }
                if (Sbep.Mapping.Input.MaxValue.HasValue)
                {
                    intSfNumeric.Max = Convert.ToInt32(Sbep.Mapping.Input.MaxValue.Value);
                }
            }

            if (doubleSfNumeric != null)
            {
                if (Sbep.Mapping.Input.MinValue.HasValue)
                {
                    doubleSfNumeric.Min = Convert.ToDouble(Sbep.Mapping.Input.MinValue.Value);
                }
                if (Sbep.Mapping.Input.MaxValue.HasValue)
                {
                    doubleSfNumeric.Max = Convert.ToDouble(Sbep.Mapping.Input.MaxValue.Value);
                }
            }

            if (intSlider != null)
            {
                if (Sbep.Mapping.Input.MinValue.HasValue)
                {
                    intSlider.Min = Convert.ToDouble(Sbep.Mapping.Input.MinValue.Value);
                }
                if (Sbep.Mapping.Input.MaxValue.HasValue)
                {
                    intSlider.Max = Convert.ToDouble(Sbep.Mapping.Input.MaxValue.Value);
                }
            }

            if (doubleSlider != null)
            {
                if (Sbep.Mapping.Input.MinValue.HasValue)
                {
                    doubleSlider.Min = Convert.ToDouble(Sbep.Mapping.Input.MinValue.Value);
                }
                if (Sbep.Mapping.Input.MaxValue.HasValue)
                {
                    doubleSlider.Max = Convert.ToDouble(Sbep.Mapping.Input.MaxValue.Value);
                }
            }

            // Rerenders so the controls pick up their new bounds; shouldSetMinMax is already
            // false, which stops a repeat.
            InvokeAsync(StateHasChanged);
        }

        // DatePicker references

        private SfDatePicker<DateTime?>? datePickerObj;
        private SfDateTimePicker<DateTime?>? dateTimePickerObj;

        /// <summary>
        /// Used to translate labels and entry helper text.
        /// </summary>
        [Inject]
        private IAppState appState { get; set; } = null!;

        /// <summary>
        /// Opens the DatePicker popup.
        /// </summary>
        private async Task OpenDatePicker()
        {
            if (datePickerObj != null)
            {
                await datePickerObj.ShowPopupAsync();
            }
        }

        /// <summary>
        /// Opens the DateTimePicker popup.
        /// </summary>
        private async Task OpenDateTimePicker()
        {
            if (dateTimePickerObj != null)
            {
                await dateTimePickerObj.ShowPopupAsync();
            }
        }

        /// <summary>
        /// The untyped current value that every typed property funnels into and that validation and
        /// NotifyChange read.
        /// </summary>
        private object value;
        private string stringValue;
        private int intValue;
        private double doubleValue;
        private DateTime? dateTimeValue;

        /// <summary>
        /// Parse errors from the load methods; OnParametersSet replaces them with a fresh
        /// collection.
        /// </summary>
        private Errors errors = new Errors();

        private Action formValidatedHandler;
        private Action editModeChangeHandler;
        private Action<bool> sbeChangeHandler;

        /// <summary>
        /// Cancels a pending debounce so no update is sent after removal, then unsubscribes the
        /// handlers added in OnInitialized.
        /// </summary>
        public void Dispose()
        {
            notifyDebounceCts?.Cancel();
            notifyDebounceCts?.Dispose();

            if (SbeEditState == null) return;

            if (formValidatedHandler != null) SbeEditState.OnFormValidated -= formValidatedHandler;
            if (editModeChangeHandler != null) SbeEditState.OnEditModeChange -= editModeChangeHandler;
            if (sbeChangeHandler != null) SbeEditState.OnSbeChange -= sbeChangeHandler;

        }

        /// <summary>
        /// Compared exactly against Mapping.DataType in the switch statements, so case must match.
        /// </summary>
        private const string BooleanType = "boolean";
        private const string IntType = "int";
        private const string FloatType = "float";
        private const string StringType = "string";
        private const string PasswordType = "password";
        private const string DateTimeType = "datetime";
        private const string DateType = "date";
    }
}
