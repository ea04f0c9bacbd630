/*
 * Renders a login form for regular users or partners and signs them in, either from a session
 * token cookie read through the JS handler or from the entered credentials. On the first render,
 * OnAfterRenderAsync reads the token cookie and passes it to TryLoginWithToken. If that fails,
 * CheckIfStayLogin tries the encrypted token saved when "Stay logged in" was checked. A form
 * submit goes through SubmitForm to LoginOnValid, which either requests a password reset or logs
 * in through the user service, writes token cookies, configures SBS, notifies the authentication
 * state provider and raises LoggedIn. The shared isLoading flag hides the form while set and makes
 * SubmitForm ignore submits, and OnParametersSet must run before the cookie lookups because it
 * renames the stay-login cookies for partners.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Silver.Core;
using Silver.Core.BusinessControllers;
using Silver.Core.BusinessControllers.Enums;
using Silver.Core.Configuration;
using Silver.Core.Services;
using Silver.Models.Actions;
using Silver.Models.ViewModels;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Server;
using Silver.Security;
using Blazored.Toast.Services;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.General;
using Silver.Application;
using Silver.Extensions;
using Silver.BusinessEntities;

namespace Silver.Blazor.Components.User
{
    /// <summary>
    /// Hand-written render tree component. The same class serves both the user and the partner
    /// login, chosen by RequirePartnerLogin, which switches cookie names, element ids, the login
    /// call and whether external login buttons appear.
    /// </summary>
    public class Login : SilverSolutionComponentBase
    {

        public SilverClaims Claims = new SilverClaims();
        /// <summary>
        /// Passed as the remote address to both the password reset request and the login calls.
        /// </summary>
        private string remoteIp = "";
        /// <summary>
        /// Passed as the scheme argument to userService.Login for the regular user login.
        /// </summary>
        private string scheme = "";
        private string agent;


        // All of the parameters for this component
        [Parameter] public bool DisableAutoLogin { get; set; }
        /// <summary>
        /// When true, the partner cookie and LoginAsPartner are used, a "Login Partner" heading is
        /// shown, external logins are hidden, and the stay-login cookie names get a "partner"
        /// suffix.
        /// </summary>
        [Parameter] public bool RequirePartnerLogin { get; set; }
        [Parameter] public bool ShowRegisterButton { get; set; } = false;
        /// <summary>
        /// Raised after a successful credential login, a successful reset request, or a successful
        /// stay-logged-in token login. A login from the plain session cookie on first render does
        /// not raise it.
        /// </summary>
        [Parameter] public EventCallback LoggedIn { get; set; }

        /// <summary>
        /// Shows the "Forgot password?" link, which switches the form into password reset mode.
        /// </summary>
        [Parameter] public bool ShowForgetPasswordButton { get; set; } = false;
        /// <summary>
        /// In reset mode the password and stay-logged-in inputs are hidden, the submit button reads
        /// "Reset Password", SubmitForm skips validation and LoginOnValid sends a reset request
        /// instead of logging in.
        /// </summary>
        public bool showForgotPassword { get; set; }

        // The loading text message
        private string loadingText = "";
        /// <summary>
        /// Cast to SilverBlazorAuthenticationStateProvider after each login so
        /// NotifyAuthenticationChange can tell the app the auth state changed.
        /// </summary>
        [Inject] private AuthenticationStateProvider stateProvider { get; set; }


        /// <summary>
        ///     Inputs with the Login data, to bind to the text fields
        /// </summary>
        public LoginViewModel LoginModel { get; set; } = new LoginViewModel();

        #region Services

        // The servies injected on the components
        // Normaly we only use this to make the DI easiers, no code is inside this
        #region [ Blazor Services ]

        [Inject] private IActionService actionService { get; set; } = null;
        [Inject] private NavigationManager navManager { get; set; } = null;
        [Inject] private IMarketService marketService { get; set; } = null;
        [Inject] private IAppState appState { get; set; } = null;
        [Inject] private IToastService _toastService { get; set; } = null;
        [Inject] private ISilverJsHandler SilverJsHandler { get; set; } = null;
        /// <summary>
        /// Its Errors are checked together with userService.Errors before a login counts as
        /// successful, and ConfigureService is called once a user session exists.
        /// </summary>
        [Inject] private SolutionBaseService SBS { get; set; } = null;
        [Inject] private IUserService userService { get; set; } = null;
        /// <summary>
        /// Only used to await GetAllSchemesAsync when parameters are set.
        /// </summary>
        [Inject] private IAuthenticationSchemeProvider _schemes { get; set; }

        

        #endregion

        #endregion

        #region Data

        /// <summary>
        /// Starts true, so the first render shows only the loading indicator until
        /// OnAfterRenderAsync has finished its automatic login attempts.
        /// </summary>
        private bool isLoading = true;
        private string userNameInputId = "userNameInput";

        // The cookie name we use to store the token
        private string tokenCookieName = "SilverToken";
        /// <summary>
        /// Holds the partner session token. It is read on first render in partner mode and written
        /// after a successful partner login.
        /// </summary>
        private string tokenPartnerCookieName = "SilverPartnerToken";
        private string tokenListName = "TokenList";
        /// <summary>
        /// Its value is read back with bool.TryParse. OnParametersSet turns the name into
        /// "stay-loginpartner" in partner mode so user and partner settings don't collide.
        /// </summary>
        private string stayLoginCookieName = "stay-login";
        /// <summary>
        /// Holds an encrypted session token, not the credentials. In partner mode it is renamed to
        /// "loginModelpartner".
        /// </summary>
        private string loginModelCookieName = "loginModel";
        /// <summary>
        /// Toggled by clicking the checkbox block. It is read after a login attempt to decide
        /// whether to store the stay-login cookies.
        /// </summary>
        private bool StayLoggedIn = false;
        /// <summary>
        /// When non-empty, the first-render lookup reads SolutionName + "Token" instead of
        /// "SilverToken"; for example "Crm" gives "CrmToken". This matches the per-solution cookie
        /// that LoginOnValid writes from CurrentSolution.
        /// </summary>
        [Parameter] public string SolutionName { get; set; }


        #endregion

        #region View

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer arguments are render tree sequence numbers. Each must stay fixed for its
            // position so Blazor's diffing can match frames between renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-center align-items-center h-100 w-100");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "p-4 login-container ");

            builder.OpenComponent<SilverLoading>(4);
            builder.AddComponentParameter(5, "Loading", isLoading);
            builder.AddComponentParameter(6, "Delay", 0);
            builder.AddComponentParameter(7, "Message", loadingText);
            builder.CloseComponent();

            // The logo, form, errors and external login buttons exist only after loading ends, so
            // no one can submit while a token check is running.
            if (!isLoading)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex justify-content-center");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "logo-wrapper");
                builder.OpenComponent<SilverAppLogo>(12);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                if (RequirePartnerLogin)
                {
                    builder.AddMarkupContent(13, "<h3 class=\"text-info\">Login Partner</h3>");
                }

                builder.OpenComponent<EditForm>(14);
                // OnSubmit is used instead of OnValidSubmit so SubmitForm can skip validation in
                // reset mode, where the password field is not rendered.
                builder.AddComponentParameter(15, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitForm));
                builder.AddComponentParameter(16, "id", RequirePartnerLogin ? "partnerLogin" : "userLogin");
                builder.AddComponentParameter(17, "Model", LoginModel);
                builder.AddComponentParameter(18, "class", "loginform mt-4");
                builder.AddComponentParameter(19, "autocomplete", "on");
                // The form's EditContext argument is ignored; BuildLoginForm builds the contents
                // from component state instead.
                builder.AddComponentParameter(20, "ChildContent", (RenderFragment<EditContext>)(formContext => new RenderFragment(BuildLoginForm)));
                builder.CloseComponent();

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "d-flex flex-column my-4");
                // Shows every error the user service collected during the last login or token
                // attempt, each followed by a ";" marker.
                foreach (Error o in userService.Errors)
                {
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "alert alert-danger");
                    builder.AddAttribute(25, "role", "alert");
                    builder.AddContent(26, o.Message);
                    builder.AddMarkupContent(27, ";");
                    builder.CloseElement();
                }
                builder.CloseElement();

                if (!RequirePartnerLogin)
                {
                    // External login providers are offered only for regular users, never in
                    // partner mode.
                    builder.OpenComponent<ExternalLoginButtons>(28);
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        ///     Builds the content of the login editform.
        /// </summary>
        private void BuildLoginForm(RenderTreeBuilder form)
        {
            // Hooks LoginViewModel's data annotation attributes into the EditContext, so
            // context.Validate in SubmitForm checks them.
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();

            form.OpenElement(1, "div");
            form.AddAttribute(2, "class", "d-flex flex-column justify-content-center");

            // User name
            form.OpenElement(3, "div");
            form.AddAttribute(4, "class", " form-group");
            form.OpenElement(5, "label");
            form.AddContent(6, appState.Translate("Email address"));
            form.CloseElement();
            form.OpenComponent<SfTextBox>(7);
            form.AddComponentParameter(8, "class", "form-control login-input");
            // Partner and user forms get distinct element ids and field names, matching the form
            // id chosen in BuildRenderTree.
            form.AddComponentParameter(9, "id", RequirePartnerLogin ? "PartnerUserName" : "UserName");
            form.AddComponentParameter(10, "name", RequirePartnerLogin ? "PartnerUserName" : "UserName");
            form.AddComponentParameter(11, "placeholder", appState.Translate("Username"));
            form.AddComponentParameter(12, "Value", LoginModel.UserName);
            // ValueChanged writes user input back into LoginModel. ValueExpression lets the
            // EditContext identify the bound field for validation messages.
            form.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginModel.UserName = value));
            form.AddComponentParameter(14, "ValueExpression", (Expression<Func<string>>)(() => LoginModel.UserName));
            form.CloseComponent();
            // In reset mode a "Login" link appears under the email field to return to the normal
            // form.
            if (showForgotPassword)
            {
                form.OpenElement(15, "a");
                form.AddAttribute(16, "class", "mt-1");
                form.AddAttribute(17, "href", "");
                // Default navigation to the empty href is prevented; the click only clears the
                // flag, and the re-render brings the password field back.
                form.AddEventPreventDefaultAttribute(18, "onclick", true);
                form.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showForgotPassword = false));
                form.AddContent(20, appState.Translate("Login"));
                form.CloseElement();
            }
            form.CloseElement();

            // Password
            if (!showForgotPassword)
            {
                form.OpenElement(21, "div");
                form.AddAttribute(22, "class", "form-group mt-3");
                form.OpenElement(23, "label");
                form.AddContent(24, appState.Translate("Password"));
                form.CloseElement();
                form.OpenComponent<SfTextBox>(25);
                form.AddComponentParameter(26, "class", "login-input form-control");
                form.AddComponentParameter(27, "Type", InputType.Password);
                form.AddComponentParameter(28, "id", RequirePartnerLogin ? "partnerPassword" : "password");
                form.AddComponentParameter(29, "name", RequirePartnerLogin ? "partnerPassword" : "password");
                form.AddComponentParameter(30, "placeholder", "password");
                form.AddComponentParameter(31, "Value", LoginModel.Password);
                form.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginModel.Password = value));
                form.AddComponentParameter(33, "ValueExpression", (Expression<Func<string>>)(() => LoginModel.Password));
                form.CloseComponent();
                if (ShowForgetPasswordButton)
                {
                    form.OpenElement(34, "a");
                    form.AddAttribute(35, "class", "mt-2");
                    form.AddAttribute(36, "href", "/passwordrecovery");
                    // The "/passwordrecovery" href is not followed because the default action is
                    // prevented. The click switches this form into reset mode instead.
                    form.AddEventPreventDefaultAttribute(37, "onclick", true);
                    form.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showForgotPassword = true));
                    form.AddContent(39, appState.Translate("Forgot password?"));
                    form.CloseElement();
                }
                form.CloseElement();
            }

            // Stay logged in
            form.OpenElement(40, "div");
            form.AddAttribute(41, "class", "login-checkbox");
            if (!showForgotPassword)
            {
                form.OpenElement(42, "div");
                form.AddAttribute(43, "class", " form-check mr-2");
                // The click handler is on the wrapper div, so clicks on the checkbox or its label
                // bubble up and toggle StayLoggedIn. The checked attribute then mirrors the new
                // value on the next render.
                form.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStayLogedClicked));
                form.AddAttribute(45, "style", "width: fit-content;");
                form.OpenElement(46, "input");
                form.AddAttribute(47, "type", "checkbox");
                form.AddAttribute(48, "class", "form-check-input checkbox");
                form.AddAttribute(49, "checked", StayLoggedIn);
                form.CloseElement();
                form.OpenElement(50, "label");
                form.AddAttribute(51, "class", "form-check-label checkbox");
                form.AddContent(52, appState.Translate("Stay logged in"));
                form.CloseElement();
                form.CloseElement();
            }
            form.CloseElement();

            // Buttons
            form.OpenElement(53, "div");
            form.AddAttribute(54, "class", "d-flex w-100");
            form.OpenElement(55, "div");
            // The layout class changes so the submit button shares the row with the Register
            // button when that one is shown.
            form.AddAttribute(56, "class", ShowRegisterButton ? "button-container" : "mt-3 w-100");
            form.OpenElement(57, "button");
            form.AddAttribute(58, "class", " btn btn-primary w-100");
            // A submit button, so it fires the EditForm's OnSubmit and therefore SubmitForm.
            form.AddAttribute(59, "type", "submit");
            form.AddContent(60, showForgotPassword ? appState.Translate("Reset Password") : appState.Translate("Login"));
            form.CloseElement();
            form.CloseElement();
            if (ShowRegisterButton)
            {
                form.OpenElement(61, "div");
                form.AddAttribute(62, "class", "button-container");
                form.OpenElement(63, "button");
                form.AddAttribute(64, "class", "btn btn-primary w-100");
                // A plain button type, so clicking Register navigates away without submitting the
                // form.
                form.AddAttribute(65, "type", "button");
                form.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Register));
                form.AddContent(67, appState.Translate("Register"));
                form.CloseElement();
                form.CloseElement();
            }
            form.CloseElement();

            form.CloseElement();
        }

        #endregion

        #region Load

        protected override void OnInitialized()
        {
            // Always starts in normal login mode, which OnAfterRenderAsync needs before it tries
            // automatic login.
            showForgotPassword = false;
            UpdateLoadingText("Authorizing please wait...");

        }

        protected override void OnParametersSet()
        {
            // LoginModel is rebuilt on every parameter update, which discards anything typed so
            // far, and IsPartner records the mode for the service.
            LoginModel = new LoginViewModel() { IsPartner = RequirePartnerLogin };
            // The EndsWith guard keeps the suffix from being added again on later parameter
            // updates; for example "stay-login" becomes "stay-loginpartner" once and then stays
            // that way.
            if(RequirePartnerLogin && !stayLoginCookieName.EndsWith("partner"))
            {
                stayLoginCookieName += "partner";
                loginModelCookieName += "partner";
            }
            
        }


        /// <summary>
        /// The returned schemes are not kept; the call is only awaited here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Load all external login options
            await _schemes.GetAllSchemesAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Automatic login runs only once, after the first render, because JS cookie access
            // needs a rendered page.
            if (firstRender && !showForgotPassword)
            {

                string currentTokenName = tokenCookieName;
                if(SolutionName != null && SolutionName.Length > 0)
                {
                    currentTokenName = SolutionName + "Token";
                }
                // Re-renders so the loading indicator and message are visible while the cookie is
                // read.
                StateHasChanged();
                // Try login in with existing hashcode
                if (!RequirePartnerLogin)
                {
                    string token = await SilverJsHandler.GetCookie(currentTokenName);
                    bool loggedIn = false;
                    // A null cookie value skips token validation and goes straight to the
                    // stay-logged-in check.
                    if (token != null)
                    {
                        loggedIn = await TryLoginWithToken(token, currentTokenName);
                    }

                    // if the hashcode failed, check if the user wants to keep
                    // logging in every time the app/webpage is open
                    if (!loggedIn)
                    {
                        await CheckIfStayLogin();
                    }
                }
                else
                {
                    string partnerToken = await SilverJsHandler.GetCookie(tokenPartnerCookieName);
                    bool loggedIn = false;
                    if (partnerToken != null)
                    {
                        // TryLoginWithToken deletes the cookie passed to it if the token fails, so
                        // an invalid partner token is not retried on the next load.
                        loggedIn = await TryLoginWithToken(partnerToken, tokenPartnerCookieName);
                    }
                    if (!loggedIn)
                    {
                        await CheckIfStayLogin();
                    }
                    
                }

                // Set only after both automatic attempts, so the form appears even when no stored
                // session was found.
                isLoading = false;

                StateHasChanged();


            }
        }

        #endregion
        #region methods

        /// <summary>
        ///     Submit our login editform to execute the login in this controller.
        /// </summary>
        /// <param name="context"></param> The edit context wireh will be validated.
        /// <returns></returns>
        private async Task SubmitForm(EditContext context)
        {
            // Ignores extra submits while a login or reset request is already running.
            if (isLoading) { return; }
            // The || short-circuits, so in reset mode Validate is never called and an empty
            // password does not block the reset request.
            if (showForgotPassword || context.Validate())
            {
                isLoading = true;
                StateHasChanged();
                await LoginOnValid();
                isLoading = false;

            }
        }


        /// <summary>
        ///     Executes tasks to make the user stay logedin.
        ///     This means it will store a session token (never the password) on the browser cookies.
        ///     And will auto login if there is no more session stored or has been tampered.
        /// </summary>
        /// <returns></returns>
        private async Task CheckIfStayLogin()
        {
            // if auto login is disabled, the user has to add the credentials manually.
            if (DisableAutoLogin) { return; }

            // Keeps the form hidden while the stored session is checked; OnAfterRenderAsync clears
            // the flag afterwards.
            isLoading = true;


            try
            {
                // get the stored session token to maintaint the session alive.
                string stayLoginStr = await SilverJsHandler.GetCookie(stayLoginCookieName);

                bool stayLogin;
                // Continues only when the flag cookie holds text that parses as a boolean; an
                // absent or malformed value skips the stored token.
                if (bool.TryParse(stayLoginStr, out stayLogin))
                {
                    // A null token means nothing was saved, so no login is attempted.
                    string storedToken = await SilverJsHandler.GetEncryptedCookie<string>(loginModelCookieName);
                    if (storedToken is not null)
                    {
                        await UpdateLoadingText("Loging in...");
                        // The stay-login cookie name is passed on, so a token that fails
                        // validation deletes this encrypted cookie.
                        if (await TryLoginWithToken(storedToken, loginModelCookieName))
                            await LoggedIn.InvokeAsync();
                    }
                }

            }
            catch (Exception e)
            {

            }
        }


        /// <summary>
        ///     Login using the pre stored session.
        /// </summary>
        /// <param name="token"></param> the hashcode for this specific session.
        /// <returns></returns>
        private async Task<bool> TryLoginWithToken(string token, string tokenCookieName)
        {
            // Returns true whenever ValidateCurrentToken accepts the token, even if errors were
            // recorded or the partner mode skipped configuration. Session setup and the auth
            // notification happen only for regular users with no errors. On rejection the named
            // cookie is deleted and false is returned.
            isLoading = true;
            await UpdateLoadingText("Checking your session...");
            if (userService.ValidateCurrentToken(token))
            {
                if (userService.Errors.Count == 0 && SBS.Errors.Count == 0 && !RequirePartnerLogin)
                {
                    await UpdateLoadingText("Configuring your settings...");
                    SBS.ConfigureService();
                    // The "as" cast yields null for any other provider type, so this depends on
                    // the registered provider being SilverBlazorAuthenticationStateProvider.
                    SilverBlazorAuthenticationStateProvider silverAuthState = stateProvider as SilverBlazorAuthenticationStateProvider;
                    silverAuthState.NotifyAuthenticationChange();
                }

                return true;
            }
            await SilverJsHandler.DeleteCookie(tokenCookieName);
            return false;
        }


        /// <summary>
        ///     Default Login function, see desired form to see usage.
        /// </summary>
        /// <returns></returns>
        private async Task LoginOnValid()
        {
            // Handles either a password reset request or a credential login, depending on
            // showForgotPassword.
            isLoading = true;
            StateHasChanged();
            if (showForgotPassword)
            {
                // Uses only the entered user name; the password is not needed for a reset request.
                SilverActionResult result = await userService.RequestResetPassword(LoginModel.UserName, remoteIp);
                isLoading = false;
                // On success LoggedIn is raised and MainMessage is shown as a toast; otherwise
                // each returned error gets its own error toast.
                if (result.Result == SilverActionResult.SilverActionsResults.Success)
                {
                    await LoggedIn.InvokeAsync();
                    _toastService.ShowSuccess(result.MainMessage);
                }
                else
                {
                    foreach (var error in result.Errors)
                    {
                        _toastService.ShowError(error.Message);
                    }
                }
            }
            else
            {
                await UpdateLoadingText("Authorizing...");
                if (RequirePartnerLogin)
                {
                    // Partner login reports failure through userService.Errors, which is checked
                    // next, not through a return value.
                    await userService.LoginAsPartner(LoginModel, remoteIp);


                    // A partner counts as logged in only if neither service recorded errors and a
                    // logged-in partner is available.
                    if (userService.Errors.Count == 0 && SBS.Errors.Count == 0 && userService.GetLoggedInPartner() != null)
                    {
                        // The market token is obtained with the same LoginModel and kept in app
                        // state for later market calls.
                        appState.MarketToken = await marketService.AuthorizeAsync(LoginModel);

                        // The partner token is built from the current partner's string form, with
                        // the second argument set to true for partner mode.
                        var partnerToken = userService.GenerateToken(userService._partnerSession.CurrentPartner.ToString(), true);

                        await UpdateLoadingText("Logging in Partner...");
                        // AllowCrossAuthentication from app state is passed to every cookie write
                        // in this component.
                        await SilverJsHandler.SetCookie(tokenPartnerCookieName, partnerToken, appState.AllowCrossAuthentication);

                        SilverBlazorAuthenticationStateProvider silverAuthState = stateProvider as SilverBlazorAuthenticationStateProvider;
                        silverAuthState.NotifyAuthenticationChange();
                        await LoggedIn.InvokeAsync();
                    }

                }
                else
                {
                    // Regular login also reports failure only through the services' Errors lists
                    // and GetLoggedInUser.
                    await userService.Login(LoginModel, scheme, remoteIp);
                    // if there are no Errors generate token and save in cookie
                    if (userService.Errors.Count == 0 && SBS.Errors.Count == 0 && userService.GetLoggedInUser() != null)
                    {
                        var token = userService.GenerateToken();

                        await UpdateLoadingText("Configuring your session...");
                        // The token is written both to "SilverToken" and to
                        // "<CurrentSolution>Token"; for example solution "Crm" also gets
                        // "CrmToken", so the first-render lookup finds it with or without a
                        // SolutionName.
                        await SilverJsHandler.SetCookie(tokenCookieName, token, appState.AllowCrossAuthentication);
                        if (userService._loggedInUser != null)
                        {
                            string solutionToken = userService._loggedInUser.CurrentSolution + "Token";
                            await SilverJsHandler.SetCookie(solutionToken, token, appState.AllowCrossAuthentication);
                        }

                        // Configures the solution service for the new session before the login
                        // event action runs and before auth listeners are notified.
                        SBS.ConfigureService();

                        // The OnLoggedIn event action runs only when the user's current solution
                        // resolves, and an exception from it does not stop the login from
                        // completing.
                        SilverSolution solution = SilverApplication.Instance.GetCurrentSolution(userService._loggedInUser.CurrentSolution);
                        if (solution != null)
                        {
                            SilverBusinessEntity userSbe = await userService.GetUserControllerEntity();
                            try
                            {
                                await actionService.RunEventAction(solution, userSbe, EventActionType.OnLoggedIn);
                            }
                            catch (Exception e)
                            {
                            }
                            
                        }

                        SilverBlazorAuthenticationStateProvider silverAuthState = stateProvider as SilverBlazorAuthenticationStateProvider;
                        silverAuthState.NotifyAuthenticationChange();
                        await LoggedIn.InvokeAsync();

                    }
                }

                // Stores the stay-login flag and a fresh encrypted token, partner or user as the
                // mode requires, so CheckIfStayLogin can sign in on the next load.
                if (StayLoggedIn)
                {

                    try
                    {
                        await SilverJsHandler.SetCookie(stayLoginCookieName, true, appState.AllowCrossAuthentication);
                        // The ?. passes a null partner to GenerateToken when there is no partner
                        // session, instead of throwing at this point.
                        await SilverJsHandler.SetEncryptedCookie(loginModelCookieName, RequirePartnerLogin ? userService.GenerateToken(userService._partnerSession?.CurrentPartner, true) : userService.GenerateToken(), appState.AllowCrossAuthentication);

                    }
                    catch (Exception e)
                    {

                    }

                }
                // Shows the form again, with any errors from userService.Errors rendered under it.
                isLoading = false;
                StateHasChanged();
            }

        }


        /// <summary>
        ///     View helper for updating the loading message text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private async Task UpdateLoadingText(string text)
        {
            // The text is translated before display. InvokeAsync runs StateHasChanged on the
            // renderer's synchronization context, so the message updates even in the middle of an
            // async flow.
            loadingText = appState.Translate(text);
            await InvokeAsync(StateHasChanged);
        }

        #endregion

        #region EventHandler

        /// <summary>
        ///     Runs when the stay logedin button has been clicked, and toggle if its active.
        /// </summary>
        private void OnStayLogedClicked()
        {
            // Only flips the flag; nothing is stored until the next login attempt in LoginOnValid.
            StayLoggedIn = !StayLoggedIn;
        }

        private void Register()
        {
            // With forceLoad false this is client-side navigation within the app, without a full
            // page reload.
            navManager.NavigateTo("/Register", false);
        }

        #endregion
    }
}
