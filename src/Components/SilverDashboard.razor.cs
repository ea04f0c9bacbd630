/*
 * Declares a dashboard component that renders no markup of its own.
 */
using Microsoft.AspNetCore.Components;

namespace Silver.Blazor.Components
{
    public class SilverDashboard : ComponentBase
    {

    }
}
