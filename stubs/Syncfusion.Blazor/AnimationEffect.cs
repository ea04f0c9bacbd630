// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor;

/// <summary>Tab animation effect; the plain stand-in tabs do not animate.</summary>
public enum AnimationEffect
{
    None
}
