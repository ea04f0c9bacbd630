/*
 * Renders a password-reset page by building its markup directly with RenderTreeBuilder instead of
 * Razor markup. OnInitialized reads UserId and Guid from the query string, asks userService
 * whether that pair is a valid reset link, and sets either isValidResetLink or an error text.
 * BuildRenderTree then chooses between the loading indicator, a danger alert, the reset form or a
 * success alert from isLoading, isValidResetLink and successMsg, and lists any errors userService
 * holds. A valid form submit runs ResetOnValid, which sends the new password for UserId and sets
 * successMsg on success, so the next render shows the success alert.
 */
using System;
using System.Threading.Tasks;
using Silver.Models.ViewModels;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Silver.Blazor.Components;
using Silver.Blazor.Models;
using Silver.Blazor.Shared;
using Silver.Core;
using Silver.Services;


namespace Silver.Blazor.Pages;


/// <summary>
/// The reset parameters come from the query string, not route segments, so the route has no
/// placeholders.
/// </summary>
[Layout(typeof(BlankLayout))]
[Route("/resetpassword")]
public class ResetPassword : ComponentBase
{
    [Inject]
    private IHttpContextAccessor _httpContextAccessor { get; set; }
    [Inject]
    private NavigationManager navManager { get; set; }
    [Inject]
    private IUserService userService { get; set; }
    
    /// <summary>
    /// True only while ResetOnValid awaits the service; while true, only the loading component is
    /// rendered inside the two containers.
    /// </summary>
    bool isLoading = false;
    /// <summary>
    /// Set only in OnInitialized; it stays false when either query parameter is missing.
    /// </summary>
    bool isValidResetLink = false;
    string error = "";

    /// <summary>
    /// A non-empty value replaces the form with the success alert; it is tested through Length, so
    /// it must stay non-null.
    /// </summary>
    string successMsg = "";

    /// <summary>
    /// Filled from the UserId query key and later passed to ResetPassword; Token comes from the
    /// Guid key and is used only for link validation.
    /// </summary>
    public string UserId { get; set; }
    public string Token { get; set; }
    /// <summary>
    /// Bound to both inputs through ValueChanged callbacks; EditForm validates it by its data
    /// annotations before ResetOnValid runs.
    /// </summary>
    ResetPasswordViewModel ResetModel = new ResetPasswordViewModel();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each frame takes the next counter value, so the numbers depend on which branches run in
        // this render.
        int seq = 0;

        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", "d-flex justify-content-center align-items-center vh-100");

        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", "p-4 login-container ");

        builder.OpenComponent<SilverLoading>(seq++);
        builder.AddAttribute(seq++, "Loading", isLoading);
        builder.AddAttribute(seq++, "Delay", 0);
        builder.AddAttribute(seq++, "Message", "Initiating Reset...Please wait...");
        builder.CloseComponent();

