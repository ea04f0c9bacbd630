/*
 * Exercises the application shell through bunit contexts and, for logout, an in-process web host.
 * Most tests get a context from TestApp.Context, which reloads the process-wide application, and
 * then sign in the sample user through the user service. JS interop runs in loose mode, so cookie
 * writes are checked through the recorded setCookie invocations, and cookie reads are answered by
 * explicit getCookie setups. Tests that edit sample files work on a temp copy, restart the
 * application on it and delete it in finally. Tests that flip shared settings restore them the
 * same way.
 */
using System.Net;
using System.Security.Claims;
using Blazored.Toast;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.Components.Shared;
using Silver.Blazor.Components.User;
using Silver.Core;
using Silver.Market;
using Silver.Models.SilverMenus;
using Silver.Models.ViewModels;
using Silver.Services;

namespace Silver.Tests;

/// <summary>Sign-in, the start page, the layout, theme, notifications and sign-out with the sample user admin/silver.</summary>
[Collection(TestApp.Name)]
public class ShellTests
{
    private static BunitContext NewContext() => TestApp.Context();

    private static Task SignIn(BunitContext context) => TestApp.SignIn(context);

    /// <summary>
    /// A leading space and uppercase letters in the user name still sign in; the password is
    /// case-sensitive, and an unknown user fails.
    /// </summary>
    [Theory]
    [InlineData("admin", "silver", true)]
    [InlineData(" ADMIN", "silver", true)]
    [InlineData("admin", "Silver", false)]
    [InlineData("nobody", "silver", false)]
    public void LoginComponentSignsInOnlyWithTheRightPassword(string userName, string password, bool signedIn)
    {
        using var context = NewContext();
        bool loggedIn = false;
        // The LoggedIn callback sets a local flag, so the test sees whether the component reported
        // success.
        var login = context.Render<Login>(parameters => parameters.Add(p => p.LoggedIn, () => loggedIn = true));

        login.WaitForElement("#UserName").Change(userName);
        login.Find("#password").Change(password);
        login.Find("form").Submit();

        var userService = context.Services.GetRequiredService<IUserService>();
        login.WaitForAssertion(() =>
        {
            Assert.Equal(signedIn, loggedIn);
            Assert.Equal(signedIn, userService.GetLoggedInUser() != null);
            Assert.Equal(!signedIn, login.Markup.Contains("Wrong user name or password."));
            // A successful sign-in writes the SilverToken cookie through JS interop; a failed one
            // writes none.
            Assert.Equal(signedIn, context.JSInterop.Invocations["setCookie"].Any(call => (string)call.Arguments[0] == "SilverToken"));
        });
    }

    [Fact]
    public async Task StayLoggedInKeepsASessionTokenNotThePasswordAndSignsInAgainInANewBrowserSession()
    {
        string stored;
        using (var context = NewContext())
        {
            var login = context.Render<Login>();
            // Clicking the .form-check before submitting is expected to make sign-in also write a
            // loginModel cookie.
            login.WaitForElement(".form-check").Click();
            login.Find("#UserName").Change("admin");
            login.Find("#password").Change("silver");
            login.Find("form").Submit();
            login.WaitForAssertion(() => Assert.Contains(context.JSInterop.Invocations["setCookie"], call => (string)call.Arguments[0] == "loginModel"));
            // Keeps the last loginModel cookie value so it can be replayed in a second context.
            stored = (string)context.JSInterop.Invocations["setCookie"].Last(call => (string)call.Arguments[0] == "loginModel").Arguments[1];

            // The JS handler reads the cookie back through getCookie and decrypts it; the stored
            // model must carry no Password.
            context.JSInterop.Setup<string>("getCookie", "loginModel").SetResult(stored);
            var model = await context.Services.GetRequiredService<Silver.Blazor.ExtendedServices.ISilverJsHandler>().GetEncryptedCookie<LoginViewModel>("loginModel");
            Assert.Null(model?.Password);
        }

        // A new context has no signed-in user. stay-login True plus the stored cookie is expected
        // to sign in on render with no form input.
        using var later = NewContext();
        later.JSInterop.Setup<string>("getCookie", "stay-login").SetResult("True");
        later.JSInterop.Setup<string>("getCookie", "loginModel").SetResult(stored);
        bool loggedIn = false;
        var again = later.Render<Login>(parameters => parameters.Add(p => p.LoggedIn, () => loggedIn = true));
        again.WaitForAssertion(() => Assert.True(loggedIn));
        Assert.Equal("admin", later.Services.GetRequiredService<IUserService>().GetLoggedInUser().CurrentUserName);
    }

    [Fact]
    public async Task SignedInSampleUserIsInternalWithTheAdminRoleAndHisRecord()
    {
        using var context = NewContext();
        await SignIn(context);

        var state = await context.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        var user = context.Services.GetRequiredService<IUserService>();

        // The sample user is expected to hold the Internal, Admin and Sample roles, and his
        // record's FirstName is read through the user controller entity.
        Assert.True(state.User.IsInRole("Internal"));
        Assert.True(state.User.IsInRole("Admin"));
        Assert.True(state.User.IsInRole("Sample"));
        Assert.Equal("Ada", (await user.GetUserControllerEntity()).Data.Property("FirstName").ValueToString);
    }

