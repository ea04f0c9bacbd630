/*
 * Extension methods that plug the Silver application into an ASP.NET Core Blazor host.
 * AddSilverBlazor runs first, on the WebApplicationBuilder: it registers the component libraries
 * and starts the SilverApplication singleton. If that startup reported no errors, it also
 * registers the Silver services and an external login scheme for each solution. UseSilverblazor
 * runs later, on the built app, and adds the API pipeline under the same error check. Both methods
 * read the same static SilverApplication.Instance, so the builder step must run before the app
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading.Tasks;
using LibSassHost;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Google;
using Microsoft.AspNetCore.Authentication.MicrosoftAccount;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Components.Authorization;
using Blazored.Modal;
using Blazored.LocalStorage;
using Blazored.Toast;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Silver.Application;
using Silver.Blazor.Components.BuildingMenus;
using Silver.Blazor.Controllers;
using Silver.BusinessEntities;
using Silver.BusinessControllers;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.BusinessController;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.Components.CardViews;
using Silver.Blazor.Models;
using Silver.Blazor.Pages;
using Silver.Blazor.Models.Addons;
using Silver.License;
using Silver.Models;
using Silver.Models.EditModel.Solution;
using Silver.Services;
using Silver.Services.Providers;
using Silver.Security;
using Silver.Api;
using Silver.Services.Authorizations;
using Silver.Services.TempFile;
using Silver.Core.Services;
using Syncfusion.Blazor;
using Microsoft.AspNetCore.Session;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Components.Server.Circuits;

namespace Silver.Blazor
{
    public static class Startup
    {
        /// <summary>
        /// Each read of this property builds a new array from the assemblies that hold the listed
        /// marker types.
        /// </summary>
        public static Assembly[] SilverEssenceAssembly => new Assembly[]
        {
            typeof(Startup).Assembly,
            typeof(SilverSolutionComponentBase).Assembly,
            typeof(BEView).Assembly,
            typeof(SilverController).Assembly,
            typeof(CardView).Assembly,
            typeof(SystemMenu).Assembly,
            typeof(Silver.Blazor.Components.User.Login).Assembly
        };

        /// <summary>
        /// Creates the application only when no instance exists yet, so repeated calls keep the
        /// first one and ignore a different basePath.
        /// </summary>
        public static void StartSilverApplication(string basePath = null)
        {
            if (SilverApplication.Instance == null)
                SilverApplication.InitiateInstance(basePath);
        }

        /// <summary>
        /// Unlike StartSilverApplication, this always calls InitiateInstance, even when an instance
        /// already exists.
        /// </summary>
        public static void RestartSilverApplication(string basePath = null)
        {
            SilverApplication.InitiateInstance(basePath);
        }
        public static void AddSilverBlazor(this WebApplicationBuilder builder, string basePath = null)
        {
            // These registrations run whether or not the application starts cleanly, so the
            // license and UI libraries are available even when the error check below fails.
            builder.Services.AddSilverLicense();
            builder.Services.AddSyncfusionBlazor();
            // Reads the Syncfusion key from configuration and registers it straight away, before
            // any Syncfusion component is used.
            builder.Configuration.UseSilverSyncfusionLicense();
            builder.Services.AddBlazoredToast();
            builder.Services.AddBlazoredLocalStorage();
            builder.Services.AddBlazoredModal();
            // This must run before the Errors check and the Solutions loop below, because both
            // read SilverApplication.Instance.
            StartSilverApplication(basePath);
            // The JSON settings are indented and leave out nulls and default values. Enums are
            // written as names through the converter added below. TypeNameHandling.Auto adds a
            // type name only where the runtime type differs from the declared type.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
            };
            jsonSettings.Converters.Add(new StringEnumConverter());
            // One settings object is both registered as a singleton and stored statically, so
            // injected and static callers share the same converters and options.
            builder.Services.AddSingleton(jsonSettings);
            SilverApplication.JsonSettings = jsonSettings;
            // If startup recorded any error, none of the Silver services, authentication schemes
            // or the API are registered. The app then gets only the library services above.
            if (SilverApplication.Instance.Errors.Count == 0)
            {
                builder.Services.AddScoped<IAccessControllerNewFacadeFactory, AccessControllerNewFacadeFactory>();
                // Identity gets its user and role stores from the two singleton registrations that
                // follow.
                builder.Services.AddIdentity<ApplicationUser, IdentityRole>().AddDefaultTokenProviders();
                builder.Services.AddScoped<IResourceService, ResourceService>();
                builder.Services.AddSingleton<IUserStore<ApplicationUser>, DummyUserStore>();
                builder.Services.AddSingleton<IRoleStore<IdentityRole>, DummyRoleStore>();
                builder.Services.AddSingleton<ISilverSharedState, SilverSharedAppState>();
                builder.Services.AddScoped<IUserService, UserService>();
                builder.Services.AddScoped<InteractiveAuthorizationCoordinator>();
                builder.Services.AddScoped<InteractiveAuthorizationOperations>();
                // This forwarding registration resolves the interface to the same scoped instance
                // as the concrete type, so one scope never holds two copies.
                builder.Services.AddScoped<IInteractiveAuthorizationOperations>(services => services.GetRequiredService<InteractiveAuthorizationOperations>());
                builder.Services.AddScoped<ISubControllerRenderer, SubControllerRenderer>();
                builder.Services.AddScoped<ICardViewRenderer, CardViewRenderer>();
                builder.Services.AddScoped<IActionAuthorizationResolver, ActionAuthorizationResolver>();
                builder.Services.AddScoped<SolutionBaseService>();
                // This is the same forwarding pattern: ISolutionBaseService and
                // SolutionBaseService return one object per scope.
                builder.Services.AddScoped<ISolutionBaseService>(services => services.GetRequiredService<SolutionBaseService>());
                builder.Services.AddScoped<ISolutionService, SolutionService>();
                builder.Services.AddScoped<INotificationService, NotificationService>();
                builder.Services.AddScoped<IControllerService, ControllerService>();
                builder.Services.AddScoped<ILanguageService, LanguageService>();
                builder.Services.AddScoped<IActionService, ActionService>();
                builder.Services.AddSingleton<IActionQueueService, ActionQueueService>();
                builder.Services.AddScoped<ILayoutService, LayoutService>();
                builder.Services.AddScoped<ILanguageService, LanguageService>();
                builder.Services.AddScoped<IIndexButtonService, IndexButtonService>();
                builder.Services.AddScoped<IBuildingMenuService, BuildingMenuService>();
                builder.Services.AddScoped<ISilverJsHandler, SilverJsHandler>();
                builder.Services.AddScoped<IValueEvaluatorService, ValueEvaluatorService>();
                builder.Services.AddScoped<ISearchService, SearchService>();
                builder.Services.AddScoped<INavigationService, NavigationService>();
                builder.Services.AddScoped<AuthenticationStateProvider, SilverBlazorAuthenticationStateProvider>();
                builder.Services.AddTransient<IRazorPartialToStringRenderer, RazorPartialToStringRenderer>();
                builder.Services.AddScoped<IPdfGeneratorWebService, PdfGeneratorWebService>();
                builder.Services.AddScoped<IAppState, AppState>();
                builder.Services.AddScoped<ISilverCsvManager, SilverCsvManager>();
                builder.Services.AddScoped<IEmailService, EmailService>();
                builder.Services.AddScoped<IMathService, MathService>();
                builder.Services.AddScoped<IComponentLoaderService, ComponentLoaderService>();
                builder.Services.AddScoped<IMethodEvaluator, MethodEvaluator>();
                builder.Services.AddScoped<Syncfusion.Blazor.Popups.SfDialogService>();
                builder.Services.AddScoped<Silver.Blazor.Models.UserPreferences>();
                builder.Services.AddScoped<IFileService, FileService>();
                builder.Services.AddSingleton<ICssService, CssService>();
                builder.Services.AddScoped<ISilverCookieService, SilverCookieService>();
                // Binds TempFileOptions to the "TempFiles" configuration section. The singleton
                // temp-file service and the hosted cleanup service below rely on it.
                builder.Services.Configure<TempFileOptions>(builder.Configuration.GetSection("TempFiles"));
                builder.Services.AddSingleton<ITempFileService, TempFileService>();
                builder.Services.AddHostedService<TempFileCleanupHostedService>();
                builder.Services.AddHostedService<BackgroundActionService>();
                builder.Services.AddSingleton<IHomePageProvider, DefaultHomePageProvider>();
                builder.Services.AddSingleton<ActionHandlerRegistry>();
                builder.Services.AddSingleton<IImageCompressor, ImageCompressor>();
                builder.Services.AddSingleton<ISilverPdfGenerator, SilverPdfGenerator>();
                builder.Services.AddScoped<CircuitContext>();
                builder.Services.AddScoped<CircuitHandler, AppCircuitHandler>();
                builder.Services.AddCascadingAuthenticationState();
                // Cookie-based Identity is the default for both authenticate and challenge. Each
                // external provider added below is a separately named scheme and is used only when
                // it is asked for by name.
                var authBuilder = builder.Services.AddAuthentication(x =>
                {
                    x.DefaultAuthenticateScheme = IdentityConstants.ApplicationScheme;
                    x.DefaultChallengeScheme = IdentityConstants.ApplicationScheme;
                });
                // Each solution can declare its own list of external logins. A null list is
                // skipped, and an empty list adds nothing.
                foreach (var solution in SilverApplication.Instance.Solutions)
                {
                    if (solution.Configuration.SolutionUserManagement.ExternalAuthentications != null)
                    {
                        foreach (var externalAuth in solution.Configuration.SolutionUserManagement.ExternalAuthentications)
                        {
                            authBuilder.AddExternalAuthentication(externalAuth, solution.Configuration.Name);
                        }
                    }
                }
                builder.Services.AddHttpContextAccessor();
                builder.Services.AddSilverApi(builder.Configuration);
            }
        }
        /// <summary>
        /// Registers one external scheme named "Provider:SolutionName"; for example, a Google entry
        /// in a solution named Sales becomes "Google:Sales". Only the exact strings "Microsoft" and
        /// "Google" match, and any other provider value silently registers nothing. The same
        /// provider in two solutions gives two distinct schemes.
        /// </summary>
        private static void AddExternalAuthentication(this AuthenticationBuilder authBuilder, OAuth2Authentication externalAuth, string solutionName)
        {
            switch (externalAuth.Provider)
            {
                case "Microsoft":
                    // SaveTokens keeps the provider's tokens in the authentication properties. The
                    // handler below then adds more entries to that same list.
                    authBuilder.AddMicrosoftAccount(externalAuth.Provider + ":" + solutionName, options =>
                    {
                        options.ClientId = externalAuth.ClientId;
                        options.ClientSecret = externalAuth.ClientSecret;
                        options.SaveTokens = true;
                        // The callback path is overridden only when ReturnUrl is set. Otherwise
                        // the handler keeps its default path.
                        if (externalAuth.ReturnUrl != null)
                            options.CallbackPath = externalAuth.ReturnUrl;
                        // Runs when the external login succeeds. It keeps the existing tokens and
                        // appends the solution name, a UTC creation time and the client id, which
                        // lets later code tell which solution's scheme produced the ticket.
                        options.Events.OnCreatingTicket = ctx =>
                        {
                            List<AuthenticationToken> tokens = ctx.Properties.GetTokens().ToList();
                            tokens.Add(new AuthenticationToken()
                            { Name = "SolutionName", Value = solutionName });
                            tokens.Add(new AuthenticationToken()
                            { Name = "TicketCreated", Value = DateTime.UtcNow.ToString() });
                            tokens.Add(new AuthenticationToken()
                            { Name = "ClientId", Value = options.ClientId });
                            // Each claim of the signed-in principal is also copied as a token,
                            // named by its claim type and holding its value.
                            foreach (Claim claim in ctx.Principal.Claims)
                            {
                                tokens.Add(new AuthenticationToken()
                                { Name = claim.Type, Value = claim.Value });
                            }
                            // StoreTokens replaces the token set in the properties with this
                            // combined list.
                            ctx.Properties.StoreTokens(tokens);
                            return Task.CompletedTask;
                        };
                    });
                    break;
                case "Google":
                    // The Google branch works the same way as the Microsoft one. It uses the same
                    // scheme naming, callback override and token enrichment.
                    authBuilder.AddGoogle(externalAuth.Provider + ":" + solutionName, options =>
                    {
                        options.ClientId = externalAuth.ClientId;
                        options.ClientSecret = externalAuth.ClientSecret;
                        options.SaveTokens = true;
                        if (externalAuth.ReturnUrl != null)
                            options.CallbackPath = externalAuth.ReturnUrl;
                        // This handler matches the Microsoft handler, so any change to the stored
                        // token names must be made in both places.
                        options.Events.OnCreatingTicket = ctx =>
                        {
                            List<AuthenticationToken> tokens = ctx.Properties.GetTokens().ToList();
                            tokens.Add(new AuthenticationToken()
                            { Name = "SolutionName", Value = solutionName });
                            tokens.Add(new AuthenticationToken()
                            { Name = "TicketCreated", Value = DateTime.UtcNow.ToString() });
                            tokens.Add(new AuthenticationToken()
                            { Name = "ClientId", Value = options.ClientId });
                            foreach (Claim claim in ctx.Principal.Claims)
                            {
                                tokens.Add(new AuthenticationToken()
                                { Name = claim.Type, Value = claim.Value });
                            }
                            ctx.Properties.StoreTokens(tokens);
                            return Task.CompletedTask;
                        };
                    });
                    break;
            }
        }
        public static void UseSilverblazor(this IApplicationBuilder app, IWebHostEnvironment env)
        {
            // This uses the same error check as AddSilverBlazor, so the API pipeline is configured
            // only when its services were registered.
            if (SilverApplication.Instance.Errors.Count == 0)
            {
                app.ConfigureSilverApi(env, true);
            }
        }
        public static void UseSilverSyncfusionLicense(this IConfiguration config)
        {
            var key = "";
            // The lookup order is application configuration, then the user environment variable,
            // then the machine environment variable. A later source is read only when the earlier
            // one returned null, so an empty configured value stops the search.
            key = config.GetValue<string>("SyncfusionLicenseKey");
            if (key == null)
            {
                key = Environment.GetEnvironmentVariable("SyncfusionLicenseKey", EnvironmentVariableTarget.User);
                if (key == null)
                {
                    // On platforms that keep no user or machine environment, these two lookups
                    // return null.
                    key = Environment.GetEnvironmentVariable("SyncfusionLicenseKey", EnvironmentVariableTarget.Machine);
                }
            }
            // If no source provided a key, null is passed to the Syncfusion license provider.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(key);
        }
    }
}
