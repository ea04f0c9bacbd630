/*
 * Serves the UI's controllers and records from the current solution. GetController deep-copies a
 * configured controller, so nothing a caller changes reaches the configuration. Records are
 * name-to-value dictionaries that RecordStore keeps per main entity name. Reads turn them into
 * entities (ToSbe, Fresh), and writes turn entities back (ToRecord), matching records by the text
 * of their key property. Lookups build a DataTable from the lookup's table, and ShowLookUpTexts
 * fills each lookup property's display text. Problems are not thrown: they are collected in the
 * shared Errors, which several methods clear first.
 */
using System.Data;
using Newtonsoft.Json;
using Silver.Application;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Core;
using Silver.Models;
using Silver.Models.ViewModels;

namespace Silver.Services;

/// <summary>Data access of the UI: controllers by name and their business-entity records. Failures go to Errors.</summary>
public interface IControllerService
{
    Errors Errors { get; }
    SilverBusinessController GetController(string controllerName, string listName = null);
    SilverBusinessController GetController(IBusinessEntity entity, string listName = null);
    IEnumerable<string> GetControllersName();
    SilverSolution GetCurrentSolution();
    SilverBusinessController GetUserBusinessController();
    Task<SilverBusinessEntity> GetUserSbeAsync();
    Task<SilverBusinessEntity> GetNewSbe(SilverBusinessController sbc, IBusinessEntity values = null);
    Task<SilverBusinessEntity> GetNewSbe(string controllerName);
    Task<SilverBusinessEntity> GetSbeAsync(string controllerName, string id);
    Task<SilverBusinessEntity> GetSbeAsync(SilverBusinessController sbc, string id);
    Task<SilverBusinessEntityList> GetSbelAsync(SilverBusinessController sbc, List<SearchFieldModel> searchFields = null, SortFieldsModel sortField = null, string groupBy = null, int skip = 0, int take = 20, object options = null);
    Task<SilverBusinessEntityList> GetSbelAsync(string controllerName, List<SearchFieldModel> searchFields = null, SortFieldsModel sortField = null, string groupBy = null, int skip = 0, int take = 20, object options = null);
    Task<SilverBusinessEntityList> GetSubController(SilverBusinessController subController, IBusinessEntity parentData, BusinessSubController subControllerConfig);
    Task<DataTable> GetLookup(string lookupName, SilverLookUpFilters filters, string solutionName = null);
    Task<List<SilverComboBoxModel>> GetLookupComboBox(SilverSolution solution, string lookupName);
    Task InsertSbeAsync(IBusinessEntity data);
    Task UpdateSbeAsync(IBusinessEntity data, bool commit = true, bool reloadSbe = true);
    Task UpsertSbeAsync(SilverBusinessEntity sbe, bool commit = true, bool reloadSbe = true);
    Task<SilverActionResult> DeleteSbeAsync(IBusinessEntity data, SilverBusinessController sbc = null, bool commit = true, bool reloadSbe = true);
    SilverActionResult DeleteSbe(IBusinessEntity data, bool commit, bool reloadSbe);
    void ExecuteExtendedMethod(string methodName, SilverBusinessEntity sbe, bool commit, bool reloadSbe);
}

/// <summary>
/// Hands out copies of the solution's configured controllers and keeps their records with RecordStore, keyed by the
/// main entity's key property.
/// </summary>
public class ControllerService(ISolutionService solutionService, IUserService userService) : IControllerService
{
    /// <summary>
    /// One list shared by every call on this instance. GetController, InsertSbeAsync,
    /// UpdateSbeAsync, ExecuteExtendedMethod and DeleteSbe clear it, so callers read it right after
    /// the call they care about.
    /// </summary>
    public Errors Errors { get; } = new();

