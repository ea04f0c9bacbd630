/*
 * Provides a bulk-action toolbar that first shows a single Bulk action button and, once that is
 * pressed, switches to an action combo box with Run and Cancel buttons. The component executes
 * nothing itself. It reports the chosen action through OnMethodSelection, the Run click through
 * OnMethodRun and Cancel through OnCancel, and leaves the work to the parent. The action list
 * holds a translated Delete entry plus the controller's extended methods that are unique to its
 * main business entity.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Models;
using Silver.BusinessControllers;
using Syncfusion.Blazor.DropDowns;
using System.Linq.Expressions;


namespace Silver.Blazor.Components
{
    public class BulkActions : ComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        /// <summary>
        /// Switches between the collapsed button and the expanded toolbar. The Bulk action button
        /// sets it and CancelBulkAction clears it.
        /// </summary>
        bool executionActive = false;

        [Parameter]
        public EventCallback OnBuldActionConfigured { get; set; }

        [Parameter]
        public SilverBusinessController SilverBC { get; set; }

        [Parameter]
        public EventCallback<string> OnMethodRun { get; set; }

        private string selectedMethod;

        [Parameter]
        public EventCallback<string> OnMethodSelection { get; set; }

        [Parameter]
        public EventCallback OnCancel { get; set; }

        List<SilverBlazorComboBoxModel> BulkActionsList { get; set; }

        /// <summary>
        /// Controls whether Run is enabled. It is true only after a non-null action has been
        /// selected, and Cancel turns it off again.
        /// </summary>
        bool executionReady = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (executionActive)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "bulk-action wrapper d-flex");
                builder.OpenComponent<SfComboBox<string, SilverBlazorComboBoxModel>>(2);
                builder.AddAttribute(3, "DataSource", BulkActionsList);
                builder.AddAttribute(4, "CssClass", "mr-2");
                builder.AddAttribute(5, "Placeholder", appState.Translate("Select an action"));
                builder.AddAttribute(6, "Value", selectedMethod);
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
                // Run hands the parent the current selectedMethod, which is "Delete" or an
                // extended method's configuration name, never the translated display text.
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMethodRun.InvokeAsync(selectedMethod)));
                builder.AddAttribute(21, "disabled", !executionReady);
                builder.AddContent(22, appState.Translate("Run"));
                builder.CloseElement();
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "class", "btn btn-warning");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelBulkAction));
                builder.AddContent(27, appState.Translate("Cancel"));
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "btn btn-primary");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => executionActive = true));
                builder.AddContent(31, appState.Translate("Bulk action"));
                builder.AddMarkupContent(32, " <i class=\"fas fa-clipboard-list\"></i>");
                builder.CloseElement();
            }
        }

        protected override void OnParametersSet()
        {
            // Rebuilt on each parameter update so entries are not duplicated. Only the displayed
            // text and the group are translated; ComboValue stays "Delete" so the parent can match
            // it.
            BulkActionsList = new List<SilverBlazorComboBoxModel>();
            BulkActionsList.Add(new SilverBlazorComboBoxModel() { ComboText = appState.Translate("Delete"), ComboValue = "Delete", CssIcon = "i-trash", Group = "General" });
            AddExtendedMethods();
        }

        /// <summary>
        /// Lists only the extended methods that ExtendedMethodIsUniqueToBusinessEntity accepts for
        /// the main entity, keyed by configuration name and shown by UiName.
        /// </summary>
        public void AddExtendedMethods()
        {
            foreach (var em in SilverBC.ExtendedMethods)
            {
                if (SilverBC.ExtendedMethodIsUniqueToBusinessEntity(em.Name, SilverBC.MainBusinessEntity.Configuration.Name))
                {
                    BulkActionsList.Add(new SilverBlazorComboBoxModel() { ComboText = em.Configuration.UiName, ComboValue = em.Configuration.Name, Group = appState.Translate("Extended Methods") });
                }
            }
        }

        /// <summary>
        /// A null selection disables Run. The parent is notified of every change, including a
        /// change to null.
        /// </summary>
        private void OnValueChange()
        {
            executionReady = selectedMethod != null;
            OnMethodSelection.InvokeAsync(selectedMethod);
        }

        /// <summary>
        /// Returns to the collapsed state and forgets the selection, so the toolbar reopens blank,
        /// then notifies the parent.
        /// </summary>
        private void CancelBulkAction()
        {
            executionActive = false;
            executionReady = false;
            selectedMethod = null;
            OnCancel.InvokeAsync();
        }
    }
}
