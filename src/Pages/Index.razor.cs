/*
 * Redirect-only root page that renders no markup. After its first render it sends the user to the
 * error page if the application recorded errors; otherwise it restores the login from the
 * SilverToken cookie and moves to the default page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Identity;
using Silver.Application;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Security;
using Silver.Services;
using System;
using System.Threading.Tasks;
using Silver.Blazor.Shared;

namespace Silver.Blazor.Pages
{
    [Route("/")]
    [Layout(typeof(BlankLayout))]
    public class Index : ComponentBase
    {
        [Inject] private ISilverJsHandler SilverJsHandler { get; set; }


        [Inject] private IUserService userService { get; set; }

        [Inject]
        NavigationManager navManager { get; set; }
        [Inject]
        private ISolutionService solutionService { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }

        /// <summary>
        /// The work happens here because the cookie is read through JavaScript interop, which needs
        /// a rendered component; later renders only recheck for errors.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == true)
            {
                
                if (SilverApplication.Instance.Errors.Count > 0)
                {
                    navManager.NavigateTo("AppErrors", false, false);
                }
                else
                {
                    string token = await SilverJsHandler.GetCookie("SilverToken");
                    if (token != null)
                    {
                        // Hands the token to the user service; a missing cookie skips this step.
                        userService.GetLoggedInUser(token);
                    }


                    string link = solutionService.DefaultPage;
                    // A missing, blank or '/' default would point back at this page's own route,
                    // so 'home' is used instead.
                    if (link == null || link.Trim() == "" || solutionService.DefaultPage.Trim() == "/")
                    {
                        navManager.NavigateTo("home", false, false);
                    }
                    else
                    {
                        navManager.NavigateTo(link, false, false);
                    }
                }
                
                

            }
            else
            {
                if (SilverApplication.Instance.Errors.Count > 0)
                {
                    navManager.NavigateTo("AppErrors", false, false);
                }
            }
        }
    }
}
