/*
 * Wraps a Syncfusion toast so callers pick colour, screen corner, animations and timeout through
 * simple enums and strings. BuildRenderTree maps those parameters onto SfToast and its nested
 * event, position and animation children, and captures the rendered SfToast into toastObj. Callers
 * then drive it through ShowAsync and HideAsync, which act on that captured instance, so they only
 * work after the component has rendered at least once. The ShowAsync overload that takes arguments
 * rewrites the component's own parameters, re-renders, and then shows the toast with the new
 * values.
 */
using BlazorAnimate;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Syncfusion.Blazor.Notifications;

using System.Threading.Tasks;

namespace Silver.Blazor.Components
{
    public class SilverToast : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture during rendering and null until the first render completes.
        /// </summary>
        private SfToast toastObj;

        public enum ToastType
        {
            Success,
            Warning,
            Danger,
            Info
        }

        public enum ToastPosition
        {
            TopRight,
            TopCenter,
            TopLeft,
            BottomRight,
            BottomCenter,
            BottomLeft
        }

        [Parameter]
        public string CssIcon { get; set; } 

        [Parameter]
        public ToastType Type { get; set; } = ToastType.Info;

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public ToastEffect ShowAnimation { get; set; } = ToastEffect.FadeIn;

        [Parameter]
        public ToastEffect HideAnimation { get; set; } = ToastEffect.FadeOut;

        [Parameter]
        public ToastPosition Position { get; set; } = ToastPosition.TopRight;

        [Parameter]
        public string Title { get; set; } = "Title is not set";

        [Parameter]
        public string Content { get; set; } = "Content not set";

        [Parameter]
        public int TimeOut { get; set; } = 3000;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfToast>(0);
            builder.AddAttribute(1, "Title", Title);
            builder.AddAttribute(2, "CssClass", GetCssClass());
            builder.AddAttribute(3, "Timeout", TimeOut);
            builder.AddAttribute(4, "Icon", CssIcon);
            builder.AddAttribute(5, "Content", Content);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(toastBuilder =>
            {
                toastBuilder.OpenComponent<ToastEvents>(7);
                // Clicking the toast hides every toast this SfToast is showing, instead of waiting
                // for the timeout.
                toastBuilder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<ToastClickEventArgs>(this, HideAsync));
                toastBuilder.CloseComponent();

                toastBuilder.OpenComponent<Syncfusion.Blazor.Notifications.ToastPosition>(9);
                // X and Y are derived separately from the single Position value; BottomCenter, for
                // example, becomes X "Center" and Y "Bottom".
                toastBuilder.AddAttribute(10, "X", GetXPosition());
                toastBuilder.AddAttribute(11, "Y", GetYPosition());
                toastBuilder.CloseComponent();

                toastBuilder.OpenComponent<ToastAnimationSettings>(12);
                toastBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(animationBuilder =>
                {
                    animationBuilder.OpenComponent<ToastShowAnimationSettings>(14);
                    animationBuilder.AddAttribute(15, "Effect", ShowAnimation);
                    animationBuilder.CloseComponent();

                    animationBuilder.OpenComponent<ToastHideAnimationSettings>(16);
                    animationBuilder.AddAttribute(17, "Effect", HideAnimation);
                    animationBuilder.CloseComponent();
                }));
                toastBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(18, value => toastObj = (SfToast)value);
            builder.CloseComponent();
        }

        public async Task ShowAsync()
        {
            await toastObj.Show();
        }

        /// <summary>
        /// Title and content are always replaced, while each optional argument left null keeps its
        /// current value. ShowAsync("Saved", "Done", type: ToastType.Success) therefore changes the
        /// colour but keeps the existing position, icon and timeout. An empty cssIcon string is not
        /// null, so it does replace the icon.
        /// </summary>
        public async Task ShowAsync(string title, string content, string cssIcon = null, ToastType? type = null, ToastPosition? position = null, int? timeOut = null)
        {
            Title = title;
            Content = content;
            if (cssIcon != null)
            {
                CssIcon = cssIcon;
            }

            if (type.HasValue)
            {
                Type = type.Value;
            }

            if (position.HasValue)
            {
                Position = position.Value;
            }

            if (timeOut.HasValue)
            {
                TimeOut = timeOut.Value;
            }

            // The toast reads its settings from the render tree, so the new values are rendered
            // first. The short delay gives that render time to reach SfToast before Show is
            // called.
            StateHasChanged();
            await Task.Delay(100);
            await toastObj.Show();
        }

        public async Task HideAsync()
        {
            // The "All" argument closes every toast this SfToast currently shows, not only the
            // latest one.
            await toastObj.Hide("All");
        }

        private string GetXPosition()
        {
            switch (Position)
            {
                case ToastPosition.TopRight:
                case ToastPosition.BottomRight:
                    return "Right";
                case ToastPosition.TopCenter:
                case ToastPosition.BottomCenter:
                    return "Center";
                case ToastPosition.TopLeft:
                case ToastPosition.BottomLeft:
                    return "Left";
                default:
                    return "Right";
            }
        }

        private string GetYPosition()
        {
            switch (Position)
            {
                case ToastPosition.TopRight:
                case ToastPosition.TopCenter:
                case ToastPosition.TopLeft:
                    return "Top";
                case ToastPosition.BottomRight:
                case ToastPosition.BottomCenter:
                case ToastPosition.BottomLeft:
                    return "Bottom";
                default:
                    return "Top";
            }
        }

        /// <summary>
        /// Info and any unlisted value both map to the info class.
        /// </summary>
        private string GetToastType()
        {
            switch (Type)
            {
                case ToastType.Success:
                    return "e-toast-success";
                case ToastType.Warning:
                    return "e-toast-warning";
                case ToastType.Danger:
                    return "e-toast-danger";
                case ToastType.Info:
                default:
                    return "e-toast-info";
            }
        }

        /// <summary>
        /// The type class always comes first, and any extra CssClass is appended after a space. For
        /// example, Warning with "wide" gives "e-toast-warning wide", while a null CssClass yields
        /// only the type class.
        /// </summary>
        private string GetCssClass()
        {
            if (CssClass != null)
            {
                return $"{GetToastType()} {CssClass}";
            }

            return GetToastType();
        }
    }
}
