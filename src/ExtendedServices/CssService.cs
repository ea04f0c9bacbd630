using LibSassHost;
using Silver.Application;
using Silver.Core;
using Silver.Services;

namespace Silver.Blazor.ExtendedServices;

/// <summary>
/// Builds a solution's stylesheet from the style.scss file in its folder (compiled with LibSassHost) and checks CSS
/// for unbalanced blocks.
/// </summary>
public class CssService : ICssService
{
    public string CssContent { get; set; }

    /// <summary>The compiled style.scss; empty when there is none or it does not compile (ValidateScss tells why).</summary>
    public string GetCssContent(SilverSolution solution)
    {
        string file = Path.Combine(solution.ConfigurationManager.Path ?? "", "style.scss");
        try
        {
            CssContent = File.Exists(file) ? SassCompiler.Compile(File.ReadAllText(file)).CompiledContent : "";
        }
        catch (SassCompilationException)
        {
            CssContent = "";
        }
        return CssContent;
    }

    public List<string> ValidateCssSyntax(string content)
    {
        var errors = new List<string>();
        int depth = 0, line = 1;
        foreach (char c in content ?? "")
        {
            if (c == '\n') line++;
            else if (c == '{') depth++;
            else if (c == '}' && --depth < 0)
            {
                errors.Add($"Line {line}: unexpected '}}'");
                depth = 0;
            }
        }
        if (depth > 0) errors.Add($"{depth} block(s) not closed");
        return errors;
    }

    public SilverActionResult ValidateScss(string scssContent)
    {
        var errors = new List<string>();
        try
        {
            SassCompiler.Compile(scssContent);
        }
        catch (SassCompilationException e)
        {
            errors.Add(e.Message);
        }
        var result = new SilverActionResult { Result = errors.Count == 0 ? SilverActionResult.SilverActionsResults.Success : SilverActionResult.SilverActionsResults.error };
        result.Errors.AddRange(errors.Select(message => new Error(message)));
        return result;
    }
}
