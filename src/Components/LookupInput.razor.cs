/*
 * Backs a lookup input bound to a business entity property. When parameters are set, it copies the
 * property's value and lookup text. For drop-down controls, or for a value with no display text,
 * it loads the lookup and builds the combo list from it. A pick from either the combo box or the
 * lookup table updates Value and SelectedGuid and raises ItemUpdated with the property name, key
 * and text. Table search typing is debounced by a one-second timer, and Validate and
 * GetSearchField expose the required check and the current selection to callers.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Services;
using System.Data;
using Syncfusion.Blazor.DropDowns;
using Silver.Blazor.Models;

namespace Silver.Blazor.Components
{
    public partial class LookupInput
    {
        /// <summary>
        /// Set by Validate to the message for a required property left empty.
        /// </summary>
        private string ValidationError;

        [Parameter]
        public string CssStyle { get; set; }

        [Parameter]
        public bool CompactView { get; set; }

        /// <summary>
        /// Holds the typed text. The search term below receives it only after the debounce timer
        /// elapses.
        /// </summary>
        public string LookupTableSearchTermInput { get; set; }

        public string LookupTableSearchTerm { get; set; }

        bool isValid = true;

        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }

        [Parameter]
        public bool EditMode { get; set; }

        public string Value { get; set; }

        public string ValueDisplay { get; set; }

        public string IsDropDown { get; set; }

        [Parameter]
        public EventCallback<Tuple<string, string, string>> ItemUpdated { get; set; }

        public bool ShowSelector { get; set; }

        public bool IsLoading { get; set; }

        /// <summary>
        /// Result of the last LoadLookup call, or null if the service returned none.
        /// </summary>
        public DataTable LookupTable { get; set; }

        /// <summary>
        /// Key of the user's latest pick. GetSearchField reports this value, so it stays null until
        /// an item is chosen, even when Value is preset.
        /// </summary>
        public string SelectedGuid { get; set; }

        public List<SilverBlazorComboBoxModel> ComboList { get; set; }

        /// <summary>
        /// Created on the first keystroke and reused afterwards.
        /// </summary>
        public System.Timers.Timer TableSearchDebounce { get; set; }


        [Inject]
        IAppState appState { get; set; }

        [Inject]
        IControllerService controllerService { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            if (Sbep != null)
            {
                Value = Sbep.ValueToString;

                // When LookUpValue is null, the previous ValueDisplay is kept.
                if (Sbep.LookUpValue != null)
                {
                    ValueDisplay = Sbep.LookUpValue.ToString();
                }
            }

            // A null Value also passes the second test, because null differs from "". For example,
            // Value "42" with no lookup text triggers a load to resolve the text.
            if (Sbep.Mapping.Input.ControlType.Contains("CSSilverDropDownList") || (string.IsNullOrEmpty(ValueDisplay) && Value != ""))
            {
                await LoadLookup();
                // LoadLookup opens the selector, so it is closed again after these automatic
                // loads.
                ShowSelector = false;
            }
        }


        /// <summary>
        /// Each change restarts the timer, so the term is applied only after one second of quiet.
        /// Keystrokes at 0, 0.5 and 0.8 seconds apply the term at 1.8 seconds.
        /// </summary>
        public void StartSearching(Microsoft.AspNetCore.Components.ChangeEventArgs arg)
        {
            Console.WriteLine(arg.Value);

            if (TableSearchDebounce == null)
            {
                TableSearchDebounce = new System.Timers.Timer(TimeSpan.FromSeconds(1).TotalMilliseconds);
                TableSearchDebounce.Elapsed += OnUserFinish;
                // With AutoReset off, the timer fires once per pause.
                TableSearchDebounce.AutoReset = false;
            }

            TableSearchDebounce.Stop();
            TableSearchDebounce.Start();

        }
        /// <summary>
        /// Elapsed runs off the renderer's context, and InvokeAsync moves the update and re-render
        /// back onto it.
        /// </summary>
        void OnUserFinish(object source, System.Timers.ElapsedEventArgs e)
        {
            InvokeAsync(() =>
            {
                LookupTableSearchTerm = LookupTableSearchTermInput;
                StateHasChanged();
            });
        }

        private async Task LoadLookup()
        {
            IsLoading = true;
            ShowSelector = true;
            // A new empty filter object is passed on every load.
            LookupTable = await controllerService.GetLookup(Sbep.Mapping.Input.LookUp.Name,new SilverLookUpFilters());
            if (LookupTable != null && LookupTable.Rows.Count > 0)
            {
                // Keys and texts come from the lookup domain's key and display column names.
                ComboList = LookupTable.Rows.Cast<DataRow>().Select(row => new SilverBlazorComboBoxModel
                {
                    ComboValue = row[Sbep.Mapping.Input.LookUp.LookUpDomainBase.DataKeyColumnName].ToString(),
                    ComboText = row[Sbep.Mapping.Input.LookUp.LookUpDomainBase.DisplayDataColumnName].ToString()
                }).ToList();

                // Fills the display text only when it is empty. It uses the first entry whose key
                // equals Value by exact string comparison.
                if (string.IsNullOrEmpty(ValueDisplay) && Value != null && Value != "")
                {
                    SilverBlazorComboBoxModel selectedCombo = ComboList.Where(x => x.ComboValue == Value).FirstOrDefault();
                    if (selectedCombo != null)
                    {
                        this.ValueDisplay = selectedCombo.ComboText;
                    }
                }

            }
            IsLoading = false;
        }
        private async Task ComboBoxItemSelected(ChangeEventArgs<string, SilverBlazorComboBoxModel> args)
        {
            // Events without item data are ignored, so nothing is reported for them.
            if (args != null && args.ItemData != null)
            {
                SelectedGuid = args.ItemData.ComboValue;
                Value = args.Value;
                    await ItemUpdated.InvokeAsync(Tuple.Create(Sbep.Mapping.PropertyName, args.ItemData.ComboValue, args.ItemData.ComboText));
            }
        }

        /// <summary>
        /// Receives the table's OnItemSelection pair, stores the key and text, and closes the
        /// selector.
        /// </summary>
        private async Task ItemSelected(KeyValuePair<string, string> result)
        {
            Value = result.Key;
            SelectedGuid = Value;
            ValueDisplay = result.Value;
            ShowSelector = false;
            await ItemUpdated.InvokeAsync(Tuple.Create(Sbep.Mapping.PropertyName,result.Key, result.Value));
        }

        public bool Validate()
        {
            isValid = true;

            // An empty string form counts as missing. The message reads as the property name
            // followed by " is required!".
            if (Sbep.Required && (Sbep.Value == null || Sbep.ValueToString == ""))
            {
                isValid = false;
                this.ValidationError = Sbep.Name + " is required!";
            }

            return isValid;
        }


        public Dictionary<string, object> BepAttributes { get; set; }

        public SearchFieldModel GetSearchField()
        {

            // Uses SelectedGuid rather than Value, so a preset but unpicked value yields a null
            // search value.
            SearchFieldModel s = new SearchFieldModel(this.Sbep.Base)
            {
                Value = this.SelectedGuid
            };
            return s;


        }


        #region Methodes

        /// <summary>
        /// Editable only when the component is in edit mode, the input is not read-only, and the
        /// property's insert or update mode permits it. For example, Update mode with
        /// EditableOnUpdate false gives false.
        /// </summary>
        private bool IsEditMode()
        {
            var result = true;

            if (!EditMode)
                result = false;
            else
            {
                if (Sbep.Mapping.Input.ReadOnly)
                    result = false;
                else
                {
                    if (Sbep.EditMode == BusinessEntityPropertyEditModes.Insert && Sbep.Mapping.Input.ShowOnAddNew == false)
                        result = false;
                    else
                    {
                        if (Sbep.EditMode == BusinessEntityPropertyEditModes.Update && Sbep.Mapping.Input.EditableOnUpdate == false)
                            result = false;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
