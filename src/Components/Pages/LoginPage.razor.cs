/*
 * Login page that shows the Login component and, once that component reports a successful sign-in,
 * sends the user to the page named in the "return" query parameter if that address resolves to
 * this site, otherwise to the root. OnParametersSet captures the parameter, and Return with
 * TryGetLocalUri decides the destination.
 */
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using Silver.Api;

namespace Silver.Blazor.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.WebUtilities;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Authentication.Google;
    using Microsoft.AspNetCore.Authentication;
    using Microsoft.AspNetCore.Authentication.OAuth;
    using System.Security.Claims;
    using Silver.Business.User;
    using Silver.Blazor.Components.Shared;

    [Layout(typeof(BlankLayout))]
    [Route("/login")]
    public class LoginPage: SilverSolutionComponentBase
    {
        [Inject]
        private NavigationManager navManager { get; set; }

        /// <summary>
        /// Raw "return" query value; a query without that key leaves any earlier value in place.
        /// </summary>
        private string returnPage;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Silver.Blazor.Components.User.Login>(0);
            builder.AddComponentParameter(1, "LoggedIn", EventCallback.Factory.Create(this, Return));
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            string query = new Uri(navManager.Uri).Query;
            var queryDictionary = QueryHelpers.ParseQuery(query);
            StringValues returnPage;
            if (queryDictionary.TryGetValue("return", out returnPage))
            {
                this.returnPage = returnPage.ToString();
            }
        }

        private async Task Return()
        {
            // The OAuth prefix test below runs on the raw query value, not on the resolved
            // absolute address.
            if (returnPage != null && TryGetLocalUri(returnPage, out string localReturnPage)){
                 //If the return url starts with /oauth/ then assume this is an OAuth request and use full page reload:
                 bool requiresServerRequest = returnPage.StartsWith("/oauth/",StringComparison.OrdinalIgnoreCase);
                 navManager.NavigateTo(localReturnPage,requiresServerRequest);
            }
            else
                navManager.NavigateTo("/",false,false);
        } 

        /// <summary>
        /// Resolves url against the base address, while absolute input stays absolute. The match
        /// compares scheme, host and port case-insensitively, so "/orders" resolves under the base
        /// and passes, while a value naming another host fails and leaves localUri null.
        /// </summary>
        private bool TryGetLocalUri(string url, out string localUri)
        {
            localUri = null;
            var baseUri = new Uri(navManager.BaseUri);
            if (Uri.TryCreate(baseUri, url, out Uri target)
                && Uri.Compare(target, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
            {
                localUri = target.AbsoluteUri;
                return true;
            }
            return false;
        }
    }
}
