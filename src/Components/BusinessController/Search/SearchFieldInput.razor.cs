/*
 * Renders one search-criterion editor for a mapped entity property and converts between its inputs
 * and a SearchFieldModel. OnParametersSet picks the operator list by data type and calls
 * SetValues, which copies the incoming model's operator and values into private typed fields.
 * BuildRenderTree then draws an operator dropdown plus an editor chosen by the operator and the
 * mapping's DataType, bound two-way to those fields. A caller reads the result back with
 * GetSearchField, which builds a model from the same fields. The "in" operator uses a chip list
 * fed by AddInValue instead of the typed fields, and int properties marked TreatAsBoolean use a
 * three-state checkbox.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Addons;
using Silver.Services.BusinessController;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;

namespace Silver.Blazor.Components.BusinessController.Search
{
    /// <summary>
    /// The private typed fields hold the editor state between renders; each data type reads and
    /// writes only its own fields, so the fields for other types stay at their defaults.
    /// </summary>
    public class SearchFieldInput : SilverSolutionComponentBase
    {
        /// <summary>
        /// Operator choices for the dropdown, assigned in OnParametersSet before the component
        /// first renders and reassigned on every later parameter set.
        /// </summary>
        public string[] Operators;
        private int intValue;
        /// <summary>
        /// End values for between and notbetween ranges; they have no public property and change
        /// only through the second editor or SetValues.
        /// </summary>
        private int intValueEnd;
        private bool? boolValue;
        private double doubleValue;
        private double doubleValueEnd;
        private DateTime dateTimeValue;
        private DateTime dateTimeValueEnd;

        /// <summary>
        /// Supplies Translate for every visible text: the field label, the "And" separator and the
        /// checkbox labels.
        /// </summary>
        [Inject] private IAppState appState { get; set; } = null!;

        [Parameter] public BaseEntityProperty BaseEntityProperty { get; set; }


        [Parameter] public SearchFieldModel SearchFieldModel { get; set; }

        /// <summary>
        /// Chips shown for the "in" operator; GetSearchField sends their Text values as a list, and
        /// SetValues rebuilds the list from an enumerable model Value.
        /// </summary>
        public List<ChipItem> InValues { get; set; } = new List<ChipItem>();
        private string inValueTextBox { get; set; }
        /// <summary>
        /// Defaults to "Contains", the first entry in both operator lists, and is replaced by
        /// SearchFieldModel.Operator when a model is supplied.
        /// </summary>
        public string Operator { get; set; } = "Contains";
        private string stringValue = "";
        public string? StringValue { get { return stringValue; } set { stringValue = value; } }
        public int IntValue { get { return intValue; } set { intValue = value; } }
        public bool? BoolValue { get { return boolValue; } set { boolValue = value; } }
        public double DoubleValue { get { return doubleValue; } set { doubleValue = value; } }
        public DateTime DateTimeValue { get { return dateTimeValue; } set { dateTimeValue = value; } }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match each element and component
        /// across renders; gaps between them are harmless. Every ValueChanged callback is created
        /// with this component as receiver, so each change re-renders it, and picking a different
        /// operator swaps the editors below on the next render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "label");
            builder.AddAttribute(2, "class", "col-form-label");
            builder.AddContent(3, appState.Translate(BaseEntityProperty.Mapping.BaseEntityPropertyName));
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex align-items-center");
            builder.AddAttribute(7, "style", "height:2rem;");
            // TreatAsBoolean properties get no operator dropdown; GetSearchField sets their
            // operator when a checkbox value is read back.
            if (!BaseEntityProperty.Mapping.TreatAsBoolean)
            {
                builder.OpenComponent<SfDropDownList<string, string>>(8);
                builder.AddComponentParameter(9, "Width", "16rem");
                builder.AddComponentParameter(10, "DataSource", (IEnumerable<string>)Operators);
                builder.AddComponentParameter(11, "Value", Operator);
                builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Operator = value));
                // ValueExpression accompanies Value and ValueChanged as the bound-property
                // expression that two-way binding components expect.
                builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<string>>)(() => Operator));
                builder.CloseComponent();
            }
            // The comparison lowercases Operator, so the dropdown's "In" matches; every other
            // operator falls through to the type-specific editors.
            if (Operator?.ToLower() == "in")
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "d-flex align-items-center w-100");
                builder.OpenComponent<SfTextBox>(16);
                builder.AddComponentParameter(17, "Value", inValueTextBox);
                builder.AddComponentParameter(18, "Width", "30%");
                // Each committed text entry goes to AddInValue, which turns it into a chip.
                builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, AddInValue));
                builder.CloseComponent();
                builder.OpenComponent<SfChip>(21);
                builder.AddComponentParameter(22, "EnableDelete", true);
                builder.AddComponentParameter(23, "CssClass", "");
                // Passes the InValues list that AddInValue appends to.
                builder.AddComponentParameter(24, "Chips", InValues);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // DataType values other than int, float, string and datetime render no value
                // editor, only the label and the dropdown.
                switch (BaseEntityProperty.Mapping.DataType)
                {
                    case "int":
                        if (BaseEntityProperty.Mapping.TreatAsBoolean)
                        {
                            builder.OpenComponent<SfCheckBox<bool?>>(25);
                            builder.AddComponentParameter(26, "CssClass", "flex-grow-1");
                            // A null BoolValue shows the box as indeterminate, giving three
                            // states: not set, include and exclude.
                            builder.AddComponentParameter(27, "Indeterminate", boolValue == null);
                            builder.AddComponentParameter(28, "Label", GetCheckBoxLabel());
                            builder.AddComponentParameter(29, "Checked", BoolValue);
                            builder.AddComponentParameter(30, "CheckedChanged", EventCallback.Factory.Create<bool?>(this, value => BoolValue = value));
                            builder.AddComponentParameter(31, "CheckedExpression", (Expression<Func<bool?>>)(() => BoolValue));
                            builder.CloseComponent();
                            builder.OpenElement(33, "button");
                            // Clearing resets the value to null (not set); the button is hidden
                            // with d-none while the value is already null.
                            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BoolValue = null));
                            builder.AddAttribute(35, "class", "btn btn-primary btn-sm " + (boolValue != null ? "" : "d-none"));
                            builder.AddMarkupContent(36, "<i class=\"fas fa-times\"></i>");
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenComponent<SfNumericTextBox<int>>(37);
                            builder.AddComponentParameter(38, "Width", "100%");
                            builder.AddComponentParameter(39, "Value", IntValue);
                            builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<int>(this, value => IntValue = value));
                            builder.AddComponentParameter(41, "ValueExpression", (Expression<Func<int>>)(() => IntValue));
                            builder.CloseComponent();
                        }
                        // A second editor for the range end appears only for between or
                        // notbetween, matched case-insensitively, so "NotBetween" from the list
                        // qualifies.
                        if (Operator?.ToLower() == "between" || Operator?.ToLower() == "notbetween")
                        {
                            builder.OpenElement(42, "span");
                            builder.AddAttribute(43, "class", "mx-3");
                            builder.AddContent(44, appState.Translate("And"));
                            builder.CloseElement();
                            builder.OpenComponent<SfNumericTextBox<int>>(46);
                            builder.AddComponentParameter(47, "Width", "100%");
                            builder.AddComponentParameter(48, "Value", intValueEnd);
                            builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<int>(this, value => intValueEnd = value));
                            builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<int>>)(() => intValueEnd));
                            builder.CloseComponent();
                        }
                        break;
                    case "float":
                        builder.OpenComponent<SfNumericTextBox<double>>(51);
                        builder.AddComponentParameter(52, "Width", "100%");
                        builder.AddComponentParameter(53, "Value", DoubleValue);
                        builder.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<double>(this, value => DoubleValue = value));
                        builder.AddComponentParameter(55, "ValueExpression", (Expression<Func<double>>)(() => DoubleValue));
                        builder.CloseComponent();
                        if (Operator.ToLower() == "between" || Operator.ToLower() == "notbetween")
                        {
                            builder.OpenElement(56, "span");
                            builder.AddAttribute(57, "class", "mx-3");
                            builder.AddContent(58, appState.Translate("And"));
                            builder.CloseElement();
                            builder.OpenComponent<SfNumericTextBox<double>>(60);
                            builder.AddComponentParameter(61, "Width", "100%");
                            builder.AddComponentParameter(62, "Value", doubleValueEnd);
                            builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<double>(this, value => doubleValueEnd = value));
                            builder.AddComponentParameter(64, "ValueExpression", (Expression<Func<double>>)(() => doubleValueEnd));
                            builder.CloseComponent();
                        }
                        break;
                    // Strings get a single editor; the string operator list has no range
                    // operators.
                    case "string":
                        builder.OpenComponent<SfTextBox>(65);
                        builder.AddComponentParameter(66, "Width", "100%");
                        builder.AddComponentParameter(67, "Value", StringValue);
                        builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StringValue = value));
                        builder.AddComponentParameter(69, "ValueExpression", (Expression<Func<string>>)(() => StringValue));
                        builder.CloseComponent();
                        break;
                    case "datetime":
                        // The date pickers bind non-nullable DateTime, so a date that was never
                        // set or loaded stays at DateTime.MinValue.
                        builder.OpenComponent<SfDatePicker<DateTime>>(70);
                        builder.AddComponentParameter(71, "Width", "100%");
                        builder.AddComponentParameter(72, "Value", DateTimeValue);
                        builder.AddComponentParameter(73, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => DateTimeValue = value));
                        builder.AddComponentParameter(74, "ValueExpression", (Expression<Func<DateTime>>)(() => DateTimeValue));
                        builder.CloseComponent();
                        if (Operator.ToLower() == "between" || Operator.ToLower() == "notbetween")
                        {
                            builder.OpenElement(75, "span");
                            builder.AddAttribute(76, "class", "mx-3");
                            builder.AddContent(77, appState.Translate("And"));
                            builder.CloseElement();
                            builder.OpenComponent<SfDatePicker<DateTime>>(79);
                            builder.AddComponentParameter(80, "Width", "100%");
                            builder.AddComponentParameter(81, "Value", dateTimeValueEnd);
                            builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dateTimeValueEnd = value));
                            builder.AddComponentParameter(83, "ValueExpression", (Expression<Func<DateTime>>)(() => dateTimeValueEnd));
                            builder.CloseComponent();
                        }
                        break;
                    default:
                        break;
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Picks the label from the three-state value: null gives "Not set", true the "Include {0}"
        /// text and false the "Exclude {0}" text. The property name is inserted untranslated into
        /// the translated format, e.g. a property named Active gives "Include Active".
        /// </summary>
        public string GetCheckBoxLabel()
        {
            if (boolValue == null)
                return appState.Translate("Not set");
            else if (boolValue.Value == true)
                return string.Format(appState.Translate("Include {0}"), BaseEntityProperty.Mapping.BaseEntityPropertyName);
            else
                return string.Format(appState.Translate("Exclude {0}"), BaseEntityProperty.Mapping.BaseEntityPropertyName);
        }
        /// <summary>
        /// Runs whenever the parent supplies parameters, so the operator list and the typed fields
        /// are reloaded from SearchFieldModel each time, replacing edits that have not been read
        /// back.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (BaseEntityProperty.Mapping.DataType == "string")
            {
                // Strings omit between and NotBetween, so they never show a second editor.
                Operators = new[] { "Contains", "STARTSWITH", "ENDSWITH", "EQ", "NE", "In", "NotIn" };
            }
            else
            {
                Operators = new[] { "Contains", "STARTSWITH", "ENDSWITH", "EQ", "NE", "In", "NotIn", "between", "NotBetween" };

            }
            SetValues();
        }
        /// <summary>
        /// Builds the criterion from the current editor state. It replaces the SearchFieldModel
        /// property with the model returned by BaseEntityProperty.GetSearchFieldModel(), then sets
        /// Operator and, where a value applies, Value and ValueEnd as strings; branches that skip
        /// Value leave whatever that model already held.
        /// </summary>
        public SearchFieldModel GetSearchField()
        {
            SearchFieldModel = BaseEntityProperty.GetSearchFieldModel();
            SearchFieldModel.Operator = Operator;
            if (Operator.ToLower() == "in")
            {
                // The "in" case sends the chip texts as a List<string>, which SetValues later
                // reads back through IEnumerable.
                SearchFieldModel.Value = InValues.Select(x => x.Text).ToList();
            }
            else
            {
                switch (BaseEntityProperty.Mapping.DataType)
                {
                    case "int":
                        if (BaseEntityProperty.Mapping.TreatAsBoolean)
                        {
                            if (boolValue != null)
                            {
                                // The checkbox maps to "1" for true and "0" for false with
                                // operator EQ; a null checkbox sets no Value and keeps the current
                                // Operator.
                                SearchFieldModel.Value = boolValue == false ? "0" : "1";
                                SearchFieldModel.Operator = "EQ";
                            }
                        }
                        else
                        {
                            // A value of zero is treated as no filter: an end of zero leaves the
                            // range open-ended, and a start of zero skips ValueEnd too, so "between
                            // 0 and 10" produces neither Value nor ValueEnd.
                            if (intValue != 0)
                            {
                                SearchFieldModel.Value = intValue.ToString();
                                if ((Operator.ToLower() == "between" || Operator.ToLower() == "notbetween") && intValueEnd != 0)
                                {
                                    SearchFieldModel.ValueEnd = intValueEnd.ToString();
                                };
                            }
                        }
                        break;
                    case "float":
                        // Floats follow the same zero-means-unset rule as ints, e.g. 0.0 to 5.5
                        // yields neither Value nor ValueEnd.
                        if (doubleValue != 0)
                        {
                            // ToString uses the current culture, and SetValues parses with
                            // double.TryParse under the current culture, so the value round-trips
                            // when both run under one culture.
                            SearchFieldModel.Value = doubleValue.ToString();
                            if ((Operator.ToLower() == "between" || Operator.ToLower() == "notbetween") && doubleValueEnd != 0)
                            {
                                SearchFieldModel.ValueEnd = doubleValueEnd.ToString();
                            };
                        }
                        break;
                    case "string":
                        // The string is sent as entered, including an empty string for an
                        // untouched box.
                        SearchFieldModel.Value = StringValue;
                        break;
                    case "datetime":
                        // Dates are always written, even at the default DateTime.MinValue,
                        // formatted with the current culture; SetValues reads them back with
                        // DateTime.Parse.
                        SearchFieldModel.Value = dateTimeValue.ToString();
                        if ((Operator.ToLower() == "between" || Operator.ToLower() == "notbetween"))
                        {
                            SearchFieldModel.ValueEnd = dateTimeValueEnd.ToString();
                        };
                        break;
                    default:
                        break;
                }
            }

            return SearchFieldModel;
        }
        /// <summary>
        /// Copies SearchFieldModel into the editor state; with no model the defaults stay. Operator
        /// is taken from the model first because it decides both the "in" branch and whether
        /// ValueEnd is read.
        /// </summary>
        public void SetValues()
        {
            if (SearchFieldModel != null)
            {
                Operator = SearchFieldModel.Operator;
                if (Operator.ToLower() == "in" && SearchFieldModel.Value is IEnumerable e)
                {
                    // The chip list is rebuilt rather than appended to, so earlier chips are
                    // dropped; each element becomes a chip through ToString.
                    InValues = new List<ChipItem>();
                    foreach (var value in e)
                    {
                        InValues.Add(new ChipItem
                        {
                            Text = value.ToString()
                        });
                    }
                }
                else
                {
                    switch (BaseEntityProperty.Mapping.DataType)
                    {
                        case "int":
                            if (BaseEntityProperty.Mapping.TreatAsBoolean)
                            {
                                // A missing value reads as null ("Not set"); any other value than
                                // "1" reads as false.
                                boolValue = SearchFieldModel.Value == null ? null : SearchFieldModel.Value.ToString() == "1";
                            }
                            else
                            {
                                // A Value that fails to parse leaves the previous intValue in
                                // place rather than resetting it; e.g. "12" sets 12, while "abc"
                                // keeps the old number.
                                if (int.TryParse(SearchFieldModel.Value?.ToString(), out int i))
                                    intValue = i;
                                Operator = SearchFieldModel.Operator;
                                if ((SearchFieldModel.Operator.ToLower() == "between" || SearchFieldModel.Operator.ToLower() == "notbetween"))
                                {
                                    // ValueEnd is parsed directly as a string, matching how
                                    // GetSearchField writes it.
                                    if (int.TryParse(SearchFieldModel.ValueEnd, out int ii))
                                        intValueEnd = ii;
                                };
                            }
                            break;
                        case "float":
                            if (double.TryParse(SearchFieldModel.Value?.ToString(), out double r))
                                doubleValue = r;
                            Operator = SearchFieldModel.Operator;
                            if ((SearchFieldModel.Operator.ToLower() == "between" || SearchFieldModel.Operator.ToLower() == "notbetween"))
                            {
                                if (double.TryParse(SearchFieldModel.ValueEnd, out double rr))
                                    doubleValueEnd = rr;
                            };
                            break;
                        case "string":
                            StringValue = SearchFieldModel.Value.ToString();
                            break;
                        case "datetime":
                            // DateTime.Parse throws on a value it cannot read, unlike the TryParse
                            // calls used for numbers.
                            dateTimeValue = DateTime.Parse(SearchFieldModel.Value.ToString());
                            if ((Operator.ToLower() == "between" || Operator.ToLower() == "notbetween"))
                            {
                                dateTimeValueEnd = DateTime.Parse(SearchFieldModel.ValueEnd);
                            };
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Trims the entry and adds it as a chip unless a chip with the same trimmed text already
        /// exists; e.g. " red " adds "red", and a later "red" is ignored. The text box value is
        /// cleared only when a chip is added.
        /// </summary>
        private void AddInValue(string value)
        {
            if (!InValues.Any(x => x.Text == value.Trim()))
            {
                InValues.Add(new ChipItem { Text = value.Trim() });
                inValueTextBox = string.Empty;
            }
        }
    }
}
