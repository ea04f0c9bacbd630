/*
 * Shows a modal dialog that collects input values for an input action and tells the requester
 * whether the user confirmed it. On initialization the component subscribes to the
 * OnInputActionRequest event of the cascaded SbeEditState. A request whose user action id matches
 * UserActionId stores the action and the caller's TaskCompletionSource, builds a fresh EditContext
 * and message store, and opens the dialog. The render methods build the dialog, the form, one
 * InputFormComponent per input parameter and two buttons. A valid submit completes the task with
 * true, the discard button or closing the dialog completes it with false, and Dispose removes the
 * subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor;
using Silver.Blazor.Components.General.InputForm;
using Silver.Models.Actions;
using Silver.Models.ViewModels;
using Syncfusion.Blazor.Popups;
using System.Text.RegularExpressions;

namespace Silver.Blazor.Components.General
{
    public class InputActionConfirmForm : SilverSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Gates the whole render tree; it becomes true when a matching request arrives and false
        /// again on a valid submit or a cancel.
        /// </summary>
        private bool ShowDialog = false;
        public Silver.Models.Actions.InputAction InputAction { get; set; }

        /// <summary>
        /// Each entry goes to the input control whose Id equals the entry's StringValue when the
        /// form body is rendered.
        /// </summary>
        public List<SilverComboBoxModel> ValidationMessages { get; set; } = new List<SilverComboBoxModel>();

        [CascadingParameter(Name = "SbeEditState")]
        public ExtendedServices.SbeEditState SbeEditState { get; set; }

        /// <summary>
        /// Only requests raised with this id are handled, so several instances can share one
        /// SbeEditState and each one answers only its own action.
        /// </summary>
        [Parameter] public string UserActionId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders nothing while no request is pending, so the dialog and form exist only
            // between a request and its completion.
            if (!ShowDialog) return;

            builder.OpenComponent<SfDialog>(0);
            builder.AddAttribute(1, "Width", "50%");
            builder.AddAttribute(2, "Visible", true);
            builder.AddAttribute(3, "IsModal", true);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderDialogContent);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            // The form is bound to the EditContext created for the current request, so validation
            // messages start empty for each request.
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "EditContext", editContext);
            builder.AddAttribute(2, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormBody));
            builder.CloseComponent();

            // Closing the dialog through the dialog itself is handled like the discard button and
            // completes the pending task with false.
            builder.OpenComponent<DialogEvents>(4);
            builder.AddAttribute(5, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, Cancel));
            builder.CloseComponent();
        }

        private void RenderFormBody(RenderTreeBuilder builder)
        {
            // ValidationSummary lists every message, including those InputValidation adds, and
            // DataAnnotationsValidator adds checks from data annotations on the model.
            builder.OpenComponent<ValidationSummary>(0);
            builder.CloseComponent();
            builder.OpenComponent<DataAnnotationsValidator>(1);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "p-4");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex w-100 justify-content-center");
            builder.OpenElement(6, "b");
            builder.AddContent(7, InputAction.Label.Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            foreach (var inputControl in InputAction.InputParameters)
            {
                builder.OpenComponent<InputFormComponent>(10);
                // Passes each control only the messages whose StringValue equals its Id; for
                // example an entry with StringValue "email" reaches only the parameter whose Id is
                // "email".
                builder.AddAttribute(11, "ValidationMessages", ValidationMessages.Where(x => x.StringValue == inputControl.Id).ToList());
                builder.AddAttribute(12, "InputAction", InputAction);
                builder.AddAttribute(13, "InputParameter", inputControl);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex justify-content-end");

            var confirmStyle = InputAction.ConfirmButtonStyle;
            // This button has no type attribute, so by HTML default it submits the surrounding
            // EditForm and so triggers OnSubmit.
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "class", string.IsNullOrEmpty(confirmStyle.ButtonClass) ? "btn btn-primary btn-sm" : confirmStyle.ButtonClass);
            RenderButtonContent(builder, confirmStyle.Icon, confirmStyle.IconFirst, confirmStyle.IconOnly, confirmStyle.ButtonText, "Save");
            builder.CloseElement();

            builder.AddMarkupContent(18, "\n");

            var discardStyle = InputAction.DiscardButtonStyle;
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "type", "button");
            // The ms-2 margin class is appended whether the class is custom or the default.
            builder.AddAttribute(21, "class", (string.IsNullOrEmpty(discardStyle.ButtonClass) ? "btn btn-warning btn-sm" : discardStyle.ButtonClass) + " ms-2");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            RenderButtonContent(builder, discardStyle.Icon, discardStyle.IconFirst, discardStyle.IconOnly, discardStyle.ButtonText, "Cancel");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Lays out a button label from its icon and text settings. With neither set, a span with
        /// the default text comes first; the icon goes before or after the text span depending on
        /// iconFirst, and the text span is left out when iconOnly is true. For example icon "fa
        /// fa-check", iconFirst false, iconOnly false and text "OK" give a span with OK followed by
        /// an i element with that class.
        /// </summary>
        private static void RenderButtonContent(RenderTreeBuilder builder, string icon, bool iconFirst, bool iconOnly, string text, string defaultText)
        {
            if (string.IsNullOrEmpty(icon) && string.IsNullOrEmpty(text))
            {
                builder.OpenElement(100, "span");
                builder.AddContent(101, defaultText);
                builder.CloseElement();
            }

            if (iconFirst && icon != "")
            {
                builder.OpenElement(102, "i");
                builder.AddAttribute(103, "class", icon);
                builder.CloseElement();
            }

            if (!iconOnly)
            {
                builder.OpenElement(104, "span");
                builder.AddContent(105, text);
                builder.CloseElement();
            }

            if (!iconFirst && icon != "")
            {
                builder.OpenElement(106, "i");
                builder.AddAttribute(107, "class", icon);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Subscribes only when an SbeEditState is cascaded; without one this component never
        /// receives requests and never shows.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            if (SbeEditState != null)
            {
                SbeEditState.OnInputActionRequest += OnInputActionRequest;
            }

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Handles the shared event by ignoring requests for any other user action id and passing
        /// the rest on without awaiting them.
        /// </summary>
        private async void OnInputActionRequest(string userActionID, Silver.Models.Actions.InputAction inputAction,
            TaskCompletionSource<bool> taskCompletionSource, System.Threading.CancellationTokenSource ct)
        {
            if (userActionID != UserActionId) return;
            OnInputActionRequest(inputAction, taskCompletionSource);
        }

        /// <summary>
        /// Prepares the dialog for one request. It waits 100 ms, then stores the action and the
        /// caller's completion source. If the action is non-null, it builds an EditContext on it
        /// with a message store and hooks InputValidation to validation requests. StateHasChanged
        /// goes through InvokeAsync so that rendering runs on the renderer's dispatcher even when
        /// the event is raised elsewhere.
        /// </summary>
        private async void OnInputActionRequest(Silver.Models.Actions.InputAction inputAction, TaskCompletionSource<bool> taskCompletionSource)
        {
            await Task.Delay(100);
            this.InputAction = inputAction;
            taskCompletion = taskCompletionSource;

            if (this.InputAction != null)
            {
                editContext = new EditContext(this.InputAction);
                messageStore = new Microsoft.AspNetCore.Components.Forms.ValidationMessageStore(editContext);
                editContext.OnValidationRequested += InputValidation;
            }

            ShowDialog = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Runs each time the EditContext is validated. It clears the earlier messages first, so
        /// only the current input is judged. A required parameter whose value is null or prints as
        /// empty gets "&lt;label&gt; field is empty", and text parameters are matched against each
        /// of their expressions.
        /// </summary>
        private void InputValidation(object x, ValidationRequestedEventArgs args)
        {
            messageStore.Clear();

            foreach (var parameter in this.InputAction.InputParameters)
            {
                if (parameter.IsRequired && (parameter.InputValue == null || string.IsNullOrEmpty(parameter.InputValue.ToString())))
                {
                    messageStore?.Add(() => parameter, parameter.Label.Result + " field is empty");
                }

                var inputTextSettings = (parameter.InputSettings as InputTextSettings);
                if (inputTextSettings != null)
                {

                    if (inputTextSettings.ExpressionValidations != null && inputTextSettings.ExpressionValidations.Count > 0)
                    {
                        foreach (var expressionValidation in inputTextSettings.ExpressionValidations)
                        {
                            // Matching ignores case; a null value is tested as an empty string and
                            // a null expression as an empty pattern. For example the expression
                            // ^\d+$ on the value 12a fails, which adds the expression's
                            // ErrorMessage, or the generic message when that is empty.
                            if (!Regex.IsMatch(parameter.InputValue?.ToString() ?? "", expressionValidation.Expression ?? "", RegexOptions.IgnoreCase))
                            {
                                messageStore?.Add(() => parameter, string.IsNullOrEmpty(expressionValidation.ErrorMessage) ? "There is an error in form" :
                                    expressionValidation.ErrorMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate raises OnValidationRequested, so InputValidation and the data annotations
        /// validator both run, and it returns true only when no messages remain. On failure the
        /// dialog stays open and re-renders with the messages.
        /// </summary>
        private async Task OnSubmit(EditContext editContext)
        {

            if (editContext.Validate())
            {
                taskCompletion.SetResult(true);
                ShowDialog = false;
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Completes the pending request with false and hides the dialog. The EventCallback was
        /// created with this component as receiver, so the component re-renders afterwards without
        /// an explicit StateHasChanged.
        /// </summary>
        private async Task Cancel()
        {
            ShowDialog = false;
            taskCompletion.SetResult(false);
        }

        /// <summary>
        /// Removes the subscription so the shared SbeEditState no longer calls into this component
        /// after it is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (SbeEditState != null)
            {
                SbeEditState.OnInputActionRequest -= OnInputActionRequest;
            }
        }

        private EditContext editContext;
        private ValidationMessageStore messageStore;
        /// <summary>
        /// The requester awaits this task; it is completed with true on a valid submit and with
        /// false on a cancel or close.
        /// </summary>
        private TaskCompletionSource<bool> taskCompletion;

    }
}
