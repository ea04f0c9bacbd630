/*
 * Tests the account flows against a temporary copy of the sample: the forgot-password mail and its
 * reset link, the rules for requesting a reset, partner sign-in through the market service,
 * partner logout over the HTTP API, and the external OAuth challenge. Some tests render Blazor
 * components in a bUnit context built over the copy. Others start the whole app with
 * WebApplicationFactory, pointed at the same folder through the SolutionsPath setting. Outgoing
 * mail is written as .eml files into a pickup folder inside the copy, and the tests read it back
 * from there. The copy is deleted in Dispose.
 */
using System.Net;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Silver.Blazor;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.Components.User;
using Silver.Blazor.ExtendedServices;
using Silver.Market;
using Silver.Models.ViewModels;
using Silver.Services;

namespace Silver.Tests;

/// <summary>Forgot/reset password, partner sign-in and external sign-in, on a temp copy of the sample (reset writes the user record).</summary>
[Collection(TestApp.Name)]
public class AccountTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test works on its own copy and can write
    /// the user record without affecting other tests.
    /// </summary>
    private readonly string folder = TestApp.LoadCopy();
    /// <summary>
    /// The tests assume this folder does not exist until a mail is written.
    /// ResetIsRequestedOnlyForAUserWithAnEmailAddress uses its existence as the sign that a mail
    /// was sent.
    /// </summary>
    private string Mail => Path.Combine(folder, "mail");

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Points the email pickup directory into the copy, so mail lands in files there.
    /// </summary>
    private BunitContext NewContext() => TestApp.Context(folder, builder => builder.Configuration["Email:PickupDirectory"] = Mail);

    /// <summary>
    /// Navigates before rendering so that ResetPassword reads UserId and Guid from this address
    /// when it renders.
    /// </summary>
    private IRenderedComponent<ResetPassword> OpenLink(BunitContext context, string link)
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo(link);
        return context.Render<ResetPassword>();
    }

    /// <summary>
    /// Signs in as admin through the user service itself. The attempt counts as successful when
    /// Errors is empty afterwards.
    /// </summary>
    private static async Task<bool> SignsIn(BunitContext context, string password)
    {
        var users = context.Services.GetRequiredService<IUserService>();
        await users.Login(new LoginViewModel { UserName = "admin", Password = password }, "", "");
        return users.Errors.Count == 0;
    }

    [Fact]
    public async Task ForgotPasswordMailsALinkThatChangesThePasswordOnce()
    {
        using var context = NewContext();
        var login = context.Render<Login>(parameters => parameters.Add(p => p.ShowForgetPasswordButton, true));
        login.WaitForElement("a:contains('Forgot password?')").Click();
        login.Find("#UserName").Change("admin");
        login.Find("form").Submit();

        // Retries until exactly one .eml file exists and it contains a Guid. Until then, Single
        // throws and WaitForAssertion tries again.
        login.WaitForAssertion(() => Assert.Contains("Guid=", File.ReadAllText(Directory.GetFiles(Mail, "*.eml").Single())));
        string mail = File.ReadAllText(Directory.GetFiles(Mail, "*.eml").Single());
        Assert.Contains("To: admin@sample.example", mail);
        // The pattern requires user 1 and a Guid of word characters. If nothing matches, Value is
        // an empty string and the next assertion fails.
        string link = System.Text.RegularExpressions.Regex.Match(mail, @"http://localhost/resetpassword\?UserId=1&Guid=\w+").Value;
        Assert.NotEmpty(link);

        // One link carries the real Guid with a different user id, and the other carries a made-up
        // Guid for the right user. Both must be refused.
        foreach (string forged in new[] { link.Replace("UserId=1", "UserId=2"), "/resetpassword?UserId=1&Guid=made-up" })
            Assert.Contains("The link you used is invalid.", OpenLink(context, forged).Markup);

        // With mismatched passwords the form is refused and the old password still works.
        var page = OpenLink(context, link);
        page.Find("#Password").Change("new-secret");
        page.Find("#ConfirmPassword").Change("other");
        page.Find("form").Submit();
        Assert.Contains("The passwords do not match.", page.Markup);
        Assert.True(await SignsIn(context, "silver"));

        // Once the passwords match, the old password stops working and the new one signs in.
        page.Find("#ConfirmPassword").Change("new-secret");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Your Password has been changed successfully!", page.Markup));
        Assert.False(await SignsIn(context, "silver"));
        Assert.True(await SignsIn(context, "new-secret"));

        // Opening the same link after a successful reset must now show it as invalid.
        Assert.Contains("The link you used is invalid.", OpenLink(context, link).Markup);
    }

    /// <summary>
    /// " ADMIN " is expected to match admin despite the spaces and the case. "nobody" is expected
    /// to fail, and in that case no mail folder is created.
    /// </summary>
    [Theory]
    [InlineData(" ADMIN ", true)]
    [InlineData("nobody", false)]
    public async Task ResetIsRequestedOnlyForAUserWithAnEmailAddress(string userName, bool sent)
    {
        using var context = NewContext();

        var result = await context.Services.GetRequiredService<IUserService>().RequestResetPassword(userName, "");

        Assert.Equal(sent, result.Result == Silver.Core.SilverActionResult.SilverActionsResults.Success);
        Assert.Equal(sent, Directory.Exists(Mail));
    }

    [Fact]
    public async Task ResetWithoutAValidatedLinkChangesNothing()
    {
        using var context = NewContext();
        var users = context.Services.GetRequiredService<IUserService>();

        // Called without first opening a validated link, the reset is refused and the old password
        // is kept.
        var result = await users.ResetPassword("1", "new-secret");

        Assert.Equal("The link you used is invalid.", result.Errors.Single().Message);
        Assert.True(await SignsIn(context, "silver"));
    }

    /// <summary>
    /// A null token makes the market service refuse the partner, while a token makes it grant
    /// access.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("market-token")]
    public void PartnerSignInIsWhatTheMarketServiceSays(string grantedToken)
    {
        using var context = NewContext();
        ((MarketService)context.Services.GetRequiredService<IMarketService>()).GrantedToken = grantedToken;
        // RequirePartnerLogin makes the login form show the partner fields.
        var login = context.Render<Login>(parameters => parameters.Add(p => p.RequirePartnerLogin, true));

        login.WaitForElement("#PartnerUserName").Change("partner");
        login.Find("#partnerPassword").Change("secret");
        login.Find("form").Submit();

        bool granted = grantedToken != null;
        var users = context.Services.GetRequiredService<IUserService>();
        // Granted or refused, these checks must agree: whether the refusal message is shown,
        // whether a partner session exists, which token the app state holds, and whether exactly
        // one SilverPartnerToken cookie was set. When access is granted, that cookie's value must
        // validate.
        login.WaitForAssertion(() =>
        {
            Assert.Equal(!granted, login.Markup.Contains("The market service did not authorize this partner."));
            Assert.Equal(granted, users.PartnerSessionExists);
            Assert.Equal(grantedToken, context.Services.GetRequiredService<IAppState>().MarketToken);
            // bUnit records every JS interop call. Here they are filtered to setCookie calls whose
            // first argument is the cookie name.
            var cookies = context.JSInterop.Invocations["setCookie"].Where(call => (string)call.Arguments[0] == "SilverPartnerToken").ToList();
            Assert.Equal(granted, cookies.Count == 1);
            if (granted) Assert.True(users.ValidateCurrentToken((string)cookies[0].Arguments[1]));
        });
    }

    [Fact]
    public async Task LogoutPartnerEndsThePartnerSession()
    {
        // Runs the whole app over the same copy, so the login and the HTTP request share its data.
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SolutionsPath", folder));
        string token;
        using (var scope = factory.Services.CreateScope())
        {
            ((MarketService)scope.ServiceProvider.GetRequiredService<IMarketService>()).GrantedToken = "market-token";
            var users = scope.ServiceProvider.GetRequiredService<IUserService>();
            await users.LoginAsPartner(new LoginViewModel { UserName = "partner", Password = "secret" }, "");
            // The token is generated inside a scope that is disposed before the request is made.
            token = users.GenerateToken(users._partnerSession.CurrentPartner, true);
        }
        var request = new HttpRequestMessage(HttpMethod.Post, "/api/User/LogoutPartner");
        request.Headers.Add("Cookie", "SilverPartnerToken=" + token);

        // AllowAutoRedirect is false so the redirect response is not followed, which keeps the
        // partner cookie out of any further request.
        await factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false }).SendAsync(request);

        // A fresh scope is used, so the check relies only on state that outlives the request's
        // scope.
        using var next = factory.Services.CreateScope();
        Assert.False(next.ServiceProvider.GetRequiredService<IUserService>().ValidateCurrentToken(token));
    }

    [Fact]
    public async Task ExternalButtonChallengesTheProviderWithTheConfiguredClientId()
    {
        string address;
        // The button's click navigates in bUnit. The test keeps that path and query, then asks the
        // real app for it.
        using (var context = NewContext())
        {
            context.Render<ExternalLoginButtons>().Find("button:contains('Sign in with Google')").Click();
            address = new Uri(context.Services.GetRequiredService<NavigationManager>().Uri).PathAndQuery;
        }
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SolutionsPath", folder));
        var client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await client.GetAsync(address);

        Assert.Equal("/api/OAuth/ExternalLogin?provider=Google:Sample", address);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // The app must answer with a redirect to Google's authorization endpoint, carrying the
        // client id from the sample's configuration.
        Assert.StartsWith("https://accounts.google.com/o/oauth2/v2/auth?", response.Headers.Location.AbsoluteUri);
        Assert.Contains("client_id=sample-client-id.apps.googleusercontent.com", response.Headers.Location.Query);
    }

    /// <summary>
    /// The cases are a provider that is not configured, a scheme that is not an external provider,
    /// and an empty value. Each must get 400 instead of a challenge.
    /// </summary>
    [Theory]
    [InlineData("Microsoft:Sample")]
    [InlineData("Identity.Application")]
    [InlineData("")]
    public async Task ExternalLoginRefusesSchemesThatAreNotConfiguredProviders(string provider)
    {
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(host => host.UseSetting("SolutionsPath", folder));

        var response = await factory.CreateClient().GetAsync("/api/OAuth/ExternalLogin?provider=" + provider);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
