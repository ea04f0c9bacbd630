using Silver.Models.Enums;
using SkiaSharp;

namespace Silver.Services;

public interface IImageCompressor
{
    byte[] CompressImage(byte[] image, int maxWidth, int maxHeight, bool keepAspectRatio, bool crop, int quality, ImageCompressPositioning position);
}

/// <summary>
/// Scales an image down (never up) to fit maxWidth x maxHeight (0: no limit) with SkiaSharp and encodes it again in its
/// own format (PNG when Skia cannot write that format), JPEG and WEBP at the given quality (1-100, else 90).
/// Without keepAspectRatio the image is stretched to the limits; crop is not done. An image Skia cannot read (SVG) is
/// kept as it is; anything not an image gives null.
/// </summary>
public class ImageCompressor : IImageCompressor
{
    public byte[] CompressImage(byte[] image, int maxWidth, int maxHeight, bool keepAspectRatio, bool crop, int quality, ImageCompressPositioning position)
    {
        if (image == null || !SilverFileService.IsValidImage(image))
            return null;
        using var codec = SKCodec.Create(new MemoryStream(image));
        using var bitmap = codec == null ? null : SKBitmap.Decode(codec);
        if (bitmap == null)
            return image;
        double scale = Math.Min(maxWidth > 0 ? (double)maxWidth / bitmap.Width : 1, maxHeight > 0 ? (double)maxHeight / bitmap.Height : 1);
        int width = (int)Math.Max(1, Math.Round(bitmap.Width * Math.Min(scale, 1)));
        int height = (int)Math.Max(1, Math.Round(bitmap.Height * Math.Min(scale, 1)));
        if (!keepAspectRatio && maxWidth > 0 && maxHeight > 0)
            (width, height) = (maxWidth, maxHeight);
        using var resized = bitmap.Resize(bitmap.Info.WithSize(width, height), new SKSamplingOptions(SKCubicResampler.Mitchell));
        var format = codec.EncodedFormat is SKEncodedImageFormat.Jpeg or SKEncodedImageFormat.Webp ? codec.EncodedFormat : SKEncodedImageFormat.Png;
        using var data = resized.Encode(format, quality is > 0 and <= 100 ? quality : 90);
        return data?.ToArray();
    }
}
