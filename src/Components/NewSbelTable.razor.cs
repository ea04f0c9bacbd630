namespace Silver.Blazor.Components;

using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;

using Syncfusion.Blazor.Grids;

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

using Blazored.Modal.Services;
using Blazored.Toast.Services;

using Microsoft.AspNetCore.Components;

using Silver.Services;

public partial class NewSbelTable : Microsoft.AspNetCore.Components.ComponentBase
{
    /// <summary>
    /// Context Menu Items based on the BC
    /// </summary>
    public List<ContextMenuItemModel> ContextMenuItems { get; set; }

    public List<ContextMenuItemModel> AllContextMenuItems { get; set; }

    /// <summary>
    /// If true, a loading visualisation will be displayed whilst the component obtains the related resources it requires
    /// </summary>
    public bool IsLoading { get; set; } = false;

    /// <summary>
    /// Controller of the given table for which all actions will be performed
    /// </summary>
    public SilverBusinessController SilverBC { get; set; }

    /// <summary>
    /// When this parameter is used, it will automatically instansiate the relevant BC and pass it to the SBEL
    /// </summary>
    [Parameter]
    public string ControllerName { get; set; }

    /// <summary>
    /// SBEL holding the items to display in the table
    /// </summary>
    [Parameter]
    public SilverBusinessEntityList Sbel { get; set; }

    /// <summary>
    /// Returns a filtered sbel-based on the Searchfields.
    /// SearchFields is based on the SearchFieldModel that is also used within the SearchFormViewModel
    /// </summary>
    [Parameter]
    public List<SearchFieldModel> SearchFields { get; set; }

    /// <summary>
    /// Entity Underlying for the User-Interface
    /// </summary>
    private IBusinessEntity EntityRefrence { get; set; } = null;

    /// <summary>
    /// Create a new Silver Business Object based on a given Controller
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // This resets on every parameter set. With no ControllerName it stays empty and
        // EntityRefrence stays null, so the grid is not rendered.
        this.ContextMenuItems = new();

        if (this.ControllerName != null)
        {
            this.SilverBC = this.controllerService.GetController(this.ControllerName);
            await GetContextMenuItems();

            // If no SBEL has been given, instansiate a new SbelEmpty object
            if (Sbel == null && !SbelIsGiven)
            {
                Console.WriteLine("");
                this.Sbel = this.SilverBC.InstantiateSilverBusinessEntityList(this.SilverBC.MainList.Configuration);
            }

            this.EntityRefrence = this.SilverBC.MainBusinessEntity.Data;
            // The image fields are left out of the normal columns in the markup and shown together
            // in one thumbnail column instead.
            this.hasThumbnailColumn = this.EntityRefrence.ListFields.Any(x => x.Mapping.DataType == "oledbimage");
        }

