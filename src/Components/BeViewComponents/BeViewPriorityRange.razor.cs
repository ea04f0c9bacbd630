/*
 * Renders the visibility controls for the cascaded entity: a Required/All switch when any property
 * is required, and a 1-to-4 priority slider unless the view is limited to required fields. It also
 * renders a pair of buttons that switch the app between list and compact layouts. Changes to the
 * switch or slider reach the parent through OnValueChange, while the layout buttons write to the
 * shared app state instead.
 */
using Silver.Blazor.ExtendedServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Buttons;
using Silver.BusinessEntities;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BeViewComponents
{
    public class BeViewPriorityRange : ComponentBase
    {
        [Inject] private IAppState appState { get; set; }
        [CascadingParameter(Name = "MainSbe")]
        public SilverBusinessEntity MainSbe { get; set; }
        private bool mandatoryOnly = false;
        /// <summary>
        /// Setting this fires OnValueChange without awaiting the returned task.
        /// </summary>
        public bool MandatoryOnly
        {
            get { return mandatoryOnly; }
            set { mandatoryOnly = value; OnValueChange.InvokeAsync(); }
        }
        private int priority = 1;
  

        public string PriorityDisplay { get; set; } = "Key";
        /// <summary>
        /// Values 1 to 4 pick the label Key, Main, Most or All. Zero is stored as 1 but leaves the
        /// label as it was, so setting 3 and then 0 gives a value of 1 while the label still says
        /// Most. Any other number is stored as given and keeps the old label.
        /// </summary>
        public int Priority
        {
            get { return priority; }
            set
            {
                switch (value)
                {
                    case 1:
                        PriorityDisplay = "Key";
                        break;
                    case 2:
                        PriorityDisplay = "Main";
                        break;
                    case 3:
                        PriorityDisplay = "Most";
                        break;
                    case 4:
                        PriorityDisplay = "All";
                        break;
                }
            if(value == 0)
            {
                    priority = 1;
            }
            else
            {

                    priority = value;
            }
                // Every assignment notifies the parent, even when the value has not changed, and
                // the task is not awaited.
                OnValueChange.InvokeAsync();
            }
        }
        [Parameter]
        public EventCallback OnValueChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The switch appears only if at least one property is Required. Otherwise
            // MandatoryOnly keeps its last value and still decides whether the slider is shown.
            if (MainSbe.Data.Properties.Any(x => x.Required))
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mx-2 form-group");
                builder.AddMarkupContent(2, "<label>Visibility</label>");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "d-flex align-items-center");
                builder.OpenComponent<SfSwitch<bool>>(5);
                builder.AddAttribute(6, "CssClass", "mr-1 required-switch");
                builder.AddAttribute(7, "OnLabel", "Required");
                builder.AddAttribute(8, "OffLabel", "All");
                builder.AddAttribute(9, "Checked", (object)MandatoryOnly);
                builder.AddAttribute(10, "CheckedChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => MandatoryOnly = value)));
                builder.AddAttribute(11, "CheckedExpression", (object)(Expression<Func<bool>>)(() => MandatoryOnly));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            if (!MandatoryOnly)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "mx-2 form-group");
                builder.OpenElement(14, "label");
                builder.AddContent(15, PriorityDisplay);
                builder.CloseElement();
                builder.OpenElement(16, "input");
                builder.AddAttribute(17, "class", "form-control-range");
                builder.AddAttribute(18, "type", "range");
                // The slider's 1-to-4 range matches the labelled cases in the Priority setter.
                builder.AddAttribute(19, "min", "1");
                builder.AddAttribute(20, "max", "4");
                builder.AddAttribute(21, "step", "1");
                builder.AddAttribute(22, "value", BindConverter.FormatValue(Priority));
                // The handler is bound to oninput, which fires while the slider is dragged, so
                // Priority and OnValueChange update at each step rather than on release.
                // SetUpdatesAttributeName tells the renderer that this handler updates the value
                // attribute.
                builder.AddAttribute(23, "oninput", EventCallback.Factory.CreateBinder(this, new Action<int>(value => Priority = value), Priority));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "ml-auto");
            builder.OpenComponent<SfButtonGroup>(26);
            // With SelectionMode.None, the highlighted button comes from the Selected attributes,
            // which follow appState.CompactView.
            builder.AddAttribute(27, "Mode", (object)SelectionMode.None);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderViewButtons);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderViewButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ButtonGroupButton>(29);
            // The list button is selected in the non-compact layout; its handler switches compact
            // view off.
            builder.AddAttribute(30, "Selected", !appState.CompactView);
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToList));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(33, "<i class=\"fas fa-list\"></i>")));
            builder.CloseComponent();
            builder.OpenComponent<ButtonGroupButton>(34);
            // The grid button is selected when compact view is on, and its handler turns compact
            // view on.
            builder.AddAttribute(35, "Selected", appState.CompactView);
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeToTable));
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(38, "<i class=\"fas fa-th-large\"></i>")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Only the shared app state changes here; BeViewForm reads appState.CompactView to choose
        /// its layout.
        /// </summary>
        private async Task ChangeToList()
        {
            await appState.SetCompactView(false);
          
        }
        private async Task ChangeToTable()
        {
            await appState.SetCompactView(true);
           
        }
    }
}
