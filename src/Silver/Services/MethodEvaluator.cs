using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Models.SilverMenus;

namespace Silver.Services;

/// <summary>Evaluates the configured permission and method calls of controllers, menus and dashboards.</summary>
public interface IMethodEvaluator
{
    Task<bool> EvaluateCreate(SilverBusinessController sbc, IBusinessEntity data);
    Task<bool> EvaluateRetrieve(SilverBusinessController sbc, IBusinessEntity data);
    Task<bool> EvaluateUpdate(SilverBusinessController sbc, IBusinessEntity data);
    Task<bool> EvaluateDelete(SilverBusinessController sbc, IBusinessEntity data);
    Task<T> RunMethodCaller<T>(MethodAction method, string label);
    Task<T> RunMethodCaller<T>(IMethodEvaluatorContext context, MethodAction method, string label);
    Task ValidateHideFromUi(IBusinessEntity entity, BusinessEntityProperty property);
    Task<bool> ValidateVisible(SilverMenuItem item);
    Task<bool> ValidateVisible(SilverDynamicMenu menu);
}

/// <summary>The controller's permission rules decide over a record; a menu item's visibility is its expression.</summary>
public class MethodEvaluator(IValueEvaluatorService valueEvaluator) : IMethodEvaluator
{
    public Task<bool> EvaluateCreate(SilverBusinessController sbc, IBusinessEntity data) => Allowed(sbc?.Configuration?.Permissions?.Create, data);
    public Task<bool> EvaluateRetrieve(SilverBusinessController sbc, IBusinessEntity data) => Allowed(sbc?.Configuration?.Permissions?.Retrieve, data);
    public Task<bool> EvaluateUpdate(SilverBusinessController sbc, IBusinessEntity data) => Allowed(sbc?.Configuration?.Permissions?.Update, data);
    public Task<bool> EvaluateDelete(SilverBusinessController sbc, IBusinessEntity data) => Allowed(sbc?.Configuration?.Permissions?.Delete, data);

    /// <summary>No rule allows; a rule that can't be read as true or false denies.</summary>
    private static Task<bool> Allowed(string rule, IBusinessEntity data)
    {
        try { return Task.FromResult(Expressions.IsTrue(rule, data)); }
        catch (Exception) { return Task.FromResult(false); }
    }
    public Task<T> RunMethodCaller<T>(MethodAction method, string label) => Task.FromResult(default(T));
    /// <summary>A bool method is its Expression filled from the context's record (a list's first one), e.g. a list column's ListColumnFieldMethod.</summary>
    public Task<T> RunMethodCaller<T>(IMethodEvaluatorContext context, MethodAction method, string label) =>
        typeof(T) != typeof(bool) ? Task.FromResult(default(T)) : Task.FromResult((T)(object)Expressions.IsTrue(method?.Expression, context switch
        {
            BusinessEntityMethodEvaluatorContext one => one.Data,
            BusinessEntityListContext list => list.List.FirstOrDefault()?.Data,
            _ => null,
        }));
    public Task ValidateHideFromUi(IBusinessEntity entity, BusinessEntityProperty property) => Task.CompletedTask;
    /// <summary>The item's Visibility expression (IValueEvaluatorService.EvaluateBoolean); a menu has none and is visible.</summary>
    public Task<bool> ValidateVisible(SilverMenuItem item) => Task.FromResult(valueEvaluator.EvaluateBoolean(item.Visibility));
    public Task<bool> ValidateVisible(SilverDynamicMenu menu) => Task.FromResult(true);
}

/// <summary>What a method runs against.</summary>
public interface IMethodEvaluatorContext
{
}

public class BusinessEntityMethodEvaluatorContext(IBusinessEntity data) : IMethodEvaluatorContext
{
    public IBusinessEntity Data { get; } = data;
}

public class BusinessEntityListContext(SilverBusinessEntityList list) : IMethodEvaluatorContext
{
    public SilverBusinessEntityList List { get; } = list;
}
