/*
 * Empty component class deriving from SilverSolutionComponentBase that renders nothing itself; its
 * using directives, including the Color and Position aliases to Syncfusion popup types, apply only
 * within this file.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.BusinessController;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Popups;
using Color = Syncfusion.Blazor.Popups.Color;
using Position = Syncfusion.Blazor.Popups.Position;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class _Imports : SilverSolutionComponentBase
{
    
}
