using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Silver.Blazor.Components.Shared;

public partial class SilverTagReferences : SilverSolutionComponentBase {
   
}
