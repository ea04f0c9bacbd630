/*
 * Loads a list of business entities, either by searching through a controller named by a parameter
 * or from a list passed in, and turns each entity's data into an ExpandoObject row for a
 * Syncfusion grid. Row selection, double-click and context-menu actions become item-selection
 * callbacks or deletions. OnParametersSetAsync calls GetData, which resolves the controller and
 * list and builds the menu items, then calls GetItems to search, notify the parent and rebuild the
 * rows. currentTableState records the controller last shown, so persisted grid layout is reset
 * only when it changes.
 */
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessControllers.Base;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Services;
using SilverExtentions;
using Syncfusion.Blazor.Grids;

namespace Silver.Blazor.Components;

public partial class SbelTable : ComponentBase
{
    [Inject] private IAppState appState { get; set; }
    [Inject] private IToastService toastService { get; set; }
    [Inject] private Blazored.Modal.Services.IModalService modalService { get; set; }
    [Inject] private IControllerService controllerService { get; set; }
    /// <summary>
    /// Rows rebuilt from Sbel by CreateTableFromSbel; each row carries EntityIdentifier, which the
    /// row handlers below read back.
    /// </summary>
    public List<System.Dynamic.ExpandoObject> table;
    private List<Dictionary<string, dynamic>> Data { get; set; } = new List<Dictionary<string, dynamic>>();
    private int currentPage = 1;

    public int PageSize { get; set; } = 10;

    [Parameter]
    public bool SbelIsGiven { get; set; } = false;
    /// <summary>
    /// Starts empty, so the first parameter set with any non-empty ControllerName triggers a load.
    /// </summary>
    private string currentTableState = "";

    public List<ContextMenuItemModel> ContextMenuItems { get; set; }
    public List<ContextMenuItemModel> AllContextMenuItems { get; set; }
    public bool IsLoading { get; set; }

    public int CurrentPage
    {
        get {
            return currentPage;
        }
        set
        {
            currentPage = value;
            // GetItems is started but not awaited, so the setter returns before the reload
            // finishes.
            GetItems().GetAwaiter();
        }
    }

    /// <summary>
    /// Integer division drops any partial page: Total 25 with PageSize 10 gives 2.
    /// </summary>
    public int PageCount => Total / PageSize;
    public int Total { get; set; }
    public SilverBusinessController SilverBC { get; set; }

    [Parameter]
    public string ControllerName { get; set; }
    [Parameter]
    public SilverBusinessEntityList Sbel { get; set; }
    [Parameter]
    public List<SearchFieldModel> SearchFields { get; set; }

    public DataTable SbelDataTable { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        // A supplied list is reloaded on every parameter set; controller-driven loading happens
        // only when ControllerName differs from the one last loaded.
        if(SbelIsGiven  || currentTableState != ControllerName)
        {
            await GetData();
            StateHasChanged();
        }
    }
    private SfGrid<ExpandoObject> sfGridObj;
    private SilverLoading LoadingObj;

    public async Task GetData()
    {
        SbelDataTable = null;
        IsLoading = true;

        if (!SbelIsGiven)
        {
            // With a null ControllerName, SilverBC keeps whatever controller it already held, and
            // the next line uses it.
            if (ControllerName != null)
                SilverBC = controllerService.GetController(ControllerName);

            // A fresh list from the controller's main list configuration replaces any Sbel
            // parameter value.
            Sbel = SilverBC.InstantiateSilverBusinessEntityList(SilverBC.Configuration.MainListConfiguration);
            // Menu items are built only on this path; with SbelIsGiven they keep their previous
            // contents.
            await GetContextMenuItems();
        }

        await GetItems(SearchFields);
        IsLoading = false;
    }

    [Parameter]
    public EventCallback<SilverBusinessEntity> OnItemSelection { get; set; }
    [Parameter]
    public EventCallback<bool> OnSbelLoaded { get; set; }

    public async Task SelectItem(string keyIdentifier)
    {
        // No match gives null, which is still passed to OnItemSelection.
        var selectedSbe = Sbel.Where(x => x.Data.EntityIdentifier == keyIdentifier).FirstOrDefault();

        await OnItemSelection.InvokeAsync(selectedSbe);
    }

    public async Task GetItems(List<SearchFieldModel> searchFields = null)
    {
        await Task.Run(() =>
        {
            // With SbelIsGiven the list is used as supplied and no search runs.
            if (!SbelIsGiven)
            {
                var sbe = SilverBC.MainBusinessEntity.MakeSearchEntity();
                if (searchFields != null)
                {
                    foreach (var searchField in searchFields)
                    {
                        // Each field sets value and operator on its named property; a later field
                        // for the same property overwrites an earlier one.
                        sbe.Data.Property(searchField.PropertyName).Value = searchField.Value;
                        sbe.Data.Property(searchField.PropertyName).SearchOperator = searchField.Operator;
                    }
                }
                // Fills Sbel with up to 100000 entities starting at offset 0.
                Sbel.GetEntities(sbe, SilverBC.BusinessObjects, 0, 100000);
                
            }
        });
        // The parent is notified before the grid rows are rebuilt.
        await OnSbelLoaded.InvokeAsync(true);
        CreateTableFromSbel();

        if (currentTableState != ControllerName)
        {
            // If the grid has not rendered yet, no reset happens but the controller is still
            // recorded, so no reset follows later for it.
            if (sfGridObj != null)
                await sfGridObj.ResetPersistData();
            currentTableState = ControllerName;
        }

        IsLoading = false;
    }

