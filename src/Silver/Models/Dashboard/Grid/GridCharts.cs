/*
 * Chart items for the dashboard grid: one built with the chart wizard, one accumulation (pie,
 * donut, pyramid) chart and one advanced chart made of several series. Each derives from
 * GridBaseItem, so it is placed by grid lines and can take its data from SourceMethodAction.
 * Source, column and value names refer to columns of that method's returned data. Each type
 * replaces the base string Title with a SilverParameter Title.
 */
using Silver.Models.SilverModels;

namespace Silver.Models.Dashboard.Grid;

/// <summary>A chart built with the chart wizard; <see cref="ChartSettings"/> is the wizard's saved state.</summary>
public class GridChartItem : GridBaseItem
{
    /// <summary>
    /// Hides the inherited string Title with `new`. Code that holds the item as a GridBaseItem
    /// reads and writes the base property, not this one, so the two values can differ.
    /// </summary>
    public new SilverParameter Title { get; set; }
    /// <summary>ID of the method return parameter holding the data.</summary>
    public string Source { get; set; }
    /// <summary>
    /// Category and series names both start as empty lists.
    /// </summary>
    public List<string> ChartCategories { get; set; } = new();
    public List<string> ChartSeries { get; set; } = new();
    public string ChartSettings { get; set; }
}

public class GridAccumulationChartItem : GridBaseItem
{
    /// <summary>
    /// Hides the base string Title, as in GridChartItem.
    /// </summary>
    public new SilverParameter Title { get; set; }
    public AccumulationChartTypes ChartType { get; set; }
    public string Source { get; set; }
    /// <summary>
    /// Names of columns in the Source data that give each slice's title, value and label.
    /// </summary>
    public string TitleColumn { get; set; }
    public string ValueColumn { get; set; }
    public string LabelColumn { get; set; }
    public string InnerRadius { get; set; }
    public double GapRatio { get; set; }
    public double StartAngle { get; set; }
    /// <summary>
    /// Together with StartAngle's default of 0, the default span runs from 0 to 360, a full turn.
    /// </summary>
    public double EndAngle { get; set; } = 360;
    public bool ShowLegends { get; set; }
    public bool ShowLabel { get; set; }
    public string Format { get; set; }
    public AccumulationLabelPosition LabelPosition { get; set; }
    public bool EnableRotation { get; set; }
    public bool TextWrap { get; set; }
    public bool EnableAnimation { get; set; }
}

public enum AccumulationChartTypes { Pie, Donut, Pyramid }

public enum AccumulationLabelPosition { Inside, Outside, Curve, Tooltip }

public class GridAdvanceChartItem : GridBaseItem
{
    /// <summary>
    /// Hides the base string Title. ChartTitle is a separate value.
    /// </summary>
    public new SilverParameter Title { get; set; }
    public SilverParameter ChartTitle { get; set; }
    public SilverParameter BackgroundImg { get; set; }
    public SilverParameter CustomCss { get; set; }
    public string Background { get; set; }
    public bool AllowMultiSelect { get; set; }
    public bool EnableAnimation { get; set; }
    /// <summary>Name of a Syncfusion SelectionMode member.</summary>
    public string SelectionMode { get; set; } = "None";
    public string[] Palletes { get; set; }
    public ChartAxis AxisX { get; set; } = new();
    /// <summary>
    /// Each series names its own Source and X/Y columns, so one chart can combine several returned
    /// parameters.
    /// </summary>
    public List<ChartSerie> ChartSeries { get; set; } = new();
}

public class ChartAxis
{
    /// <summary>Name of a Syncfusion ValueType member.</summary>
    public string ValueType { get; set; } = "Category";
}

/// <summary>One series of an advanced chart; the enum-like strings are Syncfusion member names.</summary>
public class ChartSerie
{
    public SilverParameter Name { get; set; }
    public string DisplayName { get; set; }
    public string Source { get; set; }
    public string XValue { get; set; }
    public string YValue { get; set; }
    public string ChartType { get; set; } = "Line";
    public string LegendShape { get; set; } = "SeriesType";
    public bool ShowDataLabel { get; set; }
    /// <summary>
    /// Label starts as null, while AxisX and the lists above start as new objects.
    /// </summary>
    public ChartSerieLabel Label { get; set; }
}

public class ChartSerieLabel
{
    public bool Visible { get; set; }
    public string ColumnLabel { get; set; }
    public string Alignment { get; set; } = "Center";
    public string Position { get; set; } = "Auto";
    public string Format { get; set; }
}
