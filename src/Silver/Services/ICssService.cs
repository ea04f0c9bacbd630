/*
 * Holds CSS content, gets it for a solution, and validates CSS and SCSS syntax.
 */
using Silver.Application;
using Silver.Core;
using System.Collections.Generic;

namespace Silver.Services;

public interface ICssService
{
    string CssContent { get; set; }

    string GetCssContent(SilverSolution solution);

    List<string> ValidateCssSyntax(string content);

    SilverActionResult ValidateScss(string scssContent);
}
