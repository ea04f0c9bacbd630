/*
 * Tells a file's format from its name's extension or from its leading bytes, and maps a format to
 * its MIME type through the single Formats table. Byte detection tries fixed signatures in order
 * on the first 64 bytes, and the first match wins. ZIP containers go to ZipFormat and anything
 * left goes to TextFormat. GetContentType and IsValidImage only wrap these detectors, and Unknown
 * always maps to application/octet-stream.
 */
using System.IO.Compression;
using System.Text;

namespace Silver.Services;

/// <summary>
/// Unknown comes first, so it is default(FileFormat): a FirstOrDefault over Formats that finds no
/// row yields a default tuple whose Format is Unknown.
/// </summary>
public enum FileFormat
{
    Unknown, Text, Markdown, Log, Xml, Json, HTML, CS, SCSS, Csv,
    Pdf, Doc, Docx, Xls, Xlsx, Ppt, Pptx, Odt, Ods, Odp,
    Png, Jpg, Gif, Bmp, Webp, Tiff, Svg, Ico,
    Mp3, Wav, Ogg, Opus, Flac, Aac, M4a,
    Mp4, Webm, Ogv, Mov, Mkv, Avi
}

/// <summary>Tells a file's format and MIME type from its name or from its first bytes.</summary>
public static class SilverFileService
{
    private const string Binary = "application/octet-stream";

