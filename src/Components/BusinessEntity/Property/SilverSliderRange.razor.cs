/*
 * Edits a numeric range held in two business entity properties, a start (Sbep) and an end
 * (EndRangeSbep), with a two-handle slider. OnParametersSet fills in missing values and builds the
 * two-element array for an int or a float slider, chosen by the mapping's DataType. Moving the
 * slider goes through IntRange or DoubleRange, which set Value and EndValue and push both into
 * SbeEditState with UpdateItems. After render, the captured slider gets Min from the start mapping
 * and Max from the end mapping. In view mode the start value is shown with an editor link, and
 * Validate flags empty required values.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Enums;
using Syncfusion.Blazor.Inputs;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class SilverSliderRange : SilverSolutionComponentBase
    {
        public string Style { get; set; } = "form-control";

        /// <summary>
        /// Captured during render so that SetMinMax can write Min and Max on the instance directly;
        /// only the slider matching DataType is ever assigned.
        /// </summary>
        SfSlider<int[]>? intSlider;

        SfSlider<double[]>? doubleSlider;

        /// <summary>
        /// Recreated empty in every OnParametersSet, so the error list below only shows entries
        /// added after the latest parameter update.
        /// </summary>
        Errors? errors;


        /// <summary>
        /// Backing arrays for the slider values: index 0 is the start and index 1 the end.
        /// OnParametersSet writes these fields directly, so loading parameters does not run the
        /// setters and push values back into the edit state.
        /// </summary>
        int[]? intRange;
        double[]? doubleRange;

        [Inject]
        IAppState? appState { get; set; } = null;
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; }
        [CascadingParameter(Name = "SbeEditState")]
        public Silver.Blazor.ExtendedServices.SbeEditState SbeEditState { get; set; }
        [Parameter]
        public string? CssStyle { get; set; }
        [Parameter]
        public Silver.Models.Template.BepCard? BepCard { get; set; }

        protected override void OnInitialized()
        {
            // InvokeAsync runs StateHasChanged on the component's dispatcher, so these handlers
            // work whichever thread raises the edit-state events.
            SbeEditState.OnFormValidated += () =>
            {
                InvokeAsync(StateHasChanged);
            };
            SbeEditState.OnSbeChange += (x =>
            {
                // Re-renders only when the property's value is no longer the object cached in
                // Value; != on two object values compares references, not numbers.
                if (Sbep.Value != Value)
                {
                    InvokeAsync(StateHasChanged);
                }

            });
            SbeEditState.OnEditModeChange += () =>
            {
                InvokeAsync(StateHasChanged);
            };
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // A hidden property renders nothing at all, including its validation messages.
            if (SbeEditState.IsVisible(Sbep))
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "sbep-container " + Sbep.Mapping.Label.ControlStyleAttribute);
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "label");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "label-inner");
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "d-flex");
                __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.SbepLabelViewer>(8);
                __builder.AddComponentParameter(9, "Sbep", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.BusinessEntities.BusinessEntityProperty>(this.Sbep));
                __builder.CloseComponent();
                __builder.CloseElement();
                // The required asterisk appears only in edit mode.
                if (this.SbeEditState.IsEditMode(Sbep) && this.Sbep.Required)
                {
                    __builder.AddMarkupContent(10, "<span class=\"required\">*</span>");
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\n        ");
                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", "value");
                if (SbeEditState.IsEditMode(Sbep))
                {
                    __builder.OpenElement(14, "div");
                    __builder.AddAttribute(15, "class", "input-wrapper");
                    // DataType "int" gives SfSlider<int[]> bound to IntRange, and "float" gives
                    // SfSlider<double[]> bound to DoubleRange; any other DataType leaves the input
                    // wrapper empty.
                    if (Sbep.Mapping.DataType == "int")
                    {
                        __builder.OpenComponent<Syncfusion.Blazor.Inputs.SfSlider<System.Int32[]>>(16);
                        // BepAttributes carries the "disabled" and "required" entries built in
                        // OnParametersSet.
                        __builder.AddMultipleAttributes(17, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>>(BepAttributes));
                        __builder.AddComponentParameter(18, "IsImmediateValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        // "e-error" is applied while the most recent Validate call failed.
                        __builder.AddComponentParameter(19, "CssClass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.Invalid ? "e-error" : ""));
                        __builder.AddComponentParameter(20, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32[]>(IntRange));
                        // SliderType.Range gives two handles, matching the two-element arrays.
                        __builder.AddComponentParameter(21, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.SliderType>(global::Syncfusion.Blazor.Inputs.SliderType.Range));
                        __builder.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                        {
                            __builder2.OpenComponent<Syncfusion.Blazor.Inputs.SliderTooltip>(23);
                            __builder2.AddComponentParameter(24, "IsVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                            __builder2.AddComponentParameter(25, "Format", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.Sbep.Mapping.Base.ValueFormat));
                            __builder2.AddComponentParameter(26, "ShowOn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.TooltipShowOn>(global::Syncfusion.Blazor.Inputs.TooltipShowOn.Focus));
                            __builder2.AddComponentParameter(27, "Placement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.TooltipPlacement>(global::Syncfusion.Blazor.Inputs.TooltipPlacement.Before));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(28, "\n                            ");
                            __builder2.OpenComponent<Syncfusion.Blazor.Inputs.SliderTicks>(29);
                            __builder2.AddComponentParameter(30, "Placement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.Placement>(global::Syncfusion.Blazor.Inputs.Placement.After));
                            __builder2.AddComponentParameter(31, "Format", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.Sbep.Mapping.Base.ValueFormat));
                            // Tick spacing uses the same Steps value that OnParametersSet adds to
                            // the start to default a missing end.
                            __builder2.AddComponentParameter(32, "LargeStep", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Double>(this.Sbep.Mapping.Input.Steps));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(33, "\n                            ");
                            __builder2.OpenComponent<Syncfusion.Blazor.Inputs.SliderEvents<System.Int32[]>>(34);
                            // The callback assigns IntRange, whose setter updates Value, EndValue
                            // and the edit state in one pass.
                            __builder2.AddComponentParameter(35, "ValueChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Syncfusion.Blazor.Inputs.SliderChangeEventArgs<System.Int32[]>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.SliderChangeEventArgs<System.Int32[]>>(this, OnIntValueChange)));
                            __builder2.CloseComponent();
                        }));
                        // OnAfterRender compares this captured instance with minMaxSlider to
                        // detect a slider that has not yet received Min and Max.
                        __builder.AddComponentReferenceCapture(36, (__value) =>
                        {
                            this.intSlider = (Syncfusion.Blazor.Inputs.SfSlider<System.Int32[]>)__value;
                        });
                        __builder.CloseComponent();
                    }
                    else if (Sbep.Mapping.DataType == "float")
                    {
                        __builder.OpenComponent<Syncfusion.Blazor.Inputs.SfSlider<System.Double[]>>(37);
                        __builder.AddMultipleAttributes(38, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>>(BepAttributes));
                        __builder.AddComponentParameter(39, "IsImmediateValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder.AddComponentParameter(40, "CssClass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.Invalid ? "e-error" : ""));
                        __builder.AddComponentParameter(41, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Double[]>(DoubleRange));
                        __builder.AddComponentParameter(42, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.SliderType>(global::Syncfusion.Blazor.Inputs.SliderType.Range));
                        __builder.AddAttribute(43, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                        {
                            __builder2.OpenComponent<Syncfusion.Blazor.Inputs.SliderTooltip>(44);
                            __builder2.AddComponentParameter(45, "IsVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                            __builder2.AddComponentParameter(46, "Format", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.Sbep.Mapping.Base.ValueFormat));
                            __builder2.AddComponentParameter(47, "ShowOn", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.TooltipShowOn>(global::Syncfusion.Blazor.Inputs.TooltipShowOn.Focus));
                            __builder2.AddComponentParameter(48, "Placement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.TooltipPlacement>(global::Syncfusion.Blazor.Inputs.TooltipPlacement.Before));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(49, "\n                            ");
                            __builder2.OpenComponent<Syncfusion.Blazor.Inputs.SliderTicks>(50);
                            __builder2.AddComponentParameter(51, "Placement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Inputs.Placement>(global::Syncfusion.Blazor.Inputs.Placement.After));
                            __builder2.AddComponentParameter(52, "Format", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.Sbep.Mapping.Base.ValueFormat));
                            __builder2.AddComponentParameter(53, "LargeStep", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Double>(this.Sbep.Mapping.Input.Steps));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(54, "\n                            ");
                            __builder2.OpenComponent<Syncfusion.Blazor.Inputs.SliderEvents<System.Double[]>>(55);
                            __builder2.AddComponentParameter(56, "ValueChange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Syncfusion.Blazor.Inputs.SliderChangeEventArgs<System.Double[]>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.SliderChangeEventArgs<System.Double[]>>(this, OnDoubleValueChange)));
                            __builder2.CloseComponent();
                        }));
                        __builder.AddComponentReferenceCapture(57, (__value) =>
                        {
                            this.doubleSlider = (Syncfusion.Blazor.Inputs.SfSlider<System.Double[]>)__value;
                        });
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(58, "div");
                    __builder.AddAttribute(59, "class", "value-viewer-wrapper");
                    __builder.OpenElement(60, "div");
                    __builder.AddAttribute(61, "class", "d-flex");
                    __builder.OpenElement(62, "div");
                    __builder.AddAttribute(63, "class", "d-flex align-items-center me-2");
                    __builder.OpenComponent<Silver.Blazor.Components.General.EditButton>(64);
                    __builder.AddComponentParameter(65, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Edit property " + Sbep.Mapping.Label.LabelText + " Input"));
                    // Link built from the solution ID, the main business entity name and the
                    // property name, e.g.
                    // /Editor/{id}/BusinessEntities/Order/Properties/Start/Input.
                    __builder.AddComponentParameter(66, "Link", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>($"/Editor/{Solution.Configuration.ID}/BusinessEntities/{SilverBc.MainBusinessEntity.Configuration.Name}/Properties/{Sbep.Mapping.PropertyName}/Input"));
                    __builder.AddComponentParameter(67, "BtnCss", "btn-sm");
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(68, "\n                        ");
                    __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.SbepValueViewer>(69);
                    __builder.AddComponentParameter(70, "Sbep", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.BusinessEntities.BusinessEntityProperty>(this.Sbep));
                    // View mode shows only the start property's value; the end property is not
                    // displayed here.
                    __builder.AddComponentParameter(71, "BusinessEntity", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.BusinessEntities.IBusinessEntity>(this.SbeEditState.Sbe.Data));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(72, "\n        ");
                __builder.OpenElement(73, "div");
                __builder.AddAttribute(74, "class", "error");
                // Message set by Validate; when both properties fail, it is the end property's
                // message.
                if (this.Invalid)
                {
                    __builder.OpenElement(75, "div");
                    __builder.AddAttribute(76, "class", "validation-error");
                    __builder.AddContent(77, this.ValidationError);
                    __builder.CloseElement();
                }
                if (errors != null && errors.Count > 0)
                {
                    __builder.OpenElement(78, "ul");
                    __builder.AddAttribute(79, "class", "list-group");
                    foreach (var k in errors)
                    {
                        __builder.OpenElement(80, "li");
                        __builder.AddAttribute(81, "class", "list-group-item list-group-item-danger");
                        __builder.AddContent(82, k.Message);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        /// <summary>
        /// Example: the slider reports [10, 40], so Value becomes 10 and is written to Sbep.Value,
        /// EndValue becomes 40, and NotifyChange sends both to the edit state. An empty array
        /// yields 0 for both, because FirstOrDefault on int returns 0.
        /// </summary>
        public int[]? IntRange
        {
            get
            {
                return intRange;
            }
            set
            {
                intRange = value;
                Value = intRange.FirstOrDefault();
                EndValue = intRange.LastOrDefault();
                NotifyChange();
            }
        }
        /// <summary>
        /// Same flow as IntRange for floats: [1.5, 3.0] gives Value 1.5 and EndValue 3.0, then one
        /// UpdateItems call.
        /// </summary>
        public double[]? DoubleRange {
            get
            {
                return doubleRange;
            }
            set
            {
                doubleRange = value;
                Value = doubleRange.FirstOrDefault();
                EndValue = doubleRange.LastOrDefault();
                NotifyChange();
            }
        }

        /// <summary>
        /// Start and end are sent together in one UpdateItems call, keyed by each property's
        /// BaseMappingBaseEntityPropertyName; if both names are equal, Dictionary.Add throws on the
        /// second key.
        /// </summary>
        private void NotifyChange()
        {
            var dict = new Dictionary<string, object>();

            dict.Add(this.Sbep.BaseMappingBaseEntityPropertyName, this.Value);
            dict.Add(this.EndRangeSbep.BaseMappingBaseEntityPropertyName, this.EndValue);

            SbeEditState.UpdateItems(dict);
        }

        object? value;

        /// <summary>
        /// The setter skips null and the same reference; otherwise it stores the value and mirrors
        /// it into Sbep.Value. The end value has no such mirror and reaches the edit state only
        /// through NotifyChange.
        /// </summary>
        public object? Value
        {
            get
            {
                return value;
            }
            set
            {
                if (this.value != value && value != null)
                {
                    this.value = value;
                    Sbep.Value = value;
                }
            }
        }

        object? endValue;
        /// <summary>
        /// The setter ignores null and the same reference, and stores the value only in this
        /// component.
        /// </summary>
        public object? EndValue
        {
            get
            {
                return endValue;
            }
            set
            {
                if (endValue != value && value != null)
                {
                    endValue = value;
                }
            }
        }

        [Parameter]
        public BusinessEntityProperty Sbep { get; set; } = null;

        [Parameter]
        public BusinessEntityProperty EndRangeSbep { get; set; } = null;



        [Parameter]
        public bool CompactView { get; set; } = false;
        bool Invalid { get; set; }

        string? ValidationError { get; set; }
        public Dictionary<string, object>? BepAttributes { get; set; }
        /// <summary>
        /// Attributes and the range array are rebuilt on every parameter update, so stale
        /// "disabled" or "required" entries do not carry over.
        /// </summary>
        protected override void OnParametersSet()
        {
            errors = new Core.Errors();

            BepAttributes = new();
            if (Sbep != null)
            {
                // A missing start defaults to 0 as a double, and a missing end defaults to start
                // plus Steps; for example, null start and Steps 5 give 0.0 and 5.0, a range one
                // step wide.
                if (Sbep.Value == null)
                {
                    Sbep.Value = 0d;
                }

                if (EndRangeSbep.Value == null)
                {
                    // The start value is converted to double whichever numeric type it is stored as.
                    EndRangeSbep.Value = Convert.ToDouble(Sbep.Value) + Sbep.Mapping.Input.Steps;
                }

                // The slider is disabled when the mapping forbids editing on update or the
                // property is read-only.
                if (Sbep.Mapping.Input.EditableOnUpdate == false || Sbep.ReadOnly == true)
                {
                    BepAttributes.Add("disabled", true);
                }
                if (Sbep.Mapping.DataType == "int")
                {

                    List<int> intRange = new List<int>();
                    // Convert.ToInt32 rounds a double to the nearest integer, with halves going to
                    // the even number, so a stored 2.5 becomes 2 and 3.5 becomes 4.
                    var start = Convert.ToInt32(Sbep.Value);
                    var end = Convert.ToInt32(EndRangeSbep.Value);
                    intRange.Add(start);
                    intRange.Add(end);
                    // The assignment goes to the field, not IntRange, so no UpdateItems call
                    // happens while parameters load.
                    this.intRange = intRange.ToArray();
                }
                else if (Sbep.Mapping.DataType == "float")
                {
                    List<double> doubleRange = new List<double>();
                    double start = Convert.ToDouble(Sbep.Value);
                    double end = Convert.ToDouble(EndRangeSbep.Value);
                    doubleRange.Add(start);
                    doubleRange.Add(end);
                    this.doubleRange = doubleRange.ToArray();

                }
                if (Sbep.Required)
                {
                    BepAttributes.Add("required", "required");
                }
            }


        }

        /// <summary>
        /// Min and Max are applied on first render and again whenever a new slider instance
        /// appears, such as after switching from view to edit mode.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            // The int slider is checked first. The reference fields keep their old instances after
            // a switch to view mode, so a return to edit mode captures a new instance that differs
            // from minMaxSlider.
            object? slider = (object?)intSlider ?? doubleSlider;
            // SetMinMax ends by re-rendering, which calls this method again. On that pass the
            // slider equals minMaxSlider, so the bounds are not set again and the cycle stops.
            if (firstRender || slider != minMaxSlider)
            {
                minMaxSlider = slider;
                SetMinMax();
            }
        }

        /// <summary>
        /// The slider instance that last received Min and Max, compared by reference.
        /// </summary>
        object? minMaxSlider;

        /// <summary>
        /// A null bound leaves the slider's own Min or Max in place. For the int slider the bounds
        /// pass through Convert.ToInt32, so a MinValue of 1.6 becomes 2.
        /// </summary>
        void SetMinMax()
        {
            if (intSlider != null)
            {
                if (Sbep.Mapping.Input.MinValue != null)
                {
                    intSlider.Min = Convert.ToInt32(Sbep.Mapping.Input.MinValue.Value);
                }
                if (EndRangeSbep.Mapping.Input.MaxValue != null)
                {
                    intSlider.Max = Convert.ToInt32(EndRangeSbep.Mapping.Input.MaxValue.Value);
                }
            }
            if (doubleSlider != null)
            {
                if (Sbep.Mapping.Input.MinValue != null)
                {
                    doubleSlider.Min = Sbep.Mapping.Input.MinValue.Value;
                }
                if (EndRangeSbep.Mapping.Input.MaxValue != null)
                {
                    doubleSlider.Max = EndRangeSbep.Mapping.Input.MaxValue.Value;
                }
            }
            // Re-render so the slider shows the bounds that were just set.
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Both the start and the end are checked, and the end's message replaces the start's when
        /// both fail. A stored 0 passes, because "0" is not empty. The result drives Invalid, which
        /// controls "e-error" and the message.
        /// </summary>
        public bool Validate()
        {
            bool valid = true;
            if (Sbep.Required)
            {
                if (Sbep.Value == null || Sbep.Value.ToString().Length == 0)
                {
                    valid = false;
                    ValidationError = Sbep.Mapping.Label.LabelText + " is Required!";
                }
            }
            if (EndRangeSbep.Required)
            {
                if (EndRangeSbep.Value == null || EndRangeSbep.Value.ToString().Length == 0)
                {
                    valid = false;
                    ValidationError = EndRangeSbep.Mapping.Label.LabelText + " is Required!";
                }
            }
            this.Invalid = !valid;
            InvokeAsync(StateHasChanged);
            return valid;
        }

        /// <summary>
        /// The slider callback; the assignment runs DoubleRange's setter.
        /// </summary>
        async Task OnDoubleValueChange(SliderChangeEventArgs<double[]> args)
        {
            DoubleRange = args.Value;
        }
        async Task OnIntValueChange(SliderChangeEventArgs<int[]> args)
        {
            IntRange = args.Value;
        }
    }
}
