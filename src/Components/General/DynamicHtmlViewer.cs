using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Actions;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Services;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Silver.Blazor.Components.General
{
    public class DynamicHtmlViewer : SilverSolutionComponentBase
    {
        /// <summary>
        /// The HTML parser ignores "/&gt;" on non-void elements, so a self-closing component tag
        /// would swallow its following siblings as children. A tag whose attribute values contain
        /// "&gt;" does not match and is left as it is.
        /// </summary>
        private static readonly Regex SelfClosingComponentRegex = new(
        @"<\s*(?<tag>component-[a-zA-Z0-9_-]+)\b(?<attrs>[^>]*)\/\s*>",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private const string ComponentTagPrefix = "component-";

        /// <summary>
        /// Entry point required by Blazor rendering pipeline.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddContent(0, Render());
        }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState? SbeEditState { get; set; }
        private static string NormalizeTemplate(string? html)
        {
            if (html == null)
                return "";

            return SelfClosingComponentRegex.Replace(html, m =>
            {
                var tag = m.Groups["tag"].Value;
                var attrs = m.Groups["attrs"].Value;

                // For example <component-card title="a"/> becomes <component-card
                // title="a"></component-card>. Any whitespace before the slash stays in attrs.
                return $"<{tag}{attrs}></{tag}>";
            });
        }


        /// <summary>
        /// Parses raw HTML into a render fragment that Blazor can diff and patch.
        /// Self‑closing component tags are fixed before AngleSharp parses the document.
        /// The parsed tree is walked recursively to build the Blazor render tree.
        /// </summary>
        /// <returns>A RenderFragment ready for use in .razor files</returns>
        private RenderFragment Render() => builder =>
        {
            var parser = new HtmlParser(new HtmlParserOptions
            {
                IsKeepingSourceReferences = false
            });
            string safeTemplate = NormalizeTemplate(Template);
            // Normalization runs before evaluation, so self-closing component tags produced by
            // ParseDynamicValues are not rewritten.
            if(SbeEditState != null && !IsParsed)
                safeTemplate = ParseDynamicValues(safeTemplate);
            // ParseDocument places the fragment inside a generated html/body structure. The
            // wrapper element gives its top-level nodes a single parent to iterate.
            IHtmlDocument documentHtml = parser.ParseDocument("<root>" + safeTemplate + "</root>");

            var root = documentHtml.QuerySelector("root");
            if (root is null)
                return;

            var components = componentLoaderService.GetBusinessEntityEmbeddableComponents();

            // Passed by ref through the recursion so every frame gets the next number. Numbers
            // follow document order and shift whenever the template's structure changes.
            int seq = 0; // Sequence builder for Blazor render tree

            foreach (var node in root.ChildNodes)
            {
                RenderNode(node, components, builder, ref seq);
            }
        };


        /// <summary>
        /// Recursively walks an AngleSharp child node.
        /// Writes text nodes and known elements into the Blazor RenderTreeBuilder.
        /// Unknown components are rendered as HTML comments for debugging purposes.
        /// </summary>
        /// <param name="node">Current AngleSharp node</param>
        /// <param name="components">List of allowed component descriptors</param>
        /// <param name="builder">Blazor's tree builder</param>
        /// <param name="seq">Sequence ID for diff optimization</param>
        private void RenderNode(INode node, IReadOnlyCollection<object> components, RenderTreeBuilder builder, ref int seq)
        {
            // Text nodes
            if (node.NodeType == NodeType.Text)
            {
                var text = node.TextContent;
                if (!string.IsNullOrEmpty(text))
                    builder.AddContent(seq++, text);
                return;
            }

            if (node is not IElement element)
                return;

            // AngleSharp reports HTML tag names in upper case. Lower-casing keeps the prefix strip
            // and the element name written to the render tree consistent.
            var tag = element.TagName.ToLowerInvariant();

            // Case: handled through the component loader service 
            if (tag.StartsWith(ComponentTagPrefix, StringComparison.OrdinalIgnoreCase))
            {
                // For example, component-card yields card, which is matched case-insensitively
                // against the loader's Name.
                var componentName = tag.Substring(ComponentTagPrefix.Length);

                // Descriptors are read through dynamic, so each must expose Name and Type at
                // runtime or the binder throws during rendering.
                var found = components.FirstOrDefault(x =>
                    string.Equals((string)((dynamic)x).Name, componentName, StringComparison.OrdinalIgnoreCase));

                if (found is not null)
                {
                    var type = (Type)((dynamic)found).Type;

                    // Only attributes are passed. Child nodes inside a component tag are not
                    // rendered.
                    builder.OpenComponent(seq++, type);

                    foreach (var attr in element.Attributes)
                    {
                        if (TryConvertToParameterType(type, attr.Name, attr.Value, out var typedValue))
                        {
                            builder.AddAttribute(seq++, attr.Name, typedValue);
                        }
                        else if (!type.GetProperties().Any(p =>
                            p.GetCustomAttribute<ParameterAttribute>() != null &&
                            p.Name.Equals(attr.Name, StringComparison.OrdinalIgnoreCase) &&
                            !p.PropertyType.IsAssignableFrom(typeof(string))))
                        {
                            builder.AddAttribute(seq++, attr.Name, attr.Value);
                        }
                    }

                    builder.CloseComponent();
                }
                else
                {
                    // Rendered as an HTML comment so the page still renders when the loader has no
                    // component of that name.
                    builder.AddMarkupContent(seq++, $"<!-- Unknown component: {componentName} -->");
                }

                return;
            }

            // Case: Normal HTML
            builder.OpenElement(seq++, tag);

            foreach (var attr in element.Attributes)
                builder.AddAttribute(seq++, attr.Name, attr.Value);

            foreach (var child in element.ChildNodes)
                RenderNode(child, components, builder, ref seq);

            builder.CloseElement();
        }
        /// <summary>
        /// Exposes the edit-state entity's Data as a string local variable named "Local:" plus the
        /// entity name. The whole template is then evaluated as HtmlMarkup against it. Only called
        /// when SbeEditState is non-null.
        /// </summary>
        private string ParseDynamicValues(string htmlString)
        {
            var continer = new BaseAction();
            continer.LocalVariables.Add(new ActionVariable(continer, "Local:" + SbeEditState.Sbe.Name, SbeEditState.Sbe.Data, ActionVariableTypes.String));
            return valEval.GetParameterValue(new Silver.Models.SilverModels.SilverParameter() { Value = htmlString, ParameterType = Silver.Models.SilverModels.SilverParameterType.HtmlMarkup }, continer);
        }


        /// <summary>
        /// Attempts to convert a string attribute value into the CLR type expected
        /// by the target component's @parameter.
        /// 
        /// Supports (includes):
        /// - string
        /// - enums (case-insensitive)
        /// - bool ("true"/"false"/"1"/"0")
        /// - int, decimal, double
        /// - Guid
        /// - any type with a TypeConverter
        /// 
        /// If no suitable conversion exists, returns false; the caller then passes the raw string,
        /// unless the attribute names a typed parameter that a string can't be assigned to.
        /// </summary>
        private static bool TryConvertToParameterType(Type componentType, string paramName, string rawValue, out object? typedValue)
        {
            typedValue = null;

            // Find the property with matching [Parameter] and name
            var property = componentType
                .GetProperties()
                .FirstOrDefault(p =>
                    p.GetCustomAttribute<ParameterAttribute>() != null &&
                    p.Name.Equals(paramName, StringComparison.OrdinalIgnoreCase));

            // The caller passes attributes that match no [Parameter] through as raw strings.
            if (property is null)
                return false; // Not a parameter, attribute will remain a string

            // Get actual CLR type
            var targetType = property.PropertyType;

            // Handle nullable<T>
            var underlying = Nullable.GetUnderlyingType(targetType);
            // int? is converted as int, so an empty value fails to parse rather than producing
            // null.
            if (underlying is not null)
                targetType = underlying;

            try
            {
                // Explicit basic conversions
                if (targetType == typeof(string))
                {
                    typedValue = rawValue;    
                    return true;
                }

                if (targetType == typeof(bool))
                {
                    if (bool.TryParse(rawValue, out var b))
                    {
                        typedValue = b;
                        return true;
                    }
                    // Besides true/false in any case, "1" and "0" are accepted. Anything else
                    // returns false.
                    if (rawValue == "1") { typedValue = true; return true; }
                    if (rawValue == "0") { typedValue = false; return true; }
                    return false;
                }

                if (targetType.IsEnum)
                {
                    // Enum.Parse also accepts numeric strings and comma-separated names. An
                    // unknown name throws and lands in the catch.
                    typedValue = Enum.Parse(targetType, rawValue, ignoreCase: true);
                    return true;
                }

                if (targetType == typeof(int))
                {
                    typedValue = int.Parse(rawValue, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }

                if (targetType == typeof(decimal))
                {
                    // Invariant culture makes "1.5" mean 1.5 on any server culture. The comma is a
                    // group separator here, so "1,5" parses as 15; the same holds for double.
                    typedValue = decimal.Parse(rawValue, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }

                if (targetType == typeof(double))
                {
                    typedValue = double.Parse(rawValue, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }

                if (targetType == typeof(Guid))
                {
                    typedValue = Guid.Parse(rawValue);
                    return true;
                }

                // Fallback: use TypeConverter for other CLR types
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(targetType);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    typedValue = converter.ConvertFromInvariantString(rawValue);
                    return true;
                }

                return false;
            }
            catch
            {
                // Any parse exception ends here, such as "abc" for an int.
                return false; // Conversion failed → the caller leaves the attribute out
            }
        }

        [Parameter]
        [EditorRequired]
        public string Template { get; set; } = "";
        [Parameter]
        public bool IsParsed { get; set; } = false;
        [Inject] private IValueEvaluatorService valEval { get; set; } = null!;
        [Inject] private IComponentLoaderService componentLoaderService { get; set; } = null!;

    }
}