    public SilverBusinessController GetController(string controllerName, string listName = null)
    {
        // Other methods call GetController too, so this also clears whatever they had collected
        // before the call.
        Errors.Clear();
        // The controller name is matched without regard to case; the first configured controller
        // of that name is used.
        var definition = GetCurrentSolution()?.Controllers.FirstOrDefault(c => string.Equals(c.Configuration?.Name, controllerName, StringComparison.OrdinalIgnoreCase));
        if (definition == null)
        {
            Errors.Add(new Error($"Controller {controllerName} not found!"));
            return null;
        }
        // Works on a copy so setting the list name and mappings below leaves the configured
        // controller untouched.
        var sbc = Copy(definition);
        sbc.BusinessEntityListName = listName;
        // A listName matching none of the list configurations (or null) keeps the default
        // MainListConfiguration.
        var list = sbc.Configuration.ListConfigurations.FirstOrDefault(l => string.Equals(l.Name, listName, StringComparison.OrdinalIgnoreCase));
        if (list != null)
            sbc.Configuration.MainListConfiguration = list;
        // A property's mapping refers to its base column (Mapping.Base), unless it names one of its own.
        foreach (var property in sbc.MainBusinessEntity.Data.Properties.Where(p => p.Base?.Mapping != null && p.Mapping.Base?.BaseEntityPropertyName == null))
            property.Mapping.Base = property.Base.Mapping;
        // The main list is built after the list choice, so it uses the chosen configuration.
        sbc.MainList = sbc.InstantiateSilverBusinessEntityList(sbc.Configuration.MainListConfiguration);
        return sbc;
    }

    public SilverBusinessController GetController(IBusinessEntity entity, string listName = null)
    {
        // Found by the name of the main entity's configuration, then resolved by controller name
        // so the copy gets the same list and mapping setup.
        var definition = GetCurrentSolution()?.Controllers.FirstOrDefault(c => c.MainBusinessEntity?.Data?.Configuration?.Name == entity?.Configuration?.Name);
        // An entity of no known controller gives null without adding an error here.
        return definition == null ? null : GetController(definition.Configuration.Name, listName);
    }

    public IEnumerable<string> GetControllersName() => GetCurrentSolution()?.Controllers.Select(c => c.Configuration.Name) ?? [];

    public SilverSolution GetCurrentSolution() => solutionService.GetCurrentSolution();

    public SilverBusinessController GetUserBusinessController()
    {
        // The controller named as UserController in the solution's user management; without a
        // solution or name there is none.
        string name = GetCurrentSolution()?.Configuration.SolutionUserManagement.UserController;
        return name == null ? null : GetController(name);
    }

    public async Task<SilverBusinessEntity> GetUserSbeAsync()
    {
        var sbc = GetUserBusinessController();
        var user = userService.GetLoggedInUser();
        // The logged-in user's CurrentUser is used as the record key.
        return sbc == null || user == null ? null : await GetSbeAsync(sbc, user.CurrentUser);
    }

    public Task<SilverBusinessEntity> GetNewSbe(SilverBusinessController sbc, IBusinessEntity values = null)
    {
        // The new entity starts in EditModes.New with its mapping flags applied.
        var sbe = Fresh(sbc, EditModes.New);
        // Every property is set: it takes the value of the same-named property of values, and null
        // when values is null or lacks that property.
        foreach (var property in sbe.Data.Properties)
            property.Value = values?.Property(property.Name)?.Value;
        return Task.FromResult(sbe);
    }

    public Task<SilverBusinessEntity> GetNewSbe(string controllerName)
    {
        // An unknown controller name gives null, with the not-found error left in Errors.
        var sbc = GetController(controllerName);
        return sbc == null ? Task.FromResult<SilverBusinessEntity>(null) : GetNewSbe(sbc);
    }

    public async Task<SilverBusinessEntity> GetSbeAsync(string controllerName, string id)
    {
        // An unknown controller gives null rather than a NotFound entity.
        var sbc = GetController(controllerName);
        return sbc == null ? null : await GetSbeAsync(sbc, id);
    }