    private void CreateTableFromSbel()
    {
        table = new List<ExpandoObject>();
        foreach (var sbe in Sbel)
        {
            table.Add(sbe.Data.GetDynamicObject());
        }
    }

    private async Task GetContextMenuItems()
    {
        await Task.Run(() =>
        {
            ContextMenuItems = new List<ContextMenuItemModel>();
            // Edit and Delete come first; extended methods follow, non-inline before inline, each
            // using its name as both Id and Text.
            ContextMenuItems.Add(new ContextMenuItemModel { Id = "edit", Target = ".e-content", Text = "Edit" });
            ContextMenuItems.Add(new ContextMenuItemModel { Id = "delete", Target = ".e-content", Text = "Delete" });

            AllContextMenuItems = new List<ContextMenuItemModel>();
            AllContextMenuItems.AddRange(ContextMenuItems);
            
            var secondaryMethods = SilverBC.ExtendedMethods.Where(x => !x.Configuration.Inline);
            if (secondaryMethods.Count() > 0)
            {
                foreach (var method in secondaryMethods)
                {
                    AllContextMenuItems.Add(new ContextMenuItemModel { Id = method.Name, Text = method.Name, Target = ".e-content" });
                }
            }

            var inlineMethods = SilverBC.ExtendedMethods.Where(x => x.Configuration.Inline);
            if (inlineMethods.Count() > 0)
            {
                foreach (var method in inlineMethods)
                {
                    AllContextMenuItems.Add(new ContextMenuItemModel { Id = method.Name, Text = method.Name, Target = ".e-content" });
                }
            }
        });
    }

    private void OnSelectionChange(IEnumerable<Dictionary<string, object>> selectedItems)
    {
        if (selectedItems.Count() > 0)
        {
            // Uses only the first selected row; "as string" yields null when the value is not a
            // string.
            var id = selectedItems.ToArray()[0]["Id"] as string;
            SelectItem(id).GetAwaiter();
        }
    }

    public void OnContextMenuOpen(ContextMenuOpenEventArgs<System.Dynamic.ExpandoObject> args)
    {
        dynamic rowData = args.RowInfo.RowData;
        dynamic id = rowData.EntityIdentifier;

        ContextMenuItems = new List<ContextMenuItemModel>();

        var sbe = Sbel.Where(x => x.Data.EntityIdentifier == id).FirstOrDefault();

        var menusToShow = new List<ContextMenuItemModel>();
        var inlineMethods = new List<ContextMenuItemModel>();

        foreach (var item in AllContextMenuItems)
        {
            // Without update permission, Edit and Delete fall to the extended-method lookup and
            // appear only if an extended method has that same name and pre-validates.
            if ((item.Id == "edit" || item.Id == "delete") && sbe.Data.UpdatePermission())
            {
                menusToShow.Add(item);
            }
            else
            {
                var ext = SilverBC.ExtendedMethods.Where(x => x.Name == item.Id).FirstOrDefault();
                if (ext is not null)
                {
                    // An extended method is offered only when the controller pre-validates it for
                    // this row's entity.
                    if (SilverBC.PreValidateExtendedMethod(sbe, ext.Name))
                    {
                        inlineMethods.Add(item);
                    }
                }
            }
        }

        ContextMenuItems.AddRange(menusToShow);

        if (inlineMethods.Count > 0)
        {
            // The separator is added only when at least one extended item survived the filtering.
            ContextMenuItems.Add(new ContextMenuItemModel { Separator = true });
            ContextMenuItems.AddRange(inlineMethods);
        }
    }

    public async Task OnContextMenuClick(ContextMenuClickEventArgs<System.Dynamic.ExpandoObject> args)
    {
        dynamic rowData = args.RowInfo.RowData;
        dynamic id = rowData.EntityIdentifier;

        if (args.Item.Id == "edit")
        {
            await SelectItem(id);
        }
        else if (args.Item.Id == "delete")
        {
            // Deletion targets the entity whose identifier matches the clicked row.
            await Delete(Sbel.Where(x => x.Data.EntityIdentifier == id).FirstOrDefault());
        }
        else {
            var method = SilverBC.ExtendedMethods.Where(x => x.Name == args.Item.Id).FirstOrDefault();
        }
    }

    private async Task Delete(SilverBusinessEntity sbe)
    {
        var actionResult = await Task.FromResult(controllerService.DeleteSbe(sbe.Data, false, false));

        // Only a successful delete removes the entity locally and rebuilds the rows; any other
        // result leaves the list unchanged.
        if (actionResult.Result == SilverActionResult.SilverActionsResults.Success)
        {
            Sbel.Remove(sbe);
            CreateTableFromSbel();
        }
    }


    public async Task RecordDoubleClickHandler(RecordDoubleClickEventArgs<System.Dynamic.ExpandoObject> args)
    {
        // Double-clicking a row has the same effect as choosing Edit from its context menu.
        dynamic rowData = args.RowData;
        dynamic id = rowData.EntityIdentifier;
        
        await SelectItem(id);
    }

}
