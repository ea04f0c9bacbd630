// Stand-in for the Syncfusion package, written from the project's calls: the input enums the project names.
namespace Syncfusion.Blazor.Inputs;

public enum InputType { Text, Password }

public enum SliderType { Range }

public enum TooltipShowOn { Focus, Auto }

public enum TooltipPlacement { Before }

public enum Placement { After, Both }

public enum DropEffect { Copy }
