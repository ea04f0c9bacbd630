/*
 * Evaluates an arithmetic expression with DataTable.Compute and wraps the outcome in a
 * SilverActionResult: Ok with a double, or error with the exception's message.
 */
using System.Data;
using System.Globalization;
using Silver.Core;

namespace Silver.Services;

/// <summary>Evaluates arithmetic expressions.</summary>
public interface IMathService
{
    SilverActionResult CalculateExpression(string expression);
}

public class MathService : IMathService
{
    /// <summary>Ok with the number (double) in ResultObject, or error.</summary>
    public SilverActionResult CalculateExpression(string expression)
    {
        try
        {
            // For example "2 * (3 + 4)" computes 14, which becomes the double 14.
            object value = new DataTable { Locale = CultureInfo.InvariantCulture }.Compute(expression, null);
            return new SilverActionResult
            {
                Result = SilverActionResult.SilverActionsResults.Ok,
                ResultObject = Convert.ToDouble(value, CultureInfo.InvariantCulture),
            };
        }
        catch (Exception e)
        {
            return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.error, Errors = [new Error(e.Message)] };
        }
    }
}
