/*
 * Base for Blazor layouts that gives derived layouts an injected NavigationManager; OnInitialized
 * only calls the base.
 */
using Microsoft.AspNetCore.Components;

namespace Silver.Blazor.ExtendedServices
{
    public class SilverApplicationLayoutComponentBase : LayoutComponentBase
    {
        [Inject]
        public NavigationManager NavManager { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }
    }
}
