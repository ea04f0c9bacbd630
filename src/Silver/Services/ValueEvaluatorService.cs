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

/// <summary>Texts are returned as written; booleans are expressions (Expressions), filled from the signed-in user's record.</summary>
public class ValueEvaluatorService(IUserService userService) : IValueEvaluatorService
{
    public Errors Errors { get; } = new();

    public string GetParameterValue(string expression, BaseAction context) => expression;
    public string GetParameterValue(SilverParameter parameter, BaseAction context) => parameter?.Value;
    public string GetParameterValue(SilverParameter parameter, IBusinessEntity data) => parameter?.Value;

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
