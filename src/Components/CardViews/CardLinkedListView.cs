/*
 * Shows one of the edited entity's linked lists as a table on a card. On each parameter set it
 * gets a controller for the entity's data and picks the linked list whose configured name equals
 * LinkedListCard.LinkedListName. It then binds the entity and that list by the entity's key and
 * name, and BaseTable renders the list.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessEntities.AddOns;
using Silver.BusinessEntities;
using Silver.Models.Template;
using Silver.Services;
using Silver.BusinessControllers;

namespace Silver.Blazor.Components.CardViews
{
    public class CardLinkedListView : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")]
        public ExtendedServices.SbeEditState SbeEditState { get; set; }
        [Parameter]
        public LinkedListCard LinkedListCard { get; set; }

        [Inject]
        private IControllerService controllerService { get; set; } = null;


        private SilverBusinessEntityList Sbel { get; set; }

        protected override void OnParametersSet()
        {
            var controller = controllerService.GetController(SbeEditState.Sbe.Data, null);

            Sbel = controller.MainBusinessEntity.LinkedLists.FirstOrDefault(x => x.Configuration.Name == LinkedListCard.LinkedListName);
            // DataBindLinkedList needs the list's position, so the lookup by name has to come
            // first.
            var index = controller.MainBusinessEntity.LinkedLists.IndexOf(Sbel);

            // The entity is bound selectively before the linked list is bound. Both calls are
            // keyed by the entity key rendered as a string.
            controller.DataBindSelective(SbeEditState.Sbe.Data.KeyProperty.ValueToString, SbeEditState.Sbe.Name);
            controller.DataBindLinkedList(SbeEditState.Sbe.Data.KeyProperty.ValueToString, SbeEditState.Sbe.Name, index);
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {   
            // When no list matches the configured name, the card renders empty.
            if(Sbel != null)
            {
                __builder.OpenComponent<Silver.Blazor.Components.BusinessController.Tables.BaseTable>(0);
                __builder.AddComponentParameter(1, "Sbel", Sbel);
                __builder.CloseComponent();
            }
        }
    }
}
