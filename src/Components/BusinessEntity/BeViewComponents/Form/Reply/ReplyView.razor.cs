namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply;

public partial class ReplyView : SilverSolutionComponentBase
{
}
