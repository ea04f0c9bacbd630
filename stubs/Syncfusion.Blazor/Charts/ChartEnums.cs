// Stand-in for Syncfusion.Blazor, written from the project's calls: chart enums (names read from the configuration with Enum.Parse).
namespace Syncfusion.Blazor.Charts;

public enum AccumulationType { Pie, Pyramid }

public enum ConnectorType { Line, Curve }

public enum TextWrap { Normal, Wrap }

public enum AccumulationLabelPosition { Inside, Outside }

public enum SelectionMode { None, Point, Series }

public enum ValueType { Double, Category, DateTime, Logarithmic }

public enum ChartSeriesType { Line, Spline, Area, Column, Bar, Scatter }

public enum LegendShape { SeriesType, Circle, Rectangle, Triangle, Diamond }

public enum Alignment { Near, Center, Far }

public enum LabelPosition { Auto, Outer, Top, Middle, Bottom }
