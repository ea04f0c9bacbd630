/*
 * Renders a search button that opens a dialog in which the user picks one of the OmniBoxSearches
 * entries in a combo box, types a value, and is sent to that entry's BusinessController with the
 * value as a query parameter. The private showSearchDialog flag drives the toggle button, the
 * overlay and the dialog's visibility. The overlay click, the dialog's VisibleChanged, a completed
 * Search and the app state's sidebar-close event all set that flag. When the dialog raises Closed,
 * both the chosen entry and the typed text are cleared. The sidebar-close handler is attached in
 * OnInitialized and detached in Dispose, so the component must be disposed to stop receiving it.
 */
namespace Silver.Blazor.Components.BuildingMenus {
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Silver.Configuration;


    public class BuildingMenuOmniSearchBox : SilverSolutionComponentBase, IDisposable {
        [Parameter]
        public List<OmniBoxSearch> OmniBoxSearches { get; set; }
        /// <summary>
        /// The entry chosen in the combo box; it is null until the user picks one and again after
        /// the dialog closes, and Search does nothing while it is null.
        /// </summary>
        public OmniBoxSearch SelectedOmniBox { get; set; }
        /// <summary>
        /// Written on every input event by OnInput and by the text box's ValueChanged, so the
        /// Search button's disabled state follows each keystroke.
        /// </summary>
        public string SearchValue { get; set; }
        /// <summary>
        /// True while the dialog is shown; it also decides whether the click-catching overlay is
        /// rendered.
        /// </summary>
        private bool showSearchDialog = false;

        [Inject]
        NavigationManager navManager { get; set; }

