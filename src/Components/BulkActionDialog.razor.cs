/*
 * Shows a bulk-action panel for a list of business records: a combo box of actions, a Run button,
 * and a table of the records with one checkbox per row. The actions are a built-in Delete plus the
 * controller's extended methods that are unique to its main entity. Choosing an action runs
 * CheckPreValidation, which resets every tick to false and records, per record key, whether that
 * action is allowed. The checkboxes, row shading and cell-click toggling all read those two
 * dictionaries. RunMethod then applies the action to each ticked record, clears the component's
 * parameters and raises MethodExecuted for the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Models;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using SilverExtentions;
using Silver.Services;
using Syncfusion.Blazor.DropDowns;
using System.Linq.Expressions;


namespace Silver.Blazor.Components
{
    public class BulkActionDialog : ComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        [Inject]
        private IControllerService controllerService { get; set; }

        /// <summary>
        /// Ticked state per record key (KeyProperty.ValueToString). CheckPreValidation fills it
        /// with false for every record, so after an action is chosen it holds the same keys as
        /// AvailableItems.
        /// </summary>
        Dictionary<string, bool> SelectedItems = new Dictionary<string, bool>();
        /// <summary>
        /// Per record key, whether the chosen action may run on that record. It is read through
        /// IsAvailable, which treats a missing key as unavailable.
        /// </summary>
        Dictionary<string, bool> AvailableItems = new Dictionary<string, bool>();

        bool? SelectAll { get; set; }

        /// <summary>
        /// Data of the controller's main business entity. Its ListFields decide which columns the
        /// table shows.
        /// </summary>
        IBusinessEntity EntityRefrence { get; set; }

        [Parameter]
        public SilverBusinessController SilverBC { get; set; }

        [Parameter]
        public SilverBusinessEntityList Sbel { get; set; }

        private List<string> SelectedSbel;

        /// <summary>
        /// Value of the chosen combo item: "Delete" for the built-in action, otherwise an extended
        /// method's configuration name.
        /// </summary>
        private string selectedMethod;

        List<SilverBlazorComboBoxModel> BulkActionsList { get; set; }

        [Parameter]
        public EventCallback MethodExecuted { get; set; }

        /// <summary>
        /// Drives the Run button's disabled attribute and is set in OnValueChange.
        /// </summary>
        bool executionReady = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders nothing until both parameters are set and the list belongs to the
            // controller's main list configuration. After CleanParameters nulls them, this guard
            // also hides the component.
            if (SilverBC == null || Sbel == null || SilverBC.MainList.Configuration.Name != Sbel.Configuration.Name)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bulk-action wrapper d-flex");
            builder.OpenComponent<SfComboBox<string, SilverBlazorComboBoxModel>>(2);
            builder.AddAttribute(3, "DataSource", BulkActionsList);
            builder.AddAttribute(4, "CssClass", "mr-2");
            builder.AddAttribute(5, "Placeholder", "Select an action");
            builder.AddAttribute(6, "Value", selectedMethod);
            // Two-way binding keeps selectedMethod in step with the combo, and CheckPreValidation
            // reads that field when the ValueChange event fires.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedMethod = value));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<string>>)(() => selectedMethod));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ComboBoxEvents<string, SilverBlazorComboBoxModel>>(10);
                content.AddAttribute(11, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, SilverBlazorComboBoxModel>>(this, OnValueChange));
                content.CloseComponent();
                content.OpenComponent<ComboBoxFieldSettings>(13);
                content.AddAttribute(14, "Text", "ComboText");
                content.AddAttribute(15, "Value", "ComboValue");
                content.AddAttribute(16, "GroupBy", "Group");
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "class", "btn btn-success mr-2");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RunMethod));
            builder.AddAttribute(21, "disabled", !executionReady);
            builder.AddContent(22, appState.Translate("Run"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "table-responsive");
            builder.OpenElement(25, "table");
            builder.AddAttribute(26, "class", "table table-borderless");
            builder.OpenElement(27, "thead");
            builder.OpenElement(28, "tr");
            // The checkbox column appears only once an action is chosen, because availability
            // exists only per action.
            if (selectedMethod != null)
            {
                builder.OpenElement(29, "th");
                builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool?>>(30);
                builder.AddAttribute(31, "onchange", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, SelectAllChanged));
                builder.AddAttribute(32, "EnableTriState", true);
                builder.AddAttribute(33, "Checked", SelectAll);
                builder.AddAttribute(34, "CheckedChanged", EventCallback.Factory.Create<bool?>(this, value => SelectAll = value));
                builder.AddAttribute(35, "CheckedExpression", (Expression<Func<bool?>>)(() => SelectAll));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Header cells follow ListFields in order and skip fields hidden from the UI. The row
            // loop applies the same filter, so the cells line up with the headers.
            foreach (var field in EntityRefrence.ListFields)
            {
                if (!field.Mapping.HideFromUI)
                {
                    builder.OpenElement(36, "th");
                    builder.AddContent(37, appState.Translate(field.BaseMappingBaseEntityPropertyName));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "tbody");
            foreach (var sbe in Sbel)
            {
                // The key string is the lookup key for both dictionaries and is captured by this
                // row's checkbox and cell-click handlers.
                string keyValue = sbe.Data.KeyProperty.ValueToString;
                builder.OpenElement(40, "tr");
                if (selectedMethod != null)
                {
                    builder.OpenElement(41, "td");
                    builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(42);
                    // A record added to Sbel after CheckPreValidation last ran has no entry for its
                    // key, so it shows as unavailable and unticked.
                    builder.AddAttribute(43, "Disabled", !IsAvailable(keyValue));
                    builder.AddAttribute(44, "Checked", SelectedItems.GetValueOrDefault(keyValue));
                    // Ticking writes straight into SelectedItems, which RunMethod later scans for
                    // true values.
                    builder.AddAttribute(45, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => SelectedItems[keyValue] = value));
                    builder.AddAttribute(46, "CheckedExpression", (Expression<Func<bool>>)(() => SelectedItems[keyValue]));
                    builder.AddAttribute(47, "id", sbe.Data.KeyProperty.Value);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                foreach (var field in EntityRefrence.ListFields)
                {
                    if (!field.Mapping.HideFromUI)
                    {
                        var property = sbe.Data.Property(field.BaseMappingBaseEntityPropertyName);
                        // Lookup fields show their looked-up display value instead of the stored
                        // value.
                        if (property.LookUpValue != null)
                        {
                            builder.OpenElement(48, "td");
                            // Unavailable rows get the opacity-2 class. Clicking any cell toggles
                            // the row through ToggleCheckbox, which ignores unavailable rows.
                            builder.AddAttribute(49, "class", RowClass(keyValue));
                            builder.OpenElement(50, "div");
                            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleCheckbox(keyValue)));
                            builder.AddContent(52, property.LookUpValue.ToString());
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(53, "td");
                            builder.AddAttribute(54, "class", RowClass(keyValue));
                            builder.OpenElement(55, "div");
                            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleCheckbox(keyValue)));
                            builder.AddContent(57, property.ValueToString);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            EntityRefrence = SilverBC.MainBusinessEntity.Data;
            // The list is recreated on every parameter update, so repeated updates don't duplicate
            // entries, and Delete is always its first item.
            BulkActionsList = new List<SilverBlazorComboBoxModel>();
            BulkActionsList.Add(new SilverBlazorComboBoxModel() { ComboText = "Delete", ComboValue = "Delete", CssIcon = "i-trash", Group = "General" });
            AddExtendedMethods();
        }

        /// <summary>
        /// Adds one item per extended method that the controller reports as unique to the main
        /// business entity. The item's value is the method's configuration name, which RunMethod
        /// later passes to ExecuteExtendedMethod.
        /// </summary>
        public void AddExtendedMethods()
        {
            foreach (var em in SilverBC.ExtendedMethods)
            {
                if (SilverBC.ExtendedMethodIsUniqueToBusinessEntity(em.Name, SilverBC.MainBusinessEntity.Configuration.Name))
                {
                    BulkActionsList.Add(new SilverBlazorComboBoxModel() { ComboText = em.Configuration.UiName, ComboValue = em.Configuration.Name, Group = "Extended Methods" });
                }
            }
        }

        /// <summary>
        /// executionReady becomes true whenever CheckPreValidation recorded at least one record,
        /// whatever that record's availability. For an empty list it keeps its previous value.
        /// </summary>
        private void OnValueChange()
        {
            CheckPreValidation();
            if (AvailableItems.Count > 0)
            {
                executionReady = true;
            }
        }

        /// <summary>
        /// Rebuilds both dictionaries from scratch, so earlier ticks are dropped whenever the
        /// action changes. For Delete, availability comes from the record's DeletePermission; for
        /// any other value, the controller pre-validates the record's methods and then the chosen
        /// extended method. Dictionary.Add throws if two records share a key string. Example: three
        /// records where only the second passes give AvailableItems {k1:false, k2:true, k3:false}
        /// and SelectedItems all false.
        /// </summary>
        private void CheckPreValidation()
        {
            SelectedItems = new Dictionary<string, bool>();
            AvailableItems = new Dictionary<string, bool>();

            foreach (var sbe in Sbel)
            {
                SelectedItems.Add(sbe.Data.KeyProperty.ValueToString, false);

                bool isAvailable = false;

                if (selectedMethod == "Delete")
                {
                    isAvailable = sbe.Data.DeletePermission();
                }
                else
                {
                    SilverBC.PreValidateSbeMethods(sbe);
                    isAvailable = SilverBC.PreValidateExtendedMethod(sbe, selectedMethod);
                }
                AvailableItems.Add(sbe.Data.KeyProperty.ValueToString, isAvailable);
            }
        }

        void SelectAllChanged()
        {
        }

        void ToggleCheckbox(string keyValue)
        {
            if (IsAvailable(keyValue))
            {
                // Direct indexing finds the key because IsAvailable is true only for keys that
                // CheckPreValidation added, and it adds each such key to SelectedItems as well.
                SelectedItems[keyValue] = !SelectedItems[keyValue];
                StateHasChanged();

            }
        }

        /// <summary>
        /// Example: a key mapped to false, or absent from AvailableItems, yields "opacity-2"; an
        /// available key yields an empty class.
        /// </summary>
        string RowClass(string keyValue)
        {
            if (IsAvailable(keyValue))
            {
                return "";
            }
            else
                return "opacity-2";
        }

        bool IsAvailable(string keyValue)
        {
            if (AvailableItems.TryGetValue(keyValue, out bool isAvailable))
            {
                return isAvailable;
            }
            else
                return false;
        }

        /// <summary>
        /// Processes only ticked keys and maps each one back to the first record in Sbel with that
        /// key string; a key with no matching record is skipped. Extended methods are validated
        /// again just before execution, while Delete calls DeleteSbe directly.
        /// </summary>
        private async Task RunMethod()
        {
            foreach (var item in this.SelectedItems.Where(x => x.Value == true))
            {
                var sbe = Sbel.Where(x => x.Data.KeyProperty.ValueToString == item.Key).FirstOrDefault();
                if (sbe != null)
                {
                    if (selectedMethod == "Delete")
                    {
                        controllerService.DeleteSbe(sbe.Data, false, false);
                    }
                    else
                    {
                        if (SilverBC.PreValidateExtendedMethod(sbe, selectedMethod))
                        {
                            controllerService.ExecuteExtendedMethod(selectedMethod, sbe, false, false);
                        }
                    }
                }
            }

            // Clearing the parameters before MethodExecuted is raised makes the next render return
            // early through the guard in BuildRenderTree.
            CleanParameters();

            await MethodExecuted.InvokeAsync();
        }

        /// <summary>
        /// Resets the component to its empty state. The parent must pass SilverBC and Sbel again to
        /// show the dialog, after which OnParametersSet rebuilds the action list.
        /// </summary>
        public void CleanParameters()
        {
            SilverBC = null;
            Sbel = null;
            selectedMethod = null;
            EntityRefrence = null;
            BulkActionsList = null;
            SelectedItems = new Dictionary<string, bool>();
            AvailableItems = new Dictionary<string, bool>();
        }

    }

}
