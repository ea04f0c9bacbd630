/*
 * Renders a list of business entities as a grid of clickable cards, either flat or split into
 * headed groups by the property named in the cascaded GroupBy model. Each entity gets its own
 * SbeEditState, cascaded under the name "SbeEditState" around its card and built with the solution
 * card whose ControlId matches the main list's GridTemplate. Clicking a card navigates to that
 * entity's page. Sort order lives in the cascaded SortField model, which Sort cycles and then
 * signals through PropertyChange.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Models;
using Silver.Services;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using System;
using System.Linq;
using System.Threading.Tasks;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Template;
using Silver.Blazor.Components.CardViews;
using System.ComponentModel;

namespace Silver.Blazor.Components.BusinessController.Tables
{
    public class BaseGrid : SilverSolutionComponentBase
    {
        [Parameter]
        public SilverBusinessEntityList Sbel { get; set; }

        [Parameter]
        public EventCallback<SilverBusinessEntity> OnSelection { get; set; }

        [Parameter]
        public EventCallback OnGroupChange { get; set; }

        [CascadingParameter(Name = "SilverBC")]
        public SilverBusinessController SilverBC { get; set; }
        [CascadingParameter(Name = "SortField")]
        public SortFieldsModel SortField { get; set; }

        [CascadingParameter(Name = "GroupBy")]
        public SortFieldsModel GroupBy { get; set; }

        [Parameter]
        public SilverBusinessEntity Sbe { get; set; }

        [Parameter]
        public Action<string, string> OnSorting { get; set; }

        [Inject]
        private IServiceProvider serviceProvider { get; set; } = null!;

        [Inject]
        private NavigationManager navManager { get; set; } = null!;

        [Inject]
        private ISolutionService solutionService { get; set; } = null!;

        /// <summary>
        /// Cycles a column's sort state: clicking a new column starts it ascending, a second click
        /// on the same column makes it descending, and a third click clears the name. For example,
        /// from Name "" a click on "Price" gives "Price"/ascending, then "Price"/descending, then
        /// ""/descending; Direction is left as is when the name is cleared.
        /// </summary>
        private void Sort(BusinessEntityProperty sbep)
        {
            if (SortField.Name == sbep.MappingPropertyName)
            {
                if (SortField.Direction == "ascending")
                {
                    SortField.Direction = "descending";
                }
                else
                { SortField.Name = ""; }
            }
            else
            {
                SortField.Name = sbep.MappingPropertyName;
                SortField.Direction = "ascending";
            }

            // Called after every branch, so whatever reacts to the shared model sees the final
            // name and direction together.
            SortField.PropertyChange();            
        }

        private async Task SelectItem(SilverBusinessEntity sbe)
        {            
            // Passing false does not force a full page reload; the return URL points back to the
            // entity's business controller.
            navManager.NavigateTo($"{sbe.GetSbeURl()}?returnurl=/{sbe.Configuration.BusinessControllerName}", false);            
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Nothing at all is rendered while the list is null.
            if (Sbel != null)
            {
                var mainListConfig = SilverBC.Configuration.MainListConfiguration;
                var solutionConfig = solutionService.GetSolutionConfigurations(this.Solution);
                

                // When no card's ControlId string equals GridTemplate, beCard is null and is
                // handed to every SbeEditState as null.
                BeCard beCard = solutionConfig.BusinessEntityCards.FirstOrDefault(x=>x.ControlId.ToString() == mainListConfig.GridTemplate)!;


                // The sequence numbers are fixed literals so Blazor's diffing can match the same
                // frames across renders; the flat branch uses 2–10 and the grouped branch 11–24.
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", $"{SilverBC.Configuration.MainListConfiguration.GridContainerClass} {SilverBC.Configuration.Name}");

                // Only a null GroupBy.Name selects the flat layout; any other value, including an
                // empty string, takes the grouped path.
                if (GroupBy.Name == null)
                {
                    foreach (var sbe in Sbel)
                    {
                        // A fresh edit state is built for every entity on every render.
                        var SbeEditState = new SbeEditState(Solution, SilverBC, sbe, beCard, serviceProvider);
                        __builder.OpenComponent<CascadingValue<Silver.Blazor.ExtendedServices.SbeEditState?>>(2);
                        __builder.AddAttribute(3, "Name", "SbeEditState");
                        __builder.AddAttribute(4, "Value", SbeEditState);
                        __builder.AddAttribute(5, "ChildContent", new RenderFragment(__builder2 =>

                        {
                            __builder2.OpenElement(6, "div");
                            __builder2.AddAttribute(7, "class", "cursor-pointer card-inner-container");
                            __builder2.AddAttribute(8, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => this.SelectItem(sbe)));
                            // The element id is the entity's key value as a string, so each card
                            // can be located by key.
                            __builder2.AddAttribute(9, "id", sbe.Data.KeyProperty.ValueToString);
                            // BeTemplateView gets no parameters here; the only entity data
                            // supplied at this point is the cascaded SbeEditState around it.
                            __builder2.OpenComponent<BeTemplateView>(10);
                            __builder2.CloseComponent();
                            __builder2.CloseElement();
                        }));
                        __builder.CloseComponent();                        
                    }
                }
                else
                {
                    // Entities are grouped by the string value of the GroupBy property, and groups
                    // come out in the order their first member appears in the list.
                    foreach (var group in Sbel.GroupBy(x => x.Data.Property(GroupBy.Name).ValueToString))
                    {
                        // Every group holds at least one entity, so First always finds one.
                        var firstSbe = group.First();
                        // The heading uses the first entity's property; every member shares its
                        // string value because that value is the group key.
                        var groupName = firstSbe.Data.Property(GroupBy.Name);
                        var cells = firstSbe.Data.Properties.Where(x => x.ListColumnField).Count();

                        __builder.OpenElement(11, "div");
                        __builder.AddAttribute(12, "class", "group-container");
                        __builder.OpenElement(13, "h1");
                        __builder.AddContent(14, groupName.ValueToString);
                        __builder.CloseElement();


                        foreach (var sbe in group)
                        {
                            var sbeEditState = new SbeEditState(Solution, SilverBC, sbe, beCard, serviceProvider);
                            __builder.OpenComponent<CascadingValue<Silver.Blazor.ExtendedServices.SbeEditState?>>(15);
                            __builder.AddAttribute(16, "Name", "SbeEditState");
                            __builder.AddAttribute(17, "Value", sbeEditState);
                            __builder.AddAttribute(18, "ChildContent", new RenderFragment(__builder2 =>

                            {
                                __builder2.OpenElement(19, "div");
                                __builder2.AddAttribute(20, "class", "cursor-pointer card-inner-container");
                                __builder2.AddAttribute(21, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => this.SelectItem(sbe)));
                                __builder2.AddAttribute(22, "id", sbe.Data.KeyProperty.ValueToString);
                                // Unlike the flat layout, grouped cards render CardView with the
                                // edit state's Card as its Container.
                                __builder2.OpenComponent<CardView>(23);
                                __builder2.AddComponentParameter(24, "Container", sbeEditState.Card);
                                __builder2.CloseComponent();
                                __builder2.CloseElement();
                            }));
                            __builder.CloseComponent();                            
                        }
                        // Closes the group container opened at sequence 11; its h1 heading was
                        // closed before the cards were added.
                        __builder.CloseElement();
                    }
                }
                // Closes the outer grid container for both layouts.
                __builder.CloseElement();
            }
        }
    }
}
