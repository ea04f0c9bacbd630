/*
 * Renders a role-restricted page that shows the translations from GetAllTranslations in a grid
 * that can be sorted, filtered and paged, and lets the user add, edit and delete entries. The
 * grid's data is the Translations list, which OnInitialized loads from the language service's
 * translation store. Two nullable properties drive the modal dialogs. Setting SelectedTranslation,
 * from the Add button or a row double-click, renders the edit form. Setting DeletingTranslation,
 * from a row's trash button, renders the delete confirmation. The submit and delete handlers call
 * the service, inspect its Errors collection, and on success post a notification and clear the
 * property so the dialog disappears on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.Core;
using Silver.Services;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Silver.Blazor.Pages
{
    /// <summary>
    /// The route attribute maps /languagemanager to this component. The page's whole markup comes
    /// from the BuildRenderTree override below.
    /// </summary>
    [Route("/languagemanager")]
    public class LanguageManager : ComponentBase
    {
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree once the grid has rendered,
        /// so it is still null while OnInitialized runs.
        /// </summary>
        private SfGrid<SilverTranslation> Grid { get; set; }
        [Parameter]
        public string SelectedTerm { get; set; }
        [Inject]
        private IUserService userService { get; set; }
        [Inject]
        private IAppState appState { get; set; }
        [Inject]
        private ILanguageService langService { get; set; }

        /// <summary>
        /// Grid data source. It is replaced with a fresh service result after a successful upsert
        /// and trimmed in place after a successful delete. It must be non-null before
        /// AddNewTranslation runs, because that method calls Any and Max on it.
        /// </summary>
        public List<SilverTranslation> Translations { get; set; } 
        /// <summary>
        /// Non-null while the edit dialog is open. It is the EditForm model and the target of every
        /// input's ValueChanged callback, so typed values land on this object before submit.
        /// Setting it to null closes the dialog.
        /// </summary>
        private SilverTranslation SelectedTranslation { get; set; }
        /// <summary>
        /// Non-null while the delete confirmation is open. Its fields fill the summary table, and
        /// its Guid is what DeleteTranslation passes to the service.
        /// </summary>
        private SilverTranslation DeletingTranslation { get; set; }
        public bool ContinuePaging = true;
        private string makeACopyLabel;
        private string deleteThisItemLabel;

        /// <summary>
        /// Builds the page with RenderTreeBuilder calls. The sequence numbers are fixed per source
        /// position so that Blazor's diff can match frames between renders. Gaps in the numbering
        /// are harmless, but each call site must keep its own number, and the numbers should rise
        /// in source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AuthorizeView renders either the Authorized or the NotAuthorized fragment, depending
            // on the current authentication state.
            builder.OpenComponent<AuthorizeView>(0);
            // This is a comma-separated role list. Membership in any one of these roles is enough
            // to see the Authorized content.
            builder.AddAttribute(1, "Roles", "Editor, Admin, Developer");
            // Everything an authorized user sees: the toolbar, the grid and the two conditional
            // dialogs. It is rebuilt on each render, so it always reads the current property
            // values.
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authorizedContext => pageBuilder =>
            {
                pageBuilder.OpenElement(3, "div");
                pageBuilder.AddAttribute(4, "class", "controller position-relative");

                pageBuilder.OpenElement(5, "div");
                pageBuilder.AddAttribute(6, "class", "actionToolbar");
                pageBuilder.OpenElement(7, "button");
                // Add does not touch the service. It only prepares a new record and opens the edit
                // dialog (see AddNewTranslation).
                pageBuilder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewTranslation));
                pageBuilder.AddAttribute(9, "class", "btn btn-primary ml-auto");
                pageBuilder.AddContent(10, appState.Translate("Add"));
                pageBuilder.CloseElement();
                pageBuilder.CloseElement();

                pageBuilder.OpenComponent<SfGrid<SilverTranslation>>(12);
                // The cast matches the grid's DataSource parameter type. The grid shows whatever
                // list Translations refers to at render time, so reassigning the property shows
                // the new data on the next render.
                pageBuilder.AddAttribute(13, "DataSource", (IEnumerable<SilverTranslation>)Translations);
                pageBuilder.AddAttribute(14, "AllowFiltering", true);
                pageBuilder.AddAttribute(15, "AllowSorting", true);
                pageBuilder.AddAttribute(16, "AllowPaging", true);
                pageBuilder.AddAttribute(17, "Width", "100%");
                pageBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridFilterSettings>(19);
                    // In immediate mode the filter applies while the user types, once typing
                    // pauses for 300 milliseconds, instead of waiting for Enter.
                    gridBuilder.AddAttribute(20, "Mode", Syncfusion.Blazor.Grids.FilterBarMode.Immediate);
                    gridBuilder.AddAttribute(21, "ImmediateModeDelay", 300d);
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridEvents<SilverTranslation>>(23);
                    // A double-click on a record opens the edit dialog on that row's data.
                    gridBuilder.AddAttribute(24, "OnRecordDoubleClick", EventCallback.Factory.Create<RecordDoubleClickEventArgs<SilverTranslation>>(this, EditTranslation));
                    gridBuilder.CloseComponent();

                    gridBuilder.OpenComponent<GridColumns>(26);
                    gridBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(28);
                        // Columns bind by string, so each Field must match a SilverTranslation
                        // property name exactly.
                        columnsBuilder.AddAttribute(29, "Field", "TermID");
                        columnsBuilder.AddAttribute(30, "HeaderText", appState.Translate("Term Id"));
                        columnsBuilder.AddAttribute(31, "Width", "auto");
                        columnsBuilder.AddAttribute(32, "AutoFit", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(34);
                        columnsBuilder.AddAttribute(35, "Field", "SourceTerm");
                        columnsBuilder.AddAttribute(36, "HeaderText", appState.Translate("Default label"));
                        columnsBuilder.AddAttribute(37, "Width", "auto");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(39);
                        columnsBuilder.AddAttribute(40, "Field", "TranslatedTerm");
                        columnsBuilder.AddAttribute(41, "HeaderText", appState.Translate("Custom label"));
                        columnsBuilder.AddAttribute(42, "Width", "auto");
                        columnsBuilder.AddAttribute(43, "EditType", Syncfusion.Blazor.Grids.EditType.DatePickerEdit);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(45);
                        columnsBuilder.AddAttribute(46, "Field", "LanguageCode");
                        columnsBuilder.AddAttribute(47, "HeaderText", appState.Translate("Language Code"));
                        columnsBuilder.AddAttribute(48, "Width", "auto");
                        columnsBuilder.AddAttribute(49, "AutoFit", true);
                        columnsBuilder.CloseComponent();

                        // This action column has no Field. It only hosts the delete button, so
                        // sorting, grouping, filtering and searching are switched off for it.
                        columnsBuilder.OpenComponent<GridColumn>(51);
                        columnsBuilder.AddAttribute(52, "AllowSorting", false);
                        columnsBuilder.AddAttribute(53, "AllowGrouping", false);
                        columnsBuilder.AddAttribute(54, "Width", "auto");
                        columnsBuilder.AddAttribute(55, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Right);
                        columnsBuilder.AddAttribute(56, "AutoFit", true);
                        columnsBuilder.AddAttribute(57, "AllowFiltering", false);
                        columnsBuilder.AddAttribute(58, "AllowSearching", false);
                        // The empty filter template leaves this column's cell in the filter bar
                        // blank.
                        columnsBuilder.AddAttribute(59, "FilterTemplate", (RenderFragment<object>)(context => filterBuilder => { }));
                        // The cell template receives its row as object. The lambda captures it, so
                        // each row's button passes its own record to ConfirmDelete.
                        columnsBuilder.AddAttribute(60, "Template", (RenderFragment<object>)(translationContext => cellBuilder =>
                        {
                            cellBuilder.OpenElement(61, "div");
                            cellBuilder.OpenElement(62, "button");
                            cellBuilder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDelete(translationContext)));
                            cellBuilder.AddAttribute(64, "class", "btn btn-light");
                            // The tooltip text comes from deleteThisItemLabel, which OnInitialized
                            // fills before the first render.
                            cellBuilder.AddAttribute(65, "title", deleteThisItemLabel);
                            cellBuilder.AddMarkupContent(66, "<i class=\"fas fa-trash-alt\"></i>");
                            cellBuilder.CloseElement();
                            cellBuilder.CloseElement();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // The reference capture must follow all of the grid's attributes and come before
                // CloseComponent.
                pageBuilder.AddComponentReferenceCapture(67, value => Grid = (SfGrid<SilverTranslation>)value);
                pageBuilder.CloseComponent();
                pageBuilder.CloseElement();

                // The confirmation exists in the tree only while a record is pending deletion, so
                // Visible is always true when it renders. Clearing DeletingTranslation removes the
                // dialog entirely.
                if (DeletingTranslation != null)
                {
                    pageBuilder.OpenComponent<SfDialog>(68);
                    pageBuilder.AddAttribute(69, "IsModal", true);
                    pageBuilder.AddAttribute(70, "ShowCloseIcon", true);
                    pageBuilder.AddAttribute(71, "Visible", DeletingTranslation != null);
                    pageBuilder.AddAttribute(72, "Width", "auto");
                    pageBuilder.AddAttribute(73, "Header", appState.Translate("Do you want to delete this translation?"));
                    pageBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(dialogBuilder =>
                    {
                        dialogBuilder.OpenComponent<DialogEvents>(75);
                        // Closing the dialog without confirming clears the pending record, so the
                        // dialog drops out on the next render and nothing is deleted.
                        dialogBuilder.AddAttribute(76, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, () => DeletingTranslation = null));
                        dialogBuilder.CloseComponent();

                        dialogBuilder.OpenComponent<DialogTemplates>(78);
                        dialogBuilder.AddAttribute(79, "Content", (RenderFragment)(contentBuilder =>
                        {
                            // A read-only summary of the pending record's four fields, so the user
                            // can check what will be removed.
                            contentBuilder.OpenElement(80, "table");
                            contentBuilder.AddAttribute(81, "class", "table table-sm");

                            contentBuilder.OpenElement(82, "tr");
                            contentBuilder.OpenElement(83, "td");
                            contentBuilder.OpenElement(84, "label");
                            contentBuilder.AddContent(85, appState.Translate("TermId"));
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.OpenElement(87, "td");
                            contentBuilder.OpenElement(88, "label");
                            contentBuilder.AddAttribute(89, "class", "font-weight-bold");
                            contentBuilder.AddContent(90, DeletingTranslation.TermID);
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();

                            contentBuilder.OpenElement(92, "tr");
                            contentBuilder.OpenElement(93, "td");
                            contentBuilder.OpenElement(94, "label");
                            contentBuilder.AddContent(95, appState.Translate("Default Label"));
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.OpenElement(97, "td");
                            contentBuilder.OpenElement(98, "label");
                            contentBuilder.AddAttribute(99, "class", "font-weight-bold");
                            contentBuilder.AddContent(100, DeletingTranslation.SourceTerm);
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();

                            contentBuilder.OpenElement(102, "tr");
                            contentBuilder.OpenElement(103, "td");
                            contentBuilder.OpenElement(104, "label");
                            contentBuilder.AddContent(105, appState.Translate("Translation"));
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.OpenElement(107, "td");
                            contentBuilder.OpenElement(108, "label");
                            contentBuilder.AddAttribute(109, "class", "font-weight-bold");
                            contentBuilder.AddContent(110, DeletingTranslation.TranslatedTerm);
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();

                            contentBuilder.OpenElement(112, "tr");
                            contentBuilder.OpenElement(113, "td");
                            contentBuilder.OpenElement(114, "label");
                            contentBuilder.AddContent(115, appState.Translate("Language Code"));
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.OpenElement(117, "td");
                            contentBuilder.OpenElement(118, "label");
                            contentBuilder.AddAttribute(119, "class", "font-weight-bold");
                            contentBuilder.AddContent(120, DeletingTranslation.LanguageCode);
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();

                            contentBuilder.CloseElement();
                        }));
                        dialogBuilder.AddAttribute(121, "FooterTemplate", (RenderFragment)(footerBuilder =>
                        {
                            footerBuilder.OpenElement(122, "button");
                            footerBuilder.AddAttribute(123, "type", "button");
                            // Only this footer button performs the delete. The close icon merely
                            // cancels.
                            footerBuilder.AddAttribute(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteTranslation));
                            footerBuilder.AddAttribute(125, "class", "btn btn-primary");
                            footerBuilder.AddContent(126, appState.Translate("Delete"));
                            footerBuilder.CloseElement();
                        }));
                        dialogBuilder.CloseComponent();
                    }));
                    pageBuilder.CloseComponent();
                }

                // The edit dialog is present only while SelectedTranslation is set. It serves both
                // new records from AddNewTranslation and existing ones from a double-click.
                if (SelectedTranslation != null)
                {
                    pageBuilder.OpenComponent<SfDialog>(127);
                    pageBuilder.AddAttribute(128, "IsModal", true);
                    pageBuilder.AddAttribute(129, "Visible", SelectedTranslation != null);
                    pageBuilder.AddAttribute(130, "Width", "auto");
                    pageBuilder.AddAttribute(131, "ShowCloseIcon", true);
                    pageBuilder.AddAttribute(132, "AllowDragging", true);
                    pageBuilder.AddAttribute(133, "Header", "Translation form");
                    pageBuilder.AddAttribute(134, "ChildContent", (RenderFragment)(dialogBuilder =>
                    {
                        dialogBuilder.OpenComponent<DialogEvents>(135);
                        // Dismissing the dialog clears the selection without calling the service,
                        // so a new record that was never submitted is simply dropped.
                        dialogBuilder.AddAttribute(136, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, () => SelectedTranslation = null));
                        dialogBuilder.CloseComponent();

                        dialogBuilder.OpenComponent<EditForm>(138);
                        // The model is the same object that the inputs below write into, so
                        // validation always sees the current values.
                        dialogBuilder.AddAttribute(139, "Model", (object)SelectedTranslation);
                        // OnValidSubmit fires only when validation passes. Invalid input keeps the
                        // dialog open and shows messages beside the fields.
                        dialogBuilder.AddAttribute(140, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, UpsertTranslation));
                        dialogBuilder.AddAttribute(141, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                        {
                            // Applies any data annotation attributes declared on SilverTranslation
                            // to this form.
                            formBuilder.OpenComponent<DataAnnotationsValidator>(142);
                            formBuilder.CloseComponent();

                            formBuilder.OpenElement(144, "div");
                            formBuilder.AddAttribute(145, "class", "form-row");
                            formBuilder.OpenElement(146, "div");
                            formBuilder.AddAttribute(147, "class", "form-group col-md-12");
                            formBuilder.OpenElement(148, "label");
                            formBuilder.AddAttribute(149, "class", "col-form-label");
                            formBuilder.AddContent(150, appState.Translate("Translation"));
                            formBuilder.AddContent(151, ":");
                            formBuilder.CloseElement();
                            // This is manual two-way binding. Value supplies the current number
                            // and ValueChanged writes edits back. ValueExpression tells the
                            // EditForm which field this is, so its validation state matches the
                            // ValidationMessage below, whose For must name the same property.
                            formBuilder.OpenComponent<SfNumericTextBox<int>>(153);
                            formBuilder.AddAttribute(154, "Value", SelectedTranslation.TermID);
                            formBuilder.AddAttribute(155, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => SelectedTranslation.TermID = value));
                            formBuilder.AddAttribute(156, "ValueExpression", (Expression<Func<int>>)(() => SelectedTranslation.TermID));
                            formBuilder.CloseComponent();
                            formBuilder.OpenComponent<ValidationMessage<int>>(158);
                            formBuilder.AddAttribute(159, "For", (Expression<Func<int>>)(() => SelectedTranslation.TermID));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();

                            formBuilder.OpenElement(161, "div");
                            formBuilder.AddAttribute(162, "class", "form-row");
                            formBuilder.OpenElement(163, "div");
                            formBuilder.AddAttribute(164, "class", "form-group col-md-12");
                            formBuilder.OpenElement(165, "label");
                            formBuilder.AddAttribute(166, "class", "col-form-label");
                            formBuilder.AddContent(167, appState.Translate("Default label"));
                            formBuilder.AddContent(168, ":");
                            formBuilder.CloseElement();
                            // A multiline text box for the source text, using the same Value,
                            // ValueChanged and ValueExpression pattern as the number box above.
                            formBuilder.OpenComponent<SfTextBox>(170);
                            formBuilder.AddAttribute(171, "Multiline", true);
                            formBuilder.AddAttribute(172, "Value", SelectedTranslation.SourceTerm);
                            formBuilder.AddAttribute(173, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SelectedTranslation.SourceTerm = value));
                            formBuilder.AddAttribute(174, "ValueExpression", (Expression<Func<string>>)(() => SelectedTranslation.SourceTerm));
                            formBuilder.CloseComponent();
                            formBuilder.OpenComponent<ValidationMessage<string>>(176);
                            formBuilder.AddAttribute(177, "For", (Expression<Func<string>>)(() => SelectedTranslation.SourceTerm));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();

                            formBuilder.OpenElement(179, "div");
                            formBuilder.AddAttribute(180, "class", "form-row");
                            formBuilder.OpenElement(181, "div");
                            formBuilder.AddAttribute(182, "class", "form-group col-md-12");
                            formBuilder.OpenElement(183, "label");
                            formBuilder.AddAttribute(184, "class", "col-form-label");
                            formBuilder.AddContent(185, appState.Translate("Translation"));
                            formBuilder.AddContent(186, ":");
                            formBuilder.CloseElement();
                            // The translated text follows the same binding pattern. Its own
                            // ValidationMessage shows errors for TranslatedTerm only.
                            formBuilder.OpenComponent<SfTextBox>(188);
                            formBuilder.AddAttribute(189, "Multiline", true);
                            formBuilder.AddAttribute(190, "Value", SelectedTranslation.TranslatedTerm);
                            formBuilder.AddAttribute(191, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SelectedTranslation.TranslatedTerm = value));
                            formBuilder.AddAttribute(192, "ValueExpression", (Expression<Func<string>>)(() => SelectedTranslation.TranslatedTerm));
                            formBuilder.CloseComponent();
                            formBuilder.OpenComponent<ValidationMessage<string>>(194);
                            formBuilder.AddAttribute(195, "For", (Expression<Func<string>>)(() => SelectedTranslation.TranslatedTerm));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();

                            formBuilder.OpenElement(197, "div");
                            formBuilder.AddAttribute(198, "class", "form-row");
                            formBuilder.OpenElement(199, "div");
                            formBuilder.AddAttribute(200, "class", "form-group col-md-12");
                            formBuilder.OpenElement(201, "label");
                            formBuilder.AddAttribute(202, "class", "col-form-label");
                            formBuilder.AddContent(203, appState.Translate("Language code"));
                            formBuilder.AddContent(204, ":");
                            formBuilder.CloseElement();
                            formBuilder.OpenComponent<SfMaskedTextBox>(206);
                            // In Syncfusion's mask syntax, L stands for a required letter, so the
                            // code takes exactly two letters, such as the en default.
                            formBuilder.AddAttribute(207, "Mask", "LL");
                            formBuilder.AddAttribute(208, "Value", SelectedTranslation.LanguageCode);
                            formBuilder.AddAttribute(209, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => SelectedTranslation.LanguageCode = value));
                            formBuilder.AddAttribute(210, "ValueExpression", (Expression<Func<string>>)(() => SelectedTranslation.LanguageCode));
                            formBuilder.CloseComponent();
                            formBuilder.OpenComponent<ValidationMessage<string>>(212);
                            formBuilder.AddAttribute(213, "For", (Expression<Func<string>>)(() => SelectedTranslation.LanguageCode));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();

                            formBuilder.OpenElement(215, "div");
                            formBuilder.AddAttribute(216, "class", "form-group");
                            formBuilder.OpenElement(217, "button");
                            formBuilder.AddAttribute(218, "type", "submit");
                            formBuilder.AddAttribute(219, "class", "btn btn-primary");
                            // The caption depends on Guid. Null is labelled Add; any other value
                            // is labelled Update. UpsertTranslation handles both cases with one
                            // call.
                            formBuilder.AddContent(220, SelectedTranslation.Guid == null ? appState.Translate("Add") : appState.Translate("Update"));
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();
                        }));
                        dialogBuilder.CloseComponent();
                    }));
                    pageBuilder.CloseComponent();
                }
            }));
            // Shown to anyone outside the listed roles, including anonymous users.
            builder.AddAttribute(221, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => deniedBuilder =>
            {
                deniedBuilder.AddMarkupContent(222, "<h3>Sorry you are not authorized to use this page...</h3>");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once before the first render. It loads the list synchronously and caches translated
        /// labels used by the grid's cell template.
        /// </summary>
        protected override void OnInitialized()
        {
            Translations = langService.Translation.GetAllTranslations();
            deleteThisItemLabel = appState.Translate("Delete this label");
            makeACopyLabel = appState.Translate("Make a copy");


        }

        /// <summary>
        /// Receives the grid cell's row object. The as-cast yields null for anything that is not a
        /// SilverTranslation, and in that case no dialog opens.
        /// </summary>
        private void ConfirmDelete(object translation)
        {
            DeletingTranslation = translation as SilverTranslation;
        }
        /// <summary>
        /// Prepares an unsaved record with the next free TermID and opens the edit dialog on it.
        /// Nothing reaches the service until the form is submitted.
        /// </summary>
        private void AddNewTranslation()
        {
            var newTranslation = new SilverTranslation();
            // The next id is one past the largest in the loaded list: ids 3, 7 and 12 give 13, and
            // an empty list starts at 1. Gaps left by deletions below the maximum are never
            // reused.
            newTranslation.TermID = Translations.Any() ? Translations.Max(x => x.TermID)+1 : 1;
            // The language defaults to en, and the user can change it in the two-letter masked
            // box.
            newTranslation.LanguageCode = "en";
           

            SelectedTranslation = newTranslation;
        }

        private void EditTranslation(RecordDoubleClickEventArgs<SilverTranslation> args)
        {

            // Points the edit dialog at the double-clicked row's record.
            SelectedTranslation = args.RowData;

        }
        /// <summary>
        /// Runs only after the form passes validation. It hands the model to the service and then
        /// decides between the success path and the error path from the service's Errors
        /// collection.
        /// </summary>
        private async Task UpsertTranslation(Microsoft.AspNetCore.Components.Forms.EditContext ctx)
        {
             // ctx.Model is the object given to EditForm's Model attribute, which is
             // SelectedTranslation.
             var translation = (SilverTranslation)ctx.Model;
            // Upsert is a single call that covers both inserting a new record and updating an
            // existing one.
            langService.Translation.UpsertTranslation(translation);
            // The success notice appears only when the service reports no errors. On errors the
            // dialog stays open with the edits and each error is shown; otherwise the list is
            // reloaded and it closes.
            if (langService.Translation.Errors.Count == 0)
            {
                userService.SetNotification(new Notification()
                {
                    Message = appState.Translate("Translation Update/Add was successful"),
                    TypeOfNotification = INotification.NotificationType.success
                });

            }
            else
            {
                // Posts one notification per reported error, with the error's ErrorType name as
                // its title.
                foreach (var error in langService.Translation.Errors)
                    userService.SetNotification(new Notification() { Message = error.Message, Title = error.ErrorType.ToString(), TypeOfNotification = INotification.NotificationType.Error });
                return;
            }
            var selectedTerm = SelectedTranslation.SourceTerm;
            // Reloads from the service instead of patching the list, so a newly added row appears
            // and edited rows show what was stored.
            Translations = langService.Translation.GetAllTranslations();
            // Clearing the selection removes the edit dialog on the next render.
            SelectedTranslation = null;
        }

        /// <summary>
        /// Asks the service to delete the pending record by its Guid, then updates the page only if
        /// the service reports no errors.
        /// </summary>
        private void DeleteTranslation()
        {
            langService.Translation.Deletetranslation(DeletingTranslation.Guid);
            // Errors are checked right after the call. When any exist, nothing below runs: the
            // confirmation stays open and no notification is posted.
            if (!langService.Translation.Errors.Any())
            {
                // The local list is trimmed instead of reloaded, so the grid drops the row without
                // another service call.
                Translations.Remove(DeletingTranslation);
                // Clearing the pending record closes the confirmation dialog on the next render.
                DeletingTranslation = null;
                userService.SetNotification(new Notification()
                {
                    Message = appState.Translate("Translation was deleted"),
                    TypeOfNotification = INotification.NotificationType.success
                });

            }
        }

        
    }
}
