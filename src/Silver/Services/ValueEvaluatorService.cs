using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.Actions;
using Silver.Models.SilverModels;

namespace Silver.Services;

/// <summary>Resolves configured texts and expressions against an action context or a record.</summary>
public interface IValueEvaluatorService
{
    Errors Errors { get; }
    string GetParameterValue(string expression, BaseAction context);
    string GetParameterValue(SilverParameter parameter, BaseAction context);
    string GetParameterValue(SilverParameter parameter, IBusinessEntity data);
    bool EvaluateBoolean(string expression);
}

/// <summary>Texts are filled from an action's variables and a record, expressions of an action give their value; booleans are expressions filled from the signed-in user's record.</summary>
public class ValueEvaluatorService(IUserService userService) : IValueEvaluatorService
{
    public Errors Errors { get; } = new();

    /// <summary>
    /// The value (as invariant text) of the expression, its action variables filled in, over the action's business entity;
    /// the filled text when it can't be computed.
    /// </summary>
    public string GetParameterValue(string expression, BaseAction context)
    {
        expression = FillVariables(expression, context);
        var data = context?.LocalVariables.FirstOrDefault(v => v.Type == ActionVariableTypes.BusinessEntity)?.Variable as IBusinessEntity;
        try { return Convert.ToString(Expressions.Compute(expression, data), CultureInfo.InvariantCulture); }
        catch (DataException) { return Expressions.Fill(expression, data); }
    }

    /// <summary>The parameter with the action's variables filled in, then the first business entity among them.</summary>
    public string GetParameterValue(SilverParameter parameter, BaseAction context) =>
        parameter == null ? null : GetParameterValue(new SilverParameter { Value = FillVariables(parameter.Value, context), ParameterType = parameter.ParameterType },
            context?.LocalVariables.Select(v => v.Variable).OfType<IBusinessEntity>().FirstOrDefault());

    /// <summary>The parameter's text with its {Property} placeholders filled from the record (HTML-encoded for HtmlMarkup).</summary>
    public string GetParameterValue(SilverParameter parameter, IBusinessEntity data) =>
        parameter == null ? null : Expressions.FillText(parameter.Value, data, parameter.ParameterType == SilverParameterType.HtmlMarkup);

    public bool EvaluateBoolean(string expression)
    {
        try
        {
            return Expressions.IsTrue(expression, new BusinessEntity { Properties = userService.GetLoggedInUser()?.CurrentUserControllerData ?? [] });
        }
        catch (Exception e)
        {
            Errors.Add(new Error($"Cannot evaluate \"{expression}\": {e.Message}"));
            return false;
        }
    }

    /// <summary>The text with each {Name} of a variable of the context (its return results, then its local variables) replaced by the variable's value.</summary>
    private static string FillVariables(string text, BaseAction context) =>
        text == null || context == null ? text : Regex.Replace(text, @"\{(\w+)\}", match =>
            ((context as ReturnAction)?.ReturnResults ?? []).Concat(context.LocalVariables)
                .FirstOrDefault(v => string.Equals(v.Name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) is { } variable
                ? Convert.ToString(variable.Variable, CultureInfo.InvariantCulture) : match.Value);
}
