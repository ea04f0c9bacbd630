/*
 * Password reset page reached from a reset link. OnInitialized reads UserId and Guid from the
 * query string and asks the user service whether the link is still valid; that result, together
 * with the isLoading, error and successMsg fields, decides which of four views BuildRenderTree
 * shows: a loading indicator, the success notice, the new-password form, or an error alert.
 * Submitting a valid form runs ResetOnValid, which calls the service and sets successMsg on
 * success. Any errors the user service holds are listed below whichever view is shown once loading
 * ends.
 */
using Microsoft.AspNetCore.Http;
using Silver.Services;
using Microsoft.AspNetCore.WebUtilities;
using Silver.Models.ViewModels;
using Silver.Core;

namespace Silver.Blazor.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Silver.Blazor.Components.Shared;
    using Microsoft.AspNetCore.Components.Routing;
    using System.Linq.Expressions;


    [Layout(typeof(BlankLayout))]
    [Route("/resetpassword")]

    public class ResetPassword : SilverSolutionComponentBase
    {
        [Inject]
        private IHttpContextAccessor _httpContextAccessor { get; set; }

        [Inject]
        private NavigationManager navManager { get; set; }

        [Inject]
        private IUserService userService {get; set;}

        /// <summary>
        /// Filled from the query string in OnInitialized rather than by the router, and reused as
        /// the account to reset when the form is submitted.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Taken from the query's Guid key and used only when validating the link.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// True only while ResetOnValid awaits the service; while it is set, only the loading
        /// component and the two outer divs render.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Stays false when the query lacks a key or validation fails, which selects the error
        /// alert instead of the form.
        /// </summary>
        private bool isValidResetLink = false;
        private string error = "";
        /// <summary>
        /// Empty until a successful reset; a non-empty value replaces the form with the success
        /// notice.
        /// </summary>
        private string successMsg = "";

        /// <summary>
        /// Bound to both password inputs and checked by the form's data-annotation validation
        /// before submit.
        /// </summary>
        private ResetPasswordViewModel ResetModel =  new ResetPasswordViewModel { };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-center align-items-center vh-100");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "p-4 login-container ");

            // Always added to the tree, with its Loading parameter following isLoading.
            builder.OpenComponent<Silver.Blazor.Components.General.SilverLoading>(4);
            builder.AddComponentParameter(5, "Loading", isLoading);
            builder.AddComponentParameter(6, "Delay", 0);
            builder.AddComponentParameter(7, "Message", "Initiating Reset...Please wait...");
            builder.CloseComponent();

            // The logo and every view below it are left out while loading.
            if (!isLoading)
            {
                builder.AddMarkupContent(8, "<img class=\"img-fluid\" src=\"content/SilverEssence760_90.png\">");
                if (isValidResetLink)
                {
                    if (successMsg.Length > 0)
                    {
                        builder.OpenElement(9, "div");
                        builder.AddAttribute(10, "class", "alert alert-success");
                        builder.AddAttribute(11, "role", "alert");
                        builder.AddContent(12, successMsg);
                        builder.AddContent(13, " ");
                        builder.AddMarkupContent(14, "<span><a class=\"btn btn-primary\" href=\"/\">Go to Login page</a></span>");
                        builder.CloseElement();
                    }
                    else
                    {
                        // OnValidSubmit fires only after the validator accepts ResetModel, so
                        // ResetOnValid never receives a model that fails its annotations.
                        builder.OpenComponent<EditForm>(15);
                        builder.AddComponentParameter(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, ResetOnValid));
                        builder.AddComponentParameter(17, "Model", ResetModel);
                        builder.AddComponentParameter(18, "class", " loginform mt-4");
                        builder.AddComponentParameter(19, "autocomplete", "on");
                        builder.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                        {
                            formBuilder.OpenComponent<DataAnnotationsValidator>(21);
                            formBuilder.CloseComponent();

                            formBuilder.OpenElement(23, "div");
                            formBuilder.AddAttribute(24, "class", "row m-0");
                            formBuilder.AddMarkupContent(25, "<p class=\"form-group ml-3\">Please type in your new password:</p>");

                            formBuilder.OpenElement(26, "div");
                            formBuilder.AddAttribute(27, "class", "col-sm-12 form-group");
                            formBuilder.AddMarkupContent(28, "<label>Password</label>");
                            formBuilder.OpenComponent<InputText>(29);
                            formBuilder.AddComponentParameter(30, "type", "password");
                            formBuilder.AddComponentParameter(31, "class", "form-control");
                            formBuilder.AddComponentParameter(32, "id", "Password");
                            formBuilder.AddComponentParameter(33, "name", "Password");
                            formBuilder.AddComponentParameter(34, "placeholder", "Password");
                            // Value, ValueChanged and ValueExpression together give two-way
                            // binding: each change writes back into ResetModel, and the expression
                            // tells the form which field to validate and attach messages to.
                            formBuilder.AddComponentParameter(35, "Value", ResetModel.Password);
                            formBuilder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ResetModel.Password = value));
                            formBuilder.AddComponentParameter(37, "ValueExpression", (Expression<Func<string>>)(() => ResetModel.Password));
                            formBuilder.CloseComponent();
                            // Shows messages for the same field expression the input uses, so the
                            // two must point at the same property.
                            formBuilder.OpenComponent<ValidationMessage<string>>(39);
                            formBuilder.AddComponentParameter(40, "For", (Expression<Func<string>>)(() => ResetModel.Password));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();

                            formBuilder.OpenElement(42, "div");
                            formBuilder.AddAttribute(43, "class", "col-sm-12 form-group");
                            formBuilder.AddMarkupContent(44, "<label>Password</label>");
                            formBuilder.OpenComponent<InputText>(45);
                            formBuilder.AddComponentParameter(46, "type", "password");
                            formBuilder.AddComponentParameter(47, "class", "form-control");
                            formBuilder.AddComponentParameter(48, "id", "ConfirmPassword");
                            formBuilder.AddComponentParameter(49, "name", "ConfirmPassword");
                            formBuilder.AddComponentParameter(50, "placeholder", "Confirm Password");
                            // Same binding pattern as the first input, targeting ConfirmPassword.
                            formBuilder.AddComponentParameter(51, "Value", ResetModel.ConfirmPassword);
                            formBuilder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ResetModel.ConfirmPassword = value));
                            formBuilder.AddComponentParameter(53, "ValueExpression", (Expression<Func<string>>)(() => ResetModel.ConfirmPassword));
                            formBuilder.CloseComponent();
                            formBuilder.OpenComponent<ValidationMessage<string>>(55);
                            formBuilder.AddComponentParameter(56, "For", (Expression<Func<string>>)(() => ResetModel.ConfirmPassword));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();

                            formBuilder.AddMarkupContent(58, "<div class=\"col-12 \"><button class=\" btn btn-warning\" type=\"submit\">Reset Password</button></div>");
                            formBuilder.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
                else
                {
                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "alert alert-danger");
                    builder.AddAttribute(61, "role", "alert");
                    // Holds either "Invalid parameters" or the expired-link text, both set in
                    // OnInitialized.
                    builder.AddContent(62, error);
                    builder.CloseElement();
                }

                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "d-flex flex-column my-4");
                // Rendered after every view once loading ends, so a failed reset shows the form
                // again with the service's errors beneath it.
                foreach (var serviceError in userService.Errors)
                {
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", "alert alert-danger");
                    builder.AddAttribute(67, "role", "alert");
                    builder.AddContent(68, serviceError.Message);
                    builder.AddMarkupContent(69, ";\n");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {

            string query = new Uri(navManager.Uri).Query;
            var queryDictionary = QueryHelpers.ParseQuery(query);

            // Both keys must be present; if either is missing, validation is skipped and the page
            // reports invalid parameters.
            if (queryDictionary.ContainsKey("UserId") && queryDictionary.ContainsKey("Guid"))
            {
                // Converting StringValues to string joins repeated values with commas, so a key
                // given twice yields one combined value.
                Token = (string)queryDictionary["Guid"];
                UserId = (string)queryDictionary["UserId"];
                isValidResetLink = userService.ValidateResetPasswordLink(UserId, Token, "", "");
                if (!isValidResetLink)
                {
                    error = "The link you used is invalid. This could be the case if the reset was requested more than 24 hours ago, or if the reset has already been done.";
                }
            }
            else
            {
                error = "Invalid parameters";
            }


        }

        private async Task ResetOnValid()
        {
            // Calling StateHasChanged before the await lets the loading view render while the
            // service call is in progress, instead of only after it returns.
            isLoading = true;
            StateHasChanged();
            var result = await userService.ResetPassword(UserId, ResetModel.Password);
            // Cleared whatever the outcome; the event callback re-renders once this method
            // completes.
            isLoading = false;

            // Any other result leaves successMsg empty, so the form is shown again together with
            // the service's errors.
            if (result.Result == SilverActionResult.SilverActionsResults.Success)
            {
                successMsg = "Your Password has been changed successfully!";
            }
        }


    }
}