    [Fact]
    public async Task AUserNameContainingBackOfficeGivesNoEditorRole()
    {
        string copy = TestApp.LoadCopy();
        try
        {
            string users = Path.Combine(copy, "Sample", "data", "User.json");
            // Renames the sample user in the copy's User.json by replacing the quoted name, then
            // signs in under the new name.
            File.WriteAllText(users, File.ReadAllText(users).Replace("\"admin\"", "\"BackOfficeAdmin\""));
            using var context = TestApp.Context(copy);
            await context.Services.GetRequiredService<IUserService>().Login(new LoginViewModel { UserName = "BackOfficeAdmin", Password = "silver" }, "", "");

            var state = await context.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();

            // Admin stays, but a user name containing BackOffice is expected to carry no Editor
            // role.
            Assert.True(state.User.IsInRole("Admin"));
            Assert.False(state.User.IsInRole("Editor"));
        }
        finally { Directory.Delete(copy, true); }
    }

    [Fact]
    public async Task LayoutShowsMenusDisplayNameSystemMenuAndTheStartPage()
    {
        using var context = NewContext();
        await SignIn(context);

        // The layout gets the Home component as its body, built by hand with a render tree
        // builder.
        var layout = context.Render<SilverMainLayout>(parameters => parameters.Add(p => p.Body, (RenderFragment)(b =>
        {
            b.OpenComponent<Home>(0);
            b.CloseComponent();
        })));

        layout.WaitForAssertion(() =>
        {
            Assert.Contains("Ada Admin", layout.Markup);
            Assert.Contains("system-menu-container", layout.Markup);
            Assert.Contains("href=\"/Orders\"", layout.Find("aside").OuterHtml);
            Assert.Contains("href=\"/\"", layout.Find("aside").OuterHtml);
            Assert.Contains("Orders", layout.Find(".header-bar").TextContent);
            // The start page is expected to navigate to /Orders.
            Assert.EndsWith("/Orders", context.Services.GetRequiredService<NavigationManager>().Uri);
        });
    }

    [Fact]
    public async Task StartPageNamingTheBuildingMenuShowsItsFloorsRoomsLinksAndOmniSearch()
    {
        string copy = TestApp.LoadCopy();
        try
        {
            string building = Path.Combine(copy, "Sample", "building.json");
            // Replaces the quoted /Orders in the copy's building.json with the BuildingMenu
            // component's type name, then restarts the application on the copy so the change
            // loads.
            File.WriteAllText(building, File.ReadAllText(building).Replace("\"/Orders\"", "\"Silver.Blazor.Components.BuildingMenus.BuildingMenu\""));
            Startup.RestartSilverApplication(copy);
            using var context = TestApp.Context(copy);
            await SignIn(context);
            var nav = context.Services.GetRequiredService<NavigationManager>();
            var home = context.Render<Home>();

            // The accordion headers open in order, Sales then Customers, before the Customers link
            // is looked for.
            home.WaitForElement(".e-acrdn-header:contains('Sales')").Click();
            home.WaitForElement(".e-acrdn-header:contains('Customers')").Click();
            // The link's relative href is navigated by hand and resolves against the test host's
            // base address.
            nav.NavigateTo(home.WaitForElement("a[href='Customers']").GetAttribute("href"));
            Assert.Equal("http://localhost/Customers", nav.Uri);

            home.Find("#OmniSearchBox button").Click();
            // Option value 1 in the combobox chooses the field to search; the entered text is
            // expected to end up as Name in the Customers address.
            home.WaitForElement(".combobox select").Change("1");
            home.Find("input.textbox").Input("Acme");
            home.Find(".omni-search-button").Click();
            Assert.Equal("http://localhost/Customers?Name=Acme", nav.Uri);
        }
        finally { Directory.Delete(copy, true); }
    }

    [Fact]
    public void LayoutRedirectsToMaintenanceWhenTheApplicationIsInMaintenance()
    {
        using var context = NewContext();
        // MaintenanceMode lives on the process-wide application, so finally turns it off again for
        // the tests that follow in the collection.
        SilverApplication.Instance.Configuration.MaintenanceMode = true;
        try
        {
            context.Render<SilverMainLayout>();

            Assert.EndsWith("/maintenance", context.Services.GetRequiredService<NavigationManager>().Uri);
        }
        finally
        {
            SilverApplication.Instance.Configuration.MaintenanceMode = false;
        }
    }

