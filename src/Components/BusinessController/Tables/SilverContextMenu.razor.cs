/*
 * Builds the context menu for one table row holding a business entity. On initialization it asks
 * the method evaluator whether the entity's data may be updated and deleted, and adds an Edit
 * item, a Delete item, both or neither. Choosing Edit hands the row's key string to
 * OnItemSelection. Choosing Delete removes the entity through the controller service and, if the
 * service then reports no errors, asks the cascaded edit state to reload the rows. Disposal
 * releases the Syncfusion menu object if one was captured.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Services;
using System.Collections.Generic;
using Syncfusion.Blazor.Navigations;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessController.Tables
{
    public partial class SilverContextMenu : SilverSolutionComponentBase, IDisposable
    {
        [Parameter]
        public SilverBusinessEntity Sbe { get; set; }
        public List<MenuItem> MenuItems { get; set; } = new();

        [Parameter]
        public Action<string> OnItemSelection { get; set; }

        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; } = null;

        [Inject]
        private IControllerService controllerService { get; set; } = null;

        [CascadingParameter(Name = "SilverBC")]
        public SilverBusinessController SilverBC { get; set; }

        [CascadingParameter(Name = "ParentSbeEditState")]
        public SbeEditState ParentSbeEditState { get; set; }

        private SfContextMenu<MenuItem>? rowContextMenuObj;
        private string id;

        protected override async Task OnInitializedAsync()
        {
            // The list is rebuilt on each initialization, so items from an earlier run are not
            // carried over.
            MenuItems = new List<MenuItem>();

            // Update is checked before delete, so when both are allowed Edit is listed above
            // Delete.
            var allowedEdit = await methodEvaluator.EvaluateUpdate(this.SilverBC, Sbe.Data);
            if (allowedEdit)
            {
                MenuItems.Add(new MenuItem { Id = "Edit", Text = "Edit", IconCss = "fas fa-pen" });
            }

            var deleteAllowed = await methodEvaluator.EvaluateDelete(this.SilverBC, Sbe.Data);
            if (deleteAllowed)
            {
                MenuItems.Add(new MenuItem { Id = "Delete", Text = "Delete", IconCss = "fas fa-trash" });
            }

            // The key is prefixed with "#" to form a selector; a key whose ValueToString is 42
            // gives "#42".
            id = "#" + Sbe.Data.KeyProperty.ValueToString;

            await InvokeAsync(StateHasChanged);
        }

        public async Task HandleMenuItemSelection(MenuEventArgs<MenuItem> args)
        {
            var menuItemId = args.Item.Id;

            if (menuItemId == "Edit")
            {
                OnItemSelection?.Invoke(Sbe.Data.KeyProperty.ValueToString);
            }
            else if (menuItemId == "Delete")
            {
                await this.controllerService?.DeleteSbeAsync(Sbe.Data, SilverBC);

                // Success is judged only by the service's Errors collection being empty after the
                // delete call.
                if (this.controllerService.Errors.Count == 0)
                {
                    // The lists (SilverController, SubControllerPage) cascade a state that reloads
                    // the rows; without one, the deleted row stays on screen until a refresh.
                    if (this.ParentSbeEditState != null)
                    {
                        this.ParentSbeEditState.RequestRefresh();
                    }
                }
            }
            else
            {
                // Any other item id is matched by name against the controller's extended methods;
                // FirstOrDefault yields null when no name matches.
                var extendedMethod = SilverBC.ExtendedMethods.Where(x => x.Name == menuItemId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Explicit interface implementation, so Dispose is reachable only through an IDisposable
        /// reference.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (rowContextMenuObj != null)
            {
                rowContextMenuObj.Dispose();
            }
        }
    }
}
