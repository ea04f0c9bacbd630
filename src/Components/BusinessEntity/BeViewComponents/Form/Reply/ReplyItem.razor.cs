/*
 * Renders one reply with its ReplyForm. When inline replies are enabled, it adds an inline editor
 * for a new sub-reply and then a ReplyView of replies. The reply's own state, SubSbeEditState, is
 * cascaded under the name SbeEditState, so the nested form works on the reply rather than the page
 * record. Pressing Reply builds a new record linked to both the main record and this reply and
 * keeps it in replyEditState while the editor is open. Save inserts it, closes the editor and
 * reloads the replies; Cancel just drops it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Template;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply
{
    public class ReplyItem : SilverSolutionComponentBase
    {
        /// <summary>
        /// Captured only when CanReply renders the view; OnReplySaveClick relies on it, and the
        /// Save button that calls it is rendered under the same condition.
        /// </summary>
        private ReplyView replyView;

        private bool isHover = false;
        /// <summary>
        /// Null while no new reply is being written; a non-null value opens the inline editor.
        /// </summary>
        private SbeEditState replyEditState;

        [Inject]
        private IServiceProvider serviceProvider { get; set; }

        [Inject]
        private Silver.Services.IControllerService controllerService { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "SubSbeEditState")]
        public SbeEditState SubSbeEditState { get; set; }

        [CascadingParameter(Name = "ReplyConfiguration")]
        public Silver.Models.EditModel.BusinessEntity.ReplyModeConfiguration ReplyConfiguration { get; set; }

        [CascadingParameter(Name = "Card")]
        public BeCard Card { get; set; }

        [Parameter]
        public EventCallback<string> OnDelete { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "reply-inner " + (isHover ? "hover" : ""));

            // Cascading SubSbeEditState under the same name hides the outer SbeEditState from
            // everything inside, so ReplyForm and its BeViewForm see this reply's record.
            builder.OpenComponent<CascadingValue<SbeEditState>>(2);
            builder.AddComponentParameter(3, "Name", "SbeEditState");
            builder.AddComponentParameter(4, "Value", SubSbeEditState);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<ReplyForm>(6);
                // The callback's receiver is this item, so the item re-renders after OnReplyClick
                // finishes, and that render makes the new editor appear.
                formBuilder.AddComponentParameter(7, "OnReplyClick", EventCallback.Factory.Create(this, OnReplyClick));
                // The delete event passes the key of the reply shown by this item, taken from
                // SubSbeEditState.
                formBuilder.AddComponentParameter(8, "OnDelete", EventCallback.Factory.Create(this, () => OnDelete.InvokeAsync(SubSbeEditState.Sbe.Data.KeyProperty.ValueToString)));
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            if (CanReply())
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "be-view-inline-reply");

                if (replyEditState != null)
                {
                    // A second cascade gives the inline BeViewForm the new reply's state, which
                    // starts in edit mode so the form is shown rather than a template.
                    builder.OpenComponent<CascadingValue<SbeEditState>>(11);
                    builder.AddComponentParameter(12, "Name", "SbeEditState");
                    builder.AddComponentParameter(13, "Value", replyEditState);
                    builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(replyBuilder =>
                    {
                        replyBuilder.OpenElement(15, "div");
                        replyBuilder.AddAttribute(16, "class", "upsert-form");
                        replyBuilder.OpenComponent<BeViewForm>(17);
                        replyBuilder.CloseComponent();
                        replyBuilder.AddMarkupContent(18, "\n                        ");
                        replyBuilder.OpenElement(19, "div");
                        replyBuilder.AddAttribute(20, "class", "upsert-buttons");
                        replyBuilder.OpenElement(21, "button");
                        replyBuilder.AddAttribute(22, "class", "btn btn-primary");
                        replyBuilder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReplySaveClick));
                        replyBuilder.AddContent(24, "Save");
                        replyBuilder.CloseElement();
                        replyBuilder.AddMarkupContent(25, "\n                            ");
                        replyBuilder.OpenElement(26, "button");
                        replyBuilder.AddAttribute(27, "class", "btn btn-primary");
                        replyBuilder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReplyCancelClick));
                        replyBuilder.AddContent(29, "Cancel");
                        replyBuilder.CloseElement();
                        replyBuilder.CloseElement();
                        replyBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                builder.CloseElement();

                // ReplyView comes after the inline editor div and is rendered only when inline
                // replies are enabled.
                builder.OpenComponent<ReplyView>(30);
                builder.AddComponentReferenceCapture(31, value => replyView = (ReplyView)value);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private async Task OnReplyClick()
        {
            // Find the controller object
            SilverBusinessController sbc = controllerService.GetController(ReplyConfiguration.ControllerName);
            SilverBusinessEntity replySbe = await controllerService.GetNewSbe(sbc);

            // Prepare the reply sbe
            replySbe.Data.Property(ReplyConfiguration.MainKeyProperty).Value = SbeEditState.Sbe.Data.KeyProperty.Value;

            // Prepare the sub reply sbe, if enabled and the subreply property is set
            if (ReplyConfiguration.EnableInline && !string.IsNullOrEmpty(ReplyConfiguration.InlineParentId) && SubSbeEditState != null)
            {
                // Example: replying to reply 42 under main record 7 sets MainKeyProperty to 7 from
                // the outer SbeEditState and InlineParentId to 42 from SubSbeEditState.
                replySbe.Data.Property(ReplyConfiguration.InlineParentId).Value = SubSbeEditState.Sbe.Data.KeyProperty.Value;
            }

            // The new state shares this item's Solution, Card and service provider, and it opens
            // in edit mode so BeViewForm shows inputs.
            replyEditState = new SbeEditState(Solution, sbc, replySbe, Card, serviceProvider) { EditMode = true };
        }

        /// <summary>
        /// Inserts the record held by replyEditState, then closes the editor and reloads the
        /// replies through the captured view.
        /// </summary>
        private async Task OnReplySaveClick()
        {
            // Save the reply item
            await controllerService.InsertSbeAsync(replyEditState.Sbe.Data);

            // Clearing the state removes the inline form on the next render.
            replyEditState.EditMode = false;
            replyEditState = null;

            // Reload the replies
            await replyView.LoadReplies();
        }

        private async Task OnReplyCancelClick()
        {
            // Dropping the state discards the unsaved reply; nothing is sent to the controller
            // service.
            replyEditState = null;
        }

        private bool CanReply()
        {
            // Both the inline editor and the reply list depend only on EnableInline.
            if (ReplyConfiguration.EnableInline)
            {
                return true;
            }
            return false;
        }
    }
}
