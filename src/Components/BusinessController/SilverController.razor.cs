/*
 * Renders the list page for one business controller, with a search, bulk actions and a table or
 * Kanban view. Each time parameters are set, it parses the current address query, resolves the
 * controller by name and optional list name, and rebuilds the search fields from query keys. It
 * then builds the edit state, picks the bulk actions and checks whether creating is allowed.
 * Searching or removing a chip refills the shared SearchFields list, rewrites the address through
 * the JS handler without reloading, and then reloads the view through CallRefresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using System.Linq.Expressions;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Authorization;
using Silver.Blazor.Models;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Silver.Blazor.Components.BusinessController.Search;
using Silver.Blazor.Components.BusinessController.Kanban;
using Silver.Blazor.Components.BusinessController.Tables;
using Silver.Blazor.Components.User;
using Silver.Blazor.Components.General;

namespace Silver.Blazor.Components.BusinessController
{
    [Authorize]
    public partial class SilverController : SilverSolutionComponentBase
    {
        /// <summary>
        /// Recreated on every OnParametersSetAsync, so errors from an earlier controller never
        /// carry over.
        /// </summary>
        private Errors errors = new();
        [Parameter]
        public TableSelectionMode IsSelectionMode { get; set; } = TableSelectionMode.Inline;
        [Inject]
        private IServiceProvider serviceProvider { get; set; } = null!;
        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; } = null!;
        [Inject]
        private ISolutionService solutionService { get; set; } = null!;
        [Inject]
        private NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        private IActionQueueService actionQueueService { get; set; } = null!;
        [Inject]
        private IAppState appState { get; set; } = null!;
        [Inject]
        private ISearchService searchService { get; set; } = null!;
        [Inject]
        private IControllerService controllerService { get; set; } = null!;
        [Inject]
        private ISilverJsHandler silverJsHandler { get; set; } = null!;
        [Inject]
        private IUserService userService { get; set; } = null!;
        [Inject]
        private SfDialogService dialogService { get; set; } = null!;
        [Inject]
        private IActionService actionService { get; set; } = null!;


        /// <summary>
        /// Order matters here: the query is parsed first, then the controller is resolved, the
        /// search fields are built from the query, the edit state is built on the resolved
        /// controller, and the create permission is checked last.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            selectedMethod = null;
            errors = new Errors();

            // ParseQuery accepts the leading "?" and repeated keys, so each key maps to a
            // StringValues that may hold several values.
            string? queries = new Uri(navigationManager.Uri).Query;
            queryValues = QueryHelpers.ParseQuery(queries);

            // With no logged-in user this whole block is skipped, so the cascaded SilverBc is used
            // as it arrived and SearchFields is not rebuilt.
            var user = userService.GetLoggedInUser();
            if (user != null)
            {
                // get search fields from url 
                SearchFields = new List<SearchFieldModel>();
                listName = null;
                if (queryValues.ContainsKey("listname"))
                {
                    listName = (string?)queryValues["listname"];
                }

                
                // The optional list name lets one controller name resolve to different list
                // configurations.
                SilverBc = controllerService.GetController(ControllerName, listName);
                if (SilverBc == null)
                {
                    navigationManager.NavigateTo(Solution.BuildingConfiguration.Reception.InternalStartpage + "?invalidpage=true");
                }

                // The navigation above does not stop this method, so the error is recorded and the
                // rest of the setup is skipped.
                if (SilverBc == null)
                {
                    errors.Add(new Error("Invalid Controller Name"));
                    return;
                }
                else
                {
                    if (queryValues != null && queryValues.Count > 0)
                    {
                        // The query keys are split into three groups, all compared in lower case:
                        // keys ending in "endvalue", keys starting with "operator", and everything
                        // else as candidate field values. For example,
                        // ?Amount=10&operatorAmount=between&AmountEndValue=50 puts one key in each
                        // group.
                        var x = from y in queryValues where y.Key.ToLower().EndsWith("endvalue") select y;

                        var operators = from y in queryValues where y.Key.ToLower().StartsWith("operator") select y;

                        var searchKeys = from y in queryValues where (!y.Key.ToLower().StartsWith("operator") && !y.Key.ToLower().EndsWith("endvalue")) select y;
                        // Only search fields declared on the main business entity are read, so any
                        // other query key, including listname, is ignored unless it matches a
                        // field's mapping name.
                        foreach (var legalSearchField in SilverBc.MainBusinessEntity.Data.SearchFields)
                        {
                            var newSearchField = legalSearchField.Base.GetSearchFieldModel();
                            var legalParam = searchKeys.Where(x => x.Key.ToLower() == legalSearchField.MappingPropertyName.ToLower()).FirstOrDefault();
                            // FirstOrDefault on a sequence of KeyValuePair gives the default pair
                            // when there is no match, so a null Key means the field is absent from
                            // the query.
                            if (legalParam.Key != null)
                            {
                                var operatorParam = operators.Where(x => x.Key.ToLower() == String.Format("operator{0}", legalParam.Key.ToLower())).FirstOrDefault();
                                // With the "in" operator, every repeated value is kept as a
                                // List<string>; ?Status=A&Status=B&operatorStatus=in gives
                                // ["A","B"]. Otherwise StringValues.ToString joins repeated values
                                // with commas into one string.
                                if (operatorParam.Key != null && operatorParam.Value.ToString().ToLower() == "in")
                                {
                                    var temp = legalParam.Value.ToList<string>();
                                    newSearchField.Value = temp;
                                    temp = null;
                                }
                                else
                                {
                                    newSearchField.Value = legalParam.Value.ToString();
                                }


                                // Keeps one entry per PropertyName. If two legal fields produce
                                // the same PropertyName, the later one replaces the earlier.
                                bool AlreadyExist = SearchFields.Any(x => x.PropertyName == newSearchField.PropertyName);
                                if (AlreadyExist == true)
                                {
                                    var OldSearchField = SearchFields.Where(x => x.PropertyName == newSearchField.PropertyName).FirstOrDefault();
                                    if (OldSearchField != null)
                                        SearchFields.Remove(OldSearchField);
                                }
                                // Without an operator key, the field keeps the operator it got
                                // from GetSearchFieldModel.
                                if (operatorParam.Key != null)
                                {
                                    newSearchField.Operator = operatorParam.Value.ToString();
                                    if (operatorParam.Value.ToString().ToLower() == "between" || operatorParam.Value.ToString().ToLower() == "notbetween")
                                    {
                                        // The end value key is the field key plus "endvalue",
                                        // matched in any case. In the example above, Value becomes
                                        // "10" and ValueEnd becomes "50".
                                        var endValue = x.Where(x => x.Key.ToLower() == String.Format("{0}endvalue", legalParam.Key.ToLower())).FirstOrDefault();
                                        if (endValue.Key != null)
                                        {
                                            newSearchField.ValueEnd = endValue.Value.ToString();
                                        }
                                    }
                                }
                                SearchFields.Add(newSearchField);
                            }
                        }
                        // Defaults apply only when a query exists but matched no legal field. An
                        // address with no query at all leaves the list empty.
                        if (SearchFields.Count == 0)
                        {
                            SearchFields = searchService.GetControllerDefaultSearchFields(SilverBc);
                        }
                    }

                }
            }
            SbeEditState = new SbeEditState(Solution, SilverBc!, SilverBc!.MainBusinessEntity, null, serviceProvider);
            // The row menu's Delete asks the list's state (cascaded as ParentSbeEditState) for a refresh.
            SbeEditState.OnRefreshRequest += () => InvokeAsync(CallRefresh);
            // Add User Actions in Bulk Action
            var userActions = SbeEditState.UserActions;
            if (userActions.Count > 0)
            {
                // Bulk actions must allow bulk use and must not be of the UserClicked run type.
                // When there are no user actions, BulkActionList is left unchanged.
                BulkActionList = userActions.Where(a => a.AllowBulk && a.ActionRunType != UserActionRunType.UserClicked).ToList();
            }

            // Check controller Add permission
            var createAllowed = await methodEvaluator.EvaluateCreate(SilverBc!, SbeEditState.Sbe.Data);
            allowCreate = createAllowed;
        }


        /// <summary>
        /// Sets the method without forcing a re-render, unlike MethodSelection.
        /// </summary>
        private void RunMethod(string methodName)
        {
            selectedMethod = methodName;
        }

        private void MethodSelection(string methodName)
        {
            selectedMethod = methodName;
            StateHasChanged();
        }

        /// <summary>
        /// Builds one removable chip per range or "in" field, each keyed by PropertyName so that
        /// RemoveSearchField can find the field again.
        /// </summary>
        private List<ChipItem> GetSearchFieldChips()
        {
            List<ChipItem> chipItems = new List<ChipItem>();
            foreach (SearchFieldModel searchField in SearchFields)
            {
                if (searchField.Operator.ToLower() == "between" || searchField.Operator.ToLower() == "notbetween")
                {
                    chipItems.Add(new ChipItem() { Value = searchField.PropertyName, Text = $"{searchField.PropertyName} {searchField.Operator} {searchField.Value} and {searchField.ValueEnd}" });
                }
                if (searchField.Operator.ToLower() == "in")
                {
                    var itemList = searchField.Value as List<string>;
                    if (itemList != null)
                    {
                        // ["A","B"] gives the text "Status Is any of A ,B".
                        var commaSeparatedValue = string.Join(" ,", itemList);
                        chipItems.Add(new ChipItem()
                        {
                            Value = searchField.PropertyName,
                            Text = searchField.PropertyName + " Is any of " + commaSeparatedValue
                        });
                    }
                    else
                    {
                        // An "in" field whose Value is not a List<string> is shown with its raw
                        // operator and value.
                        chipItems.Add(new ChipItem() { Value = searchField.PropertyName, Text = $"{searchField.PropertyName} {searchField.Operator} {searchField.Value}" });
                    }
                }
            }

            return chipItems;
        }
        #region Inline Search
        public List<SearchFieldModel> SearchFields { get; set; } = null!;
        SBCSearchButton searchBtn = null!;
        #endregion

        private bool showBulkActionDialog = false;
        /// <summary>
        /// Clears the dialog's parameters before hiding it.
        /// </summary>
        private async Task CloseBulkAction()
        {
            await Task.Run(() =>
            {
                BulkActionDialog.CleanParameters();
                showBulkActionDialog = false;
            });
        }

        private async Task UpdateUrl(string url)
        {
            await silverJsHandler.UpdateUrl(url, true);
        }

        private async Task Search(List<SearchFieldModel> searchFields)
        {
            // Hides the search panel before the address and table are updated, so the table
            // refreshes with the new fields.
            // Refilled in place: the table holds this list (cascaded) when it refreshes, as with RemoveSearchField.
            SearchFields.Clear();
            SearchFields.AddRange(searchFields);
            searchBtn.ShowSearchFields = false;
            await UpdateSearchFieldQueries();
            await CallRefresh();
            // Re-renders so the chips reflect the new fields.
            StateHasChanged();
        }

        private async Task RemoveSearchField(ChipEventArgs arg)
        {
            // Chips without a value are ignored.
            if (arg.Value != null && arg.Value != "")
            {
                // Removing the last chip reloads the controller page without a search (keeping a
                // list name) instead of writing an empty one. forceLoad makes OnParametersSetAsync
                // start from a clean address.
                if (SearchFields.Count == 1)
                {
                    navigationManager.NavigateTo(SilverBc.GetSilverControllerPageUrl() + (string.IsNullOrEmpty(listName) ? "" : "?listname=" + Uri.EscapeDataString(listName)), true);
                }
                else
                {
                    // Chip values are PropertyNames, as set in GetSearchFieldChips.
                    var deletedSearchField = SearchFields.Where(x => x.PropertyName == arg.Value).FirstOrDefault();
                    SearchFields.Remove(deletedSearchField);
                    await UpdateSearchFieldQueries();
                }
                CallRefresh();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Writes SearchFields back into the address in the same key format that
        /// OnParametersSetAsync parses. For example, Status in [A,B] gives
        /// "operatorStatus=in&amp;Status=A&amp;Status=B", and a non-default Amount between 10 and
        /// 50 gives "operatorAmount=between&amp;Amount=10&amp;AmountEndValue=50".
        /// </summary>
        private async Task UpdateSearchFieldQueries()
        {
            List<string> queryParameters = new();
            foreach (var searchField in SearchFields)
            {
                queryParameters.Add("operator" + searchField.PropertyName + "=" + searchField.Operator);
                if (searchField.Operator.ToLower() == "in")
                {
                    var itemList = searchField.Value as List<string>;
                    foreach (var item in itemList)
                    {
                        queryParameters.Add(searchField.PropertyName + "=" + item);
                    }

                }
                else
                {
                    queryParameters.Add($"{searchField.PropertyName}={searchField.Value}");
                    // The end value is written only when the field's operator was changed from its
                    // default, and only when ValueEnd is set.
                    if (!searchField.DefaultOperator)
                    {
                        if (searchField.ValueEnd != null)
                        {
                            queryParameters.Add(searchField.PropertyName + "EndValue=" + searchField.ValueEnd);
                        }
                    }
                }

            }

            if (!string.IsNullOrEmpty(listName))
            {
                // The list name is placed first and escaped, so reloading the page resolves the
                // same list configuration.
                queryParameters.Insert(0, "listname=" + Uri.EscapeDataString(listName));
            }
            // The path is the controller name at the site root, followed by the rebuilt query.
            await UpdateUrl("/" + ControllerName + "?" + string.Join<string>('&', queryParameters));
        }

        private void AddNewSbe()
        {
            // Navigates to the new-entry page below the controller name, without a forced reload.
            navigationManager.NavigateTo(ControllerName + "/New", false, false);
        }


        private void OnSearchHotKey()
        {
            // The search hotkey opens the same panel that the search button shows.
            searchBtn.ShowSearchFields = true;
            StateHasChanged();
        }

        private void OnRefreshHotKey()
        {
            CallRefresh();
        }

        /// <summary>
        /// When a user is logged in, OnParametersSetAsync replaces this value with the controller
        /// resolved from ControllerName and the list name.
        /// </summary>
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; } = null!;

        [Parameter]
        public EventCallback<SilverBusinessEntity> OnBusinessEntitySelection { get; set; }

        [Parameter]
        public string ControllerName { get; set; } = null!;

        private BulkActionDialog BulkActionDialog = null!;
        private List<UserAction>? BulkActionList;
        /// <summary>
        /// Holds the parsed query of the current address, keyed by the raw query key.
        /// </summary>
        private Dictionary<string, StringValues>? queryValues;
        /// <summary>
        /// Drives whether adding a new entry is offered. It is set from EvaluateCreate on each
        /// parameter set.
        /// </summary>
        private bool allowCreate = false;
        private Dictionary<string, string>? userParameters;
        /// <summary>
        /// Set by RunMethod and MethodSelection, and cleared on each parameter set.
        /// </summary>
        private string? selectedMethod;
        private SbeEditState SbeEditState { get; set; } = null!;
        private SbelTable sbelTable { get; set; } = null!;
        private SilverKanbanComponent kanban { get; set; } = null!;
        /// <summary>Reloads the table, or the Kanban board shown in its place.</summary>
        private Task CallRefresh() => sbelTable != null ? sbelTable.CallRefresh() : kanban.LoadData();
        /// <summary>
        /// Read from the listname query key. It is kept when search queries are rewritten and when
        /// the last chip is removed.
        /// </summary>
        private string? listName;
    }
}
