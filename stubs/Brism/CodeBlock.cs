// Stand-in for Brism, written from the project's calls: CodeBlock shows its code as plain preformatted text.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Brism;

public class CodeBlock : ComponentBase
{
    [Parameter] public CodeLanguage Language { get; set; }
    [Parameter] public string Code { get; set; }
    [Parameter] public bool EnableLineNumbers { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "pre");
        b.OpenElement(1, "code");
        b.AddAttribute(2, "class", $"language-{Language.ToString().ToLowerInvariant()}");
        b.AddContent(3, Code);
        b.CloseElement();
        b.CloseElement();
    }
}

public enum CodeLanguage { Http, Json, CSharp, Scss }