        [Inject]
        Silver.Blazor.ExtendedServices.IAppState appState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "omni-search-container");
            builder.AddAttribute(2, "id", "OmniSearchBox");

            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", " btn btn-outline-primary w-100");
            // Because this toggles, a second click on the button closes an open dialog.
            builder.AddAttribute(6, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => showSearchDialog = !showSearchDialog));
            builder.AddContent(8, appState.Translate("Search"));
            builder.AddMarkupContent(9, " <i class=\"fas fa-search\"></i>");
            builder.CloseElement();

            // The overlay exists only while the dialog is open, and a click on it closes the
            // dialog by clearing the flag.
            if (showSearchDialog) {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "omni-search-overlay");
                builder.AddAttribute(12, "onclick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => showSearchDialog = false));
                builder.CloseElement();
            }

            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(14);
            builder.AddAttribute(15, "Target", "#OmniSearchBox");
            builder.AddAttribute(16, "CssClass", "omni-search-dialog");
            builder.AddAttribute(17, "Width", "auto");
            builder.AddAttribute(18, "Visible", showSearchDialog);
            // Two-way binding: when the dialog hides itself, the flag follows, so the next button
            // click opens it again instead of the first click only resetting a stale true.
            builder.AddAttribute(19, "VisibleChanged",
                EventCallback.Factory.Create<bool>(this, value => showSearchDialog = value));
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(dialog => {
                dialog.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(21);
                // OnSearchClosed resets the chosen entry and the text each time the dialog reports
                // that it has closed.
                dialog.AddAttribute(22, "Closed",
                    EventCallback.Factory.Create<Syncfusion.Blazor.Popups.CloseEventArgs>(this, OnSearchClosed));
                dialog.CloseComponent();
                dialog.AddMarkupContent(23, "\n");

                dialog.OpenElement(24, "div");
                dialog.AddAttribute(25, "class", "omni-search-inner-container");

                dialog.OpenComponent<Syncfusion.Blazor.DropDowns.SfComboBox<OmniBoxSearch, OmniBoxSearch>>(27);
                dialog.AddAttribute(28, "CssClass", "combobox");
                dialog.AddAttribute(29, "DataSource", (IEnumerable<OmniBoxSearch>)OmniBoxSearches);
                dialog.AddAttribute(30, "Width", "200px");
                dialog.AddAttribute(31, "Value", SelectedOmniBox);
                dialog.AddAttribute(32, "ValueChanged",
                    EventCallback.Factory.Create<OmniBoxSearch>(this, value => SelectedOmniBox = value));
                dialog.AddAttribute(33, "ValueExpression", (Expression<Func<OmniBoxSearch>>)(() => SelectedOmniBox));
                dialog.AddAttribute(34, "ChildContent", (RenderFragment)(fields => {
                    fields.OpenComponent<Syncfusion.Blazor.DropDowns.ComboBoxFieldSettings>(35);
                    // Each list item is shown by its Name property, while the bound value type is
                    // the whole OmniBoxSearch object.
                    fields.AddAttribute(36, "Value", "Property");
                    fields.AddAttribute(37, "Text", "Name");
                    fields.CloseComponent();
                }));
                dialog.CloseComponent();
                dialog.AddMarkupContent(38, "\n");

                dialog.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(39);
                // Shows the selected entry's Property as a hint; with nothing selected the
                // placeholder is null.
                dialog.AddAttribute(40, "Placeholder", SelectedOmniBox?.Property);
                dialog.AddAttribute(41, "CssClass", "textbox");
                dialog.AddAttribute(42, "Width", "180px");
                // oninput updates SearchValue on each keystroke, so the button below enables as
                // soon as text is typed.
                dialog.AddAttribute(43, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                dialog.AddAttribute(44, "Value", SearchValue);
                dialog.AddAttribute(45, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => SearchValue = value));
                dialog.AddAttribute(46, "ValueExpression", (Expression<Func<string>>)(() => SearchValue));
                dialog.CloseComponent();
                dialog.AddMarkupContent(47, "\n");

                dialog.OpenElement(48, "button");
                // Disabled for null or empty text; Search separately requires an entry to be
                // chosen.
                dialog.AddAttribute(49, "disabled", string.IsNullOrEmpty(SearchValue));
                dialog.AddAttribute(50, "class", "btn btn-primary-outline omni-search-button");
                dialog.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
                dialog.OpenElement(53, "span");
                dialog.AddAttribute(54, "class", "search-text");
                dialog.AddContent(56, appState.Translate("Search"));
                dialog.CloseElement();
                dialog.AddMarkupContent(57, "<i class=\"fas fa-search\"></i>");
                dialog.CloseElement();

                dialog.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override void OnInitialized() {
            // Lets the sidebar closing also hide this dialog.
            appState.OnSidebarClose += OnSideBarClose;
        }

        private void OnSideBarClose() {
            showSearchDialog = false;
            StateHasChanged();
        }
        private void OnOmniBoxSelectionChanged() {
            SearchValue = "";
            StateHasChanged();
        }
        /// <summary>
        /// Does nothing if no field is selected, for example after the dialog closed and was
        /// reopened.
        /// </summary>
        private void Search() {
            if (SelectedOmniBox == null) {
                return;
            }
            // The flag is cleared before navigating, so the dialog is hidden if this component is
            // still shown afterwards.
            showSearchDialog = false;
            // Builds "{BusinessController}?{Property}={value}", the controller's list filtered by
            // that field. Only the value is escaped, so a property name with reserved URL
            // characters passes through unchanged. For example, Property "City" and value
            // "New York" give "?City=New%20York".
            navManager.NavigateTo(
                $"{SelectedOmniBox.BusinessController}?{SelectedOmniBox.Property}={Uri.EscapeDataString(SearchValue ?? "")}"
            );
        }
        private void OnInput(ChangeEventArgs arg) {
            // Called for each input event, so SearchValue holds the box's current text.
            SearchValue = arg.Value.ToString();
        }
        private void OnSearchClosed() {
            // Clearing both here means a reopened dialog starts with no entry and no text, which
            // is the case the Search summary describes.
            SearchValue = "";
            SelectedOmniBox = null;
        }

        void IDisposable.Dispose() {
            // Detaches the handler so the app state no longer holds a reference to, or calls into,
            // a disposed component.
            appState.OnSidebarClose -= OnSideBarClose;
        }
    }
}
