/*
 * Shows a full-screen loading overlay with a message and an animated SVG spinner while the Loading
 * parameter is true. Showing waits Delay milliseconds so that short loads do not flash the
 * overlay, while hiding happens at once. The private isLoading flag, not Loading itself, decides
 * what BuildRenderTree draws.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;

namespace Silver.Blazor.Components
{
    public class SilverLoading : ComponentBase
    {

        /// <summary>
        /// What the render actually shows; it lags behind Loading by Delay when switching on.
        /// </summary>
        private bool isLoading = false;
        [Parameter] public bool Loading { get; set; }
        [Parameter] public string Message { get; set; }
        /// <summary>
        /// Milliseconds to wait before showing: 0 completes at once, -1 waits forever and any other
        /// negative value makes Task.Delay throw ArgumentOutOfRangeException.
        /// </summary>
        [Parameter] public int Delay { get; set; } = 300;
        [Parameter] public string Css { get; set; }

        /// <summary>
        /// Loading is read again after the wait, so a load that ends during the delay leaves the
        /// overlay hidden. Example with Delay 300: Loading turns true, then false 100 ms later; the
        /// second call hides the overlay at 100 ms, and the first resumes at 300 ms, reads false
        /// and keeps it hidden.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (Loading)
            {
                await Task.Delay(Delay);
            }
            this.isLoading = Loading;
            // Requests a render so the new flag shows.
            StateHasChanged();
        }

        /// <summary>
        /// Renders nothing while isLoading is false; otherwise a backdrop div is followed by a
        /// centered column, whose classes end with Css, holding the message and the spinner.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!isLoading)
                return;

            builder.AddMarkupContent(0, "<div class=\"bg-draken center-container\"></div>\r\n    ");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "center-container");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex flex-column justify-content-center align-items-center  " + Css);
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "text-light");
            builder.AddContent(7, Message);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n            ");
            builder.AddMarkupContent(9, "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" preserveAspectRatio=\"xMidYMid\" viewBox=\"0 40 100 25\"><circle cx=\"84\" cy=\"50\" r=\"10\" fill=\"#e15b64\"><animate attributeName=\"r\" repeatCount=\"indefinite\" dur=\"0.25s\" calcMode=\"spline\" keyTimes=\"0;1\" values=\"10;0\" keySplines=\"0 0.5 0.5 1\" begin=\"0s\"></animate>\r\n                    <animate attributeName=\"fill\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"discrete\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"#e15b64;#abbd81;#f8b26a;#f47e60;#e15b64\" begin=\"0s\"></animate></circle>\r\n                <circle cx=\"16\" cy=\"50\" r=\"10\" fill=\"#e15b64\"><animate attributeName=\"r\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"0;0;10;10;10\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"0s\"></animate>\r\n                    <animate attributeName=\"cx\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"16;16;16;50;84\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"0s\"></animate></circle>\r\n                <circle cx=\"50\" cy=\"50\" r=\"10\" fill=\"#f47e60\"><animate attributeName=\"r\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"0;0;10;10;10\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"-0.25s\"></animate>\r\n                    <animate attributeName=\"cx\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"16;16;16;50;84\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"-0.25s\"></animate></circle>\r\n                <circle cx=\"84\" cy=\"50\" r=\"10\" fill=\"#f8b26a\"><animate attributeName=\"r\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"0;0;10;10;10\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"-0.5s\"></animate>\r\n                    <animate attributeName=\"cx\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"16;16;16;50;84\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"-0.5s\"></animate></circle>\r\n                <circle cx=\"16\" cy=\"50\" r=\"10\" fill=\"#abbd81\"><animate attributeName=\"r\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"0;0;10;10;10\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"-0.75s\"></animate>\r\n                    <animate attributeName=\"cx\" repeatCount=\"indefinite\" dur=\"1s\" calcMode=\"spline\" keyTimes=\"0;0.25;0.5;0.75;1\" values=\"16;16;16;50;84\" keySplines=\"0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1;0 0.5 0.5 1\" begin=\"-0.75s\"></animate></circle></svg>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
