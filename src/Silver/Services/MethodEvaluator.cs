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

/// <summary>No permission rules or methods exist yet: everything is allowed and a method gives default(T).</summary>
public class MethodEvaluator : IMethodEvaluator
{
    public Task<bool> EvaluateCreate(SilverBusinessController sbc, IBusinessEntity data) => Task.FromResult(true);
    public Task<bool> EvaluateRetrieve(SilverBusinessController sbc, IBusinessEntity data) => Task.FromResult(true);
    public Task<bool> EvaluateUpdate(SilverBusinessController sbc, IBusinessEntity data) => Task.FromResult(true);
    public Task<bool> EvaluateDelete(SilverBusinessController sbc, IBusinessEntity data) => Task.FromResult(true);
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
    public Task<bool> ValidateVisible(SilverMenuItem item) => Task.FromResult(true);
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
