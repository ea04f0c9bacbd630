/*
 * Previews a file in the browser, choosing the element from a FileFormat. When bytes are given,
 * they are exposed through the temp-file service for five minutes and served from
 * /api/files/{token}, and their format is detected from the bytes. Without bytes, a Link becomes
 * the source and the format comes from FileName. For code and text formats the bytes are decoded
 * as UTF-8 into content. When only an Id is given, OnParametersSetAsync fetches those bytes from
 * the file service first. Office documents are shown in an iframe through the Office web viewer,
 * and anything unrecognised falls back to a download link.
 */
using System.Text;
using Brism;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Services;
using Silver.Services.TempFile;

namespace Silver.Blazor.Components.General;

public class DataPreviewComponent : SilverSolutionComponentBase
{
    [Parameter]
    public byte[]? Data { get; set; }
    [Parameter]
    public string? Link { get; set; }
    [Parameter]
    public string? Id { get; set; }
    [Parameter]
    public string? FileName { get; set; }
    [Parameter]
    public string? CssStyle { get; set; }
    [Inject]
    private ITempFileService tempFileService { get; set; } = default!;
    [Inject]
    private NavigationManager navManager { get; set; } = default!;
    [Inject]
    private IFileService fileService { get; set; } = default!;
    // Where the element will read from
    private string ResolvedSrc = "";
    /// <summary>
    /// Used as the embed type for PDFs, and falls back to the generic binary type when nothing
    /// better is known.
    /// </summary>
    private string ResolvedContentType = "application/octet-stream";
    private FileFormat previewType = FileFormat.Unknown;
    // Text content for text/code preview
    private string content = "";
    /// <summary>
    /// Set only for HTML, Json, CS and SCSS, the formats drawn through CodeBlock.
    /// </summary>
    private CodeLanguage codeLang;

