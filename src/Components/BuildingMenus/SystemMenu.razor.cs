/*
 * Renders the system menu: an application icon followed by one outer list of translated entries,
 * one of which, Tools, holds a nested submenu. Both the Language Manager item inside Tools and the
 * whole Debug submenu are wrapped in AuthorizeView, so they appear only for users in one of the
 * listed roles. The Debug submenu's switch is bound to appState.DebugLanguage. On change, that
 * switch stores the mode through the app state and reloads the current page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Services;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.BuildingMenus
{
    public class SystemMenu : SilverSolutionComponentBase
    {
        private bool debugMode = false;

        [Inject] NavigationManager uriHelper { get; set; }
        
        [Inject] Silver.Blazor.ExtendedServices.IAppState appState { get; set; }
        [Inject] Silver.Services.IUserService userService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The root holds the icon block first, then the menu container with the single outer
            // list that every entry is added to.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "system-menu-container");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "icon-container");
            builder.OpenComponent<Silver.Blazor.Components.BusinessEntity.Property.ThumbnailImage>(6);
            // The path under _content/Silver.Blazor is where static assets of the Silver.Blazor
            // library are served.
            builder.AddAttribute(7, "Href", "_content/Silver.Blazor/content/SilverIcon.png");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "menu-container bg-light menu-border");
            builder.OpenElement(12, "ul");
            builder.AddAttribute(13, "class", "list-group");

            builder.OpenElement(15, "li");
            builder.AddAttribute(16, "class", "list-group-item");
            builder.OpenElement(18, "a");
            builder.AddAttribute(19, "href");
            builder.AddMarkupContent(21, "<i class=\"fas fa-user-friends\"></i>\n");
            builder.AddContent(22, appState.Translate("Users"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(23, "\n");

            // Users settings, Storefront, Show Help and the Tools items other than Full Editor and
            // Language Manager carry text only, with no link or click handler.
            builder.OpenElement(24, "li");
            builder.AddAttribute(25, "class", "list-group-item");
            builder.AddMarkupContent(27, "<i class=\"fas fa-user-cog\"></i>\n");
            builder.AddContent(28, appState.Translate("Users settings"));
            builder.CloseElement();
            builder.AddMarkupContent(29, "\n");

            // "has-child" marks this entry as holding the tools submenu that follows; the
            // submenu's ul is closed, then this li, just before the Debug entry.
            builder.OpenElement(30, "li");
            builder.AddAttribute(31, "class", "list-group-item has-child");
            builder.AddMarkupContent(33, "<i class=\"fas fa-user-cog\"></i>");
            builder.AddContent(34, appState.Translate("Tools"));
            builder.AddMarkupContent(35, "\n");
            builder.OpenElement(36, "ul");
            builder.AddAttribute(37, "class", "list-group tools-menu");

            // This is the first item of the tools submenu; the items up to Application Manager are
            // shown to everyone, while Language Manager below is role-gated.
            builder.OpenElement(39, "li");
            builder.AddAttribute(40, "class", "list-group-item");
            builder.OpenElement(42, "a");
            builder.AddAttribute(43, "href");
            builder.AddContent(45, appState.Translate("Full Editor"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(46, "\n");

            builder.OpenElement(47, "li");
            builder.AddAttribute(48, "class", "list-group-item");
            builder.AddContent(50, appState.Translate("Quick Editor"));
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n");

            builder.OpenElement(52, "li");
            builder.AddAttribute(53, "class", "list-group-item");
            builder.AddContent(55, appState.Translate("Menu Editor"));
            builder.CloseElement();
            builder.AddMarkupContent(56, "\n");

            builder.OpenElement(57, "li");
            builder.AddAttribute(58, "class", "list-group-item ");
            builder.AddContent(60, appState.Translate("Edit in page"));
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n");

            builder.OpenElement(62, "li");
            builder.AddAttribute(63, "class", "list-group-item");
            builder.AddContent(65, appState.Translate("Application Manager"));
            builder.CloseElement();
            builder.AddMarkupContent(66, "\n");

            // Roles is a comma-separated list, and a user in any one of them passes; only an
            // Authorized fragment is given, so other users get nothing here.
            builder.OpenComponent<AuthorizeView>(67);
            builder.AddAttribute(68, "Roles", "Editor, Admin, Developer");
            // The AuthenticationState argument is not read; the fragment only emits markup.
            builder.AddAttribute(69, "Authorized", (RenderFragment<AuthenticationState>)(context => tools =>
            {
                // Rendered inside the tools-menu list, so Language Manager appears as the last
                // Tools item for authorized users.
                tools.OpenElement(70, "li");
                tools.AddAttribute(71, "class", "list-group-item");
                tools.OpenElement(73, "a");
                tools.AddAttribute(74, "href", "/languagemanager");
                tools.OpenElement(76, "div");
                tools.AddMarkupContent(78, "<i class=\"fas fa-language\"></i> ");
                tools.AddContent(79, appState.Translate("Language Manager"));
                tools.CloseElement();
                tools.CloseElement();
                tools.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(80, "\n");

            // The same role check as for Language Manager applies to the whole Debug submenu,
            // which sits in the outer list after Tools.
            builder.OpenComponent<AuthorizeView>(81);
            builder.AddAttribute(82, "Roles", "Editor, Admin, Developer");
            builder.AddAttribute(83, "Authorized", (RenderFragment<AuthenticationState>)(context => debug =>
            {
                debug.OpenElement(84, "li");
                debug.AddAttribute(85, "class", "list-group-item has-child");
                debug.AddMarkupContent(87, "<i class=\"fas fa-bug\"></i>");
                debug.AddContent(88, appState.Translate("Debug"));
                debug.AddMarkupContent(89, "\n");
                debug.OpenElement(90, "ul");
                debug.AddAttribute(91, "class", "list-group debug-menu");
                debug.OpenElement(93, "li");
                debug.AddAttribute(94, "class", "list-group-item");
                debug.OpenElement(96, "div");
                debug.AddAttribute(97, "class", "d-flex");
                debug.OpenElement(99, "span");
                debug.AddContent(101, appState.Translate("Debug Language"));
                debug.CloseElement();
                debug.AddMarkupContent(102, "\n");
                debug.OpenComponent<Syncfusion.Blazor.Buttons.SfSwitch<bool>>(103);
                debug.AddAttribute(104, "ID", "debugLanguage");
                // ValueChange runs DebugLanguageModeChanged to store the choice and reload, while
                // the CheckedChanged binding below writes the new bool straight into
                // appState.DebugLanguage.
                debug.AddAttribute(105, "ValueChange",
                    EventCallback.Factory.Create<Syncfusion.Blazor.Buttons.ChangeEventArgs<bool>>(this, DebugLanguageModeChanged));
                // Checked is read from appState on each render, so the switch reflects the app
                // state's current value.
                debug.AddAttribute(106, "Checked", appState.DebugLanguage);
                debug.AddAttribute(107, "CheckedChanged",
                    EventCallback.Factory.Create<bool>(this, value => appState.DebugLanguage = value));
                debug.AddAttribute(108, "CheckedExpression", (Expression<Func<bool>>)(() => appState.DebugLanguage));
                debug.CloseComponent();
                debug.CloseElement();
                debug.CloseElement();
                debug.CloseElement();
                debug.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(109, "\n");

            // The CSV Import link is not wrapped in AuthorizeView, unlike the two role-gated parts
            // above.
            builder.OpenElement(110, "li");
            builder.AddAttribute(111, "class", "list-group-item ");
            builder.OpenElement(113, "a");
            builder.AddAttribute(114, "href", "/CSVImport");
            builder.OpenElement(116, "div");
            builder.AddMarkupContent(118, "<i class=\"fas fa-file-import\"></i>  ");
            builder.AddContent(119, appState.Translate("CSV Import"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(120, "\n");

            builder.OpenElement(121, "li");
            builder.AddAttribute(122, "class", "list-group-item");
            builder.AddMarkupContent(124, "<i class=\"fas fa-info\"></i>");
            builder.AddContent(125, appState.Translate("Storefront"));
            builder.CloseElement();
            builder.AddMarkupContent(126, "\n");

            builder.OpenElement(127, "li");
            builder.AddAttribute(128, "class", "list-group-item");
            builder.AddMarkupContent(130, "<i class=\"fas fa-question\"></i>");
            builder.AddContent(131, appState.Translate("Show Help"));
            builder.CloseElement();

            // Closes the outer list, then the menu container, then the root div, matching their
            // nesting.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task DebugLanguageModeChanged(Syncfusion.Blazor.Buttons.ChangeEventArgs<bool> args)
        {
            // Awaited so the new mode is set before the page is reloaded.
            await appState.SetDebugLanguageState(args.Checked);
            // forceLoad true makes the browser load the same address anew rather than routing on
            // the client, so every component renders again under the new mode.
            uriHelper.NavigateTo(uriHelper.Uri, true);
        }
    }
}
