using System.Data;
using System.Globalization;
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

/// <summary>Texts are filled from a record, expressions of an action give their value; booleans are expressions filled from the signed-in user's record.</summary>
public class ValueEvaluatorService(IUserService userService) : IValueEvaluatorService
{
    public Errors Errors { get; } = new();

    /// <summary>The value (as invariant text) of the expression over the action's business entity; the filled text when it can't be computed.</summary>
    public string GetParameterValue(string expression, BaseAction context)
    {
        var data = context?.LocalVariables.FirstOrDefault(v => v.Type == ActionVariableTypes.BusinessEntity)?.Variable as IBusinessEntity;
        try { return Convert.ToString(Expressions.Compute(expression, data), CultureInfo.InvariantCulture); }
        catch (DataException) { return Expressions.Fill(expression, data); }
    }

    /// <summary>The parameter filled from the first business entity among the action's variables.</summary>
    public string GetParameterValue(SilverParameter parameter, BaseAction context) =>
        GetParameterValue(parameter, context?.LocalVariables.Select(v => v.Variable).OfType<IBusinessEntity>().FirstOrDefault());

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
}
