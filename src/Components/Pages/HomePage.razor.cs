/*
 * Picks a start page by the user's role and either redirects to it or renders it as a component.
 * Home renders one AuthorizeView for the "Internal" role and one for "External", and each
 * authorized branch calls BuildStartPage with the matching flag. IsComponent loads the current
 * solution into the shared field, and GetComponent then reads that field to parse the configured
 * start page into a type name plus string parameters. GetMyType resolves that type name.
 * HomePageProvider, on the root route, renders whatever component type IHomePageProvider supplies
 * through DynamicComponent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Navigation;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Reflection;
using Silver.Blazor.Components.Shared;
using Silver.Blazor.Models;

namespace Silver.Blazor.Components.Pages
{
    [Layout(typeof(SilverMainLayout))]
    [Route("/home")]
    public class Home : SilverSolutionComponentBase
    {
        /// <summary>
        /// Set by IsComponent and read by GetComponent's fragment, so IsComponent has to run before
        /// that fragment renders.
        /// </summary>
        private Application.SilverSolution solution;

        [Inject]
        private ISolutionService solutionService { get; set; }
        [Inject]
        private NavigationManager navManager { get; set; }

        /// <summary>
        /// The two views are independent, so a user in both roles gets both start pages rendered
        /// one after the other, and a user in neither role gets nothing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddComponentParameter(1, "Roles", "Internal");
            // false selects InternalStartpage.
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => startBuilder => BuildStartPage(startBuilder, false)));
            // Users outside this role see nothing from this view.
            builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => emptyBuilder => { }));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\n");
            builder.OpenComponent<AuthorizeView>(7);
            builder.AddComponentParameter(8, "Roles", "External");
            // true selects ExternalStartpage.
            builder.AddAttribute(9, "Authorized", (RenderFragment<AuthenticationState>)(context => startBuilder => BuildStartPage(startBuilder, true)));
            builder.AddAttribute(12, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => emptyBuilder => { }));
            builder.CloseComponent();
        }

        private void BuildStartPage(RenderTreeBuilder builder, bool isExternal)
        {
            // IsComponent runs first here because it fills the solution field that GetComponent's
            // fragment depends on.
            if (IsComponent(isExternal))
            {
                builder.AddContent(0, GetComponent(isExternal));
            }
            else
            {
                // Shown only when the chosen start page is null or empty.
                builder.AddMarkupContent(1, "<div class=\"alert alert-info\" role=\"alert\">\n                Default component not set yet!\n            </div>");
            }
        }

        private RenderFragment GetComponent(bool isExternal) => builder =>
        {
            string typeName;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string startPage = isExternal
                ? solution.BuildingConfiguration.Reception.ExternalStartpage
                : solution.BuildingConfiguration.Reception.InternalStartpage;
            // Only an index above zero counts as a query, so "?x=1" is treated whole as a type
            // name; "My.Ns.Widget?Title=Hi&Mode" gives typeName "My.Ns.Widget" and parameters
            // {Title: "Hi"}.
            int queryIndex = startPage.IndexOf('?', StringComparison.Ordinal);
            if (queryIndex > 0)
            {
                typeName = startPage.Substring(0, queryIndex);
                string query = startPage.Substring(queryIndex + 1);
                foreach (string pair in query.Split('&'))
                {
                    // Anything after a second '=' is dropped, so "a=b=c" yields key "a" and value
                    // "b", and a pair with no '=' is skipped.
                    string[] parts = pair.Split('=');
                    if (parts.Length > 1)
                    {
                        // Dictionary.Add throws on a repeated key, so "a=1&a=2" fails while
                        // rendering.
                        parameters.Add(parts[0], parts[1]);
                    }
                }
            }
            else
            {
                typeName = startPage;
            }

            Type componentType = GetMyType(typeName);
            // An unresolved type name renders nothing at all.
            if (componentType != null)
            {
                builder.OpenComponent(0, componentType);
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    // Every parameter goes through as a string, so the target component's
                    // parameters must accept strings.
                    builder.AddAttribute(1, parameter.Key, parameter.Value);
                }
                builder.CloseComponent();
            }
        };

        private bool IsComponent(bool isExternal)
        {
            // Re-reads the current solution on every render.
            solution = solutionService.GetCurrentSolution(null);
            // isExternal false checks InternalStartpage and true checks ExternalStartpage.
            if (!isExternal)
            {
                string internalStartPage = solution.BuildingConfiguration.Reception.InternalStartpage;
                if (internalStartPage == null || internalStartPage == "")
                {
                    return false;
                }
                // Relative paths other than a bare "/" trigger in-app navigation, while "/" alone
                // falls through and the method still returns true.
                if (internalStartPage.StartsWith("/") && internalStartPage.Trim() != "/")
                {
                    navManager.NavigateTo(internalStartPage, false, false);
                }
                if (internalStartPage.ToLower().StartsWith("http"))
                {
                    navManager.NavigateTo(internalStartPage, true);
                }
                // This also returns true after a redirect, so GetComponent still runs and treats
                // the path or URL as a type name.
                return true;
            }

            string externalStartPage = solution.BuildingConfiguration.Reception.ExternalStartpage;
            if (externalStartPage == null || externalStartPage == "")
            {
                return false;
            }
            if (externalStartPage.StartsWith("/") && externalStartPage.Trim() != "/")
            {
                navManager.NavigateTo(externalStartPage, false, false);
            }
            if (externalStartPage.ToLower().StartsWith("http"))
            {
                navManager.NavigateTo(externalStartPage, true);
            }
            return true;
        }

        private Type GetMyType(string typeName)
        {
            // Without an assembly-qualified name this only searches the calling assembly and the
            // core library, hence the scan below, where the first assembly that matches wins.
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }

    [Route("/")]
    public class HomePageProvider : SilverSolutionComponentBase
    {
        [Inject]
        private IHomePageProvider PageProvider { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DynamicComponent>(0);
            // The provider decides which component the root URL shows.
            builder.AddComponentParameter(1, "Type", PageProvider.GetHomePageComponent());
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
        }
    }
}
