/*
 * Maintenance page that always sets the browser title and, when the application configuration is
 * available, shows a full-height centred logo, a heading and the configured maintenance message.
 * The configuration reference is read from SilverApplication.Instance once, in OnInitialized, and
 * reused on every render.
 */
using Silver.Application;
using Silver.Configuration;

namespace Silver.Blazor.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Silver.Blazor.Components.Shared;
    [Layout(typeof(BlankLayout))]
    [Route("/maintenance")]
    public class MaintenancePage: SilverSolutionComponentBase
    {

        /// <summary>
        /// Null until OnInitialized runs, and still null if the application has no configuration,
        /// in which case only the page title is rendered.
        /// </summary>
        private SilverApplicationConfiguration Configuration;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "We'll be back Soon")));
            builder.CloseComponent();

            if (Configuration != null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "d-flex flex-column justify-content-center align-items-center");
                builder.AddAttribute(5, "style", "width:100%; height:100vh;");
                builder.AddMarkupContent(6, "<div class=\"img-container mb-4\"><img src=\"/content/SilverLogo/AppLogo.png\"></div>");
                builder.AddMarkupContent(7, "<div class=\"header font-weight-bolder\"><div style=\"font-size:4.5rem;\">We'll be back soon</div></div>");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "body mt-3");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "d-flex justify-content-center align-items-center");
                builder.AddAttribute(12, "style", "width:750px;text-align-last:center;font-size:2rem;");
                // AddContent renders the message as text, so any markup inside it is shown
                // literally rather than interpreted.
                builder.AddContent(13, Configuration.MaintenanceMessage);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        protected override void OnInitialized()
        {
            Configuration = SilverApplication.Instance.Configuration;
        }
    }
}