    /// <summary>
    /// Extensions lists lower-case extensions with their dot, separated by spaces. Every format but
    /// Unknown needs a row, because MimeOf uses First and would throw without one. Several formats
    /// share text/plain, so a lookup by MIME returns the first of them.
    /// </summary>
    private static readonly (FileFormat Format, string Mime, string Extensions)[] Formats =
    [
        (FileFormat.Text, "text/plain", ".txt"), (FileFormat.Markdown, "text/markdown", ".md .markdown"),
        (FileFormat.Log, "text/plain", ".log"), (FileFormat.Xml, "application/xml", ".xml"),
        (FileFormat.Json, "application/json", ".json"), (FileFormat.HTML, "text/html", ".html .htm"),
        (FileFormat.CS, "text/plain", ".cs"), (FileFormat.SCSS, "text/x-scss", ".scss"), (FileFormat.Csv, "text/csv", ".csv"),
        (FileFormat.Pdf, "application/pdf", ".pdf"), (FileFormat.Doc, "application/msword", ".doc"),
        (FileFormat.Docx, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx"),
        (FileFormat.Xls, "application/vnd.ms-excel", ".xls"),
        (FileFormat.Xlsx, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx"),
        (FileFormat.Ppt, "application/vnd.ms-powerpoint", ".ppt"),
        (FileFormat.Pptx, "application/vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx"),
        (FileFormat.Odt, "application/vnd.oasis.opendocument.text", ".odt"),
        (FileFormat.Ods, "application/vnd.oasis.opendocument.spreadsheet", ".ods"),
        (FileFormat.Odp, "application/vnd.oasis.opendocument.presentation", ".odp"),
        (FileFormat.Png, "image/png", ".png"), (FileFormat.Jpg, "image/jpeg", ".jpg .jpeg"), (FileFormat.Gif, "image/gif", ".gif"),
        (FileFormat.Bmp, "image/bmp", ".bmp"), (FileFormat.Webp, "image/webp", ".webp"), (FileFormat.Tiff, "image/tiff", ".tif .tiff"),
        (FileFormat.Svg, "image/svg+xml", ".svg"), (FileFormat.Ico, "image/x-icon", ".ico"),
        (FileFormat.Mp3, "audio/mpeg", ".mp3"), (FileFormat.Wav, "audio/wav", ".wav"), (FileFormat.Ogg, "audio/ogg", ".ogg .oga"),
        (FileFormat.Opus, "audio/opus", ".opus"), (FileFormat.Flac, "audio/flac", ".flac"), (FileFormat.Aac, "audio/aac", ".aac"),
        (FileFormat.M4a, "audio/mp4", ".m4a"), (FileFormat.Mp4, "video/mp4", ".mp4"), (FileFormat.Webm, "video/webm", ".webm"),
        (FileFormat.Ogv, "video/ogg", ".ogv"), (FileFormat.Mov, "video/quicktime", ".mov"),
        (FileFormat.Mkv, "video/x-matroska", ".mkv"), (FileFormat.Avi, "video/x-msvideo", ".avi"),
    ];

    /// <summary>
    /// IsValidImage looks only at content, so a file named .png that holds other bytes is not an
    /// image, and Svg counts only when TextFormat finds "&lt;svg".
    /// </summary>
    private static readonly FileFormat[] Images =
        [FileFormat.Png, FileFormat.Jpg, FileFormat.Gif, FileFormat.Bmp, FileFormat.Webp, FileFormat.Tiff, FileFormat.Svg, FileFormat.Ico];

    public static string GetContentType(string fileName) => MimeOf(GetFileFormat(fileName));
    public static string GetContentType(byte[] data) => MimeOf(GetFileFormat(data));
    public static bool IsValidImage(byte[] data) => Images.Contains(GetFileFormat(data));

    public static FileFormat GetFileFormat(string fileName)
    {
        // Path.GetExtension keeps only the part after the last dot, so "Report.Final.PDF" gives
        // ".pdf" and Pdf. A name without an extension, or one ending in a dot, gives "" and
        // Unknown.
        string extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
        return extension.Length == 0 ? FileFormat.Unknown
            : Formats.FirstOrDefault(f => f.Extensions.Split(' ').Contains(extension)).Format;
    }

    /// <summary>By signature; text that is not JSON, XML, HTML or SVG is Text.</summary>
    public static FileFormat GetFileFormat(byte[] data)
    {
        // Under four bytes nothing is sniffed, so even a short text such as "ok" is Unknown.
        if (data == null || data.Length < 4)
            return FileFormat.Unknown;
        // Latin-1 turns each byte into the char with the same code, so the escaped signatures
        // below compare byte for byte. Markers found with Contains must lie within these 64 bytes.
        string head = Encoding.Latin1.GetString(data, 0, Math.Min(data.Length, 64));
        bool Starts(string signature) => head.StartsWith(signature, StringComparison.Ordinal);
        if (Starts("%PDF")) return FileFormat.Pdf;
        if (Starts("\x89PNG")) return FileFormat.Png;
        if (Starts("\xFF\xD8\xFF")) return FileFormat.Jpg;
        if (Starts("GIF8")) return FileFormat.Gif;
        if (Starts("BM")) return FileFormat.Bmp;
        if (Starts("II*\0") || Starts("MM\0*")) return FileFormat.Tiff;
        if (Starts("\0\0\x01\0")) return FileFormat.Ico;
        // Every RIFF file of at least 12 bytes ends here. The four bytes from offset 8 pick the
        // format, and any other form is Unknown instead of falling through to the text check.
        if (Starts("RIFF") && head.Length >= 12)
            return head.Substring(8, 4) switch { "WEBP" => FileFormat.Webp, "WAVE" => FileFormat.Wav, "AVI " => FileFormat.Avi, _ => FileFormat.Unknown };
        if (Starts("ID3") || Starts("\xFF\xFB") || Starts("\xFF\xF3")) return FileFormat.Mp3;
        if (Starts("\xFF\xF1") || Starts("\xFF\xF9")) return FileFormat.Aac;
        if (Starts("OggS")) return head.Contains("OpusHead") ? FileFormat.Opus : head.Contains("theora") ? FileFormat.Ogv : FileFormat.Ogg;
        if (Starts("fLaC")) return FileFormat.Flac;
        if (Starts("\x1A\x45\xDF\xA3")) return head.Contains("webm") ? FileFormat.Webm : FileFormat.Mkv;
        // The box type sits at offset 4 and the brand at offset 8. The brand picks M4a or Mov, and
        // any other brand is taken as Mp4.
        if (head.Length >= 12 && head.Substring(4, 4) == "ftyp")
            return head.Substring(8, 4) switch { "M4A " => FileFormat.M4a, "qt  " => FileFormat.Mov, _ => FileFormat.Mp4 };
        if (Starts("PK\x03\x04")) return ZipFormat(data);
        return TextFormat(data);
    }

    private static string MimeOf(FileFormat format) =>
        format == FileFormat.Unknown ? Binary : Formats.First(f => f.Format == format).Mime;

    /// <summary>
    /// OpenDocument archives are recognised by their mimetype entry, matched against the table's
    /// MIME types. Office Open XML archives are recognised by top-level folder names, tested word/,
    /// xl/ and ppt/ in that order. Any other archive, or one that cannot be read, is Unknown.
    /// </summary>
    private static FileFormat ZipFormat(byte[] data)
    {
        try
        {
            using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
            ZipArchiveEntry mimetype = zip.GetEntry("mimetype");
            if (mimetype != null)
            {
                using var reader = new StreamReader(mimetype.Open());
                string mime = reader.ReadToEnd().Trim();
                return Formats.FirstOrDefault(f => f.Mime == mime).Format;
            }
            string[] names = zip.Entries.Select(e => e.FullName).ToArray();
            return names.Any(n => n.StartsWith("word/")) ? FileFormat.Docx
                : names.Any(n => n.StartsWith("xl/")) ? FileFormat.Xlsx
                : names.Any(n => n.StartsWith("ppt/")) ? FileFormat.Pptx : FileFormat.Unknown;
        }
        catch (InvalidDataException)
        {
            return FileFormat.Unknown;
        }
    }

    /// <summary>
    /// A NUL byte anywhere, or bytes that are not valid UTF-8 (the strict decoder throws), count as
    /// binary and give Unknown. The whole array is decoded, not just the head.
    /// </summary>
    private static FileFormat TextFormat(byte[] data)
    {
        if (Array.IndexOf(data, (byte)0) >= 0)
            return FileFormat.Unknown;
        string text;
        try { text = new UTF8Encoding(false, true).GetString(data).TrimStart('\uFEFF', ' ', '\t', '\r', '\n'); }
        catch (DecoderFallbackException) { return FileFormat.Unknown; }
        // Only the first 512 characters, lower-cased, are examined. The svg test runs before the
        // html and xml tests, so "<?xml ...><svg" is Svg.
        string start = text.Length > 512 ? text[..512].ToLowerInvariant() : text.ToLowerInvariant();
        if (start.StartsWith('{') || start.StartsWith('[')) return FileFormat.Json;
        if (start.Contains("<svg")) return FileFormat.Svg;
        if (start.StartsWith("<!doctype html", StringComparison.Ordinal) || start.Contains("<html")) return FileFormat.HTML;
        if (start.StartsWith('<')) return FileFormat.Xml;
        return FileFormat.Text;
    }
}
