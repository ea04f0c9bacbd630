/*
 * Offers the week numbers of the current year, computed with the current culture's calendar, week
 * rule and first day of week, in a Syncfusion drop-down list or combo box, with the current week
 * marked. OnInitialized finds the current week, uses it as the default Value when none was given,
 * and builds the list. A selection flows from OnValueSelect through ValueSelect into the Value
 * setter. That setter raises ValueChanged and OnWeekSelection, but only when the number actually
 * changes.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Models.ViewModels;
using Syncfusion.Blazor.DropDowns;

namespace Silver.Blazor.Components.General;

public class WeekNumberSelector : SilverSolutionComponentBase
{
    [Parameter]
    public bool Required { get; set; } = false;
    [Parameter]
    public string? CssClass { get; set; }
    /// <summary>
    /// 0 means no week chosen, since week numbers start at 1.
    /// </summary>
    private int _value = 0;
    public List<SilverComboBoxModel> Weeks { get; set; } = [];
    private int _currentWeek;
    [Parameter]
    public EventCallback<int> ValueChanged { get; set; }
    [Parameter]
    public EventCallback<int> OnWeekSelection { get; set; }
    [Parameter]
    public int Value
    {
        get
        {
            return _value;
        }
        set
        {
            // Skipping equal values stops repeated callbacks when the same week is set again.
            if (_value != value)
            {
                _value = value;
                // Neither callback is awaited. Because Blazor applies parameters through this
                // setter too, a new Value from the parent also raises both callbacks.
                _ = ValueChanged.InvokeAsync(_value);
                _ = OnWeekSelection.InvokeAsync(_value);
            }
        }
    }
    [Parameter]
    public DateTime Date { get; set; } = DateTime.Now;
    protected override void OnInitialized()
    {
        var culture = CultureInfo.CurrentCulture;
        _currentWeek = culture.Calendar.GetWeekOfYear(DateTime.Now, culture.DateTimeFormat.CalendarWeekRule, culture.DateTimeFormat.FirstDayOfWeek);
        // Parameters are already applied when OnInitialized runs, so a nonzero Value from the
        // parent is kept. Only 0 is replaced, and that replacement raises both callbacks so the
        // parent learns the default.
        if (_value == 0)
        {
            Value = _currentWeek;
        }
        LoadWeekNumbers();
    }
    private void ValueSelect(SelectEventArgs<SilverComboBoxModel> args)
    {
        // Compared again here so that picking the week already shown raises nothing.
        if (args.ItemData.IntValue != _value)
        {
            Value = args.ItemData.IntValue;
        }
    }
    private void LoadWeekNumbers()
    {
        // Every day of the year is mapped to its week number. The set keeps each number once,
        // since about seven consecutive days share a number.
        var weeks = new HashSet<int>();
        var culture = CultureInfo.CurrentCulture;
        int year = DateTime.Now.Year;
        var date = new DateTime(year, 1, 1);
        // The loop ends when AddDays moves the date into January of the next year.
        while (date.Year <= year)
        {
            int weekNumber = culture.Calendar.GetWeekOfYear(date, culture.DateTimeFormat.CalendarWeekRule, culture.DateTimeFormat.FirstDayOfWeek);
            _ = weeks.Add(weekNumber);
            date = date.AddDays(1);
        }
        var weeksList = new List<int>(weeks);
        // Sorted because a HashSet gives no order, so the list reads in ascending week order.
        weeksList.Sort();
        Weeks = [];
        foreach (int week in weeksList)
        {
            string text = week.ToString();
            if (week == _currentWeek)
            {
                // The current week is marked only in its label. IntValue stays the bare number.
                text += " (This week)";
            }
            Weeks.Add(new SilverComboBoxModel { Text = text, IntValue = week });
        }
    }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Required)
        {
            // Required picks SfDropDownList, and otherwise SfComboBox is used with the same data
            // and events.
            builder.OpenComponent<SfDropDownList<int, SilverComboBoxModel>>(0);
            builder.AddComponentParameter(1, "CssClass", CssClass);
            builder.AddComponentParameter(2, "DataSource", Weeks);
            // Value is passed one way only. Changes come back solely through OnValueSelect, which
            // calls ValueSelect.
            builder.AddComponentParameter(3, "Value", Value);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListEvents<int, SilverComboBoxModel>>(5);
                content.AddComponentParameter(6, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<SilverComboBoxModel>>(this, ValueSelect));
                content.CloseComponent();
                content.OpenComponent<DropDownListFieldSettings>(8);
                // Maps the list items' IntValue and Text properties to the control's value and
                // display fields.
                content.AddComponentParameter(9, "Value", "IntValue");
                content.AddComponentParameter(10, "Text", "Text");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SfComboBox<int, SilverComboBoxModel>>(11);
            builder.AddComponentParameter(12, "CssClass", CssClass);
            builder.AddComponentParameter(13, "DataSource", Weeks);
            builder.AddComponentParameter(14, "Value", Value);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ComboBoxEvents<int, SilverComboBoxModel>>(16);
                content.AddComponentParameter(17, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<SilverComboBoxModel>>(this, ValueSelect));
                content.CloseComponent();
                content.OpenComponent<ComboBoxFieldSettings>(19);
                content.AddComponentParameter(20, "Value", "IntValue");
                content.AddComponentParameter(21, "Text", "Text");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
