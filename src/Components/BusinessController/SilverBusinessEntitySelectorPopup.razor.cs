using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessEntities;
using Silver.Models;
using System.Windows.Input;
using Syncfusion.Blazor.Data;
using System.Linq.Expressions;
using System.Linq;
using Silver.Blazor.Models;

namespace Silver.Blazor.Components.BusinessController
{
    /// <summary>
    /// Sbe selector  component , Rendering Control Will open a popup to select a single sbe from particular controller.
    /// Selected Sbe will then be rendered
    /// </summary>
    public class SilverBusinessEntitySelectorPopup : SilverSolutionComponentBase
    {
        /// <summary>
        /// Controller name to be rendered in popup for selecting particular sbe of controller
        /// </summary>
        [Parameter] public string ControllerName { get; set; }
        /// <summary>
        /// Selected Sbe
        /// </summary>
        [Parameter] public SilverBusinessEntity SelectedSbe { get; set; }
        /// <summary>
        /// once Sbe will be selected will be notified to parent component
        /// </summary>
        [Parameter] public EventCallback<SilverBusinessEntity> OnSbeSelection { get; set; }
        /// <summary>
        /// Popup rendering control Show or Hide
        /// </summary>
        private bool showDialog = false;
        /// <summary>
        /// Rendering Select Button with SelectedSbe if any
        /// </summary>
        /// <param name="__builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            #region Markup
            {
            // No Select button without a controller name, since the popup has nothing to list.
            if(this.ControllerName != null && ControllerName.Length > 0)
            {
                // Open element
                __builder.OpenElement(0, "button");
                __builder.AddAttribute(1, "class", "btn btn-primary");
                __builder.AddAttribute(2, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => showDialog = true));

                __builder.AddMarkupContent(3, "\n        Select\n    ");
                // Close element
                __builder.CloseElement();
            }
            // Shows the current choice even when there is no Select button.
            if(SelectedSbe != null)
            {
                // Open element
                __builder.OpenElement(4, "span");
                __builder.AddAttribute(5, "class", "ms-2");
                // Open element
                __builder.OpenElement(6, "i");

                // Falls back to the key's string form when the record has no display text.
                __builder.AddContent(7, string.IsNullOrEmpty(SelectedSbe.Data.DisplayText) ? SelectedSbe.Data.KeyProperty.ValueToString:SelectedSbe.Data.DisplayText);
                // Close element
                __builder.CloseElement();
                // Close element
                __builder.CloseElement();
            }
            // The dialog is only built while open, so the inner controller starts afresh on each
            // opening.
            if (showDialog)
            {
                // Open component
                __builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(8);
                __builder.AddComponentParameter(9, "IsModal", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder.AddComponentParameter(10, "Width", "80%");
                __builder.AddComponentParameter(11, "ShowCloseIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                // Always true while rendered; showing and hiding is done by showDialog above
                // instead of this binding.
                __builder.AddComponentParameter(12, "Visible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    // Open component
                    __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(14);
                    // Closing by the icon clears showDialog without changing SelectedSbe or
                    // calling the parent.
                    __builder2.AddComponentParameter(15, "OnClose", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, () => showDialog = false)));
                    __builder2.CloseComponent();

                    __builder2.AddMarkupContent(16, "\n        ");
                    // Open component
                    __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(17);
                    __builder2.AddAttribute(18, "Content", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Open component
                        __builder3.OpenComponent<SilverController>(19);
                        __builder3.AddComponentParameter(20, "ControllerName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(ControllerName));
                        // Single mode lets the inner controller report one record through
                        // OnBusinessEntitySelection.
                        __builder3.AddComponentParameter(21, "IsSelectionMode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Silver.Blazor.Models.TableSelectionMode>(TableSelectionMode.Single));
                        __builder3.AddComponentParameter(22, "OnBusinessEntitySelection", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Silver.BusinessEntities.SilverBusinessEntity>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Silver.BusinessEntities.SilverBusinessEntity>(this, sbe=> OnSelection(sbe))));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
        }
    #endregion
}
        /// <summary>
        /// updating Selected Sbe once sbe will be selected in popup
        /// </summary>
        /// <param name="sbe"></param>
        private async Task OnSelection(SilverBusinessEntity sbe)
        {
            // Sets the parameter locally so the chosen record shows at once; a later parent render
            // may replace it.
            this.SelectedSbe = sbe;
            // Closes the popup before the parent is told, so the dialog is gone even if the
            // parent's handler fails.
            this.showDialog = false;
            await OnSbeSelection.InvokeAsync(sbe);
        }
    }
}
