/*
 * Renders the start page for signed-in users in the Internal and External roles, each block
 * showing the configured start component or an info alert when none is set. For each block,
 * IsComponent reloads the current solution into the solution field and may navigate away.
 * GetComponent then reads that field, splits the start page into a type name and query parameters,
 * and resolves the type through GetMyType.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using Silver.Application;
using Silver.Services;

namespace Silver.Blazor.Pages
{
    [Route("/home")]
    public class Home : ComponentBase
    {
        /// <summary>
        /// Filled by each IsComponent call; GetComponent reads it with no null check, so that call
        /// must come first.
        /// </summary>
        private SilverSolution solution;
        [Inject]
        private ISolutionService solutionService { get; set; }
        [Inject]
        private NavigationManager navManager { get; set; }

        /// <summary>
        /// Shown in place of the start component when the role's start page is an empty string.
        /// </summary>
        private const string NotSetMarkup = "<div class=\"alert alert-info\" role=\"alert\">\r\n                Default component not set yet!\r\n            </div>";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // A user in both roles sees both blocks, and a user in neither sees nothing, because
            // both NotAuthorized fragments are empty.
            __builder.OpenComponent<AuthorizeView>(0);
            __builder.AddAttribute(1, "Roles", "Internal");
            __builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => internalBuilder =>
            {
                if (IsComponent(false))
                {
                    internalBuilder.AddContent(3, GetComponent(false));
                }
                else
                {
                    internalBuilder.AddMarkupContent(4, NotSetMarkup);
                }
            }));
            __builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => emptyBuilder => { }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\r\n");
            __builder.OpenComponent<AuthorizeView>(7);
            __builder.AddAttribute(8, "Roles", "External");
            __builder.AddAttribute(9, "Authorized", (RenderFragment<AuthenticationState>)(context => externalBuilder =>
            {
                if (IsComponent(true))
                {
                    externalBuilder.AddContent(10, GetComponent(true));
                }
                else
                {
                    externalBuilder.AddMarkupContent(11, NotSetMarkup);
                }
            }));
            __builder.AddAttribute(12, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => emptyBuilder => { }));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Builds a fragment that renders the start page as a component. For
        /// 'My.Widget?Title=Lobby&amp;Id=3' the type name is 'My.Widget' and the attributes are
        /// Title='Lobby' and Id='3', all passed as strings.
        /// </summary>
        RenderFragment GetComponent(bool isExternal) => builder =>
        {
            string typeName;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string startPage = !isExternal ? solution.BuildingConfiguration.Reception.InternalStartpage : solution.BuildingConfiguration.Reception.ExternalStartpage;
            int index = startPage.IndexOf('?',StringComparison.Ordinal);
            // A '?' at position 0 is not treated as a separator, so the whole string becomes the
            // type name.
            if (index > 0)
            {
                typeName = startPage.Substring(0, index);
                string query = startPage.Substring(index + 1, startPage.Length-(index+1));
                string[] pairs = query.Split('&');
                foreach (string pair in pairs)
                {
                    // Pairs without '=' are dropped, and for 'a=b=c' only 'b' is kept as the
                    // value; a repeated key makes Dictionary.Add throw.
                    string[] parts = pair.Split('=');
                    if (parts.Length > 1)
                    {
                        parameters.Add(parts[0], parts[1]);
                    }
                }
                

            }
            else
            {
                typeName = startPage;
            }
            Type componentType = GetMyType(typeName);
            // An unresolved type name renders nothing, not the alert.
            if (componentType != null)
            {
                builder.OpenComponent(0, componentType);
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    builder.AddAttribute(1, parameter.Key, parameter.Value);
                }

                builder.CloseComponent();
            }
        };



        /// <summary>
        /// isExternal false selects the internal start page and true the external one. It also
        /// refreshes the cached solution that GetComponent reads.
        /// </summary>
        bool IsComponent(bool isExternal)
        {
            solution = solutionService.GetCurrentSolution();
            if (!isExternal)
            {
                string link = solution.BuildingConfiguration.Reception.InternalStartpage;
                if (link == "") return false;
                // Paths starting with '/' are routed inside the app, while links starting with
                // http in any letter case force a full page load; either way the method still
                // returns true.
                if (link.StartsWith("/"))
                {
                    navManager.NavigateTo(link, false, false);
                }

                if (link.ToLower().StartsWith("http"))
                {
                    navManager.NavigateTo(link, true);
                }
                return true;
            }
            string externalStartPage = solution.BuildingConfiguration.Reception.ExternalStartpage;
            if (externalStartPage == "") return false;
            // A bare '/' (after trimming) is not navigated to for the external start page.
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
            // Type.GetType covers assembly-qualified names; otherwise the loaded assemblies are
            // searched and the first match wins.
            var type = Type.GetType(typeName);
            if (type != null) return type;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }



    }
}