        // The logo, alerts, form and error list are all hidden while loading.
        if (!isLoading)
        {
            builder.AddMarkupContent(seq++, "<img class=\"img-fluid\" src=\"content/SilverEssence760_90.png\">");

            // Valid link with a success message shows the success alert, a valid link without one
            // shows the form, and an invalid link shows the stored error.
            if (isValidResetLink)
            {
                if (successMsg.Length > 0)
                {
                    builder.OpenElement(seq++, "div");
                    builder.AddAttribute(seq++, "class", "alert alert-success");
                    builder.AddAttribute(seq++, "role", "alert");
                    builder.AddContent(seq++, successMsg);
                    builder.AddContent(seq++, " ");
                    builder.AddMarkupContent(seq++, "<span><a class=\"btn btn-primary\" href=\"/\">Go to Login page</a></span>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenComponent<EditForm>(seq++);
                    // EditForm raises this only after validation passes; the EditContext argument
                    // is not used by ResetOnValid.
                    builder.AddAttribute(seq++, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, ResetOnValid));
                    builder.AddAttribute(seq++, "Model", ResetModel);
                    builder.AddAttribute(seq++, "class", " loginform mt-4");
                    builder.AddAttribute(seq++, "autocomplete", "on");
                    // The context parameter is discarded; RenderResetForm reads ResetModel
                    // directly.
                    builder.AddAttribute(seq++, "ChildContent", (RenderFragment<EditContext>)(context => RenderResetForm));
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenElement(seq++, "div");
                builder.AddAttribute(seq++, "class", "alert alert-danger");
                builder.AddAttribute(seq++, "role", "alert");
                builder.AddContent(seq++, error);
                builder.CloseElement();
            }

            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "d-flex flex-column my-4");
            // Every error reuses the same base number, so each loop iteration emits frames with
            // identical sequence numbers, as repeated content in a loop does.
            int errorSeq = seq;
            // Rendered whatever branch was taken above, so messages from a failed reset appear
            // under the form.
            foreach (Error be in userService.Errors)
            {
                builder.OpenElement(errorSeq, "div");
                builder.AddAttribute(errorSeq + 1, "class", "alert alert-danger");
                builder.AddAttribute(errorSeq + 2, "role", "alert");
                builder.AddContent(errorSeq + 3, be.Message);
                builder.AddContent(errorSeq + 4, ";");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // Closes the inner container first, then the outer full-height flex container.
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderResetForm(RenderTreeBuilder builder)
    {
        // Hooks ResetModel's data annotations into the EditForm's EditContext, which the
        // ValidationMessage components read.
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "row m-0");
        builder.AddMarkupContent(3, "<p class=\"form-group ml-3\">Please type in your new password:</p>");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-sm-12 form-group");
        builder.AddMarkupContent(6, "<label>Password</label>");
        builder.OpenComponent<InputText>(7);
        builder.AddAttribute(8, "type", "password");
        builder.AddAttribute(9, "class", "form-control");
        builder.AddAttribute(10, "id", "Password");
        builder.AddAttribute(11, "name", "Password");
        builder.AddAttribute(12, "placeholder", "Password");
        builder.AddAttribute(13, "Value", ResetModel.Password);
        // ValueChanged writes straight to the model, and ValueExpression names the field so
        // validation messages attach to Password.
        builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ResetModel.Password = value));
        builder.AddAttribute(15, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => ResetModel.Password));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(16);
        builder.AddAttribute(17, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => ResetModel.Password));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-sm-12 form-group");
        builder.AddMarkupContent(20, "<label>Password</label>");
        builder.OpenComponent<InputText>(21);
        builder.AddAttribute(22, "type", "password");
        builder.AddAttribute(23, "class", "form-control");
        builder.AddAttribute(24, "id", "ConfirmPassword");
        builder.AddAttribute(25, "name", "ConfirmPassword");
        builder.AddAttribute(26, "placeholder", "Confirm Password");
        builder.AddAttribute(27, "Value", ResetModel.ConfirmPassword);
        builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ResetModel.ConfirmPassword = value));
        builder.AddAttribute(29, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => ResetModel.ConfirmPassword));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(30);
        builder.AddAttribute(31, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => ResetModel.ConfirmPassword));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(32, "<div class=\"col-12 \"><button class=\" btn btn-warning\" type=\"submit\">Reset Password</button></div>");
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Uri.Query keeps its leading question mark, which QueryHelpers.ParseQuery accepts.
        var query = new Uri(navManager.Uri).Query;
        var queryString = QueryHelpers.ParseQuery(query);

        // Both keys must be present; missing either one gives the generic parameter error and no
        // service call.
        if (queryString.ContainsKey("UserId") && queryString.ContainsKey("Guid"))
        {
            // Casting StringValues to string joins repeated values with commas, so "Guid=a&Guid=b"
            // yields "a,b".
            Token = (string)queryString["Guid"];
            UserId = queryString["UserId"]!;

            //Validate ResetPassword link
            isValidResetLink = userService.ValidateResetPasswordLink(UserId, Token);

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

    /// <summary>
    /// Calls StateHasChanged before the await so the loading view shows during the service call;
    /// the re-render after the handler completes shows the result.
    /// </summary>
    private async Task ResetOnValid()
    {
        isLoading = true;
        StateHasChanged();

        SilverActionResult result = await userService.ResetPassword(UserId, ResetModel.Password);
        
        isLoading = false;

        // On any other result successMsg stays empty, so the form shows again with any userService
        // errors listed below it.
        if (result.Result == SilverActionResult.SilverActionsResults.Success)
        {
            successMsg = "Your Password has been changed successfully!";
        }
    }
}
