/*
 * Small enums for orientation, button corners and image compression placement.
 */
namespace Silver.Models.Enums;

public enum Orientation { Horizontal, Vertical }

public enum ButtonPosition { TopLeft, TopRight, BottomLeft, BottomRight }

public enum ImageCompressPositioning { Center }
