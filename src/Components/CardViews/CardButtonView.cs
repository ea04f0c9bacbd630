/*
 * Renders one configured card button for a business entity edit view, using either a ready-made
 * button component or a hand-built HTML button. The entity controller, form id and edit state
 * arrive as cascading values from the enclosing form. CardButton supplies the mode, source name,
 * text, icons and style. When DefaultStyle is true, the button is handed to BeViewMethodButton,
 * BeViewCopyActionButton or BeViewButton. Otherwise a styled button element is built for each
 * mode, and its disabled state comes from the edit state or the entity's permissions. Clicks
 * report the CardButton back through SbeEditState.NotifyActionButtonClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Silver.BusinessControllers;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons;
using Silver.Blazor.Components.BusinessEntity.EditFormComponents.FormActionButtons;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Models.Template;
using Silver.Services;
using System.Linq.Expressions;

namespace Silver.Blazor.Components.CardViews
{
    public class CardButtonView : SilverSolutionComponentBase
    {
        /// <summary>
        /// Cascaded by name, so the enclosing component must provide a value named SilverBc. It
        /// supplies ExtendedMethods and the Configuration flags that gate the SaveAndCopy,
        /// SaveAndNew and SaveAndNewCopy buttons.
        /// </summary>
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; }
        /// <summary>
        /// Id of the edit form. Submit-type buttons carry it in their form attribute, which in HTML
        /// ties the button to that form even when the button sits outside the form element.
        /// </summary>
        [CascadingParameter(Name = "FormId")]
        public string FormId { get; set; }
        /// <summary>
        /// Holds the entity being edited (Sbe), the SbeChanged flag that disables the save buttons,
        /// and the click notification that the rendered buttons call.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }
        [Parameter]
        public CardButton CardButton { get; set; }

        [Inject]
        private IAppState appState { get; set; } = null;

        /// <summary>
        /// Returns an empty class when DefaultStyle is true, so only the leading btn class remains.
        /// BuildRenderTree calls it only when DefaultStyle is not true, so Style must be set in
        /// that case.
        /// </summary>
        private string GetButtonClass()
        {
            return CardButton.DefaultStyle == true ? "" : CardButton.Style.Class;
        }
        /// <summary>
        /// Follows the same rule as GetButtonClass for the inline style attribute, built from
        /// Style.GetStyleString(true).
        /// </summary>
        private string GetButtonStyle()
        {
            return CardButton.DefaultStyle == true ? "" : CardButton.Style.GetStyleString(true);
        }
        private bool GetDisableState()
        {
            switch (CardButton.GetButtonMode())
            {
                case CardButton.BeViewButtonMode.CustomMethod:
                    var extendedMethod = SilverBc.ExtendedMethods.FirstOrDefault(x => x.Name == CardButton.ActionSource);
                    if (extendedMethod == null)
                        return false;

                    if (SilverBc.PreValidateExtendedMethod(SbeEditState.Sbe, extendedMethod.Name))
                        return extendedMethod.GuiButtonStateHide;
                    break;
                default:
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Renders nothing when CardButton is null. The sequence numbers passed to the builder are
        /// fixed per source position and let Blazor diff successive renders. Each branch uses its
        /// own range, so a new element needs a number not used elsewhere in this method.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (CardButton != null)
            {
                // The mode is read once and drives both the default-style dispatch and the
                // custom-style switch.
                var buttonType = CardButton.GetButtonMode();
                // Compared with true, so any other value takes the custom-style branch.
                if (CardButton.DefaultStyle == true)
                {
                    if (buttonType == CardButton.BeViewButtonMode.CustomMethod)
                    {
                        // Finds the extended method whose name equals ActionSource exactly, and
                        // the first match wins. A missing name renders a plain text notice instead
                        // of a button.
                        var extendedMethod = SilverBc.ExtendedMethods.FirstOrDefault(x => x.Name == CardButton.ActionSource);
                        if (extendedMethod == null)
                        {
                            __builder.AddMarkupContent(0, "<span>Extended Method not found</span>");
                        }
                        else
                        {
                            // BeViewMethodButton receives only the method descriptor. Its clicks
                            // are not routed through NotifyActionButtonClick here.
                            __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons.BeViewMethodButton>(1);
                            __builder.AddComponentParameter(2, "ExtendedMethod", extendedMethod);
                            __builder.CloseComponent();
                        }
                    }
                    else if (buttonType == CardButton.BeViewButtonMode.CopyAction)
                    {
                        // Copy actions are not offered while the entity is being added, so nothing
                        // is rendered in AddNew mode. In other modes the action is looked up by
                        // name in the entity configuration's CopyActions, and a missing name
                        // renders a notice.
                        if (SbeEditState.Sbe.Data.EditMode != Silver.BusinessEntities.EditModes.AddNew)
                        {
                            var copyAction = SbeEditState.Sbe.Configuration.CopyActions.FirstOrDefault(x => x.Name == CardButton.ActionSource);
                            if (copyAction == null)
                            {
                                __builder.AddMarkupContent(3, "<span>CopyAction not found</span>");
                            }
                            else
                            {
                                __builder.OpenComponent<BeViewCopyActionButton>(4);
                                __builder.AddComponentParameter(5, "CopyAction", copyAction);
                                __builder.CloseComponent();
                            }
                        }
                    }
                    else
                    {

                        // The remaining modes, such as Save, New or Delete, use BeViewButton. It
                        // receives the mode and a callback that ignores its mode argument and
                        // reports this CardButton.
                        __builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons.BeViewButton>(6);
                        __builder.AddComponentParameter(7, "Mode", buttonType);
                        __builder.AddComponentParameter(8, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Silver.Models.Template.CardButton.BeViewButtonMode>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                        __builder.CloseComponent();
                    }
                }
                else
                {
                    // Each case builds a button element with the class "btn" plus the configured
                    // class, the inline style, an optional icon before the text, the optional
                    // text, and an optional icon after. Modes without a case here, including
                    // CustomMethod and CopyAction, render nothing in this branch.
                    switch (buttonType)
                    {
                        // Save submits the form named by FormId and stays disabled until
                        // SbeChanged is true. Blazor omits a boolean disabled attribute whose
                        // value is false.
                        case CardButton.BeViewButtonMode.Save:
                            __builder.OpenElement(9, "button");
                            __builder.AddAttribute(10, "class", "btn " + GetButtonClass());
                            __builder.AddAttribute(11, "type", "submit");
                            __builder.AddAttribute(12, "form", FormId);
                            __builder.AddAttribute(13, "style", GetButtonStyle());
                            __builder.AddAttribute(14, "disabled", !SbeEditState.SbeChanged);
                            // The callback is created with this component as receiver and reports
                            // the CardButton to the edit state. Because this is a submit button,
                            // the browser submits the form as well.
                            __builder.AddAttribute(15, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                            // Each icon is an i element whose class is the configured icon string.
                            // A null icon or text is skipped, but an empty string still produces
                            // the element.
                            if (CardButton.BeforeIcon != null)
                            {
                                __builder.OpenElement(16, "i");
                                __builder.AddAttribute(17, "class", CardButton.BeforeIcon);
                                __builder.CloseElement();
                            }
                            if (CardButton.Text != null)
                            {
                                __builder.AddContent(18, CardButton.Text);
                            }
                            if (CardButton.AfterIcon != null)
                            {
                                __builder.OpenElement(19, "i");
                                __builder.AddAttribute(20, "class", CardButton.AfterIcon);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            break;
                        // New is a plain button, so it never submits the form. It is disabled when
                        // the entity's data reports no update permission.
                        case CardButton.BeViewButtonMode.New:
                            __builder.OpenElement(21, "button");
                            __builder.AddAttribute(22, "class", "btn " + GetButtonClass());
                            __builder.AddAttribute(23, "type", "button");
                            __builder.AddAttribute(24, "style", GetButtonStyle());
                            __builder.AddAttribute(25, "disabled", !SbeEditState.Sbe.Data.UpdatePermission());
                            __builder.AddAttribute(26, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                            if (CardButton.BeforeIcon != null)
                            {
                                __builder.OpenElement(27, "i");
                                __builder.AddAttribute(28, "class", CardButton.BeforeIcon);
                                __builder.CloseElement();
                            }
                            if (CardButton.Text != null)
                            {
                                __builder.AddContent(29, CardButton.Text);
                            }
                            if (CardButton.AfterIcon != null)
                            {
                                __builder.OpenElement(30, "i");
                                __builder.AddAttribute(31, "class", CardButton.AfterIcon);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            break;
                        // Copy sets no type or form attribute and is never disabled here.
                        case CardButton.BeViewButtonMode.Copy:
                            __builder.OpenElement(32, "button");
                            __builder.AddAttribute(33, "class", "btn " + GetButtonClass());
                            __builder.AddAttribute(34, "style", GetButtonStyle());
                            __builder.AddAttribute(35, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                            if (CardButton.BeforeIcon != null)
                            {
                                __builder.OpenElement(36, "i");
                                __builder.AddAttribute(37, "class", CardButton.BeforeIcon);
                                __builder.CloseElement();
                            }
                            if (CardButton.Text != null)
                            {
                                __builder.AddContent(38, CardButton.Text);
                            }
                            if (CardButton.AfterIcon != null)
                            {
                                __builder.OpenElement(39, "i");
                                __builder.AddAttribute(40, "class", CardButton.AfterIcon);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            break;
                        // Delete submits the form like Save, but its disabled state comes from
                        // DeletePermission rather than from whether the entity changed.
                        case CardButton.BeViewButtonMode.Delete:
                            __builder.OpenElement(41, "button");
                            __builder.AddAttribute(42, "class", "btn " + GetButtonClass());
                            __builder.AddAttribute(43, "type", "submit");
                            __builder.AddAttribute(44, "form", FormId);
                            __builder.AddAttribute(45, "disabled", !SbeEditState.Sbe.Data.DeletePermission());
                            __builder.AddAttribute(46, "style", GetButtonStyle());
                            __builder.AddAttribute(47, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                            if (CardButton.BeforeIcon != null)
                            {
                                __builder.OpenElement(48, "i");
                                __builder.AddAttribute(49, "class", CardButton.BeforeIcon);
                                __builder.CloseElement();
                            }
                            if (CardButton.Text != null)
                            {
                                __builder.AddContent(50, CardButton.Text);
                            }
                            if (CardButton.AfterIcon != null)
                            {
                                __builder.OpenElement(51, "i");
                                __builder.AddAttribute(52, "class", CardButton.AfterIcon);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            break;
                        // SaveAndClose renders the same attributes as Save, only in a different
                        // order, which does not change the rendered button.
                        case CardButton.BeViewButtonMode.SaveAndClose:
                            __builder.OpenElement(53, "button");
                            __builder.AddAttribute(54, "class", "btn " + GetButtonClass());
                            __builder.AddAttribute(55, "type", "submit");
                            __builder.AddAttribute(56, "form", FormId);
                            __builder.AddAttribute(57, "style", GetButtonStyle());
                            __builder.AddAttribute(58, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                            __builder.AddAttribute(59, "disabled", !SbeEditState.SbeChanged);
                            if (CardButton.BeforeIcon != null)
                            {
                                __builder.OpenElement(60, "i");
                                __builder.AddAttribute(61, "class", CardButton.BeforeIcon);
                                __builder.CloseElement();
                            }
                            if (CardButton.Text != null)
                            {
                                __builder.AddContent(62, CardButton.Text);
                            }
                            if (CardButton.AfterIcon != null)
                            {
                                __builder.OpenElement(63, "i");
                                __builder.AddAttribute(64, "class", CardButton.AfterIcon);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            break;
                        // Shown only when the controller configuration enables ShowSaveAndCopy;
                        // when the flag is off, this case renders nothing. The button has no type
                        // or form attribute and stays disabled until the entity changes.
                        case CardButton.BeViewButtonMode.SaveAndCopy:
                            if (SilverBc.Configuration.ShowSaveAndCopy)
                            {
                                __builder.OpenElement(65, "button");
                                __builder.AddAttribute(66, "class", "btn " + GetButtonClass());
                                __builder.AddAttribute(67, "style", GetButtonStyle());
                                __builder.AddAttribute(68, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                                __builder.AddAttribute(69, "disabled", !SbeEditState.SbeChanged);
                                if (CardButton.BeforeIcon != null)
                                {
                                    __builder.OpenElement(70, "i");
                                    __builder.AddAttribute(71, "class", CardButton.BeforeIcon);
                                    __builder.CloseElement();
                                }
                                if (CardButton.Text != null)
                                {
                                    __builder.AddContent(72, CardButton.Text);
                                }
                                if (CardButton.AfterIcon != null)
                                {
                                    __builder.OpenElement(73, "i");
                                    __builder.AddAttribute(74, "class", CardButton.AfterIcon);
                                    __builder.CloseElement();
                                }
                                __builder.CloseElement();
                            }
                            break;
                        // Gated by ShowSaveAndNew instead, but otherwise identical to SaveAndCopy.
                        case CardButton.BeViewButtonMode.SaveAndNew:
                            if (SilverBc.Configuration.ShowSaveAndNew)
                            {
                                __builder.OpenElement(75, "button");
                                __builder.AddAttribute(76, "class", "btn " + GetButtonClass());
                                __builder.AddAttribute(77, "style", GetButtonStyle());
                                __builder.AddAttribute(78, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                                __builder.AddAttribute(79, "disabled", !SbeEditState.SbeChanged);
                                if (CardButton.BeforeIcon != null)
                                {
                                    __builder.OpenElement(80, "i");
                                    __builder.AddAttribute(81, "class", CardButton.BeforeIcon);
                                    __builder.CloseElement();
                                }
                                if (CardButton.Text != null)
                                {
                                    __builder.AddContent(82, CardButton.Text);
                                }
                                if (CardButton.AfterIcon != null)
                                {
                                    __builder.OpenElement(83, "i");
                                    __builder.AddAttribute(84, "class", CardButton.AfterIcon);
                                    __builder.CloseElement();
                                }
                                __builder.CloseElement();
                            }
                            break;
                        // Gated by the same ShowSaveAndCopy flag as SaveAndCopy, so the two
                        // buttons appear or disappear together.
                        case CardButton.BeViewButtonMode.SaveAndNewCopy:
                            if (SilverBc.Configuration.ShowSaveAndCopy)
                            {
                                __builder.OpenElement(85, "button");
                                __builder.AddAttribute(86, "class", "btn " + GetButtonClass());
                                __builder.AddAttribute(87, "style", GetButtonStyle());
                                __builder.AddAttribute(88, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SbeEditState.NotifyActionButtonClick(CardButton)));
                                __builder.AddAttribute(89, "disabled", !SbeEditState.SbeChanged);
                                if (CardButton.BeforeIcon != null)
                                {
                                    __builder.OpenElement(90, "i");
                                    __builder.AddAttribute(91, "class", CardButton.BeforeIcon);
                                    __builder.CloseElement();
                                }
                                if (CardButton.Text != null)
                                {
                                    __builder.AddContent(92, CardButton.Text);
                                }
                                if (CardButton.AfterIcon != null)
                                {
                                    __builder.OpenElement(93, "i");
                                    __builder.AddAttribute(94, "class", CardButton.AfterIcon);
                                    __builder.CloseElement();
                                }
                                __builder.CloseElement();
                            }
                            break;
                    }
                }
            }
        }
    }
}
