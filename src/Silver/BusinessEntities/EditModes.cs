/*
 * Record edit states; IsVisible treats New and AddNew alike, and Edit and Update alike.
 */
namespace Silver.BusinessEntities;

public enum EditModes
{
    View,
    New,
    AddNew,
    Create,
    Edit,
    Update,
    SaveAndNew,
    Full
}
