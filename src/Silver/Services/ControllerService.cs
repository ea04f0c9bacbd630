using System.Data;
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

/// <summary>Controllers and record storage are not configured yet: lookups find nothing and writes report an error.</summary>
public class ControllerService(ISolutionService solutionService) : IControllerService
{
    public Errors Errors { get; } = new();

    public SilverBusinessController GetController(string controllerName, string listName = null) => null;
    public SilverBusinessController GetController(IBusinessEntity entity, string listName = null) => null;
    public IEnumerable<string> GetControllersName() => [];
    public SilverSolution GetCurrentSolution() => solutionService.GetCurrentSolution();
    public SilverBusinessController GetUserBusinessController() => null;
    public Task<SilverBusinessEntity> GetUserSbeAsync() => Task.FromResult<SilverBusinessEntity>(null);
    public Task<SilverBusinessEntity> GetNewSbe(SilverBusinessController sbc, IBusinessEntity values = null) => Task.FromResult<SilverBusinessEntity>(null);
    public Task<SilverBusinessEntity> GetNewSbe(string controllerName) => Task.FromResult<SilverBusinessEntity>(null);
    public Task<SilverBusinessEntity> GetSbeAsync(string controllerName, string id) => Task.FromResult<SilverBusinessEntity>(null);
    public Task<SilverBusinessEntity> GetSbeAsync(SilverBusinessController sbc, string id) => Task.FromResult<SilverBusinessEntity>(null);

    public Task<SilverBusinessEntityList> GetSbelAsync(SilverBusinessController sbc, List<SearchFieldModel> searchFields = null, SortFieldsModel sortField = null, string groupBy = null, int skip = 0, int take = 20, object options = null) =>
        Task.FromResult(new SilverBusinessEntityList());

    public Task<SilverBusinessEntityList> GetSbelAsync(string controllerName, List<SearchFieldModel> searchFields = null, SortFieldsModel sortField = null, string groupBy = null, int skip = 0, int take = 20, object options = null) =>
        Task.FromResult(new SilverBusinessEntityList());

    public Task<SilverBusinessEntityList> GetSubController(SilverBusinessController subController, IBusinessEntity parentData, BusinessSubController subControllerConfig) =>
        Task.FromResult(new SilverBusinessEntityList());

    public Task<DataTable> GetLookup(string lookupName, SilverLookUpFilters filters, string solutionName = null) => Task.FromResult(new DataTable());
    public Task<List<SilverComboBoxModel>> GetLookupComboBox(SilverSolution solution, string lookupName) => Task.FromResult(new List<SilverComboBoxModel>());

    public Task InsertSbeAsync(IBusinessEntity data) => Unavailable();
    public Task UpdateSbeAsync(IBusinessEntity data, bool commit = true, bool reloadSbe = true) => Unavailable();
    public Task UpsertSbeAsync(SilverBusinessEntity sbe, bool commit = true, bool reloadSbe = true) => Unavailable();
    public void ExecuteExtendedMethod(string methodName, SilverBusinessEntity sbe, bool commit, bool reloadSbe) => Unavailable();

    public Task<SilverActionResult> DeleteSbeAsync(IBusinessEntity data, SilverBusinessController sbc = null, bool commit = true, bool reloadSbe = true) =>
        Task.FromResult(DeleteSbe(data, commit, reloadSbe));

    public SilverActionResult DeleteSbe(IBusinessEntity data, bool commit, bool reloadSbe)
    {
        Unavailable();
        return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.error, Errors = [.. Errors] };
    }

    private Task Unavailable()
    {
        Errors.Clear();
        Errors.Add(new Error("Records cannot be stored yet."));
        return Task.CompletedTask;
    }
}
