/*
 * Wraps a Syncfusion SfToast and translates this component's own position and type enums into
 * Syncfusion position strings and CSS classes. Rendering passes the parameters into the toast
 * together with click, position and animation settings, and captures the toast instance. ShowAsync
 * and HideAsync then act on that captured instance. The ShowAsync overload first overwrites the
 * title, the content and any given settings, re-renders, and then shows the toast.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Notifications;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General;
public class SilverToast : SilverSolutionComponentBase
{
    /// <summary>
    /// Filled by the reference capture during rendering; the show and hide methods need the
    /// component to have rendered at least once.
    /// </summary>
    private SfToast toastObj;
    
    [Parameter] public string CssIcon { get; set; }    
    [Parameter] public ToastType Type { get; set; } = ToastType.Info;
    [Parameter] public ToastEffect ShowAnimation { get; set; } = ToastEffect.FadeIn;
    [Parameter] public ToastEffect HideAnimation { get; set; } = ToastEffect.FadeOut;
    [Parameter] public ToastPosition Position { get; set; } = ToastPosition.TopRight;
    [Parameter] public string Title { get; set; } = "Title is not set";
    [Parameter] public string Content { get; set; } = "Content not set";
    [Parameter] public int TimeOut { get; set; } = 3000;
    [Parameter] public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfToast>(0);
        builder.AddAttribute(1, "Title", Title);
        builder.AddAttribute(2, "CssClass", GetCssClass());
        builder.AddAttribute(3, "Timeout", TimeOut);
        builder.AddAttribute(4, "Icon", CssIcon);
        builder.AddAttribute(5, "Content", Content);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(toastContent =>
        {
            toastContent.OpenComponent<ToastEvents>(7);
            // Clicking a toast hides all toasts of this instance through HideAsync.
            toastContent.AddAttribute(8, "OnClick", EventCallback.Factory.Create<ToastClickEventArgs>(this, HideAsync));
            toastContent.CloseComponent();

            // Fully qualified because this class's own ToastPosition enum hides Syncfusion's type
            // of the same name.
            toastContent.OpenComponent<Syncfusion.Blazor.Notifications.ToastPosition>(9);
            toastContent.AddAttribute(10, "X", GetXPosition());
            toastContent.AddAttribute(11, "Y", GetYPosition());
            toastContent.CloseComponent();

            toastContent.OpenComponent<ToastAnimationSettings>(12);
            toastContent.AddAttribute(13, "ChildContent", (RenderFragment)(animationContent =>
            {
                animationContent.OpenComponent<ToastShowAnimationSettings>(14);
                animationContent.AddAttribute(15, "Effect", ShowAnimation);
                animationContent.CloseComponent();

                animationContent.OpenComponent<ToastHideAnimationSettings>(16);
                animationContent.AddAttribute(17, "Effect", HideAnimation);
                animationContent.CloseComponent();
            }));
            toastContent.CloseComponent();
        }));
        // Stores the rendered SfToast so the public methods can call ShowAsync and HideAsync on
        // it.
        builder.AddComponentReferenceCapture(18, component => toastObj = (SfToast)component);
        builder.CloseComponent();
    }

    public async Task ShowAsync()
    {
        await toastObj.ShowAsync();
    }
    /// <summary>
    /// Title and content are always replaced, while each optional argument left null keeps the
    /// current value. Values that are given persist for later calls because they overwrite the
    /// parameter properties.
    /// </summary>
    public async Task ShowAsync(string title, string content, string cssIcon = null, ToastType? type = null, ToastPosition? position = null, int? timeOut = null)
    {
        Title = title;
        Content = content;
        if (cssIcon != null)
            CssIcon = cssIcon;
        if (type != null)
            Type = (ToastType)type;
        if (position != null)
            Position = (ToastPosition)position;
        if (timeOut != null)
            TimeOut = (int)timeOut;
        StateHasChanged();
        // The pause gives the queued render time to pass the new values into SfToast before it is
        // shown.
        await Task.Delay(100);
        await toastObj.ShowAsync();
    }
    public async Task HideAsync()
    {
        await toastObj.HideAsync("All");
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
    public enum ToastType
    {
        Success,
        Warning,
        Danger,
        Info
    }

    /// <summary>
    /// Splits the combined position into its horizontal part, for example BottomCenter gives X
    /// Center, and GetYPosition gives Y Bottom for the same value.
    /// </summary>
    private string GetXPosition()
    {
        return Position switch
        {
            ToastPosition.BottomRight or ToastPosition.TopRight => "Right",
            ToastPosition.BottomCenter or ToastPosition.TopCenter => "Center",
            ToastPosition.BottomLeft or ToastPosition.TopLeft => "Left",
            _ => "Right"
        };
    }
    private string GetYPosition()
    {
        return Position switch
        {
            ToastPosition.TopRight or ToastPosition.TopCenter or ToastPosition.TopLeft => "Top",
            ToastPosition.BottomRight or ToastPosition.BottomCenter or ToastPosition.BottomLeft => "Bottom",
            _ => "Top"
        };
    }
    /// <summary>
    /// Info and any unmatched value map to the info class.
    /// </summary>
    private string GetToastType()
    {
        return Type switch
        {
            ToastType.Success => "e-toast-success",
            ToastType.Warning => "e-toast-warning",
            ToastType.Danger => "e-toast-danger",
            _ => "e-toast-info"
        };
    }
    /// <summary>
    /// Type Danger with CssClass wide gives e-toast-danger wide; without CssClass, only the type
    /// class is used.
    /// </summary>
    private string GetCssClass()
    {
        if (CssClass != null)
            return $"{GetToastType()} {CssClass}"; 
        return GetToastType();
    }
}