    /// <summary>The record whose key is id; when there is none, an entity marked NotFound with the error.</summary>
    public Task<SilverBusinessEntity> GetSbeAsync(SilverBusinessController sbc, string id)
    {
        // Records are compared by the text of the main entity's key property.
        var keyName = sbc.MainBusinessEntity.Data.KeyProperty?.Name;
        // A linear scan of all the entity's stored records; the first one whose key text equals id
        // is taken.
        var record = RecordStore.Read(GetCurrentSolution(), EntityName(sbc)).FirstOrDefault(r => KeyOf(r, keyName) == id);
        if (record != null)
        {
            var sbe = ToSbe(sbc, record);
            // Lookup properties of the found record get their display text before it is returned.
            ShowLookUpTexts([sbe]);
            return Task.FromResult(sbe);
        }
        // A missing record still gives an entity, in View mode and flagged NotFound, with the
        // error on the entity itself and not in Errors.
        var missing = Fresh(sbc, EditModes.View);
        missing.NotFound = true;
        missing.Errors.Add(new Error($"{sbc.Configuration.Name} with id {id} not found!"));
        return Task.FromResult(missing);
    }

    /// <summary>One page (skip, take) of the records matching every search field (those naming no property are ignored), in the sort order; Base.SelectCount is the number matching.</summary>
    public Task<SilverBusinessEntityList> GetSbelAsync(SilverBusinessController sbc, List<SearchFieldModel> searchFields = null, SortFieldsModel sortField = null, string groupBy = null, int skip = 0, int take = 20, object options = null)
    {
        // Each search field adds another filter, so a record must match every field to be kept.
        IEnumerable<Dictionary<string, object>> records = RecordStore.Read(GetCurrentSolution(), EntityName(sbc));
        foreach (var field in searchFields ?? [])
        {
            // The field's property is looked up on the main entity; a field naming no known
            // property adds no filter.
            string name = sbc.MainBusinessEntity.Data.Property(field.PropertyName ?? "")?.Name;
            if (name != null)
                records = records.Where(r => SearchRules.Matches(field, r.GetValueOrDefault(name)));
        }
        // A groupBy sorts first, so records of the same group stay together.
        if (!string.IsNullOrEmpty(groupBy))
            records = records.OrderBy(r => r.GetValueOrDefault(groupBy), SearchRules.ValueComparer);
        if (!string.IsNullOrEmpty(sortField?.Name))
        {
            // After a groupBy sort the sequence is ordered, so the sort field is applied with
            // ThenBy and orders the records inside each group.
            var ordered = records as IOrderedEnumerable<Dictionary<string, object>>;
            Func<Dictionary<string, object>, object> key = r => r.GetValueOrDefault(sortField.Name);
            // Only the text "descending", in any case, reverses the order; any other direction
            // sorts ascending.
            bool descending = string.Equals(sortField.Direction, "descending", StringComparison.OrdinalIgnoreCase);
            records = ordered == null
                ? descending ? records.OrderByDescending(key, SearchRules.ValueComparer) : records.OrderBy(key, SearchRules.ValueComparer)
                : descending ? ordered.ThenByDescending(key, SearchRules.ValueComparer) : ordered.ThenBy(key, SearchRules.ValueComparer);
        }
        // Materialized once, so the count and the page come from the same filtered and sorted
        // records.
        var matching = records.ToList();
        // The list uses the controller's MainList configuration when the controller has one, and
        // the default main list configuration otherwise.
        var list = sbc.InstantiateSilverBusinessEntityList(sbc.MainList?.Configuration ?? sbc.Configuration.MainListConfiguration);
        // SelectCount is the number of all matching records, not the page size. With 45 matches,
        // skip 40 and take 20, the list holds 5 entities and SelectCount is 45.
        list.Base.SelectCount = matching.Count;
        list.AddRange(matching.Skip(skip).Take(take).Select(r => ToSbe(sbc, r)));
        ShowLookUpTexts(list);
        return Task.FromResult(list);
    }

