/*
 * Renders a diagnostic page listing the errors collected while the Silver application started up.
 * BuildRenderTree reads everything from SilverApplication.Instance: first the application-level
 * errors, then, for each solution, that solution's own errors, its configuration's errors and its
 * configuration manager's errors, each group under its own heading. Every error becomes an h4 with
 * its type and a message div whose class carries the same type, so styling can vary per error
 * type. The page uses the blank layout and keeps no state of its own, so each render shows the
 * instance's lists as they are at that moment.
 */
using Silver.Application;
using Silver.Core;

namespace Silver.Blazor.Components.Pages
{

    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Silver.Blazor.Components.Shared;
    using System;
    [Layout(typeof(BlankLayout))]
    [Route("/AppErrors")]

    public class AppErrors : SilverSolutionComponentBase
    {
        /// <summary>
        /// Added as a bare attribute to every element built here; the same string is also written
        /// inline inside the markup literals, so changing it means changing those literals too.
        /// </summary>
        private const string ScopeAttribute = "b-0m3pv399uf";

        [Parameter]
        public Errors Errors { get; set; }

        /// <summary>
        /// Sequence numbers are fixed per source position, and the loops reuse the same numbers on
        /// every pass, which lets the renderer match repeated items when diffing; gaps in the
        /// numbering are harmless.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"alert alert-warning position-fixed w-100\" role=\"alert\" b-0m3pv399uf>\n    Silver Application initiation failed...\n</div>\n");

            // Outer container for all error groups; it stays open through both loops and is closed
            // only at the end of the method.
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "error-container");
            builder.AddAttribute(3, ScopeAttribute);

            foreach (var applicationError in SilverApplication.Instance.Errors)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, ScopeAttribute);
                builder.OpenElement(6, "h4");
                builder.AddAttribute(7, ScopeAttribute);
                builder.AddContent(8, "Type: ");
                builder.AddContent(9, applicationError.ErrorType);
                builder.CloseElement();
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "row");
                builder.AddAttribute(13, ScopeAttribute);
                builder.OpenElement(14, "div");
                // The type's string form is appended as a second class, so a type that prints as
                // Warning gives the class "message-container Warning".
                builder.AddAttribute(15, "class", "message-container " + applicationError.ErrorType.ToString());
                builder.AddAttribute(16, ScopeAttribute);
                builder.AddContent(17, applicationError.Message);
                builder.CloseElement();
                builder.CloseElement();
                // Three closes in order: the message div, the row div, then the per-error wrapper
                // opened at the top of the loop.
                builder.CloseElement();
            }

            foreach (var solution in SilverApplication.Instance.Solutions)
            {
                // Each solution yields three sibling divs; this first one holds the solution name,
                // a heading and the solution's own errors.
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, ScopeAttribute);
                builder.AddContent(20, solution.Configuration.Name);
                builder.AddMarkupContent(22, "<h5 b-0m3pv399uf>Solution Errors</h5>");
                foreach (var solutionError in solution.Errors)
                {
                    builder.OpenElement(23, "h4");
                    builder.AddAttribute(24, ScopeAttribute);
                    builder.AddContent(25, "Type: ");
                    builder.AddContent(26, solutionError.ErrorType);
                    builder.CloseElement();
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "row");
                    builder.AddAttribute(30, ScopeAttribute);
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "message-container " + solutionError.ErrorType.ToString());
                    builder.AddAttribute(33, ScopeAttribute);
                    builder.AddContent(34, solutionError.Message);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Closes the name-and-errors div; unlike the application loop, solution errors get
                // no per-error wrapper, so each error's h4 and row sit directly inside this div.
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, ScopeAttribute);
                builder.AddMarkupContent(38, "<h5 b-0m3pv399uf>Solution Configuration Errors</h5>");
                foreach (var configurationError in solution.Configuration.Errors)
                {
                    builder.OpenElement(39, "h4");
                    builder.AddAttribute(40, ScopeAttribute);
                    builder.AddContent(41, "Type: ");
                    builder.AddContent(42, configurationError.ErrorType);
                    builder.CloseElement();
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "row");
                    builder.AddAttribute(46, ScopeAttribute);
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, "class", "message-container " + configurationError.ErrorType.ToString());
                    builder.AddAttribute(49, ScopeAttribute);
                    builder.AddContent(50, configurationError.Message);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, ScopeAttribute);
                builder.AddMarkupContent(54, "<h5 b-0m3pv399uf>Solution Config Manager Errors</h5>");
                foreach (var managerError in solution.ConfigurationManager.Errors)
                {
                    builder.OpenElement(55, "h4");
                    builder.AddAttribute(56, ScopeAttribute);
                    builder.AddContent(57, "Type: ");
                    builder.AddContent(58, managerError.ErrorType);
                    builder.CloseElement();
                    builder.OpenElement(60, "div");
                    builder.AddAttribute(61, "class", "row");
                    builder.AddAttribute(62, ScopeAttribute);
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "message-container " + managerError.ErrorType.ToString());
                    builder.AddAttribute(65, ScopeAttribute);
                    builder.AddContent(66, managerError.Message);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Closes the error-container opened before the loops; with no application errors and
            // no solutions, only the warning banner and an empty container remain.
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {

        }

    }
}
