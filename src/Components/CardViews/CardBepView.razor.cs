/*
 * Renders one business-entity property as an input control inside a card, or renders nothing when
 * the property fails the visibility checks. The control is chosen from the text of the property
 * mapping's input control type. Priority and required-only settings are read from a cascaded
 * priority state, and the component listens to that state's change event so it re-renders when the
 * priority moves. Each created input, except the thumbnail, is handed to the cascaded SbeEditState
 * through a reference-capture setter so the edit state can reach it.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models.Template;
using Silver.Models.ViewModels;

namespace Silver.Blazor.Components.CardViews;

public class CardBepView : SilverSolutionComponentBase, IDisposable
{
    /// <summary>
    /// The state instance the StateHasChanged handler is attached to, kept so the handler can be
    /// removed from that same instance later.
    /// </summary>
    private BeViewPeriorityState _subscribedPeriorityState;
    
    [CascadingParameter(Name = "SbeEditState")]  public SbeEditState SbeEditState { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning early emits no markup at all. PeriorityState is never null here because
        // OnParametersSet fills it before the first render.
        if (!IsVisible(PeriorityState.Periority, PeriorityState.RequiredOnly))
        {
            return;
        }

        var controlType = Bep.Mapping.Input.ControlType;
        // A substring match that is checked first, so any control type whose name contains either
        // text becomes a LookupInput, even if it would also match a later branch.
        if (controlType.Contains("CSSilverDropDownList") || controlType.Contains("CSSilverBrowserInput"))
        {
            builder.OpenComponent<LookupInput>(0);
            builder.AddAttribute(1, "Sbep", Bep);
            builder.AddAttribute(2, "BepCard", BepCard);
            // Each time the reference is captured, it is passed to the edit state's
            // AddToLookupInput setter.
            builder.AddComponentReferenceCapture(3, value => SbeEditState.AddToLookupInput = (LookupInput)value);
            builder.CloseComponent();
        }
        else if (controlType == "SilverFileUploader" && controlType != "Thumbnail")
        {
            builder.OpenComponent<FileInput>(4);
            builder.AddAttribute(5, "LabelBep", Bep);
            // The file data lives in a second property of the edited entity, named by the
            // mapping's DataStorage value.
            builder.AddAttribute(6, "DataBep", GetBep(Bep.Mapping.DataStorage));
            builder.AddComponentReferenceCapture(7, value => SbeEditState.AddToFileInput = (FileInput)value);
            builder.CloseComponent();
        }
        else if (controlType == "Thumbnail")
        {
            builder.OpenComponent<ThumbnailInput>(8);
            builder.AddAttribute(9, "BepCard", BepCard);
            builder.AddAttribute(10, "Sbe", SbeEditState.Sbe);
            builder.AddAttribute(11, "Sbep", Bep);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SilverInput>(12);
            builder.AddAttribute(13, "BepCard", BepCard);
            builder.AddAttribute(14, "Sbep", Bep);
            builder.AddComponentReferenceCapture(15, value => SbeEditState.AddInputToList = (SilverInput)value);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Subscribes to priority changes once per priority state instance. The handler is removed
    /// when the state instance changes or the component is disposed.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Falls back to a new state when no value is cascaded, so rendering and IsVisible can read
        // it without null checks.
        PeriorityState ??= new BeViewPeriorityState();
        // The handler moves only when a different state instance arrives. Detaching from the old
        // instance first keeps that instance from re-rendering this component, and stops a second
        // handler being added on every parameter update.
        if (!ReferenceEquals(_subscribedPeriorityState, PeriorityState))
        {
            if (_subscribedPeriorityState != null) _subscribedPeriorityState.PeriorityChanged -= StateHasChanged;
            PeriorityState.PeriorityChanged += StateHasChanged;
            _subscribedPeriorityState = PeriorityState;
        }
    }

    public void Dispose()
    {
        // The event's delegate holds a reference to this component, so it is removed here.
        if (_subscribedPeriorityState != null) _subscribedPeriorityState.PeriorityChanged -= StateHasChanged;
        _subscribedPeriorityState = null;
    }

    [CascadingParameter(Name = "PeriorityState")]  
    public BeViewPeriorityState PeriorityState { get; set; }
    [Parameter]
    public BepCard BepCard { get; set; }

    [Parameter]
    public BusinessEntityProperty Bep { get; set; }
        
    private BusinessEntityProperty GetBep(string propertyName)
    {
        return SbeEditState.Sbe!.Data.Property(propertyName);
    }

    /// <summary>
    /// The checks run in order: a missing or hidden property, then the add-new or edit flags for
    /// the current edit mode, then required-only mode, which returns Required and ignores
    /// UiPriority. Otherwise a UiPriority of 3 is hidden at priority 2 and shown at priority 3 or
    /// higher.
    /// </summary>
    public bool IsVisible(int priority, bool showMandatory)
    {
        if(Bep is null) return false;
        if (Bep.HideFromUI) return false;
        if (SbeEditState.Sbe.Data.EditMode == EditModes.AddNew)
        {
            if (!Bep.ShowOnAddNew) return false;
        }
        if (SbeEditState.Sbe.Data.EditMode == EditModes.Edit)
        {
            if (!Bep.ShowOnUpdate) return false;
        }

        if (showMandatory)
        {
            return Bep.Required;
        }
        if (Bep.Mapping.UiPriority > priority) return false;

        return true;
    }
        
        
}