    public async Task<SilverBusinessEntityList> GetSbelAsync(string controllerName, List<SearchFieldModel> searchFields = null, SortFieldsModel sortField = null, string groupBy = null, int skip = 0, int take = 20, object options = null)
    {
        var sbc = GetController(controllerName);
        // When the controller is unknown, GetController has just put the not-found error in
        // Errors; it is copied into the empty list.
        return sbc == null ? new SilverBusinessEntityList { Errors = [.. Errors] } : await GetSbelAsync(sbc, searchFields, sortField, groupBy, skip, take, options);
    }

    /// <summary>All records of the sub controller whose link property holds the parent's key; null without a sub controller.</summary>
    public async Task<SilverBusinessEntityList> GetSubController(SilverBusinessController subController, IBusinessEntity parentData, BusinessSubController subControllerConfig) =>
        subController == null ? null : await GetSbelAsync(subController, [new SearchFieldModel
        {
            // An empty LinkProperty falls back to the parent's key property name. Along with the
            // EQ operator and the parent's key and take of int.MaxValue, this returns every child
            // record of the parent.
            PropertyName = string.IsNullOrEmpty(subControllerConfig.LinkProperty) ? parentData.KeyProperty?.Name : subControllerConfig.LinkProperty,
            Operator = "EQ",
            Value = parentData.EntityIdentifier ?? ""
        }], take: int.MaxValue);

    /// <summary>
    /// The rows of the lookup named lookupName: the key and display columns (and the calculated display column when used) of the
    /// stored records of its Domains.OleDB.TableName. A filter whose FieldValueFunction is one of the lookup's Where.Appends keeps the
    /// records whose append FieldName meets the filter's value (an empty value: those with an empty field). Unknown lookup: no rows, Errors.
    /// </summary>
    public Task<DataTable> GetLookup(string lookupName, SilverLookUpFilters filters, string solutionName = null)
    {
        // A named solution is taken from SilverApplication.Instance; without an instance, or when
        // it gives nothing, the current solution is used.
        var solution = solutionName == null ? GetCurrentSolution() : SilverApplication.Instance?.GetCurrentSolution(solutionName) ?? GetCurrentSolution();
        var lookUp = FindLookUp(solution, lookupName);
        if (lookUp == null)
        {
            // Errors is not cleared here, so this error is added to any already there.
            Errors.Add(new Error($"Lookup {lookupName} not found!"));
            return Task.FromResult(new DataTable(lookupName));
        }
        return Task.FromResult(Lookup(solution, lookUp, filters));
    }

    /// <summary>The lookup's rows as combo items: key and display (or calculated display) text.</summary>
    public async Task<List<SilverComboBoxModel>> GetLookupComboBox(SilverSolution solution, string lookupName)
    {
        // Resolved again here for its column names; the table itself comes from GetLookup.
        var lookUp = FindLookUp(solution, lookupName)?.LookUpDomainBase;
        // The solution's name is passed on so GetLookup reads the lookup from this same solution.
        var table = await GetLookup(lookupName, null, solution?.Configuration.Name);
        // An unknown lookup gives no items; GetLookup has already added its error.
        return lookUp == null ? [] : table.Rows.Cast<DataRow>().Select(r => new SilverComboBoxModel { StringValue = r[lookUp.DataKeyColumnName].ToString(), Text = r[DisplayColumn(lookUp)].ToString() }).ToList();
    }

