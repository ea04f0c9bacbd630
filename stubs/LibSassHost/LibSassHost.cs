// Stand-in for LibSassHost, written from the project's calls: compiles the plain SCSS a solution's stylesheet uses
// (comments, $variables, nested rules with &, @-rule blocks) to CSS; other text passes through as written.
using System.Text;
using System.Text.RegularExpressions;

namespace LibSassHost;

public class CompilationResult
{
    public string CompiledContent { get; set; }
}

public class SassCompilationException(string message) : Exception(message)
{
}

public static class SassCompiler
{
    public static CompilationResult Compile(string content)
    {
        string text = Regex.Replace(content ?? "", @"/\*.*?\*/|(?<!:)//[^\n]*", "", RegexOptions.Singleline);
        var css = new StringBuilder();
        int at = 0;
        Block(text, ref at, [], new Dictionary<string, string>(), css);
        if (at < text.Length) throw new SassCompilationException($"Unexpected '}}' at character {at}.");
        return new CompilationResult { CompiledContent = css.ToString() };
    }

    /// <summary>Reads statements up to the block's '}' (left at <paramref name="at"/>) or the end; writes the block's rule, then its nested rules.</summary>
    private static void Block(string text, ref int at, string[] selectors, Dictionary<string, string> variables, StringBuilder css)
    {
        var declarations = new StringBuilder();
        var nested = new StringBuilder();
        var part = new StringBuilder();
        int parens = 0;
        char quote = '\0';
        for (; at < text.Length; at++)
        {
            char c = text[at];
            if (quote != '\0' || c is '"' or '\'')
                quote = quote == '\0' ? c : c == quote ? '\0' : quote;
            else if (c is '(' or ')')
                parens += c == '(' ? 1 : -1;
            else if (parens == 0 && c is '{' or ';' or '}')
            {
                string statement = part.ToString().Trim();
                part.Clear();
                if (c == '{')
                {
                    at++;
                    var inner = new StringBuilder();
                    bool atRule = statement.StartsWith('@');
                    Block(text, ref at, atRule ? selectors : Combine(selectors, statement), new(variables), inner);
                    if (at >= text.Length) throw new SassCompilationException($"The block \"{statement}\" is not closed.");
                    nested.Append(atRule ? $"{Substitute(statement, variables)} {{\n{inner}}}\n" : inner.ToString());
                }
                else if (statement.StartsWith('$'))
                {
                    int colon = statement.IndexOf(':');
                    if (colon < 0) throw new SassCompilationException($"Invalid variable declaration \"{statement}\".");
                    variables[statement[..colon].Trim()] = Substitute(statement[(colon + 1)..].Trim(), variables);
                }
                else if (statement.Length > 0)
                    (selectors.Length == 0 ? nested : declarations).Append("  ").Append(Substitute(statement, variables)).Append(";\n");
                if (c == '}') break;
                continue;
            }
            part.Append(c);
        }
        if (part.ToString().Trim().Length > 0) throw new SassCompilationException($"Expected ';' or '{{' after \"{part.ToString().Trim()}\".");
        if (declarations.Length > 0) css.Append(string.Join(", ", selectors)).Append(" {\n").Append(declarations).Append("}\n");
        css.Append(nested);
    }

    /// <summary>Each child selector under each parent: "&amp;" stands for the parent, else the child is a descendant.</summary>
    private static string[] Combine(string[] parents, string selector) =>
        (parents.Length == 0 ? [""] : parents).SelectMany(parent => selector.Split(',').Select(child => child.Trim())
            .Select(child => child.Contains('&') ? child.Replace("&", parent) : (parent + " " + child).Trim())).ToArray();

    private static string Substitute(string value, Dictionary<string, string> variables) =>
        Regex.Replace(value, @"\$[A-Za-z_][\w-]*", match => variables.TryGetValue(match.Value, out string found)
            ? found : throw new SassCompilationException($"Undefined variable: \"{match.Value}\"."));
}
