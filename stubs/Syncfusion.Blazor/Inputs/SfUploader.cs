// Stand-in for the Syncfusion package, written from the project's calls: a file input that reads the chosen files.
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

/// <summary>
/// Chosen files are read into memory at once (those over MaxFileSize or with another extension are listed with the reason
/// and not uploaded), then BeforeUpload runs. Without a SaveUrl, ValueChange gets the files; with one, each file is posted
/// there as a form field named ID, or, when larger than ChunkSize, in chunks as "chunkFile" with "chunk-index" and
/// "total-chunk"; Success (after the last chunk) or OnChunkFailure reports the server's answer. Each listed file can be
/// removed (OnRemove).
/// </summary>
public class SfUploader : ComponentBase
{
    private readonly List<FileInfo> files = new();
    private CancellationTokenSource cancel;

    [Inject] private NavigationManager Navigation { get; set; }
    [Parameter] public string ID { get; set; }
    /// <summary>
    /// AutoUpload is never read: chosen files are always handled at once, whereas Syncfusion with
    /// AutoUpload false waits for its Upload button.
    /// </summary>
    [Parameter] public bool AutoUpload { get; set; } = true;
    [Parameter] public bool AllowMultiple { get; set; } = true;
    [Parameter] public bool Multiple { get; set; } = true;
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string AllowedExtensions { get; set; }
    [Parameter] public double MaxFileSize { get; set; } = 30000000;
    /// <summary>
    /// DropEffect is never read and no drop area is drawn, so files can only be chosen through the
    /// file input, not dropped onto the uploader as in Syncfusion.
    /// </summary>
    [Parameter] public DropEffect DropEffect { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    internal UploaderEvents Events { get; set; }
    internal UploaderAsyncSettings AsyncSettings { get; set; }

    /// <summary>
    /// fileData is ignored: any post in progress is cancelled and then reported through
    /// OnChunkFailure, whereas Syncfusion's cancel stops the chunked upload of the given files.
    /// </summary>
    public Task CancelAsync(FileInfo[] fileData = null)
    {
        cancel?.Cancel();
        return Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<InputFile>(1);
        builder.AddComponentParameter(2, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChange));
        builder.AddComponentParameter(3, "id", ID);
        builder.AddComponentParameter(4, "multiple", AllowMultiple && Multiple);
        builder.AddComponentParameter(5, "accept", AllowedExtensions);
        builder.AddComponentParameter(6, "disabled", !Enabled);
        builder.CloseComponent();
        foreach (var file in files)
        {
            builder.OpenElement(7, "div");
            builder.SetKey(file);
            builder.AddContent(8, file.Status == null ? file.Name : $"{file.Name}: {file.Status}");
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "type", "button");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, () => Remove(file)));
            builder.AddContent(12, "×");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenComponent<CascadingValue<SfUploader>>(13);
        builder.AddComponentParameter(14, "Value", this);
        builder.AddComponentParameter(15, "IsFixed", true);
        builder.AddComponentParameter(16, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private async Task Remove(FileInfo file)
    {
        files.Remove(file);
        if (Events != null)
            await Events.OnRemove.InvokeAsync(new RemovingEventArgs { FilesData = [file] });
    }

    private async Task OnChange(InputFileChangeEventArgs e)
    {
        var extensions = AllowedExtensions?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var chosen = new List<UploadFiles>();
        if (!AllowMultiple || !Multiple)
            files.Clear();
        foreach (var file in AllowMultiple && Multiple ? e.GetMultipleFiles(int.MaxValue) : [e.File])
        {
            string refused = file.Size > MaxFileSize ? "File size is too large"
                : extensions?.Length > 0 && !extensions.Contains(Path.GetExtension(file.Name), StringComparer.OrdinalIgnoreCase) ? "File type is not allowed" : null;
            if (refused != null)
            {
                files.Add(new FileInfo { Id = Guid.NewGuid().ToString("N"), Name = file.Name, Size = file.Size, Status = refused });
                continue;
            }
            var bytes = new byte[file.Size];
            await using (var read = file.OpenReadStream(file.Size))
                await read.ReadExactlyAsync(bytes);
            var info = new FileInfo { Id = Guid.NewGuid().ToString("N"), Name = file.Name, Size = file.Size };
            chosen.Add(new UploadFiles { FileInfo = info, Stream = new MemoryStream(bytes), File = new ReadFile(file, bytes) });
        }
        files.AddRange(chosen.Select(f => f.FileInfo));
        if (chosen.Count == 0)
            return;
        var before = new BeforeUploadEventArgs { CustomFormData = new() };
        if (Events != null)
            await Events.BeforeUpload.InvokeAsync(before);
        if (string.IsNullOrEmpty(AsyncSettings?.SaveUrl))
        {
            if (Events != null)
                await Events.ValueChange.InvokeAsync(new UploadChangeEventArgs { Files = chosen });
            return;
        }
        foreach (var file in chosen)
            await PostAsync(file, before.CustomFormData);
    }

    private async Task PostAsync(UploadFiles file, List<object> formData)
    {
        cancel = new CancellationTokenSource();
        byte[] bytes = file.Stream.ToArray();
        long size = AsyncSettings.ChunkSize > 0 && bytes.Length > AsyncSettings.ChunkSize ? AsyncSettings.ChunkSize : Math.Max(1, bytes.Length);
        int total = Math.Max(1, (int)((bytes.Length + size - 1) / size));
        ResponseEventArgs response = null;
        try
        {
            using var http = new HttpClient();
            for (int index = 0; index < total; index++)
            {
                var chunk = new ByteArrayContent(bytes, (int)(index * size), (int)Math.Min(size, bytes.Length - index * size));
                using var form = total > 1
                    ? new MultipartFormDataContent { { chunk, "chunkFile", file.FileInfo.Name }, { new StringContent(index.ToString()), "chunk-index" }, { new StringContent(total.ToString()), "total-chunk" } }
                    : new MultipartFormDataContent { { chunk, ID ?? "UploadFiles", file.FileInfo.Name } };
                foreach (var item in formData ?? [])
                    foreach (var property in item.GetType().GetProperties())
                        form.Add(new StringContent(property.GetValue(item)?.ToString() ?? ""), property.Name);
                using var answer = await http.PostAsync(Navigation.ToAbsoluteUri(AsyncSettings.SaveUrl), form, cancel.Token);
                response = new ResponseEventArgs { StatusCode = (int)answer.StatusCode, ResponseText = await answer.Content.ReadAsStringAsync() };
                if (!answer.IsSuccessStatusCode)
                    break;
                if (index >= total - 1)
                {
                    if (Events != null)
                        await Events.Success.InvokeAsync(new SuccessEventArgs { Response = response });
                    return;
                }
            }
        }
        catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException)
        {
        }
        // A failed post of a whole file is also reported here, through OnChunkFailure; Syncfusion
        // reports such failures through OnFailure.
        if (Events != null)
            await Events.OnChunkFailure.InvokeAsync(new FailureEventArgs { Response = response });
    }
}

public class UploaderEvents : ComponentBase
{
    [CascadingParameter] public SfUploader Uploader { get; set; }
    [Parameter] public EventCallback<UploadChangeEventArgs> ValueChange { get; set; }
    [Parameter] public EventCallback<RemovingEventArgs> OnRemove { get; set; }
    [Parameter] public EventCallback<BeforeUploadEventArgs> BeforeUpload { get; set; }
    [Parameter] public EventCallback<SuccessEventArgs> Success { get; set; }
    [Parameter] public EventCallback<FailureEventArgs> OnChunkFailure { get; set; }

    protected override void OnInitialized()
    {
        if (Uploader != null)
            Uploader.Events = this;
    }
}

/// <summary>Where the uploader posts files (in chunks of ChunkSize bytes when set); retries are not imitated.</summary>
public class UploaderAsyncSettings : ComponentBase
{
    [CascadingParameter] public SfUploader Uploader { get; set; }
    [Parameter] public string SaveUrl { get; set; }
    [Parameter] public int ChunkSize { get; set; }
    [Parameter] public int RetryCount { get; set; }
    [Parameter] public int RetryAfterDelay { get; set; }

    protected override void OnInitialized()
    {
        if (Uploader != null)
            Uploader.AsyncSettings = this;
    }
}