    /// <summary>
    /// Searches the input lookups on the main entity properties of every controller, matching the
    /// name without regard to case; the first one found is used.
    /// </summary>
    private static LookUpConfiguration FindLookUp(SilverSolution solution, string name) =>
        solution?.Controllers.SelectMany(c => c.MainBusinessEntity?.Data?.Properties ?? []).Select(p => p.Mapping?.Input?.LookUp)
            .FirstOrDefault(l => l?.Name != null && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// With UseCalculatedDisplayData the computed column supplies the text, otherwise the plain
    /// display column does.
    /// </summary>
    private static string DisplayColumn(LookUpDomainBase domain) => domain.UseCalculatedDisplayData ? domain.CalculatedDisplayDataHeader : domain.DisplayDataColumnName;

    private static DataTable Lookup(SilverSolution solution, LookUpConfiguration lookUp, SilverLookUpFilters filters)
    {
        var domain = lookUp.LookUpDomainBase;
        IEnumerable<Dictionary<string, object>> records = RecordStore.Read(solution, lookUp.Domains.OleDB.TableName);
        foreach (var filter in filters ?? [])
        {
            // A filter is tied to a record field only through a Where append with the same
            // FieldValueFunction.
            string field = lookUp.Domains.OleDB.QueryExtensions.Where.Appends.FirstOrDefault(a => a.FieldValueFunction == filter.FieldValueFunction)?.FieldName;
            // "=" is turned into "EQ"; every other operator goes to SearchRules.Matches unchanged.
            var wanted = new SearchFieldModel { Operator = filter.Operator == "=" ? "EQ" : filter.Operator, Value = filter.Value };
            // A filter whose function matches no append adds no condition.
            if (field != null)
                records = records.Where(r => string.IsNullOrEmpty(filter.Value) ? string.IsNullOrEmpty(Convert.ToString(r.GetValueOrDefault(field))) : SearchRules.Matches(wanted, r.GetValueOrDefault(field)));
        }
        var table = new DataTable(lookUp.Name) { Locale = System.Globalization.CultureInfo.InvariantCulture };
        // Null entries are dropped, and Distinct avoids a second column when the display column is
        // the key column.
        foreach (string column in new[] { domain.DataKeyColumnName, domain.DisplayDataColumnName, domain.UseCalculatedDisplayData ? domain.CalculatedDisplayDataHeader : null }.Where(c => c != null).Distinct())
            table.Columns.Add(column);
        foreach (var record in records)
        {
            var row = table.NewRow();
            row[domain.DataKeyColumnName] = KeyOf(record, domain.DataKeyColumnName);
            // When the display column is the key column, its cell has already been set.
            if (domain.DisplayDataColumnName != domain.DataKeyColumnName)
                row[domain.DisplayDataColumnName] = KeyOf(record, domain.DisplayDataColumnName);
            if (domain.UseCalculatedDisplayData)
                row[domain.CalculatedDisplayDataHeader] = table.Compute(Expressions.Fill(domain.CalculatedDisplayData, name => record.GetValueOrDefault(name)), null);
            table.Rows.Add(row);
        }
        return table;
    }

    /// <summary>Sets each lookup property's LookUpValue to the display text of the record its value names (shown in views and lists).</summary>
    private void ShowLookUpTexts(IEnumerable<SilverBusinessEntity> sbes)
    {
        // A table is built once per lookup name and table within this call, then reused for every
        // property that shares it.
        var tables = new Dictionary<(string, string), DataTable>();
        // Only properties with a lookup table and a non-empty value are looked up.
        foreach (var property in sbes.SelectMany(s => s.Data.Properties).Where(p => p.Mapping?.Input?.LookUp?.Domains.OleDB.TableName != null && p.ValueToString != ""))
        {
            var lookUp = property.Mapping.Input.LookUp;
            if (!tables.TryGetValue((lookUp.Name, lookUp.Domains.OleDB.TableName), out var table))
                tables[(lookUp.Name, lookUp.Domains.OleDB.TableName)] = table = Lookup(GetCurrentSolution(), lookUp, null);
            // The property's value text is compared with the key column text; when no row matches,
            // LookUpValue becomes null.
            property.LookUpValue = table.Rows.Cast<DataRow>().FirstOrDefault(r => r[lookUp.LookUpDomainBase.DataKeyColumnName].ToString() == property.ValueToString)?[DisplayColumn(lookUp.LookUpDomainBase)];
        }
    }

    /// <summary>Stores a new record; an empty key gets the next number (numeric keys) or a new GUID.</summary>
    public Task InsertSbeAsync(IBusinessEntity data)
    {
        // Errors is cleared first, so after the call it holds only this insert's problems.
        Errors.Clear();
        var sbc = GetController(data);
        if (sbc == null) return Task.CompletedTask;
        // The key property object is changed inside the store callback, so a number or GUID given
        // to it is kept on the caller's entity.
        var key = data.KeyProperty;
        RecordStore.Change(GetCurrentSolution(), EntityName(sbc), records =>
        {
            // Numeric keys give the highest key plus one, with unparsable keys counted as 0. Keys
            // "3", "7" and "x" give 8, and an empty store gives 1. Other key types get a GUID
            // written without dashes.
            if (key != null && string.IsNullOrEmpty(key.ValueToString))
                key.Value = key.MappingDataType == "int"
                    ? records.Select(r => long.TryParse(KeyOf(r, key.Name), out long n) ? n : 0).DefaultIfEmpty(0).Max() + 1
                    : Guid.NewGuid().ToString("N");
            // A key that is given or generated but already stored is refused with an error, and
            // nothing is added.
            if (key != null && records.Any(r => KeyOf(r, key.Name) == key.ValueToString))
                Errors.Add(new Error($"A record with key {key.ValueToString} exists already."));
            else
                records.Add(ToRecord(data));
            // The insert needs no result from the change, so 0 is returned.
            return 0;
        });
        // Only a stored record moves to View mode; after a refused one the entity stays as it was.
        if (Errors.Count == 0) data.EditMode = EditModes.View;
        return Task.CompletedTask;
    }

    public Task UpdateSbeAsync(IBusinessEntity data, bool commit = true, bool reloadSbe = true)
    {
        Errors.Clear();
        var sbc = GetController(data);
        if (sbc == null) return Task.CompletedTask;
        string keyName = data.KeyProperty?.Name;
        bool found = RecordStore.Change(GetCurrentSolution(), EntityName(sbc), records =>
        {
            // The record with the entity's identifier is replaced as a whole, so fields missing
            // from the entity are dropped.
            int index = records.FindIndex(r => KeyOf(r, keyName) == data.EntityIdentifier);
            if (index >= 0) records[index] = ToRecord(data);
            // The callback's bool tells whether a record was replaced.
            return index >= 0;
        });
        if (!found) Errors.Add(new Error($"{sbc.Configuration.Name} with id {data.EntityIdentifier} not found!"));
        return Task.CompletedTask;
    }

    /// <summary>
    /// New, AddNew and Create modes insert; every other mode updates the existing record.
    /// </summary>
    public Task UpsertSbeAsync(SilverBusinessEntity sbe, bool commit = true, bool reloadSbe = true) =>
        sbe.Data.EditMode is EditModes.New or EditModes.AddNew or EditModes.Create ? InsertSbeAsync(sbe.Data) : UpdateSbeAsync(sbe.Data, commit, reloadSbe);

    public void ExecuteExtendedMethod(string methodName, SilverBusinessEntity sbe, bool commit, bool reloadSbe)
    {
        // The method is found on the controller of the entity's type, by its exact name.
        var method = GetController(sbe.Data)?.ExtendedMethods.FirstOrDefault(m => m.Name == methodName);
        Errors.Clear();
        if (method == null)
        {
            Errors.Add(new Error($"The method {methodName} is not available."));
            return;
        }
        // Each Set entry names a property and an expression, which is computed against the entity
        // as the earlier entries have left it.
        foreach (var set in method.Configuration.Set)
            sbe.Data.Property(set.Key).Value = Expressions.Compute(set.Value, sbe.Data);
        // UpdateSbeAsync finishes without awaiting anything, so blocking on it here does not wait.
        UpdateSbeAsync(sbe.Data, commit, reloadSbe).GetAwaiter().GetResult();
    }

    public Task<SilverActionResult> DeleteSbeAsync(IBusinessEntity data, SilverBusinessController sbc = null, bool commit = true, bool reloadSbe = true) =>
        Task.FromResult(DeleteSbe(data, commit, reloadSbe));

    public SilverActionResult DeleteSbe(IBusinessEntity data, bool commit, bool reloadSbe)
    {
        Errors.Clear();
        var sbc = GetController(data);
        string keyName = data.KeyProperty?.Name;
        // RemoveAll's count of removed records is passed back through the store callback.
        int removed = sbc == null ? 0 : RecordStore.Change(GetCurrentSolution(), EntityName(sbc), records => records.RemoveAll(r => KeyOf(r, keyName) == data.EntityIdentifier));
        if (sbc != null && removed == 0) Errors.Add(new Error($"{sbc.Configuration.Name} with id {data.EntityIdentifier} not found!"));
        // A successful delete sets the entity to View mode.
        if (Errors.Count == 0) data.EditMode = EditModes.View;
        // Success only when Errors is empty; the errors are copied into the result.
        return new SilverActionResult { Result = Errors.Count == 0 ? SilverActionResult.SilverActionsResults.Success : SilverActionResult.SilverActionsResults.error, Errors = [.. Errors] };
    }

    private static string EntityName(SilverBusinessController sbc) => sbc.MainBusinessEntity.Data.Configuration.Name;

    /// <summary>
    /// Invariant culture keeps a key's text the same on every server culture; a null key name or a
    /// missing field gives null.
    /// </summary>
    private static string KeyOf(Dictionary<string, object> record, string keyName) =>
        keyName != null && record.TryGetValue(keyName, out object value) ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;

    /// <summary>
    /// Properties without a name are skipped; ToDictionary throws when two properties share a name.
    /// </summary>
    private static Dictionary<string, object> ToRecord(IBusinessEntity data) =>
        data.Properties.Where(p => p.Name != null).ToDictionary(p => p.Name, p => p.Value);

    /// <summary>A stored record, in EditModes.Edit: it exists and may be edited.</summary>
    private static SilverBusinessEntity ToSbe(SilverBusinessController sbc, Dictionary<string, object> record)
    {
        // Stored records come back in Edit mode: they exist already, so a later upsert updates
        // them.
        var sbe = Fresh(sbc, EditModes.Edit);
        foreach (var property in sbe.Data.Properties)
        {
            // A field missing from the record gives the property null.
            object value = record.GetValueOrDefault(property.Name ?? "");
            // Bytes (data type oledbimage, e.g. a Database-stored file) are kept in the JSON record as base64 text.
            property.Value = value is string text && property.Base?.Mapping?.DataType == "oledbimage" ? Convert.FromBase64String(text) : value;
        }
        return sbe;
    }

    /// <summary>A copy of the main entity in the given mode, its properties flagged required, read-only or hidden as their mappings say.</summary>
    private static SilverBusinessEntity Fresh(SilverBusinessController sbc, EditModes mode)
    {
        // A copy of the main entity, so the flags and values set below stay on this entity only.
        var sbe = Copy(sbc.MainBusinessEntity);
        sbe.Data.EditMode = mode;
        foreach (var property in sbe.Data.Properties)
        {
            // The |= means a mapping can add the required, read-only and hidden flags but never
            // clear one already set on the entity.
            property.Required |= property.Mapping?.Input?.Required == true;
            property.ReadOnly |= property.Mapping?.Input?.ReadOnly == true;
            property.HideFromUI |= property.Mapping?.HideFromUI == true;
        }
        return sbe;
    }

    /// <summary>A deep copy of a configured object, so a caller's changes never reach the solution's configuration.</summary>
    private static T Copy<T>(T configured) =>
        JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(configured, SilverApplication.JsonSettings), SilverApplication.JsonSettings);
}
