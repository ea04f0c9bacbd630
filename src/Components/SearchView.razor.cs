/*
 * Builds a search form for the controller named by ControllerName: one input per search field of
 * that controller's main business entity, followed by Cancel and Search buttons. Drop-down and
 * browser lookups become LookupInput components; every other field becomes a SearchFieldInput
 * seeded from the matching entry in SearchFields. Each rendered input adds itself to a list
 * through reference capture. Search asks every listed input for its model, keeps those with a
 * non-empty Value and passes them to OnSearch. Escape outside text inputs fires the same cancel
 * callback as the button, through a hotkey context that Dispose releases.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Interfaces;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Toolbelt.Blazor.HotKeys;

namespace Silver.Blazor.Components
{
    public class SearchView : ComponentBase, IDisposable
    {
        [Inject] IAppState appState { get; set; }
        [Inject] HotKeys HotKeys { get; set; }
        [Inject] private IControllerService controllerService { get; set; }

        Toolbelt.Blazor.HotKeys.HotKeysContext HotKeysContext;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            foreach (BusinessEntityProperty property in SilverBC.MainBusinessEntity.Data.SearchFields)
            {
                string controlType = property.Mapping.Input.ControlType;
                // The control type is matched by substring, so any type name containing either
                // text takes the lookup path.
                if (controlType.Contains("CSSilverDropDownList") || controlType.Contains("CSSilverBrowserInput"))
                {
                    builder.OpenComponent<LookupInput>(2);
                    builder.AddAttribute(3, "EditMode", true);
                    builder.AddAttribute(4, "Sbep", property);
                    builder.AddComponentReferenceCapture(5, value => AddLookupInput = (LookupInput)value);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<SearchFieldInput>(6);
                    builder.AddAttribute(7, "BaseEntityProperty", property.Base);
                    // This is null when SearchFields is null or has no entry for the property, and
                    // SearchFieldInput then keeps its default values.
                    builder.AddAttribute(8, "SearchFieldModel", GetSearchField(property.BaseMappingBaseEntityPropertyName));
                    builder.AddComponentReferenceCapture(9, value => AddSearchInput = (SearchFieldInput)value);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", " btn btn-warning col-3");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelSearch));
            builder.AddContent(16, appState.Translate("Cancel"));
            builder.CloseElement();

            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "class", "btn btn-primary offset-6 col-3 ");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
            builder.AddContent(21, appState.Translate("Search"));
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            Func<Task> kh = async () => await CancelSearch();
            // The excludes keep Escape pressed inside text fields and text areas from cancelling
            // the search.
            HotKeysContext = this.HotKeys.CreateContext().Add(ModKeys.None, Keys.Escape, kh, excludes: Exclude.InputText | Exclude.InputNonText | Exclude.TextArea);

        }
        /// <summary>
        /// Setter-only targets for the reference captures. Each assignment appends to the list
        /// rather than replacing it.
        /// </summary>
        public LookupInput AddLookupInput { set => LookupInputs.Add(value); }
        public SearchFieldInput AddSearchInput { set => SearchInputs.Add(value); }

        public List<LookupInput> LookupInputs { get; set; }
        public List<SearchFieldInput> SearchInputs { get; set; }

        [Parameter] public string ControllerName { get; set; }
        [Parameter] public List<SearchFieldModel> SearchFields { get; set; }
        public SilverBusinessController SilverBC { get; set; }
        private string loadedControllerName;
        [Parameter] public EventCallback OnCancel { get; set; }
        [Parameter] public EventCallback<List<SearchFieldModel>> OnSearch { get; set; }

        protected override void OnParametersSet()
        {
            // Loads the controller and resets both input lists only when the name changes, so
            // parameter updates with the same name keep the collected inputs.
            if (ControllerName != null && ControllerName != loadedControllerName)
            {
                loadedControllerName = ControllerName;
                SilverBC = controllerService.GetController(ControllerName);
                SearchInputs = new List<SearchFieldInput>();
                LookupInputs = new List<LookupInput>();

            }
        }
        private async Task Search()
        {
            List<SearchFieldModel> searchFields = new List<SearchFieldModel>();

            foreach (var lookupInput in LookupInputs)
            {
                SearchFieldModel sfi = lookupInput.GetSearchField();
                // A null or empty Value means the input was left unset (see GetSearchField), so
                // that field is left out of the search.
                if (sfi.Value != null && sfi.Value != "")
                {
                    searchFields.Add(sfi);
                }
            }
            foreach (var searchfield in SearchInputs)
            {
                SearchFieldModel sfi = searchfield.GetSearchField();
                if (sfi.Value != null && sfi.Value != "")
                {
                    searchFields.Add(sfi);
                }

            }
            await OnSearch.InvokeAsync(searchFields);
        }

        /// <summary>
        /// Returns the first saved criterion for the property, or null when none matches.
        /// </summary>
        SearchFieldModel GetSearchField(string propertyName)
        {
            if (SearchFields != null)
            {
                return SearchFields.Where(x=>x.PropertyName == propertyName).FirstOrDefault();
            }
            else return null;
        }

        private async Task CancelSearch()
        {
            await OnCancel.InvokeAsync(true);
        }

        public void Dispose()
        {
            HotKeysContext.Dispose();
        }
    }
}
