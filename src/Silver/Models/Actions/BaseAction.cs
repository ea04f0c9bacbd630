namespace Silver.Models.Actions;

/// <summary>An action context holding its local variables.</summary>
public class BaseAction
{
    public List<ActionVariable> LocalVariables { get; set; } = new();
}

/// <summary>
/// The result of a method: its returned variables. As a user-action step it returns them into the record and saves it:
/// each result's Name is a property, set to the action variable whose ID it has (an answered input), else to its Variable.
/// </summary>
public class ReturnAction : BaseAction
{
    public List<ActionVariable> ReturnResults { get; set; } = new();
}

/// <summary>A named value inside an action.</summary>
public class ActionVariable
{
    public ActionVariable() { }

    /// <summary>A variable of <paramref name="action"/> named <paramref name="name"/> (also its ID).</summary>
    public ActionVariable(BaseAction action, string name, object variable, ActionVariableTypes type)
    {
        ID = Name = name;
        Variable = variable;
        Type = type;
    }

    public string ID { get; set; }
    public string Name { get; set; }
    public ActionVariableTypes Type { get; set; }
    public object Variable { get; set; }
}

public enum ActionVariableTypes { String, BusinessEntity, BusinessEntityList, DataTable, FileDictionary }

/// <summary>Declares a variable a method returns.</summary>
public class ActionVariableMeta
{
    public string ID { get; set; }
    public string Name { get; set; }
    /// <summary>BusinessEntity: the variable takes the first record of the method's records.</summary>
    public ActionVariableTypes Type { get; set; }
}

/// <summary>
/// A configured method call (visibility, data source); run by the method evaluator when active. Without Controller it
/// computes Expression over the context's record; with one it reads the controller's stored records (those matching
/// Filter) and computes Expression as an aggregate over them ("Sum(Total)", "Count(OrderId)"), per GroupBy value when
/// set (a table of GroupBy and Value), or with no Expression gives the records themselves.
/// </summary>
public class MethodAction
{
    public bool IsActive { get; set; }
    /// <summary>What the method computes: an expression as Silver.Services.Expressions reads it.</summary>
    public string Expression { get; set; }
    public string Controller { get; set; }
    /// <summary>A System.Data filter over the records; {Property} placeholders are filled from the context's record.</summary>
    public string Filter { get; set; }
    public string GroupBy { get; set; }
    public List<ActionVariableMeta> ReturnParameters { get; set; } = new();
}
