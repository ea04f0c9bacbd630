using Microsoft.AspNetCore.Components;
using Silver.Application;

namespace Silver.Blazor.Infra;

/// <summary>
/// Base of the library's components: receives the current solution, cascaded by the pages as "Solution".
/// </summary>
public class SilverSolutionComponentBase : ComponentBase
{
    [CascadingParameter(Name = "Solution")]
    public SilverSolution Solution { get; set; }
}
