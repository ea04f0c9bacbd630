/*
 * Serves as the portal entry point: it renders nothing and only redirects once the first render is
 * done. If the application recorded errors, it sends the user to SetupSilverApplication when one
 * of them is the not-found message and to AppErrors otherwise. Without errors, it passes a
 * SilverToken cookie, if present, to the user service, then navigates to the solution's default
 * page or to "home".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Application;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.Shared;
using Silver.Core;
using Silver.Services;
using System.Threading.Tasks;
using System.Linq;

namespace Silver.Blazor.Components.Pages
{
    [Route("/portal")]
    [Layout(typeof(BlankLayout))]
    public class Index : SilverSolutionComponentBase
    {
        [Inject]
        private ISilverJsHandler SilverJsHandler { get; set; }
        [Inject]
        private IUserService userService { get; set; }
        [Inject]
        private NavigationManager navManager { get; set; }

        [Inject]
        private ISolutionService solutionService { get; set; }

        /// <summary>
        /// Left empty on purpose, since this page exists only to redirect.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                if (SilverApplication.Instance.Errors.Count > 0)
                {
                    // The message has to match exactly; any other error text leads to AppErrors.
                    if (SilverApplication.Instance.Errors.Any((Error x) => x.Message == "SilverApplication Not found!"))
                    {
                        navManager.NavigateTo("SetupSilverApplication", false, false);
                    }
                    else
                    {
                        navManager.NavigateTo("AppErrors", false, false);
                    }
                }
                else
                {
                    string token = await SilverJsHandler.GetCookie("SilverToken");
                    // With no cookie the user lookup is skipped, and its result is not used here
                    // either way.
                    if (token != null)
                    {
                        userService.GetLoggedInUser(token);
                    }
                    // A null, blank or "/" default page falls back to "home", so a bare root never
                    // becomes the redirect target.
                    if (string.IsNullOrWhiteSpace(solutionService.DefaultPage) || solutionService.DefaultPage.Trim() == "/")
                    {
                        navManager.NavigateTo("home", false, false);
                    }
                    else
                    {
                        navManager.NavigateTo(solutionService.DefaultPage, false, false);
                    }
                }
            }
            else if (SilverApplication.Instance.Errors.Count > 0)
            {
                navManager.NavigateTo("AppErrors", false, false);
            }
        }
    }
}