        StateHasChanged();
    }

    /// <summary>
    /// EventCallback for item selection
    /// </summary>
    [Parameter]
    public EventCallback<SilverBusinessEntity> OnItemSelection { get; set; }

    /// <summary>
    /// Sbel loaded call
    /// </summary>
    [Parameter]
    public Action<SilverBusinessEntityList> OnSbelLoaded { get; set; }

    /// <summary>
    /// Select an item and return it to eventcallback
    /// </summary>
    /// <param name="keyIdentifier"></param>
    /// <returns></returns>
    public async Task SelectItem(string keyIdentifier)
    {
        // If no entity carries the identifier, null is passed to the callback.
        var selectedSbe =
            this.Sbel.Where(x => x.Data.EntityIdentifier == keyIdentifier)
            .FirstOrDefault();

        await this.OnItemSelection.InvokeAsync(selectedSbe);
    }

    private async Task GetContextMenuItems() => await Task.Run(() =>
    {
        this.ContextMenuItems = new();
        this.ContextMenuItems.Add(new ContextMenuItemModel { Id = "edit", Target = ".e-content", Text = "Edit" });
        this.ContextMenuItems.Add(new ContextMenuItemModel { Id = "delete", Target = ".e-content", Text = "Delete" });

        // AllContextMenuItems is the master list that OnContextMenuOpen filters. Edit and delete
        // come first, then non-inline extended methods, then inline ones, and that order is the
        // menu order.
        this.AllContextMenuItems = new();
        this.AllContextMenuItems.AddRange(ContextMenuItems);

        var extendedMethodContextMenu = this.SilverBC.ExtendedMethods.Where(x => !x.Configuration.Inline);
        if (extendedMethodContextMenu.Count() > 0)
        {
            foreach (var extendedMethod in extendedMethodContextMenu)
            {
                this.AllContextMenuItems.Add(new ContextMenuItemModel { Id = extendedMethod.Name, Text = extendedMethod.Name, Target = ".e-content" });
            }
        }

        var extendedMethodInline = this.SilverBC.ExtendedMethods.Where(x => x.Configuration.Inline);
        if (extendedMethodInline.Count() > 0)
        {
            foreach (var extendedMethod in extendedMethodInline)
            {
                this.AllContextMenuItems.Add(new ContextMenuItemModel { Id = extendedMethod.Name, Text = extendedMethod.Name, Target = ".e-content" });
            }
        }
    });

    private void OnSelectionChange(IEnumerable<Dictionary<string, object>> selectedItems)
    {
        if (selectedItems.Count() > 0)
        {
            // Only the first selected row's "Id" value is used, and it is read as a string.
            var id = selectedItems.ToArray()[0]["Id"] as string;
            SelectItem(id).GetAwaiter();
        }
    }

    public void OnContextMenuOpen(ContextMenuOpenEventArgs<ExpandoObject> args)
    {
        dynamic row = args.RowInfo.RowData;
        var id = row.EntityIdentifier;
        this.ContextMenuItems = new();

        var currentItemSelection = this.Sbel.Where(x => x.Data.EntityIdentifier == id)
            .FirstOrDefault();

        var contextMenuItemStorage = new List<ContextMenuItemModel>();
        var extendedMethodContextMenuStorage = new List<ContextMenuItemModel>();

        // The visible menu is rebuilt from the master list on every open, so it always reflects
        // the clicked row's permissions.
        foreach (var item in AllContextMenuItems)
        {
            if (item.Id == "delete" && currentItemSelection.Data.DeletePermission())
            {
                contextMenuItemStorage.Add(item);
            }
            else if (item.Id == "edit" && currentItemSelection.Data.UpdatePermission())
            {
                contextMenuItemStorage.Add(item);
            }
            else
            {
                // An "edit" or "delete" item without permission also ends up here, so it only
                // shows if an extended method with that exact name passes pre-validation.
                var extendedMethod = this.SilverBC.ExtendedMethods
                    .Where(x => x.Name == item.Id)
                    .FirstOrDefault();

                if (extendedMethod != null && this.SilverBC.PreValidateExtendedMethod(currentItemSelection, extendedMethod.Name))
                {
                    extendedMethodContextMenuStorage.Add(item);
                }
            }
        }

        ContextMenuItems.AddRange(contextMenuItemStorage);

        // The separator is added only when at least one extended method survives, so the menu
        // never ends with a lone divider.
        if (extendedMethodContextMenuStorage.Count > 0)
        {
            this.ContextMenuItems.Add(new ContextMenuItemModel { Separator = true });
            this.ContextMenuItems.AddRange(extendedMethodContextMenuStorage);
        }
    }

    /// <summary>
    /// Handling contextmenu with edit or delete events
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public async Task OnContextMenuClick(ContextMenuClickEventArgs<ExpandoObject> args)
    {
        dynamic row = args.RowInfo.RowData;
        var id = row.EntityIdentifier;
        if (args.Item.Id == "edit")
        {
            await this.SelectItem(id);
        }
        else if (args.Item.Id == "delete")
        {
            await Delete(this.Sbel.Where(x => x.Data.EntityIdentifier == id).FirstOrDefault());
        }
        else
        {
            var extendedMethod = this.SilverBC.ExtendedMethods
                .Where(x => x.Name == args.Item.Id)
                .FirstOrDefault();
        }
    }

    #region Update and Delete Code

    /// <summary>
    /// Direct SBEL updating from outside if necessary
    /// </summary>
    public void CallRefresh()
    {
        // sfGridObj is only set once the grid has rendered, which needs a ControllerName.
        if (this.sfGridObj != null)
        {
            this.sfGridObj.Refresh();
            StateHasChanged();
        }
    }

    private async Task Delete(SilverBusinessEntity sbe)
    {
        var result = await Task.FromResult(this.controllerService.DeleteSbe(sbe.Data, false, false));
        // The row is removed from the local list only after a successful delete. The refresh then
        // reloads the grid through the adaptor.
        if (result.Result == SilverActionResult.SilverActionsResults.ExecutionSuccessful)
        {
            this.Sbel.Remove(sbe);
            this.sfGridObj.Refresh();
        }
    }

    public async Task RecordDoubleClickHandler(RecordDoubleClickEventArgs<ExpandoObject> args)
    {
        dynamic row = args.RowData;
        var id = row.EntityIdentifier;
        await this.SelectItem(id);
    }

    /// <summary>
    /// When the SBEL has been updaed we call this event
    /// and update the IBE class.
    /// </summary>
    /// <param name="sbel"></param>
    public void SbelUpdated(SilverBusinessEntityList sbel)
    {
        // The data adaptor pushes each loaded list here and it replaces Sbel, so identifier
        // lookups for menus, thumbnails and deletes search the rows the adaptor last delivered.
        this.Sbel = sbel;
        this.OnSbelLoaded?.Invoke(sbel);
    }

    #endregion

    #region Thumbnail Image

    public byte[] GetRowImage(object context)
    {
        if (context != null)
        {
            var dataRowId = ((dynamic)context).EntityIdentifier;
            var selectedSbe = this.Sbel
                .Where(x => x.Data.EntityIdentifier == dataRowId)
                .FirstOrDefault();

            if (selectedSbe != null)
            {
                // Only the first "oledbimage" property of the matching entity is shown. Null is
                // returned when the row has no match in Sbel or no image property.
                var thumbnail = selectedSbe.Data.Properties
                    .Where(x => x.Mapping.DataType == "oledbimage")
                    .FirstOrDefault();

                if (thumbnail != null)
                {
                    return (byte[])thumbnail.Value;
                }
            }
        }

        return null;
    }

    #endregion

    #region Custom Events for CheckboxColumn

    public bool IsChecked(object context, BusinessEntityProperty sbep)
    {
        if (context != null)
        {
            var dataRow = context as ExpandoObject;
            var result = dataRow.Where(x => x.Key == sbep.BaseMappingBaseEntityPropertyName).FirstOrDefault();
            // A boolean column is ticked only when the value's text is exactly "1". Values such as
            // "True" or "0" and missing keys all show unticked.
            if (result.Value != null)
            {
                if (result.Value.ToString() == "1")
                    return true;
            }
        }

        return false;
    }

    #endregion
}
