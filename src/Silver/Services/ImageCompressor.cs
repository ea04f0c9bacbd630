using Silver.Models.Enums;

namespace Silver.Services;

public interface IImageCompressor
{
    byte[] CompressImage(byte[] image, int maxWidth, int maxHeight, bool keepAspectRatio, bool crop, int quality, ImageCompressPositioning position);
}

/// <summary>No image library is referenced: a valid image is kept as it is, anything else gives null.</summary>
public class ImageCompressor : IImageCompressor
{
    public byte[] CompressImage(byte[] image, int maxWidth, int maxHeight, bool keepAspectRatio, bool crop, int quality, ImageCompressPositioning position) =>
        SilverFileService.IsValidImage(image) ? image : null;
}