    /// <summary>
    /// Every field is reset first, so nothing from earlier parameters can leak into a preview of
    /// different input.
    /// </summary>
    protected override void OnParametersSet()
    {
        // reset
        content = "";
        previewType = FileFormat.Unknown;
        ResolvedContentType = "application/octet-stream";
        ResolvedSrc = "";

        // Priority: Data (temp file) > Link > FileName
        if (Data is { Length: > 0 })
        {
            // Content type & format
            ResolvedContentType = SilverFileService.GetContentType(Data);
            previewType = SilverFileService.GetFileFormat(Data);
            // Expose temp file and point to our download endpoint
            var token = tempFileService.ExposeFile(Data, ResolvedContentType, null, TimeSpan.FromMinutes(5));
            ResolvedSrc = $"/api/files/{token}";
            // For text/code formats, read text so we can show in <code>
            SetupTextPreviewIfNeeded(Data, previewType);
        }
        else
        {
            // External link or FileName
            if (!string.IsNullOrWhiteSpace(Link))
                ResolvedSrc = MakeAbsoluteIfNeeded(Link);

            // A Link without a FileName leaves the format Unknown, which renders the "No preview
            // available" link to ResolvedSrc.
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                ResolvedContentType = SilverFileService.GetContentType(FileName);
                previewType = SilverFileService.GetFileFormat(FileName);
            }
            else
            {
                previewType = FileFormat.Unknown;
            }
        }
    }
    /// <summary>
    /// Blazor calls this after OnParametersSet, so previewType here is already the one derived from
    /// Data or FileName. In the Id case it comes from FileName.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Only text formats (code, Text, Markdown, Log, Csv, Xml) may need their text fetched;
        // every other format is fully handled synchronously.
        switch (previewType)
        {
            case FileFormat.HTML:
            case FileFormat.Json:
            case FileFormat.CS:
            case FileFormat.SCSS:
            case FileFormat.Text:
            case FileFormat.Markdown:
            case FileFormat.Log:
            case FileFormat.Csv:
            case FileFormat.Xml:
                // handle in code below
                break;
            default:
                return; 
        }

        // Without Data but with an Id, the text is loaded from the file service and shown once it
        // arrives.
        if (Data is null && Id is not null)
        {
            // async flow here for FileService usage
            var fileContent = await fileService.GetFileById(Id);
            if (fileContent is not null)
            {
                // The fetched bytes are kept in Data so they can be decoded below. If a later
                // parameter set brings Data back as null, OnParametersSet clears content and this
                // fetch runs again.
                Data = fileContent.Content;
                SetupTextPreviewIfNeeded(Data, previewType);
                // Requests a render so the decoded content replaces the empty text shown until
                // now.
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    private void SetupTextPreviewIfNeeded(byte[] bytes, FileFormat type)
    {
        // Picks the highlighter language for the code formats. Other formats leave codeLang as it
        // was.
        switch (type)
        {
            case FileFormat.HTML:
                codeLang = CodeLanguage.Http;
                break;
            case FileFormat.Json:
                codeLang = CodeLanguage.Json;
                break; ;
            case FileFormat.CS:
                codeLang = CodeLanguage.CSharp;
                break;
            case FileFormat.SCSS:
                codeLang = CodeLanguage.Scss;
                break;
            default:
                break;
        }
        // Text, Markdown, Log, Csv and Xml are decoded too, for their text area.
        if (type is FileFormat.HTML or FileFormat.Json or FileFormat.CS or FileFormat.SCSS or FileFormat.Text or FileFormat.Markdown or FileFormat.Log or FileFormat.Csv or FileFormat.Xml)
            content = Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Turns a link into a full URL. A value that parses as absolute is returned as-is. Otherwise
    /// NavigationManager.BaseUri loses its trailing slash and the path gains a leading one, so
    /// "files/a.pdf" and "/files/a.pdf" both become the base followed by "/files/a.pdf".
    /// </summary>
    private string MakeAbsoluteIfNeeded(string urlOrPath)
    {
        // On Linux "/path" also parses as an absolute (file) URI, so a rooted path is left to the code below.
        if (!urlOrPath.StartsWith("/") && Uri.TryCreate(urlOrPath, UriKind.Absolute, out var abs))
            return abs.ToString();

        // Make it absolute relative to current base URI
        var baseUri = navManager.BaseUri.TrimEnd('/');
        var path = urlOrPath.StartsWith("/") ? urlOrPath : "/" + urlOrPath;
        return $"{baseUri}{path}";
    }

    /// <summary>
    /// The whole file URL is escaped with EscapeDataString so that it travels as a single src query
    /// value to the external viewer.
    /// </summary>
    private static string BuildOfficeViewerUrl(string absoluteFileUrl)
        => $"https://view.officeapps.live.com/op/embed.aspx?src={Uri.EscapeDataString(absoluteFileUrl)}";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // CssStyle is appended as extra class names, not as an inline style.
        builder.AddAttribute(1, "class", "col-12  preview-container " + CssStyle);
        switch (previewType)
        {
            case FileFormat.Jpg:
            case FileFormat.Png:
            case FileFormat.Gif:
            case FileFormat.Bmp:
            case FileFormat.Webp:
            case FileFormat.Svg:
            case FileFormat.Tiff:
            case FileFormat.Ico:
                builder.OpenElement(2, "img");
                builder.AddAttribute(3, "class", "sbep-preview sbep-image-preview");
                builder.AddAttribute(4, "src", ResolvedSrc);
                builder.CloseElement();
                break;
            case FileFormat.Mp4:
            case FileFormat.Webm:
            case FileFormat.Ogv:
            case FileFormat.Mov:
            case FileFormat.Avi:
            case FileFormat.Mkv:
                builder.OpenElement(5, "video");
                builder.AddAttribute(6, "class", "sbep-preview sbep-image-preview");
                // "controls" is added with no value, which renders it as a boolean attribute, so
                // the browser shows its own playback controls.
                builder.AddAttribute(7, "controls");
                builder.AddAttribute(8, "src", ResolvedSrc);
                builder.CloseElement();
                break;
            case FileFormat.Mp3:
            case FileFormat.Wav:
            case FileFormat.Ogg:
            case FileFormat.Flac:
            case FileFormat.Aac:
            case FileFormat.M4a:
            case FileFormat.Opus:
                builder.OpenElement(9, "audio");
                builder.AddAttribute(10, "class", "sbep-preview sbep-audio-preview");
                builder.AddAttribute(11, "controls");
                builder.AddAttribute(12, "src", ResolvedSrc);
                builder.CloseElement();
                break;
            case FileFormat.Pdf:
                builder.OpenElement(13, "embed");
                builder.AddAttribute(14, "class", "sbep-preview sbep-pdf-preview");
                builder.AddAttribute(15, "type", ResolvedContentType);
                // The "#toolbar=0" fragment is a PDF open parameter that asks the viewer to hide
                // its toolbar.
                builder.AddAttribute(16, "src", ResolvedSrc + "#toolbar=0");
                builder.CloseElement();
                break;
            case FileFormat.HTML:
            case FileFormat.Json:
            case FileFormat.CS:
            case FileFormat.SCSS:
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "sbep-preview sbep-code-preview");
                // Shows the decoded text with highlighting in codeLang and with line numbers.
                builder.OpenComponent<CodeBlock>(19);
                builder.AddComponentParameter(20, "Language", codeLang);
                builder.AddComponentParameter(21, "Code", content);
                builder.AddComponentParameter(22, "EnableLineNumbers", true);
                builder.CloseComponent();
                builder.CloseElement();
                break;
            case FileFormat.Text:
            case FileFormat.Markdown:
            case FileFormat.Csv:
            case FileFormat.Xml:
            case FileFormat.Log:
                // The plain-text formats are shown as content inside a fixed-size textarea.
                builder.OpenElement(23, "textarea");
                builder.AddAttribute(24, "class", "sbep-preview sbep-text-preview");
                builder.AddAttribute(25, "style", "width:90vw; height:60vh;");
                builder.AddContent(26, content);
                builder.CloseElement();
                break;
            case FileFormat.Doc:
            case FileFormat.Docx:
            case FileFormat.Xls:
            case FileFormat.Xlsx:
            case FileFormat.Ppt:
            case FileFormat.Pptx:
            case FileFormat.Odt:
            case FileFormat.Ods:
            case FileFormat.Odp:
                // The external viewer loads the file itself, so the URL it is given has to be
                // reachable from outside the user's browser.
                builder.OpenElement(27, "iframe");
                builder.AddAttribute(28, "class", "sbep-preview sbep-office-preview");
                // A Data source is the relative path "/api/files/{token}", made absolute for the
                // external viewer.
                builder.AddAttribute(29, "src", BuildOfficeViewerUrl(MakeAbsoluteIfNeeded(ResolvedSrc)));
                builder.CloseElement();
                break;
            default:
                builder.OpenElement(30, "div");
                // Also reached when only a Link or an Id is given without a FileName. In that case
                // the link points at ResolvedSrc, which may be empty.
                builder.AddMarkupContent(31, "No preview available. ");
                builder.OpenElement(32, "a");
                builder.AddAttribute(33, "href", ResolvedSrc);
                builder.AddAttribute(34, "target", "_blank");
                builder.AddContent(35, "Open / Download");
                builder.CloseElement();
                builder.CloseElement();
                break;
        }
        builder.CloseElement();
    }
}