    [Fact]
    public async Task ThemeSwitchWritesThePreferenceCookieOfTheUser()
    {
        using var context = NewContext();
        await SignIn(context);
        string theme = null;
        // Subscribes to the theme event before render to capture the theme name that gets chosen.
        context.Services.GetRequiredService<Silver.Blazor.ExtendedServices.IAppState>().OnThemeChange += t => theme = t;
        var menu = context.Render<UserMenuComponent>();

        menu.Find("button:contains('Dark')").Click();

        menu.WaitForAssertion(() => Assert.Equal("Dark", theme));
        // Single requires exactly one setCookie call, so signing in through the user service wrote
        // none here.
        var cookie = context.JSInterop.Invocations["setCookie"].Single();
        // The cookie name is 'Preference:' followed by the Base64 of the UTF-8 text "1"; its value
        // is JSON carrying the theme.
        Assert.Equal("Preference:" + Convert.ToBase64String("1"u8.ToArray()), cookie.Arguments[0]);
        Assert.Contains("\"Theme\":\"Dark\"", (string)cookie.Arguments[1]);
    }

    [Theory]
    [InlineData(INotification.NotificationType.Information, "info")]
    [InlineData(INotification.NotificationType.Success, "success")]
    [InlineData(INotification.NotificationType.Error, "error")]
    [InlineData(INotification.NotificationType.Danger, "warning")]
    public async Task NotificationShowsAToastOfItsOwnLevel(INotification.NotificationType type, string level)
    {
        using var context = NewContext();
        await SignIn(context);
        var toasts = context.Render<BlazoredToasts>();
        // Both the toast container and the notification handler are rendered. The notification set
        // on the user service is expected to reach the container's markup with its level's class.
        context.Render<UserNotificationHandler>();

        context.Services.GetRequiredService<IUserService>().SetNotification(new Notification { Message = "Saved", TypeOfNotification = type });

        toasts.WaitForAssertion(() => Assert.Contains("blazored-toast-" + level, toasts.Markup));
    }

    /// <summary>
    /// A null visibility counts as visible. A false AND clause or an incomplete expression is
    /// expected to yield hidden rather than throw.
    /// </summary>
    [Theory]
    [InlineData(null, true)]
    [InlineData("{UserType} = 'Internal'", true)]
    [InlineData("{UserType} = 'External'", false)]
    [InlineData("{Roles} LIKE '%Admin%' AND false", false)]
    [InlineData("{UserType} =", false)]
    public async Task MenuItemVisibilityIsItsExpressionOverTheUserRecord(string visibility, bool visible)
    {
        using var context = NewContext();
        await SignIn(context);

        Assert.Equal(visible, await context.Services.GetRequiredService<IMethodEvaluator>().ValidateVisible(new SilverMenuItem { Visibility = visibility }));
    }

    [Theory]
    [InlineData("$a: 1px; .x { .y { margin: $a; } }", null)]
    [InlineData(".x { color: red;", "not closed")]
    [InlineData(".x { color: red; } }", "Unexpected '}'")]
    [InlineData(".x { margin: $nope; }", "Undefined variable")]
    public void ScssOfASolutionIsCheckedByCompilingIt(string scss, string error)
    {
        using var context = NewContext();
        var css = context.Services.GetRequiredService<ICssService>();

        var result = css.ValidateScss(scss);

        // Only the valid SCSS is expected to compile to Success; each broken sample yields one
        // error whose message contains the expected fragment.
        Assert.Equal(error == null, result.Result == SilverActionResult.SilverActionsResults.Success);
        if (error != null) Assert.Contains(error, result.Errors.Single().Message);
        // Apart from the checked text, the first solution's CSS is expected to contain the
        // header-bar hover rule in the expanded two-space layout.
        Assert.Contains(".header-bar .e-menu-url:hover {\n  text-decoration: underline;", css.GetCssContent(SilverApplication.Instance.Solutions[0]));
    }

    [Fact]
    public async Task LogoutEndpointEndsTheServerSessionAndSendsTheBrowserToLogin()
    {
        // The web host uses the process-wide application, so it is restarted on the sample folder
        // first; the same path is also passed as a host setting.
        Startup.RestartSilverApplication(TestApp.SolutionsPath);
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SolutionsPath", TestApp.SolutionsPath));
        string token;
        // Signs in within its own DI scope to get a token, then disposes the scope, so the logout
        // request carries only the cookie.
        using (var scope = factory.Services.CreateScope())
        {
            var users = scope.ServiceProvider.GetRequiredService<IUserService>();
            await users.Login(new LoginViewModel { UserName = "admin", Password = "silver" }, "", "");
            token = users.GenerateToken();
        }
        // With AllowAutoRedirect off, the redirect response is returned as is instead of being
        // followed to /login.
        using var client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var request = new HttpRequestMessage(HttpMethod.Post, "/api/User/Logout");
        request.Headers.Add("Cookie", "SilverToken=" + token);

        var response = await client.SendAsync(request);

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/login", response.Headers.Location?.OriginalString);
        // The logout response clears SilverToken by setting it to an empty value.
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith("SilverToken=;"));
        using var next = factory.Services.CreateScope();
        // A new scope checks the token, so its rejection must last beyond the request's own scope.
        Assert.False(next.ServiceProvider.GetRequiredService<IUserService>().ValidateCurrentToken(token));
    }
}
