/*
 * Renders one search criterion for an entity property: a translated label, an operator drop-down
 * (left out for properties treated as booleans), and an input chosen by the property's mapped data
 * type, plus a second input for between and not-between ranges. OnParametersSet builds the
 * operator list and then SetValues loads the inputs from any SearchFieldModel passed in. The bound
 * inputs write user edits back into the private value fields through their ValueChanged callbacks.
 * GetSearchField later reads those fields into a fresh SearchFieldModel, so a parent can collect
 * the criterion after the user edits it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Syncfusion;
using Syncfusion.Blazor.Inputs;
using Silver.Blazor.Interfaces;
using Silver.Blazor.Base;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Editors = Syncfusion.Blazor.DocumentEditor;
using Silver.Blazor.Services;
using Silver.Services;
using System.Runtime.CompilerServices;

namespace Silver.Blazor.Components
{
    public class SearchFieldInput : ComponentBase
    {
        [Inject] private IAppState appState { get; set; }
        [Parameter] public BaseEntityProperty BaseEntityProperty { get; set; }
        [Parameter] public SearchFieldModel SearchFieldModel { get; set; }
        /// <summary>
        /// Filled in OnParametersSet. The two range operators are offered for every data type
        /// except string, which has no second input.
        /// </summary>
        public string[] Operators;
        /// <summary>
        /// Starts as Contains. SetValues overwrites it from an incoming model for every data type
        /// except boolean-treated ints, and the drop-down writes it back on change.
        /// </summary>
        public string Operator { get; set; } = "Contains";
        public string StringValue { get => stringValue; set { stringValue = value; } }
        public int IntValue { get => intValue; set { intValue = value; } }
        public bool? BoolValue { get => boolValue; set { boolValue = value;  } }
        public double DoubleValue { get => doubleValue; set { doubleValue = value; } }
        public DateTime DateTimeValue { get => dateTimeValue; set { dateTimeValue = value; } }

        private string stringValue = "";
        private int intValue;
        /// <summary>
        /// Upper bound of an int range. It is only shown and read while Operator is between or
        /// NotBetween, in any letter case.
        /// </summary>
        public int IntValueEnd { get => intValueEnd; set { intValueEnd = value; } }
        private int intValueEnd;

        private bool? boolValue;
        private double doubleValue;
        /// <summary>
        /// Upper bound of a float range, shown and read under the same operator rule as
        /// IntValueEnd.
        /// </summary>
        public double DoubleValueEnd { get => doubleValueEnd; set { doubleValueEnd = value; } }
        private double doubleValueEnd;
        private DateTime dateTimeValue;
        /// <summary>
        /// Upper bound of a date range. It stays DateTime.MinValue until a picker or SetValues sets
        /// it.
        /// </summary>
        public DateTime DateTimeValueEnd { get => dateTimeValueEnd; set { dateTimeValueEnd = value; } }
        private DateTime dateTimeValueEnd;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The comparison is done in lower case so that the drop-down's "between" and
            // "NotBetween" entries both match. A null Operator yields false through the
            // null-conditional operators.
            bool isRange = Operator?.ToLower() == "between" || Operator?.ToLower() == "notbetween";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group px-0 col-12 ");

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "col-form-label");
            builder.AddContent(4, appState.Translate(BaseEntityProperty.Mapping.BaseEntityPropertyName));
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex align-items-center");
            builder.AddAttribute(8, "style", "height:2rem;");

            // Boolean-treated properties get only the tri-state checkbox and no operator choice,
            // because GetSearchField forces EQ for them.
            if (!BaseEntityProperty.Mapping.TreatAsBoolean)
            {
                builder.OpenComponent<SfDropDownList<string, string>>(9);
                builder.AddAttribute(10, "Width", "16rem");
                builder.AddAttribute(11, "DataSource", (IEnumerable<string>)Operators);
                builder.AddAttribute(12, "Value", Operator);
                builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Operator = value));
                builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => Operator));
                builder.CloseComponent();
            }

            // Data types other than int, float, string and datetime get no value input, only the
            // label and the operator list.
            switch (BaseEntityProperty.Mapping.DataType)
            {
                case "int":
                    if (BaseEntityProperty.Mapping.TreatAsBoolean)
                    {
                        builder.OpenComponent<SfCheckBox<bool?>>(15);
                        builder.AddAttribute(16, "CssClass", "flex-grow-1");
                        // The checkbox stays indeterminate while no value is chosen, which gives
                        // it a visible third, not-set state.
                        builder.AddAttribute(17, "Indeterminate", !boolValue.HasValue);
                        builder.AddAttribute(18, "Label", GetCheckBoxLabel());
                        builder.AddAttribute(19, "Checked", BoolValue);
                        builder.AddAttribute(20, "CheckedChanged", EventCallback.Factory.Create<bool?>(this, value => BoolValue = value));
                        builder.AddAttribute(21, "CheckedExpression", (Expression<Func<bool?>>)(() => BoolValue));
                        builder.CloseComponent();

                        builder.OpenElement(23, "button");
                        // Clearing to null puts the checkbox back to not set, so GetSearchField
                        // emits no value. The button is hidden with d-none while the value is
                        // already unset.
                        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BoolValue = null));
                        builder.AddAttribute(25, "class", "btn btn-primary btn-sm " + (boolValue.HasValue ? "" : "d-none"));
                        builder.AddMarkupContent(26, "<i class=\"fas fa-times\"></i>");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenComponent<SfNumericTextBox<int>>(27);
                        builder.AddAttribute(28, "Width", "100%");
                        builder.AddAttribute(29, "Value", IntValue);
                        builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<int>(this, value => IntValue = value));
                        builder.AddAttribute(31, "ValueExpression", (Expression<Func<int>>)(() => IntValue));
                        builder.CloseComponent();
                    }
                    if (isRange)
                    {
                        builder.OpenElement(32, "span");
                        builder.AddAttribute(33, "class", "mx-3");
                        builder.AddContent(34, appState.Translate("And"));
                        builder.CloseElement();

                        // The end box binds directly to the backing field instead of IntValueEnd.
                        // Both read and write the same storage.
                        builder.OpenComponent<SfNumericTextBox<int>>(36);
                        builder.AddAttribute(37, "Width", "100%");
                        builder.AddAttribute(38, "Value", intValueEnd);
                        builder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<int>(this, value => intValueEnd = value));
                        builder.AddAttribute(40, "ValueExpression", (Expression<Func<int>>)(() => intValueEnd));
                        builder.CloseComponent();
                    }
                    break;
                case "float":
                    builder.OpenComponent<SfNumericTextBox<double>>(41);
                    builder.AddAttribute(42, "Width", "100%");
                    builder.AddAttribute(43, "Value", DoubleValue);
                    builder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<double>(this, value => DoubleValue = value));
                    builder.AddAttribute(45, "ValueExpression", (Expression<Func<double>>)(() => DoubleValue));
                    builder.CloseComponent();
                    if (isRange)
                    {
                        builder.OpenElement(46, "span");
                        builder.AddAttribute(47, "class", "mx-3");
                        builder.AddContent(48, appState.Translate("And"));
                        builder.CloseElement();

                        builder.OpenComponent<SfNumericTextBox<double>>(50);
                        builder.AddAttribute(51, "Width", "100%");
                        builder.AddAttribute(52, "Value", doubleValueEnd);
                        builder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<double>(this, value => doubleValueEnd = value));
                        builder.AddAttribute(54, "ValueExpression", (Expression<Func<double>>)(() => doubleValueEnd));
                        builder.CloseComponent();
                    }
                    break;
                case "string":
                    // Strings get no range input, matching the shorter operator list built in
                    // OnParametersSet.
                    builder.OpenComponent<SfTextBox>(55);
                    builder.AddAttribute(56, "Width", "100%");
                    builder.AddAttribute(57, "Value", StringValue);
                    builder.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StringValue = value));
                    builder.AddAttribute(59, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                    builder.CloseComponent();
                    break;
                case "datetime":
                    builder.OpenComponent<SfDatePicker<DateTime>>(60);
                    builder.AddAttribute(61, "Width", "100%");
                    builder.AddAttribute(62, "Value", DateTimeValue);
                    builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DateTimeValue = value));
                    builder.AddAttribute(64, "ValueExpression", (Expression<Func<DateTime>>)(() => DateTimeValue));
                    builder.CloseComponent();
                    if (isRange)
                    {
                        builder.OpenElement(65, "span");
                        builder.AddAttribute(66, "class", "mx-3");
                        builder.AddContent(67, appState.Translate("And"));
                        builder.CloseElement();

                        builder.OpenComponent<SfDatePicker<DateTime>>(69);
                        builder.AddAttribute(70, "Width", "100%");
                        builder.AddAttribute(71, "Value", dateTimeValueEnd);
                        builder.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dateTimeValueEnd = value));
                        builder.AddAttribute(73, "ValueExpression", (Expression<Func<DateTime>>)(() => dateTimeValueEnd));
                        builder.CloseComponent();
                    }
                    break;
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Maps the three checkbox states to a label. For example, true for a property named Active
        /// gives the translated "Include {0}" with the untranslated name Active put in place of
        /// {0}.
        /// </summary>
        public string GetCheckBoxLabel()
        {
            if(!boolValue.HasValue)
            {
                return appState.Translate("Not set");
            }
            else if(boolValue.Value)
            {
                return string.Format(appState.Translate("Include {0}"), BaseEntityProperty.Mapping.BaseEntityPropertyName);
            }
            else
            {
                return string.Format(appState.Translate("Exclude {0}"), BaseEntityProperty.Mapping.BaseEntityPropertyName);
            }
        }
        /// <summary>
        /// Runs each time parameters are set. It rebuilds the operator list, and SetValues then
        /// overwrites the current inputs with the incoming model whenever that model is not null.
        /// </summary>
        protected override void OnParametersSet()
        {
            if(BaseEntityProperty.Mapping.DataType == "string")
            {
                Operators = new string[] { "Contains", "STARTSWITH", "ENDSWITH", "EQ", "NE", "In", "NotIn" };
            }
            else
            {
                Operators = new string[] { "Contains", "STARTSWITH", "ENDSWITH", "EQ", "NE", "In", "NotIn", "between", "NotBetween" };
            }
            SetValues();
            
        }

        /// <summary>
        /// Builds a new model from the current inputs and also stores it in the SearchFieldModel
        /// property, replacing what the parent passed. Value stays unset for a boolean-treated int
        /// while unset, and for int and float while the start value is 0, in which case ValueEnd is
        /// dropped too. For example, IntValue 5, intValueEnd 10 and Operator between give Value "5"
        /// and ValueEnd "10".
        /// </summary>
        public SearchFieldModel GetSearchField()
        {
            SearchFieldModel = new SearchFieldModel(BaseEntityProperty) { Operator = Operator };
            switch(BaseEntityProperty.Mapping.DataType)
            {
                case "int":
                    if (BaseEntityProperty.Mapping.TreatAsBoolean)
                    {
                        if (boolValue.HasValue)
                        {
                            // Booleans are sent as "1" or "0" with EQ, whatever operator was
                            // selected.
                            SearchFieldModel.Value = (boolValue == true ? "1" : "0");
                            SearchFieldModel.Operator = "EQ";
                        }
                    }
                    else
                    {
                        if (IntValue != 0)
                        {
                            SearchFieldModel.Value = IntValue.ToString();
                            if (Operator.ToLower() == "between" || Operator.ToLower() == "notbetween")
                            {
                                SearchFieldModel.ValueEnd = intValueEnd.ToString();
                            }
                        }
                    }
                    break;
                case "float":
                    if (DoubleValue != 0d)
                    {
                        // ToString uses the current culture, and SetValues parses with the current
                        // culture too, so the decimal separator round-trips.
                        SearchFieldModel.Value = DoubleValue.ToString();
                        if (Operator.ToLower() == "between" || Operator.ToLower() == "notbetween")
                        {
                            SearchFieldModel.ValueEnd = doubleValueEnd.ToString();
                        }
                    }
                    break;
                case "string":
                    // Strings are copied as they are, even when empty. SearchView leaves out empty
                    // values afterwards.
                    SearchFieldModel.Value = StringValue;
                    break;
                case "datetime":
                    // A datetime always gets a Value, so a picker left untouched yields
                    // DateTime.MinValue as text.
                    SearchFieldModel.Value = DateTimeValue.ToString();
                    if (Operator.ToLower() == "between" || Operator.ToLower() == "notbetween")
                    {
                        SearchFieldModel.ValueEnd = dateTimeValueEnd.ToString();
                    }
                    break;
            }
            return SearchFieldModel;
        }
        /// <summary>
        /// The reverse of GetSearchField: it copies an incoming model into the inputs. A null model
        /// leaves the current values as they are. An int or float that fails to parse keeps the
        /// previous number.
        /// </summary>
        public void SetValues()
        {
            if(SearchFieldModel != null)
            {
                switch (BaseEntityProperty.Mapping.DataType)
                {
                    case "int":
                        if (BaseEntityProperty.Mapping.TreatAsBoolean)
                        {
                            // A missing value restores as not set; anything other than "1" as false.
                            BoolValue = SearchFieldModel.Value == null ? null : SearchFieldModel.Value == "1";
                        }
                        else
                        {
                            if (int.TryParse(SearchFieldModel.Value, out int value))
                            {
                                IntValue = value;
                            }
                            // The operator is taken from the model even when the value did not
                            // parse.
                            Operator = SearchFieldModel.Operator;
                            if (SearchFieldModel.Operator.ToLower() == "between" || SearchFieldModel.Operator.ToLower() == "notbetween")
                            {
                                if (int.TryParse(SearchFieldModel.ValueEnd, out int endValue))
                                {
                                    intValueEnd = endValue;
                                }
                            }
                        }
                        break;
                    case "float":
                        if (double.TryParse(SearchFieldModel.Value, out double doubleValue))
                        {
                            DoubleValue = doubleValue;
                        }
                        Operator = SearchFieldModel.Operator;
                        if (SearchFieldModel.Operator.ToLower() == "between" || SearchFieldModel.Operator.ToLower() == "notbetween")
                        {
                            if (double.TryParse(SearchFieldModel.ValueEnd, out double endValue))
                            {
                                doubleValueEnd = endValue;
                            }
                        }
                        break;
                    case "string":
                        StringValue = SearchFieldModel.Value;
                        Operator = SearchFieldModel.Operator;
                        break;
                    case "datetime":
                        DateTimeValue = DateTime.Parse(SearchFieldModel.Value);
                        Operator = SearchFieldModel.Operator;
                        if (Operator.ToLower() == "between" || Operator.ToLower() == "notbetween")
                        {
                            dateTimeValueEnd = DateTime.Parse(SearchFieldModel.ValueEnd);
                        }
                        break;
                }
            }
        }
    }
}
