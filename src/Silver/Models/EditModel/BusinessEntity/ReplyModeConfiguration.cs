namespace Silver.Models.EditModel.BusinessEntity;

/// <summary>How a business entity shows replies: the reply controller and the property linking a reply to its record.</summary>
public class ReplyModeConfiguration
{
    public string ControllerName { get; set; }
    public string MainKeyProperty { get; set; }
    public bool EnableInline { get; set; }
    public string InlineParentId { get; set; }
}
