/*
 * Shows a paged, sortable list of business entities for the cascaded controller and reports row
 * selections back to the parent. Parameter changes, sort events, page events, page-size changes
 * and refresh calls all end in LoadSource. LoadSource looks up the controller again, fills in a
 * default sort, and requests one page from the controller service unless the parent supplies the
 * list. It then turns any list errors into notifications. IsLoading brackets each load, and
 * OnSbelLoaded receives every list fetched here or handed in through SbelUpdated.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Silver.Blazor.Components.BusinessController.CustomFields;
using Silver.Blazor.Components.BusinessController.Tables;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.ViewModels;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Core;
using Silver.Models;
using Silver.Services;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;
using System.Data;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Api;

namespace Silver.Blazor.Components.BusinessController.Tables
{
    public partial class SbelTable : SilverSolutionComponentBase
    {
        [Parameter]
        public Models.TableSelectionMode TableSelectionMode { get; set; }

        [Parameter]
        public EventCallback<SilverBusinessEntity> OnBusinessEntitySelection { get; set; }

        [CascadingParameter(Name = "IsSubController")]
        public bool IsSubController { get; set; } = false;   

        public bool IsLoading { get; set; } = false;
        [Inject]
        private IUserService userService { get; set; } = null!;

        [Inject]
        private IToastService toastService { get; set; } = null!;

        [Inject]
        private Blazored.Modal.Services.IModalService modalService { get; set; } = null!;

        [Inject]
        private IControllerService controllerService { get; set; } = null!;

        [Inject]
        private IAppState appState { get; set; } = null!;

        [CascadingParameter(Name = "SilverBC")]
        public SilverBusinessController SilverBC { get; set; } = null!;

        /// <summary>
        /// Hash code of the controller last loaded; a load on parameter set happens only when the
        /// cascaded controller's hash differs from this one.
        /// </summary>
        private int SilverBcHash;

        [Parameter]
        public SilverBusinessEntityList Sbel { get; set; }

        [Parameter]
        public int PageSize { get; set; } = 15;

        /// <summary>
        /// One-based page number; the offset sent to the service is PageNumber * PageSize -
        /// PageSize, so page 3 with size 15 skips 30 rows.
        /// </summary>
        private int PageNumber = 1;


        [Parameter]
        public bool SbelIsGiven { get; set; } = false;

        // The header menu changes the cascaded SortField in place and calls its PropertyChange(): the list reloads then.
        private SortFieldsModel sortField;
        /// <summary>
        /// Moving the OnChange subscription from the old model to the new one means only the
        /// current sort model can trigger a reload.
        /// </summary>
        private SortFieldsModel SortField { get => sortField; set { if (sortField != null) sortField.OnChange -= SortFieldChanged; sortField = value; if (value != null) value.OnChange += SortFieldChanged; } }
        private void SortFieldChanged() => InvokeAsync(LoadSource);

        private List<SortFieldsModel> SortFields { get; set; }

        private SortFieldsModel GroupBy { get; set; } = new SortFieldsModel();

        [CascadingParameter(Name = "SearchFields")]
        public List<SearchFieldModel> SearchFields { get; set; } = null!;

        private bool firstLoad = true;

        private string listViewMode = "List";

        private string gridTemplate;

        private bool hasThumbnailColumn;

        private string currentTableState = "";

        private IBusinessEntity EntityRefrence { get; set; }


        protected override async Task OnParametersSetAsync()
        {
            listViewMode = SilverBC.Configuration.MainListConfiguration.ListViewMode;
            gridTemplate = SilverBC.Configuration.MainListConfiguration.GridTemplate;

            // Each sortable list field yields two options, ascending and descending; when no field
            // is sortable, SortFields keeps its earlier value.
            if (SilverBC.MainBusinessEntity.Data.ListFields.Any(x => x.Mapping.List.AllowSorting == true))
            {
                SortFields = new List<SortFieldsModel>();
                foreach (BusinessEntityProperty field in SilverBC.MainBusinessEntity.Data.ListFields.Where(x => x.Mapping.List.AllowSorting == true))
                {
                    SortFields.Add(new SortFieldsModel() { Direction = "ascending", Name = field.Name });
                    SortFields.Add(new SortFieldsModel() { Direction = "descending", Name = field.Name });
                }
            }

            IsLoading = true;
            this.StateHasChanged();

            if (!this.SbelIsGiven)
            {
                if (this.SilverBC != null)
                {
                    PageSize = SilverBC.Configuration.MainListConfiguration.PageSize;
                    // Comparing hashes keeps repeated parameter sets for the same controller from
                    // reloading; when the parent supplies the list, nothing is fetched here at
                    // all.
                    if (SilverBC.GetHashCode() != SilverBcHash)
                    {
                        SilverBcHash = SilverBC.GetHashCode();
                        firstLoad = true;
                        if (this.Sbel == null && !SbelIsGiven)
                        {
                            Sbel = SilverBC.InstantiateSilverBusinessEntityList(SilverBC.MainList.Configuration);
                        }
                        EntityRefrence = SilverBC.MainBusinessEntity.Data;
                        await LoadSource();
                    }
                }
            }
            IsLoading = false;

        }

        public async Task SelectItem(SilverBusinessEntity silverBusinessEntity)
        {
            await OnItemSelection.InvokeAsync(silverBusinessEntity);
        }

        public async Task SortingChanged(SortFieldsModel sortField)
        {
            // The matching option from SortFields is stored rather than the argument itself; if no
            // name and direction pair matches, SortField becomes null and LoadSource rebuilds the
            // default sort.
            this.SortField = this.SortFields.FirstOrDefault(x => x.Name == sortField.Name && x.Direction == sortField.Direction);
            await LoadSource();
        }


        public async Task OnPageSizeChange(PageSizeChangedArgs arg)
        {
            // A larger page size with the old page number can point past the end, which LoadSource
            // handles by returning to page 1.
            PageSize = arg.CurrentPageSize;
            await LoadSource();
        }


        public async Task LoadSource()
        {

            // The controller is looked up again by name and list name on each load, replacing the
            // cascaded instance.
            SilverBC = controllerService.GetController(SilverBC.Name, SilverBC.BusinessEntityListName);
                
            IsLoading = true;
            this.StateHasChanged();
            // Without a chosen sort, the first property mapping flagged as order field supplies
            // the name and direction; if none is flagged, the name stays empty and no sort is
            // sent.
            if (SortField == null)
            {
                SortField = new SortFieldsModel();
                var sortingProp = this.SilverBC.MainBusinessEntity.Configuration.Base.PropertyMappings.FirstOrDefault(x => x.Order.OrderField);
                if (sortingProp != null)
                {
                    SortField.Direction = sortingProp.Order.OrderDirectionString;
                    SortField.Name = sortingProp.PropertyName;
                }
            }

            if (!SbelIsGiven)
            {
                // Sorting is passed only when SortField has a non-empty name; for example page 2
                // of size 15 requests 15 rows starting at offset 15.
                this.Sbel = await this.controllerService.GetSbelAsync(SilverBC, SearchFields, this.SortField.Name?.Length > 0 ? SortField : null, GroupBy.Name, PageNumber * PageSize - PageSize, PageSize);               
                // A page that now starts beyond the total count falls back to page 1, for example
                // after a page-size increase or a search, and page 1 is loaded instead.
                if (PageNumber > 1 && PageNumber * PageSize - PageSize >= Sbel.Base.SelectCount)
                {
                    PageNumber = 1;
                    await LoadSource();
                    return;
                }
                OnSbelLoaded?.Invoke(Sbel);
            }

            // This also runs for a list supplied by the parent; each error becomes an error
            // notification titled with its error type.
            if (Sbel.Errors.Count > 0)
            {
                foreach(var error in Sbel.Errors)
                {
                    userService.SetNotification(new Notification() { Message = error.Message, Title=error.ErrorType.ToString(), TypeOfNotification = Core.INotification.NotificationType.Error });
                }
            }
            IsLoading = false;
            this.StateHasChanged();
        }

        public async Task NavigatePage(PagerItemClickEventArgs arg)
        {
            // Only the page number changes here; LoadSource may still reset it to 1 if that page
            // lies past the total count.
            PageNumber = arg.CurrentPage;
            await LoadSource();
        }



        [Parameter]
        public EventCallback<SilverBusinessEntity> OnItemSelection { get; set; }

        [Parameter]
        public Action<SilverBusinessEntityList> OnSbelLoaded { get; set; }

        /// <summary>
        /// Only grid sorting actions cause a reload; every other request type is ignored.
        /// </summary>
        public async Task SortEvent(ActionEventArgs<System.Dynamic.ExpandoObject> args)
        {
            if (args.RequestType.Equals(Syncfusion.Blazor.Grids.Action.Sorting))
            {
                await LoadSource();
            }
        }

        public async Task SelectItem(string keyIdentifier)
        {
            // Finds the entity whose identifier matches; with no match the callback receives null.
            SilverBusinessEntity selectedSbe = this.Sbel.Where(x => x.Data.EntityIdentifier == keyIdentifier).FirstOrDefault();
            await OnItemSelection.InvokeAsync(selectedSbe);
        }

        private void OnSelectionChange(IEnumerable<Dictionary<string, object?>> selectedItems)
        {
            if (selectedItems.Count() > 0)
            {
                // Only the first selected row counts, and its key is read from the Id entry of the
                // row dictionary.
                string keyIdentifierValue = ((selectedItems.ToArray())[0]["Id"] as string)!;
                SelectItem(keyIdentifierValue).GetAwaiter();
            }


        }

        public async Task CallRefresh()
        {
            SilverBC = controllerService.GetController(SilverBC.Name, SilverBC.BusinessEntityListName);
            await this.LoadSource();
            // After LoadSource, StateHasChanged is routed through InvokeAsync so the refresh can
            // be called from outside the component's render context.
            await this.InvokeAsync(this.StateHasChanged);
        }

        private async Task Delete(SilverBusinessEntity sbe)
        {
            // The entry is removed from the shown list only when the service reports success; on
            // any other result the list stays unchanged.
            var result = await controllerService.DeleteSbeAsync(sbe.Data, null);
            if (result.Result == SilverActionResult.SilverActionsResults.Success)
            {
                Sbel.Remove(sbe);
            }


        }

        public async Task RecordDoubleClickHandler(RecordDoubleClickEventArgs<System.Dynamic.ExpandoObject> args)
        {
            // Row data is read dynamically, and its EntityIdentifier member selects the entity
            // through the string overload of SelectItem.
            dynamic data = args.RowData;
            await SelectItem(data.EntityIdentifier);
        }

        /// <summary>
        /// Replaces the shown list with one handed in from outside and passes it on to OnSbelLoaded
        /// without any fetch or page check.
        /// </summary>
        public void SbelUpdated(SilverBusinessEntityList sbel)
        {
            this.Sbel = sbel;
            this.OnSbelLoaded?.Invoke(sbel);
        }
    }
}
