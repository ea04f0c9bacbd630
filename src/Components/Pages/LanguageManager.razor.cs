/*
 * Blazor page for authorized users that lists translation terms in a grid and lets them add, edit
 * and delete them. Translations are loaded from the language service when the page initializes.
 * SelectedTranslation holds the record being edited, either a new one or a double-clicked row, and
 * DeletingTranslation holds the record awaiting delete confirmation. Upsert and delete both call
 * the service and then read its Errors collection to choose between a success notification and
 * error notifications.
 */
#pragma warning disable 1591

namespace Silver.Blazor.Components.Pages
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Silver.Services;
    using Silver.BusinessControllers;
    using Microsoft.AspNetCore.Components.Forms;
    using Silver.Core;
    using Silver.Blazor.Components.Shared;
    using Syncfusion.Blazor.Grids;
    using Syncfusion.Blazor.Popups;
    using Microsoft.AspNetCore.Components.Authorization;
    using Silver.Services.Addons;
    using Silver.Blazor.ExtendedServices;
    using Silver.Models;
    using Silver.Blazor.Dashboards;

    [Authorize]
    [Route("/languagemanager")]
    [Layout(typeof(SilverMainLayout))]
    public partial class LanguageManager : SilverSolutionComponentBase
    {
        #region Private properties
        /// <summary>
        /// Both labels are translated once, in OnInitialized.
        /// </summary>
        private string makeACopyLabel;
        private string deleteThisItemLabel;
        private SfGrid<SilverTranslation> Grid { get; set; }
        public bool ContinuePaging = true;

        #endregion
        #region Injected services

        [Inject] private IUserService userService { get; set; }
        [Inject] private IAppState appState { get; set; }
        [Inject] private ILanguageService langService { get; set; }
        #endregion
        #region Parameters

        [Parameter]
        public string SelectedTerm { get; set; }
        #endregion
        #region Complex Data-Bound Properties
         public List<SilverTranslation> Translations { get; set; }

        private SilverTranslation SelectedTranslation { get; set; }

        private SilverTranslation DeletingTranslation { get; set; }

        #endregion

        #region Private / Protected methods

        protected override void OnInitialized()
        {
            // The list is fetched once here and replaced only after a successful upsert.
            Translations = langService.Translation.GetAllTranslations();
            deleteThisItemLabel = appState.Translate("Delete this label");
            makeACopyLabel = appState.Translate("Make a copy");
        }
        /// <summary>
        /// The argument is cast with as, so anything that is not a SilverTranslation leaves
        /// DeletingTranslation null.
        /// </summary>
        private void ConfirmDelete(object translation)
        {
            DeletingTranslation = translation as SilverTranslation;
        }
        private void AddNewTranslation()
        {
            SilverTranslation newTranslation = new SilverTranslation()
            {
                TermID = Translations.Count == 0 ? 1 : Translations.Max(x => x.TermID) + 1,
                LanguageCode = "en"
            };
            SelectedTranslation = newTranslation;

        }
        private void EditTranslation(RecordDoubleClickEventArgs<SilverTranslation> args)
        {
            // Editing works on the grid's row object itself, taken from the double-click event.
            SelectedTranslation = args.RowData;
        }

        private async Task UpsertTranslation(EditContext ctx)
        {
            SilverTranslation translation = ctx.Model as SilverTranslation;
            langService.Translation.UpsertTranslation(translation);
            // Success is judged only by the service's Errors collection being empty after the
            // call.
            if (langService.Translation.Errors.Count == 0)
            {
                Notification notification = new Notification();
                notification.Message = appState.Translate("Translation Update/Add was successful");
                notification.TypeOfNotification = INotification.NotificationType.Success;
                userService.SetNotification(notification);
            }
            else
            {
                // On errors the dialog stays open with the edits, and each error is shown.
                foreach (var error in langService.Translation.Errors)
                    userService.SetNotification(new Notification() { Message = error.Message, Title = error.ErrorType.ToString(), TypeOfNotification = INotification.NotificationType.Error });
                return;
            }
            // Reloads after a successful upsert, so the grid shows the stored data.
            Translations = langService.Translation.GetAllTranslations();

            // Clearing the selection ends editing of this record.
            SelectedTranslation = null;
        }

        private void DeleteTranslation()
        {
            // DeletingTranslation must already be set by ConfirmDelete, because the delete is done
            // by its Guid.
            langService.Translation.Deletetranslation(DeletingTranslation.Guid);
            if (langService.Translation.Errors.Count == 0)
            {
                // The local list is updated by removing this same instance rather than reloading.
                // On errors, nothing is removed, no notification is shown and DeletingTranslation
                // stays set.
                Translations.Remove(DeletingTranslation);
                DeletingTranslation = null;
                var notification = new Notification() { Message = appState.Translate("Translation was deleted"), TypeOfNotification = INotification.NotificationType.Success };
                userService.SetNotification(notification);
            }
        }
        #endregion
    }
}
#pragma warning restore 1591
