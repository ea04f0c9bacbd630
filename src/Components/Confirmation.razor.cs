/*
 * Renders the body of a Blazored modal: a message and two buttons with configurable labels and
 * optional icon classes. Confirm closes the modal with an Ok result carrying "Confirmed", and
 * Cancel cancels it. The caller therefore reads the outcome from the modal result rather than from
 * a callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;


namespace Silver.Blazor.Components
{
    public class Confirmation : ComponentBase
    {
        //Parameters

        [CascadingParameter]
        BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter]
        public string Message { get; set; }

        /// <summary>
        /// Default labels are shown as they are, without translation, unlike text in other
        /// components that goes through the app state.
        /// </summary>
        [Parameter]
        public string CancelButtonMesage { get; set; } = "Cancel";

        [Parameter]
        public string CancelButtonIcon { get; set; }

        [Parameter]
        public string ConfirmButtonMessage { get; set; } = "Confirm";

        [Parameter]
        public string ConfirmButtonIcon { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddContent(1, Message);
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex mt-2");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(7, "class", "btn btn-primary m-2");
            // The icon element comes before the label inside each button, and its class comes
            // straight from the icon parameter.
            builder.OpenElement(8, "i");
            builder.AddAttribute(9, "class", ConfirmButtonIcon);
            builder.CloseElement();
            builder.AddContent(10, ConfirmButtonMessage);
            builder.CloseElement();
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(14, "class", "btn btn-warning m-2");
            builder.OpenElement(15, "i");
            builder.AddAttribute(16, "class", CancelButtonIcon);
            builder.CloseElement();
            builder.AddContent(17, CancelButtonMesage);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
        }

        private void Confirm()
        {
            this.BlazoredModal.CloseAsync(ModalResult.Ok("Confirmed"));
        }

        private void Cancel()
        {
            this.BlazoredModal.CancelAsync();
        }
    }
}
