/*
 * Code-behind for a Blazor component that reads the business controller, main entity, change flag,
 * edit mode and form id from named cascading values, and reports copy, delete and edit-mode
 * actions to its parent through event callbacks.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Services;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;

namespace Silver.Blazor.Components.BeViewComponents
{
  public partial class BeViewActionButtons
  {
    [CascadingParameter(Name = "SilverBc")]
    public SilverBusinessController SilverBc { get; set; }
    [CascadingParameter(Name = "SbeChanged")]
    public bool SbeChanged { get; set; }
    [CascadingParameter(Name = "MainSbe")]
    public SilverBusinessEntity MainSbe { get; set; }
    [CascadingParameter(Name = "EditMode")]
    public bool EditMode { get; set; }
    [CascadingParameter(Name = "FormId")]
    public string FormId { get; set; }
    [Parameter]
    public EventCallback<SilverCopyAction> OnCopyActionClick { get; set; }
    [Parameter]
    public EventCallback OnDeleteClick { get; set; }
    [Parameter]
    public EventCallback<bool> OnEditModeChange { get; set; }

    /// <summary>
    /// Sets the local copy of the cascaded edit mode first, then passes the same value to the
    /// parent through OnEditModeChange.
    /// </summary>
    void SetEditMode(bool editMode)
    {
      EditMode = editMode;
      OnEditModeChange.InvokeAsync(editMode);
    }

    [Inject]
    IAppState appState { get; set; }
    [Inject]
    ILanguageService ls { get; set; }
    [Inject]
    IControllerService controllerService { get; set; }

    /// <summary>
    /// Both flags start false and are per-instance state.
    /// </summary>
    bool toggleInlineMethods = false;
    bool toggleInlineCopyActions = false;
  }
}
