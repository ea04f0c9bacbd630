/*
 * Renders one lookup-bound business entity property, either as a picker or as a read-only value
 * viewer, and uses a BepCard template layout when one is supplied. In edit or search mode, the
 * control type string picks one of three pickers: a button that opens a searchable modal table, a
 * Syncfusion drop-down list, or a combo box. LoadLookup fills both the modal table and the list
 * controls from one controllerService.GetLookup call. It turns the lookup's where appends that
 * point at other properties into filters, converts the rows into ComboList, and clears a current
 * value that no row matches. Selections go back through SbeEditState.OnLookupUpdated, and the edit
 * state's events trigger re-renders through InvokeAsync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.ViewModels;
using Silver.Services;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;

namespace Silver.Blazor.Components.BusinessEntity.Property;

public class LookupInput : SilverSolutionComponentBase
{
    /// <summary>
    /// Cascaded by name. It supplies visibility and edit mode, the entity data that LoadLookup
    /// reads filter values from, and the OnLookupUpdated call that receives every selection.
    /// </summary>
    [CascadingParameter(Name = "SbeEditState")]
    public SbeEditState SbeEditState { get; set; }
    /// <summary>
    /// When set, BuildRenderTree uses the card's label, input and view classes and styles, then
    /// returns before the default layout is built.
    /// </summary>
    [Parameter] public Silver.Models.Template.BepCard BepCard { get; set; }
    [Parameter] public bool CompactView { get; set; } = false;
    /// <summary>
    /// In search mode the default layout shows the picker, enabled, whatever the edit mode is.
    /// </summary>
    [Parameter] public bool SearchMode { get; set; } = false;
    
    [Inject] IControllerService controllerService { get; set; } = null;
    [Inject] IAppState appState { get; set; } = null;
    
    
    /// <summary>
    /// Bound two-way to the modal's search box. It reaches LookUpTable only when the debounce
    /// copies it into LookupTableSearchTerm.
    /// </summary>
    public string LookupTableSearchTermInput { get; set; }
    public string LookupTableSearchTerm { get; set; }
    
    #region Fields
    string ValidationError { get; set; }
    private string dependandPropertyValue;
    /// <summary>
    /// Name of the last lookup that LoadLookup finished loading. A later call with the same name
    /// and no filters returns without refetching.
    /// </summary>
    private string LookupName;
    [Parameter] public BusinessEntityProperty Sbep { get; set; }
    /// <summary>
    /// Value holds the row key, taken from the lookup's DataKeyColumnName. ValueDisplay holds the
    /// text shown on the browser button.
    /// </summary>
    public string Value { get; set; }
    public string ValueDisplay { get; set; }
    public string IsDropDown { get; set; }
    /// <summary>
    /// Toggles the d-none class on the modal; the modal markup is rendered whether it is shown or
    /// not.
    /// </summary>
    public bool ShowSelector { get; set; } = false;
    bool isValid = true;

    public bool IsLoading { get; set; }

    public DataTable LookupTable { get; set; }
    /// <summary>
    /// Set only by ComboBoxItemSelected or ItemSelected, so GetSearchField reports null until the
    /// user picks an item, even when Value came from the property.
    /// </summary>
    public string SelectedGuid { get; set; }

    public List<SilverComboBoxModel> ComboList { get; set; }

    /// <summary>
    /// Created on the first search change as a one-shot 1000 ms timer; later changes reuse it.
    /// </summary>
    public System.Timers.Timer TableSearchDebounce { get; set; }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // An invisible property renders nothing at all, not even the label.
        if (!SbeEditState.IsVisible(Sbep))
        {
            return;
        }

        if (BepCard != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "silverInput " + BepCard.ViewType);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", BepCard.Label.GetStyleString(true));
            builder.AddAttribute(4, "class", "label " + BepCard.Label.Class + " " + (Sbep.Required ? "required" : ""));
            builder.AddContent(5, appState.Translate(Sbep.Mapping.Label.LabelText));
            builder.CloseElement();

            // In the card layout, disabled reflects only ReadOnly and applyEnabled is false. The
            // drop-down and combo box therefore get no Enabled attribute, and only the browser
            // button is disabled.
            if (SbeEditState.IsEditMode(Sbep))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "input-wrapper " + BepCard.Input.Class);
                builder.AddAttribute(8, "style", BepCard.Input.GetStyleString(true));
                RenderLookupControl(builder, Sbep.Mapping.Input.ReadOnly, false);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "value-wrapper " + BepCard.View.Class);
                builder.AddAttribute(11, "style", BepCard.View.GetStyleString(true));
                builder.OpenComponent<SbepValueViewer>(12);
                builder.AddAttribute(13, "Sbep", Sbep);
                builder.AddAttribute(14, "BusinessEntity", SbeEditState.Sbe.Data);
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (isValid)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "invalid-feedback d-block");
                builder.AddContent(17, ValidationError);
                builder.CloseElement();
            }

            builder.CloseElement();
            return;
        }

        // Default layout: a label block, a value block holding the picker or the viewer, and an
        // error block.
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "sbep-container " + Sbep.Mapping.Label.ControlStyleAttribute + " ");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "label");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "label-inner");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "d-flex");
        builder.OpenComponent<SbepLabelViewer>(28);
        builder.AddAttribute(29, "Sbep", Sbep);
        builder.CloseComponent();
        builder.CloseElement();
        if (SbeEditState.IsEditMode(Sbep) && Sbep.Required)
        {
            builder.AddMarkupContent(30, "<span class=\"required\">*</span>");
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "value");
        if (SearchMode || SbeEditState.IsEditMode(Sbep))
        {
            // Worked cases: SearchMode false, EditableOnUpdate true and ReadOnly false gives
            // enabled. EditableOnUpdate false or ReadOnly true gives disabled. SearchMode true is
            // always enabled.
            bool disabled = !SearchMode && (!Sbep.Mapping.Input.EditableOnUpdate || Sbep.Mapping.Input.ReadOnly);

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "input-wrapper");
            RenderLookupControl(builder, disabled, true);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "value-viewer-wrapper");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "d-flex align-items-center me-2");
            builder.OpenComponent<EditButton>(41);
            builder.AddAttribute(42, "Title", "Edit property " + Sbep.Mapping.Label.LabelText + " Input");
            // The edit link is built from the solution ID, the main entity's name and the
            // property's mapping name.
            builder.AddAttribute(43, "Link",
                $"/Editor/{SbeEditState.Solution.Configuration.ID}/BusinessEntities/{SbeEditState.SilverBc.MainBusinessEntity.Configuration.Name}/Properties/{Sbep.Mapping.PropertyName}/Input");
            builder.AddAttribute(44, "BtnCss", "btn-sm");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenComponent<SbepValueViewer>(45);
            builder.AddAttribute(46, "Sbep", Sbep);
            builder.AddAttribute(47, "BusinessEntity", SbeEditState.Sbe.Data);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "error");
        if (isValid)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "validation-error");
            builder.AddContent(52, ValidationError);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    void RenderLookupControl(RenderTreeBuilder builder, bool disabled, bool applyEnabled)
    {
        // ControlType is matched by substring in this order, so the first marker found wins. A
        // type matching none renders only the validation block.
        if (Sbep.Mapping.Input.ControlType.Contains("CSSilverBrowserInput"))
        {
            RenderBrowserInput(builder, disabled);
        }
        else if (Sbep.Mapping.Input.ControlType.Contains("CSSilverDropDownList"))
        {
            RenderDropDownList(builder, disabled, applyEnabled);
        }
        else if (Sbep.Mapping.Input.ControlType.Contains("CSSilverCombobox"))
        {
            RenderComboBox(builder, disabled, applyEnabled);
        }

        if (!isValid)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "invalid-feedback d-block");
            builder.AddContent(2, ValidationError);
            builder.CloseElement();
        }
    }

    void RenderBrowserInput(RenderTreeBuilder builder, bool disabled)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "type", "button");
        builder.AddAttribute(4, "class", "form-control " + (!isValid ? "invalid" : ""));
        builder.AddAttribute(5, "disabled", disabled);
        // The click loads the lookup with showSelector true. LoadLookup sets ShowSelector before
        // its fetch, so the modal opens while the data loads.
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => LoadLookup(true)));
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex align-content-between");
        builder.OpenElement(9, "div");
        builder.AddContent(10, ValueDisplay);
        builder.CloseElement();
        builder.AddMarkupContent(11, "<div class=\"ml-auto\"><i class=\"fas fa-search\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "shadow-lg bordered-container bg-light ItemSelector " + (ShowSelector ? "" : "d-none"));
        builder.AddAttribute(14, "style", "z-index:9999; position:fixed; top: 50%; left: 50%; transform: translate(-50%, -50%);");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "d-flex");
        builder.OpenComponent<SfTextBox>(17);
        // Every change restarts the debounce through StartSearching, and ValueChanged keeps
        // LookupTableSearchTermInput current.
        builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, StartSearching));
        builder.AddAttribute(19, "Placeholder", appState.Translate("Search"));
        builder.AddAttribute(20, "Width", "50%");
        builder.AddAttribute(21, "Value", LookupTableSearchTermInput);
        builder.AddAttribute(22, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => LookupTableSearchTermInput = value));
        builder.AddAttribute(23, "ValueExpression",
            (System.Linq.Expressions.Expression<Func<string>>)(() => LookupTableSearchTermInput));
        builder.CloseComponent();
        builder.AddMarkupContent(24, "<div class=\"flex-grow-1\"></div>");
        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "type", "button");
        // Closing only hides the modal; the search term and the loaded table stay for the next
        // opening.
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create(this, () => ShowSelector = false));
        builder.AddAttribute(28, "class", "btn btn-sm btn-primary float-right mb-2");
        builder.AddMarkupContent(29, "<i class=\"fas fa-times\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<LookUpTable>(30);
        builder.AddAttribute(31, "SilverLookupTable", LookupTable);
        builder.AddAttribute(32, "SearchTerm", LookupTableSearchTerm);
        // The table gets the key and display column names and reports a pick as a key/text pair to
        // ItemSelected.
        builder.AddAttribute(33, "KeyColumnName", Sbep.Mapping.Input.LookUp.LookUpDomainBase.DataKeyColumnName);
        builder.AddAttribute(34, "ValueColumnName", Sbep.Mapping.Input.LookUp.LookUpDomainBase.DisplayDataColumnName);
        builder.AddAttribute(35, "OnItemSelection",
            EventCallback.Factory.Create<KeyValuePair<string, string>>(this, ItemSelected));
        builder.CloseComponent();

        builder.CloseElement();
    }

    void RenderDropDownList(RenderTreeBuilder builder, bool disabled, bool applyEnabled)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<SfDropDownList<string, SilverComboBoxModel>>(1);
        if (applyEnabled)
        {
            // When applyEnabled is false, Enabled is left out and the component keeps its own
            // default.
            builder.AddAttribute(2, "Enabled", !disabled);
        }
        builder.AddAttribute(3, "Placeholder", appState.Translate("Select an item"));
        // Only optional properties get a clear button.
        builder.AddAttribute(4, "ShowClearButton", !Sbep.Required);
        builder.AddAttribute(5, "Width", "100%");
        builder.AddAttribute(6, "DataSource", (IEnumerable<SilverComboBoxModel>)ComboList);
        builder.AddAttribute(7, "CssClass", !isValid ? "invalid" : "");
        builder.AddAttribute(8, "Value", Value);
        // The binding only updates Value locally. The edit state learns of a choice through the
        // ValueChange handler in ChildContent.
        builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Value = value));
        builder.AddAttribute(10, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Value));
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(child =>
        {
            child.OpenComponent<DropDownListEvents<string, SilverComboBoxModel>>(12);
            child.AddAttribute(13, "ValueChange",
                EventCallback.Factory.Create<ChangeEventArgs<string, SilverComboBoxModel>>(this, ComboBoxItemSelected));
            child.CloseComponent();
            child.OpenComponent<DropDownListFieldSettings>(14);
            // Maps SilverComboBoxModel.StringValue to the item value and Text to the shown text.
            child.AddAttribute(15, "Value", "StringValue");
            child.AddAttribute(16, "Text", "Text");
            child.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    void RenderComboBox(RenderTreeBuilder builder, bool disabled, bool applyEnabled)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<SfComboBox<string, SilverComboBoxModel>>(1);
        if (applyEnabled)
        {
            builder.AddAttribute(2, "Enabled", !disabled);
        }
        // Autofill completes typed text from the list, and AllowCustom false keeps entries to list
        // items.
        builder.AddAttribute(3, "Autofill", true);
        builder.AddAttribute(4, "AllowCustom", false);
        builder.AddAttribute(5, "ShowClearButton", !Sbep.Required);
        builder.AddAttribute(6, "Width", "100%");
        builder.AddAttribute(7, "DataSource", (IEnumerable<SilverComboBoxModel>)ComboList);
        builder.AddAttribute(8, "CssClass", !isValid ? "invalid" : "");
        builder.AddAttribute(9, "Value", Value);
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Value = value));
        builder.AddAttribute(11, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => Value));
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(child =>
        {
            child.OpenComponent<ComboBoxEvents<string, SilverComboBoxModel>>(13);
            child.AddAttribute(14, "ValueChange",
                EventCallback.Factory.Create<ChangeEventArgs<string, SilverComboBoxModel>>(this, ComboBoxItemSelected));
            child.CloseComponent();
            child.OpenComponent<ComboBoxFieldSettings>(15);
            child.AddAttribute(16, "Value", "StringValue");
            child.AddAttribute(17, "Text", "Text");
            child.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    #endregion

    #region Lifecycle Functions

    /// <summary>
    /// Refreshes Value and ValueDisplay from the property on every parameter set. Drop-down and
    /// combo box types always reload so ComboList matches current filters. Browser inputs reload
    /// only to resolve missing display text: for example, Value "42" with no LookUpValue triggers a
    /// load, while a null Value also passes the not-empty check. The StateHasChanged call before
    /// the await renders current values while the fetch runs. Resetting ShowSelector afterwards
    /// keeps these background loads from opening the modal.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (Sbep != null)
        {
            Value = Sbep.ValueToString;
            if (Sbep.LookUpValue != null) ValueDisplay = Sbep.LookUpValue.ToString();
        }

        if ((Sbep.Mapping.Input.ControlType.Contains("CSSilverDropDownList") ||
             Sbep.Mapping.Input.ControlType.Contains("CSSilverCombobox")) || string.IsNullOrEmpty(ValueDisplay) && Value != "")
        {
            StateHasChanged();
            await LoadLookup(false);
            ShowSelector = false;
        }
    }

    /// <summary>
    /// Form validation and edit mode changes always re-render. An entity change re-renders only
    /// when this property's value differs from the local Value. InvokeAsync is used because these
    /// events may be raised outside the renderer's context.
    /// </summary>
    protected override void OnInitialized()
    {
        if (SbeEditState != null)
        {
            SbeEditState.OnFormValidated += () => { InvokeAsync(StateHasChanged); };
            SbeEditState.OnSbeChange += (x) =>
            {
                if (Sbep.Value != Value)
                {
                    InvokeAsync(StateHasChanged);
                }
            };

            SbeEditState.OnEditModeChange += () => { InvokeAsync(StateHasChanged); };
        }
    }

    #endregion

    #region UI Logic

    /// <summary>
    /// Each change stops and restarts the timer, so the search applies one second after the last
    /// change. For example, changes at 0 ms and 600 ms apply the term at 1600 ms.
    /// </summary>
    public void StartSearching(ChangeEventArgs arg)
    {
        Console.WriteLine(arg.Value);

        if (TableSearchDebounce == null)
        {
            TableSearchDebounce = new System.Timers.Timer(1000);
            TableSearchDebounce.Elapsed += OnUserFinish;
            TableSearchDebounce.AutoReset = false;
        }

        TableSearchDebounce.Stop();
        TableSearchDebounce.Start();
    }

    /// <summary>
    /// Elapsed runs on a timer thread, so the copy and the re-render are marshalled through
    /// InvokeAsync.
    /// </summary>
    private void OnUserFinish(Object source, ElapsedEventArgs e)
    {
        InvokeAsync(() => { LookupTableSearchTerm = LookupTableSearchTermInput; StateHasChanged(); });
    }

    /// <summary>
    /// Fetches the lookup rows, rebuilds ComboList and checks the current Value against them.
    /// showSelector decides whether the modal opens.
    /// </summary>
    public async Task LoadLookup(bool showSelector)
    {
        IsLoading = true;
        ShowSelector = showSelector;

        var filters = new SilverLookUpFilters();
            
        if (Sbep.Mapping.Input.LookUp.Domains.OleDB.QueryExtensions.Where.Appends.Count > 0)
        {
            foreach (var append in Sbep.Mapping.Input.LookUp.Domains.OleDB.QueryExtensions.Where.Appends)
            {
                // Only appends whose FieldValueFunction starts with this prefix make filters. The
                // rest of the string, trimmed, names another property on the same entity. For
                // example, "BusinessEntityProperty: CountryId" reads CountryId. Appends naming a
                // missing property are skipped, and the filter keeps the full unstripped function
                // string.
                if (append.FieldValueFunction.StartsWith("BusinessEntityProperty:"))
                {
                    var propertyName = append.FieldValueFunction.Replace("BusinessEntityProperty:","").Trim();

                    var targetSbep = SbeEditState.Sbe.Data.Property(propertyName);

                    if (targetSbep != null)
                    {
                        filters.Add(new SilverLookUpFilter(append.FieldValueFunction ?? "",targetSbep.ValueToString ?? "",append.Operator ?? ""));
                    }
                }
            }
        }

        // Reloads are skipped only for an unfiltered lookup already loaded. Any filter forces a
        // fetch each time, because the values it reads may have changed.
        if (LookupName == Sbep.Mapping.Input.LookUp.Name && filters.Count == 0)
        {
            IsLoading = false;
            return;
        }
        
        // The lookup is requested by its name, the built filters and the solution's configuration
        // name.
        LookupTable =
            await controllerService.GetLookup(Sbep.Mapping.Input.LookUp.Name, filters, SbeEditState.Solution.Configuration.Name);

        // Populate ComboList
        ComboList = new List<SilverComboBoxModel>();

        if (LookupTable != null && LookupTable.Rows.Count > 0)
        {
            ComboList = new List<SilverComboBoxModel>();
            foreach (DataRow row in LookupTable.Rows)
            {
                string displayValue = ""; 

                // Display text comes from the calculated header column when
                // UseCalculatedDisplayData is set, otherwise from the display column. The key
                // always comes from DataKeyColumnName.
                if (Sbep.Mapping.Input.LookUp.LookUpDomainBase.UseCalculatedDisplayData)
                    displayValue = row[Sbep.Mapping.Input.LookUp.LookUpDomainBase.CalculatedDisplayDataHeader]
                        .ToString();
                else
                    displayValue = row[Sbep.Mapping.Input.LookUp.LookUpDomainBase.DisplayDataColumnName].ToString();

                ComboList.Add(new SilverComboBoxModel()
                {
                    StringValue = row[Sbep.Mapping.Input.LookUp.LookUpDomainBase.DataKeyColumnName].ToString(),
                    Text = displayValue
                });
            }

            // Fills in missing display text from the row whose key equals Value; without a match,
            // ValueDisplay stays empty.
            if (string.IsNullOrEmpty(ValueDisplay) && Value != null
                                   && Value != "")
            {
                var selectedCombo = ComboList.Where(x => x.StringValue == Value).FirstOrDefault();
                if (selectedCombo != null) ValueDisplay = selectedCombo.Text;
            }
        }

        // A non-empty Value with no matching row is cleared here, and the edit state is told, with
        // empty key and text. This also happens when the fetch returns no rows. For example, a
        // city key "7" that is no longer in the rows filtered by a changed country is cleared.
        if (Value != "")
        {
            if (ComboList == null || ComboList.Any(x => x.StringValue == Value) == false)
            {
                ValueDisplay = "";
                Value = "";
                await SbeEditState.OnLookupUpdated(Sbep.Mapping.PropertyName, "", "");
            }
        }

        // Recorded only after a full load, so an early return leaves the previous name in place.
        LookupName = Sbep.Mapping.Input.LookUp.Name;
        IsLoading = false;
        // A reload asked by the edit state (a dependent lookup) has no event of this component to re-render it.
        StateHasChanged();
    }

    async Task ComboBoxItemSelected(ChangeEventArgs<string, SilverComboBoxModel> args)
    {
        // Events with no item data are ignored, so they neither change Value nor notify the edit
        // state.
        if (args != null && args.ItemData != null)
        {
            SelectedGuid = args.ItemData.StringValue;
            Value = args.Value;
            await SbeEditState.OnLookupUpdated(Sbep.Mapping.PropertyName, args.ItemData.StringValue, args.ItemData.Text);
        }
    }

    /// <summary>
    /// Handles a pick from the modal table: it stores the key and text, closes the modal and
    /// notifies the edit state.
    /// </summary>
    async Task ItemSelected(KeyValuePair<string, string> result)
    {
        Value = result.Key;
        SelectedGuid = Value;
        ValueDisplay = result.Value;
        ShowSelector = false;

        await SbeEditState.OnLookupUpdated(Sbep.Mapping.PropertyName, result.Key, result.Value);
    }

    /// <summary>
    /// Checks the property's own value, not the local Value. A required property whose value is
    /// null or an empty string fails, with a message built from Sbep.Name. isValid is reset to true
    /// first, so each call judges afresh.
    /// </summary>
    public bool Validate()
    {
        isValid = true;

        if (Sbep.Required && (Sbep.Value == null || Sbep.ValueToString == ""))
        {
            isValid = false;
            ValidationError = Sbep.Name + " is required!";
        }

        return isValid;
    }
    #endregion

    public Dictionary<string, object> BepAttributes { get; set; }

    #region API

    /// <summary>
    /// Builds the search field from the property's base model and puts SelectedGuid in as its
    /// value.
    /// </summary>
    public SearchFieldModel GetSearchField()
    {
        var searchField = Sbep.Base.GetSearchFieldModel();
        searchField.Value = SelectedGuid;
        return searchField;
    }

    #endregion
}
