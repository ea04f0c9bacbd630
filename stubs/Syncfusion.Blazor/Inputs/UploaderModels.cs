// Stand-in for the Syncfusion package, written from the project's calls: the uploader's event arguments and file models.
using Microsoft.AspNetCore.Components.Forms;

namespace Syncfusion.Blazor.Inputs;

public class FileInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
    public double Size { get; set; }
    /// <summary>Why the file was refused (size or type); null for a file taken.</summary>
    public string Status { get; set; }
}

public class UploadFiles
{
    public FileInfo FileInfo { get; set; }
    public MemoryStream Stream { get; set; }
    public IBrowserFile File { get; set; }
}

public class UploadChangeEventArgs
{
    public List<UploadFiles> Files { get; set; }
}

public class RemovingEventArgs
{
    public List<FileInfo> FilesData { get; set; }
}

public class BeforeUploadEventArgs
{
    public List<object> CustomFormData { get; set; }
}

public class ResponseEventArgs
{
    public int StatusCode { get; set; }
    public string ResponseText { get; set; }
}

public class SuccessEventArgs
{
    public ResponseEventArgs Response { get; set; }
}

public class FailureEventArgs
{
    public ResponseEventArgs Response { get; set; }
}

/// <summary>A chosen file already read into memory, so callers can open it as often as they like.</summary>
internal sealed class ReadFile(IBrowserFile file, byte[] bytes) : IBrowserFile
{
    public string Name => file.Name;
    public DateTimeOffset LastModified => file.LastModified;
    public long Size => bytes.Length;
    public string ContentType => file.ContentType;

    public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) =>
        Size > maxAllowedSize ? throw new IOException($"Supplied file with size {Size} bytes exceeds the maximum of {maxAllowedSize} bytes.") : new MemoryStream(bytes, false);
}
