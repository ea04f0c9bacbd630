namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons;

public partial class BeViewActionButtons : SilverSolutionComponentBase
{
}
