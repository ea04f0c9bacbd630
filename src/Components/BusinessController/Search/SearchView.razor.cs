/*
 * Builds a search form for the business controller's main entity, with one input for each of its
 * search fields. Drop-down and browser controls get a LookupInput, and all other fields get a
 * SearchFieldInput; each input sits inside an EditableWrapper. Each rendered input registers
 * itself through a component reference capture into LookupInputs or SearchInputs. Search then
 * collects every input's SearchFieldModel, drops the empty ones and hands the list to OnSearch,
 * while Cancel raises OnCancel. Both lists are created in OnInitializedAsync, before the first
 * render can fill them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using System.Linq;
using System.Data;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.Components.General;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessController.Search;

public class SearchView : SilverSolutionComponentBase
{
    [Inject] IServiceProvider ServiceProvider { get; set; } = null!;
    [Inject] IAppState appState { get; set; } = null!;
    [Inject] IControllerService controllerService { get; set; } = null!;


    [CascadingParameter(Name = "SearchFields")]
    public List<SearchFieldModel>? SearchFields { get; set; }

    [CascadingParameter(Name = "SilverBC")]
    public SilverBusinessController? SilverBC { get; set; }

    [Parameter]
    public EventCallback OnCancel { get; set; }
    [Parameter]
    public EventCallback<List<SearchFieldModel>> OnSearch { get; set; }

    public List<LookupInput> LookupInputs { get; set; }
    public List<SearchFieldInput> SearchInputs { get; set; }
    
    /// <summary>
    /// Write-only property used as the target of the reference capture lambdas; each assignment
    /// appends the captured input to the list.
    /// </summary>
    public LookupInput AddLookupInput
    {
	    set
	    {
		    LookupInputs.Add(value);
	    }
    }
    public SearchFieldInput AddSearchInput
    {
	    set
	    {
		    SearchInputs.Add(value);
	    }
    }

    protected override async Task OnInitializedAsync()
    {
		SearchInputs = new List<SearchFieldInput>();
		LookupInputs = new List<LookupInput>();
    }



    protected override async Task OnParametersSetAsync()
    {
    }

    private async Task Search()
    {
	    List<SearchFieldModel> searchFields = new List<SearchFieldModel>();

	    foreach (LookupInput lookupInput in LookupInputs)
	    {
			SearchFieldModel sfi = lookupInput.GetSearchField();

		    // Only fields with a non-null, non-empty value are kept, so blank inputs add no filter
		    // to the search.
		    if (sfi.Value != null && sfi.Value != "")
		    {
			    searchFields.Add(sfi);
		    }
	    }


	    foreach (SearchFieldInput searchfield in SearchInputs)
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
    /// Returns the model already cascaded for this property, so inputs show the values of a
    /// previous search; null when SearchFields is missing or holds no entry for the name.
    /// </summary>
    SearchFieldModel GetSearchField(string propertyName)
    {
	    if (SearchFields != null)
	    {
		    return SearchFields.Where(x => x.PropertyName == propertyName).FirstOrDefault();
	    }

	    return null;
    }

    private async Task CancelSearch()
    {
	    // The untyped callback accepts any argument, and true is passed to it.
	    await OnCancel.InvokeAsync(true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
	    __builder.OpenElement(0, "div");
	    __builder.AddAttribute(1, "class", "row m-0");

	    // Until the controller is cascaded, a loading spinner stands in for the fields.
	    if (SilverBC == null)
	    {
		    __builder.AddMarkupContent(2, "<div class=\"spinner-border text-primary\" role=\"status\"><span class=\"sr-only\">Loading...</span></div>");
	    }
	    else
	    {
		    foreach (BusinessEntityProperty searchFieldSbep in SilverBC.MainBusinessEntity.Data.SearchFields)
		    {
			    // The control type is matched by substring, so any type name containing either
			    // text gets a lookup input.
			    if (searchFieldSbep.Mapping.Input.ControlType.Contains("CSSilverDropDownList") ||
			        searchFieldSbep.Mapping.Input.ControlType.Contains("CSSilverBrowserInput"))
			    {
				    // A new edit state over the main entity, with no template, is built for each
				    // lookup field on every render and cascaded so the wrapped lookup input can
				    // use it.
				    SbeEditState p = new SbeEditState(Solution, SilverBC, SilverBC.MainBusinessEntity, null, ServiceProvider);

				    __builder.OpenComponent<CascadingValue<SbeEditState>>(3);
				    __builder.AddAttribute(4, "Name", "SbeEditState");
				    __builder.AddAttribute(5, "Value", p);
				    __builder.AddAttribute(6, "ChildContent", (RenderFragment)(wrapperBuilder =>
				    {
					    wrapperBuilder.OpenComponent<EditableWrapper>(7);
					    wrapperBuilder.AddAttribute(8, "CssClass", "form-group col");
					    wrapperBuilder.AddAttribute(9, "LinkType", EditableWrapper.EditorLinkType.SearchField);
					    wrapperBuilder.AddAttribute(10, "PropertyName", searchFieldSbep.MappingPropertyName);
					    wrapperBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(lookupBuilder =>
					    {
						    lookupBuilder.OpenComponent<LookupInput>(12);
						    lookupBuilder.AddAttribute(13, "SearchMode", true);
						    lookupBuilder.AddAttribute(14, "Sbep", searchFieldSbep);
						    lookupBuilder.AddComponentReferenceCapture(15, component => AddLookupInput = (LookupInput)component);
						    lookupBuilder.CloseComponent();
					    }));
					    wrapperBuilder.CloseComponent();
				    }));
				    __builder.CloseComponent();
			    }
			    else
			    {
				    __builder.OpenComponent<EditableWrapper>(16);
				    __builder.AddAttribute(17, "CssClass", "form-group px-0 col-12");
				    __builder.AddAttribute(18, "LinkType", EditableWrapper.EditorLinkType.SearchField);
				    __builder.AddAttribute(19, "PropertyName", searchFieldSbep.MappingPropertyName);
				    __builder.AddAttribute(20, "ChildContent", (RenderFragment)(inputBuilder =>
				    {
					    inputBuilder.OpenComponent<SearchFieldInput>(21);
					    inputBuilder.AddAttribute(22, "BaseEntityProperty", searchFieldSbep.Base);
					    // The earlier search value is looked up by
					    // BaseMappingBaseEntityPropertyName, while the wrapper above is linked by
					    // MappingPropertyName.
					    inputBuilder.AddAttribute(23, "SearchFieldModel", GetSearchField(searchFieldSbep.BaseMappingBaseEntityPropertyName));
					    inputBuilder.AddComponentReferenceCapture(24, component => AddSearchInput = (SearchFieldInput)component);
					    inputBuilder.CloseComponent();
				    }));
				    __builder.CloseComponent();
			    }
		    }
	    }

	    __builder.CloseElement();

	    // The button row is a separate element after the fields row, so it is drawn even while the
	    // spinner shows and before SilverBC is available.
	    __builder.OpenElement(25, "div");
	    __builder.AddAttribute(26, "class", "row");

	    __builder.OpenElement(27, "button");
	    __builder.AddAttribute(28, "class", " btn btn-warning col-3");
	    __builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelSearch));
	    __builder.AddContent(30, appState.Translate("Cancel"));
	    __builder.CloseElement();

	    __builder.OpenElement(31, "button");
	    __builder.AddAttribute(32, "class", "btn btn-primary offset-6 col-3 ");
	    __builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Search));
	    __builder.AddContent(34, appState.Translate("Search"));
	    __builder.CloseElement();

	    __builder.CloseElement();
    }
}
