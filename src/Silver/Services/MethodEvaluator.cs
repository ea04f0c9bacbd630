using System.Data;
using System.Globalization;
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

/// <summary>The controller's permission rules decide over a record; methods (MethodAction) are run by RunMethodCaller; a menu item's visibility is its expression.</summary>
public class MethodEvaluator(IValueEvaluatorService valueEvaluator, IControllerService controllerService, IUserService userService) : IMethodEvaluator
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
    /// <summary>Runs against the signed-in user's record.</summary>
    public Task<T> RunMethodCaller<T>(MethodAction method, string label) => RunMethodCaller<T>(null, method, label);

    /// <summary>
    /// An absent or inactive method gives default(T). The context's record (a list's first one; without context the
    /// signed-in user's) fills the {Property} placeholders. A ReturnAction holds the result under the name of each return
    /// parameter; any other T is the result converted (a bool method without controller reads an empty expression as true).
    /// </summary>
    public async Task<T> RunMethodCaller<T>(IMethodEvaluatorContext context, MethodAction method, string label)
    {
        if (method == null || !method.IsActive) return default;
        IBusinessEntity data = context switch
        {
            BusinessEntityMethodEvaluatorContext one => one.Data,
            BusinessEntityListContext list => list.List.FirstOrDefault()?.Data,
            _ => new BusinessEntity { Properties = userService.GetLoggedInUser()?.CurrentUserControllerData ?? [] },
        };
        object result = !string.IsNullOrEmpty(method.Controller) ? await Records(method, data)
            : typeof(T) == typeof(bool) ? Expressions.IsTrue(method.Expression, data) : Expressions.Compute(method.Expression, data);
        if (typeof(T) != typeof(ReturnAction))
            return result is T value ? value : (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        var action = new ReturnAction();
        foreach (var meta in method.ReturnParameters)
            action.ReturnResults.Add(new ActionVariable(action, meta.Name,
                meta.Type == ActionVariableTypes.BusinessEntity ? (result as SilverBusinessEntityList)?.FirstOrDefault()?.Data : result, meta.Type));
        return (T)(object)action;
    }

    /// <summary>The controller's stored records matching Filter, as a list without Expression, else Expression computed over them.</summary>
    private async Task<object> Records(MethodAction method, IBusinessEntity data)
    {
        var sbc = controllerService.GetController(method.Controller) ?? throw new InvalidOperationException($"Controller {method.Controller} not found!");
        var list = await controllerService.GetSbelAsync(sbc, take: int.MaxValue);
        // A column is a number when every value reads as one (so Sum and Avg work), a date when every value is one.
        var table = new DataTable { Locale = CultureInfo.InvariantCulture };
        foreach (var name in sbc.MainBusinessEntity.Data.Properties.Select(p => p.Name).Where(n => n != null))
        {
            var values = list.Select(x => x.Data.Property(name)?.Value).Where(v => v != null).ToList();
            bool number = values.Count > 0 && values.All(v => v is not bool && decimal.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out _));
            table.Columns.Add(name, number ? typeof(decimal) : values.Count > 0 && values.All(v => v is DateTime) ? typeof(DateTime) : typeof(string));
        }
        foreach (var sbe in list)
            table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => sbe.Data.Property(c.ColumnName)?.Value is not { } v ? DBNull.Value
                : c.DataType == typeof(string) ? Convert.ToString(v, CultureInfo.InvariantCulture) : Convert.ChangeType(v, c.DataType, CultureInfo.InvariantCulture)).ToArray());
        var rows = table.Select(Expressions.Fill(method.Filter, data));
        string expression = Expressions.Fill(method.Expression, data);
        if (string.IsNullOrEmpty(method.Expression))
        {
            var records = new SilverBusinessEntityList { Configuration = list.Configuration };
            records.AddRange(rows.Select(r => list[table.Rows.IndexOf(r)]));
            return records;
        }
        if (string.IsNullOrEmpty(method.GroupBy))
            return Compute(table, rows, expression);
        // Per group: a row of the GroupBy value (a lookup's shown text) and Value, in the order of the group values.
        var result = new DataTable { Locale = CultureInfo.InvariantCulture };
        result.Columns.Add(method.GroupBy, typeof(object));
        result.Columns.Add("Value", typeof(object));
        foreach (var group in rows.GroupBy(r => list[table.Rows.IndexOf(r)].Data.Property(method.GroupBy)?.LookUpValue ?? r[method.GroupBy]).OrderBy(g => Convert.ToString(g.Key, CultureInfo.InvariantCulture)))
            result.Rows.Add(group.Key, Compute(table, group, expression));
        return result;
    }

    private static object Compute(DataTable table, IEnumerable<DataRow> rows, string expression)
    {
        var part = table.Clone();
        foreach (var row in rows)
            part.ImportRow(row);
        return part.Compute(expression, null);
    }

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
