/*
 * Renders the signed-in user's own business entity as a profile page at /MyProfile. On
 * initialization it reads the current solution, then loads the user's business controller and
 * entity, optionally finds a matching card, and wraps them in an edit state. Until that edit state
 * exists, the page shows only a loading indicator. Once it is set, the solution and edit state are
 * cascaded by name to a BEView child.
 */
using Microsoft.AspNetCore.Authorization;
using Silver.Application;
using Silver.BusinessControllers;
using Silver.Security;
using Silver.Services;
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Primitives;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Models;
using Silver.BusinessEntities;
using Silver.Models.Template;
using Silver.Models;

namespace Silver.Blazor.Components.Pages
{
    [Route("/MyProfile")]
    public class Account : SilverSolutionComponentBase
    {
        [Inject] private IServiceProvider serviceProvider { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The loading component is always emitted. Loading is true only while SbeEditState is
            // null, so the indicator clears on the re-render after LoadSbe completes.
            builder.OpenComponent<SilverLoading>(0);
            builder.AddComponentParameter(1, "Loading", SbeEditState is null);
            builder.AddComponentParameter(2, "Message", "Loading Profile...");
            builder.CloseComponent();

            if (SbeEditState is not null)
            {
                builder.OpenComponent<CascadingValue<SilverSolution>>(3);
                builder.AddComponentParameter(4, "Name", "Solution");
                builder.AddComponentParameter(5, "Value", Solution);
                // The nested cascading values expose both "Solution" and "SbeEditState", under
                // those names, to BEView and everything below it.
                builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(solutionContent =>
                {
                    solutionContent.OpenComponent<CascadingValue<SbeEditState>>(7);
                    solutionContent.AddComponentParameter(8, "Value", SbeEditState);
                    solutionContent.AddComponentParameter(9, "Name", "SbeEditState");
                    solutionContent.AddComponentParameter(10, "ChildContent", (RenderFragment)(stateContent =>
                    {
                        stateContent.OpenComponent<BEView>(11);
                        stateContent.CloseComponent();
                    }));
                    solutionContent.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        private async Task LoadSbe()
        {
            var silverBc = controllerService.GetUserBusinessController();
            var sbe = await controllerService.GetUserSbeAsync();
            BeCard? card = null;
            // A card is looked up only when the entity configuration names a card template;
            // otherwise card stays null and the edit state is built without one.
            if (silverBc.MainBusinessEntity.Data.Configuration.CardTemplate is not null)
            {
                var solutionConfiguration = solutionService.GetSolutionConfigurations(Solution);

                // Matching compares each card's ControlId, as text, with the template string; when
                // nothing matches, FirstOrDefault leaves card null.
                card = solutionConfiguration.BusinessEntityCards.FirstOrDefault(x =>
                    x.ControlId.ToString() == silverBc.MainBusinessEntity.Data.Configuration.CardTemplate);
            }

            SbeEditState = new SbeEditState(Solution, silverBc, sbe, card, serviceProvider);

        }

        [Inject] ISolutionService? solutionService { get; set; }
        [Inject] IControllerService? controllerService { get; set; }
        public SilverBusinessEntity? UserEntity { get; set; }
        public SilverSolution? Solution { get; set; }
        public SbeEditState? SbeEditState { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Solution must be set first, because LoadSbe reads it for the configuration lookup
            // and for the edit state.
            Solution = controllerService.GetCurrentSolution();
            await LoadSbe();
        }
    }
}
