/*
 * Wraps child content so that users in the Partner role also get an edit link beside it, while
 * everyone else sees only the child content. Before rendering, OnParametersSet fills in the
 * current solution when none is set. When the parent passes no Url, it derives the link from
 * LinkType, and only the SearchField case produces a URL.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Models.Addons;
using Silver.BusinessControllers;
using Microsoft.AspNetCore.Http;
using System;
using System.Security.Claims;
using Silver.Services;
using Silver.Models.Enums;
using Microsoft.AspNetCore.Components.Authorization;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.General;
public class EditableWrapper : SilverSolutionComponentBase
{
    [Inject] ISolutionService solutionService { get; set; } = default;
    [Inject] IAppState appState { get; set; } = default;
    
    [CascadingParameter(Name = "SilverBC")] public SilverBusinessController SilverBC { get; set; }

    [Parameter] public string PropertyName { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string Url { get; set; }
    /// <summary>
    /// The enum name is lowercased into the link's class, so the default BottomLeft becomes the
    /// class bottomleft.
    /// </summary>
    [Parameter] public ButtonPosition ButtonPosition { get; set; } = ButtonPosition.BottomLeft;
    [Parameter] public string ButtonIcon { get; set; } = "fas fa-edit";
    [Parameter] public string CssClass { get; set; }
    /// <summary>
    /// Defaults to SearchField, the first member, so a wrapper given neither Url nor LinkType still
    /// builds a search URL.
    /// </summary>
    [Parameter] public EditorLinkType LinkType { get; set; }

    public enum EditorLinkType
    {
        SearchField,
        PropertyInput,
        PropertyLabel,
        PropertyList,
        List,
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // AuthorizeView picks one of the two fragments from the user's roles; the sequence numbers
        // are fixed constants so the renderer can match both branches across renders.
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "Roles", "Partner");
        builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(authContext => content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "control-wrapper " + CssClass + " ");
            content.AddContent(5, ChildContent);
            content.OpenElement(6, "a");
            content.AddAttribute(7, "class", "btn edit-btn " + ButtonPosition.ToString().ToLower());
            content.AddAttribute(8, "href", Url);
            content.OpenElement(9, "i");
            content.AddAttribute(10, "class", ButtonIcon);
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.AddAttribute(11, "NotAuthorized", (RenderFragment<AuthenticationState>)(authContext => content =>
        {
            content.AddContent(12, ChildContent);
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        if (Solution == null)
            Solution = solutionService.GetCurrentSolution();
        // A Url supplied by the parent wins. A computed Url stays in the property, so later
        // parameter updates that omit Url return here and keep it.
        if (Url != null)
            return;
        switch (LinkType)
        {
            case EditorLinkType.SearchField:
                // Needs the cascaded SilverBC with a MainBusinessEntity and a loaded solution
                // configuration; for example PropertyName Email on entity Customer in solution 5
                // gives Solution/5/BusinessEntities/Customer/Properties/Email/Search.
                Url = $"Solution/{Solution.Configuration.ID}/BusinessEntities/{SilverBC.MainBusinessEntity.Name}/Properties/{PropertyName}/Search";
                break;
            case EditorLinkType.PropertyInput:
                break;
            case EditorLinkType.PropertyLabel:
                break;
            case EditorLinkType.PropertyList:
                break;
            case EditorLinkType.List:
                break;
        }
    }
}
