// Stand-in for Syncfusion.Blazor, written from the project's calls: a rich text editor as a plain textarea holding the markup.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace Syncfusion.Blazor.RichTextEditor;

public class SfRichTextEditor : ComponentBase
{
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
    [Parameter] public int MaxLength { get; set; }
    /// <summary>
    /// ChildContent is accepted but never rendered, so a RichTextEditorToolbarSettings placed
    /// inside has no effect here, unlike Syncfusion, where it sets up the editor's toolbar.
    /// </summary>
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "textarea");
        b.AddAttribute(1, "class", "form-control e-richtexteditor");
        b.AddAttribute(2, "placeholder", Placeholder);
        b.AddAttribute(3, "maxlength", MaxLength > 0 ? MaxLength : null);
        b.AddAttribute(4, "value", Value);
        b.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
        {
            Value = e.Value as string;
            return ValueChanged.InvokeAsync(Value);
        }));
        b.CloseElement();
    }
}

public class RichTextEditorToolbarSettings : ComponentBase
{
    [Parameter] public List<ToolbarItemModel> Items { get; set; }
    [Parameter] public ToolbarType Type { get; set; }
}

public class ToolbarItemModel
{
    public ToolbarCommand Command { get; set; }
}

public enum ToolbarType { MultiRow }

/// <summary>Toolbar commands; the configuration names them by these member names.</summary>
public enum ToolbarCommand
{
    Bold, Italic, Underline, StrikeThrough, FontName, FontSize, FontColor, BackgroundColor,
    UpperCase, LowerCase, Formats, Alignments, OrderedList, UnorderedList, Outdent, Indent,
    CreateLink, Image, CreateTable, ClearFormat, SourceCode, FullScreen, Undo, Redo
}
