/*
 * Checks file handling on temporary copies of the sample solutions: the upload, preview and
 * download components, thumbnails, the temp file and chunked file server endpoints, and the
 * cleanup report for unreferenced files. Component tests render property components inside the
 * cascading values the entity form would supply: the edit state, the controller and the solution.
 * HTTP tests start the whole application in memory through WebApplicationFactory and call its
 * endpoints with a real client. Every copy made through NewContext is recorded so Dispose can
 * delete it after the test.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.Components.Pages;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Services;
using Silver.Services.TempFile;
using SkiaSharp;
using Syncfusion.Blazor.Popups;

namespace Silver.Tests;

[Collection(TestApp.Name)]
public class FileTests : IDisposable
{
    /// <summary>
    /// Holds every temp copy this test instance created; more than one context can be made, and
    /// each leaves a directory behind.
    /// </summary>
    private readonly List<string> copies = new();

    /// <summary>
    /// Deletes each copy recursively; a test that made no copy leaves the list empty and nothing is
    /// deleted.
    /// </summary>
    public void Dispose() => copies.ForEach(copy => Directory.Delete(copy, true));

    /// <summary>A copy of the sample solutions, loaded, and a bunit context with the services AddSilverBlazor registers.</summary>
    private BunitContext NewContext(out string solutions)
    {
        solutions = TestApp.LoadCopy();
        copies.Add(solutions);
        return TestApp.Context(solutions);
    }

    /// <summary>Renders a property component of a Documents entity inside the values the entity form cascades.</summary>
    private static IRenderedComponent<T> RenderInForm<T>(BunitContext context, SilverBusinessEntity sbe, bool edit, Action<ComponentParameterCollectionBuilder<T>> parameters) where T : Microsoft.AspNetCore.Components.IComponent
    {
        var solution = SilverApplication.Instance.Solutions[0];
        var sbc = context.Services.GetRequiredService<IControllerService>().GetController("Documents");
        // EditMode decides whether the component shows its upload control (true) or the read-only
        // view with preview and download (false).
        var state = new SbeEditState(solution, sbc, sbe, null, context.Services) { EditMode = edit };
        // The cascading names must match the names the property components ask for, or they
        // receive no edit state, controller or solution.
        return context.Render<T>(p => parameters(p.AddCascadingValue("SbeEditState", state).AddCascadingValue("SilverBc", sbc).AddCascadingValue("Solution", solution)));
    }

    /// <summary>
    /// Binds the file name property and the byte data property the component fills in, e.g.
    /// Attachment and AttachmentData.
    /// </summary>
    private static IRenderedComponent<FileInput> RenderFileInput(BunitContext context, SilverBusinessEntity sbe, string label, string data, bool edit) =>
        RenderInForm<FileInput>(context, sbe, edit, p => p.Add(x => x.LabelBep, sbe.Data.Property(label)).Add(x => x.DataBep, sbe.Data.Property(data)));

    [Fact]
    public async Task DatabaseFileUploadedThroughFileInputIsSavedReopenedDownloadedAndPreviewed()
    {
        using var context = NewContext(out _);
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var sbe = await controllers.GetNewSbe("Documents");
        sbe.Data.Property("Title").Value = "Notes";
        var input = RenderFileInput(context, sbe, "Attachment", "AttachmentData", true);

        // The upload writes the file name and its bytes into the new record before it is saved.
        input.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("first line\nsecond line", "notes.txt"));
        // Saving and reloading by EntityIdentifier shows that the bytes round-trip through storage
        // and are not just held in memory.
        await controllers.UpsertSbeAsync(sbe);
        var reopened = await controllers.GetSbeAsync("Documents", sbe.Data.EntityIdentifier);
        var view = RenderFileInput(context, reopened, "Attachment", "AttachmentData", false);
        // The secondary button starts the download, which goes through the JS interop call checked
        // at the end.
        view.Find("button.btn-secondary").Click();

        Assert.Empty(controllers.Errors);
        Assert.Equal("notes.txt", reopened.Data.Property("Attachment").Value);
        Assert.Equal("first line\nsecond line", Encoding.UTF8.GetString((byte[])reopened.Data.Property("AttachmentData").Value));
        Assert.Equal("first line\nsecond line", view.Find("textarea.sbep-text-preview").TextContent);
        // bunit records JS interop calls instead of running them; the file name must appear in the
        // first argument of downloadFromByteArray.
        view.WaitForAssertion(() => Assert.Contains("notes.txt", context.JSInterop.Invocations["downloadFromByteArray"].Single().Arguments[0].ToString()));
    }

    [Theory]
    [InlineData("big.txt", 101 * 1024, "big.txt: File size is too large")]
    [InlineData("tool.exe", 10, "tool.exe: File type is not allowed")]
    public async Task FileInputRefusesAFileOverItsSizeOrOfAnotherExtension(string name, int size, string message)
    {
        using var context = NewContext(out _);
        var sbe = await context.Services.GetRequiredService<IControllerService>().GetNewSbe("Documents");
        var input = RenderFileInput(context, sbe, "Attachment", "AttachmentData", true);

        input.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[size], name));

        Assert.Contains(message, input.Markup);
        // A refused file must leave the data property null, so nothing would be saved.
        Assert.Null(sbe.Data.Property("AttachmentData").Value);
    }

    [Fact]
    public async Task ThumbnailShowsTheStoredImageScaledToItsMaximumWidth()
    {
        using var context = NewContext(out _);
        var sbe = await context.Services.GetRequiredService<IControllerService>().GetNewSbe("Documents");
        // A 200 by 100 PNG is stored as the image data that the thumbnail reads.
        using (var bitmap = new SKBitmap(200, 100))
        using (var png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            sbe.Data.Property("PictureData").Value = png.ToArray();

        var thumbnail = RenderInForm<ThumbnailInput>(context, sbe, false, p => p.Add(x => x.Sbe, sbe).Add(x => x.Sbep, sbe.Data.Property("Thumbnail")));

        string src = thumbnail.Find("img").GetAttribute("src");
        // The img src is a data URL; the base64 after the first comma decodes back into the image
        // that was shown.
        using var shown = SKBitmap.Decode(Convert.FromBase64String(src[(src.IndexOf(',') + 1)..]));
        // The width is cut to the 64 pixel maximum and the 2:1 ratio kept, so 200x100 becomes
        // 64x32.
        Assert.Equal((64, 32), (shown.Width, shown.Height));
    }

    [Fact]
    public async Task TempFileIsServedByItsTokenUntilItExpires()
    {
        // The in-memory host runs the application over the sample solutions, so it is restarted on
        // that path before the factory starts it.
        Startup.RestartSilverApplication(TestApp.SolutionsPath);
        using var factory = new WebApplicationFactory<Program>();
        using var client = factory.CreateClient();
        // The token is the only handle to the bytes, which stay available for 500 ms.
        string token = factory.Services.GetRequiredService<ITempFileService>().ExposeFile([1, 2, 3], "image/png", null, TimeSpan.FromMilliseconds(500));

        var served = await client.GetAsync($"/api/files/{token}");
        // Waiting 600 ms goes past the 500 ms lifetime, so the same token must then return 404.
        await Task.Delay(600);
        var expired = await client.GetAsync($"/api/files/{token}");

        Assert.Equal([1, 2, 3], await served.Content.ReadAsByteArrayAsync());
        Assert.Equal("image/png", served.Content.Headers.ContentType.MediaType);
        Assert.Equal(HttpStatusCode.NotFound, expired.StatusCode);
    }

    [Fact]
    public async Task FileServerJoinsTheChunksOfAnUploadIntoTheSolutionDirectoryAndServesTheFile()
    {
        using var context = NewContext(out string solutions);
        using var factory = new WebApplicationFactory<Program>();
        using var client = factory.CreateClient();
        byte[] content = Encoding.UTF8.GetBytes("first chunk|second chunk");

        // Posts one chunk of the content; chunk n starts at byte n*12. The two chunks share one
        // upload session, and chunkSavePath names the target directory under the solution.
        async Task<HttpResponseMessage> Post(int index, int length, string directory) =>
            await client.PostAsync("/api/fileserver", new MultipartFormDataContent
            {
                { new ByteArrayContent(content, index * 12, length), "chunkFile", "scan.txt" }, { new StringContent(index.ToString()), "chunk-index" },
                { new StringContent("2"), "total-chunk" }, { new StringContent("session"), "uploadSession" }, { new StringContent(directory), "chunkSavePath" },
            });
        // "first chunk|" is 12 bytes; the 24-byte content splits into two 12-byte chunks, and only
        // the last one's answer carries the file key.
        await Post(0, 12, "Files");
        var answer = JsonDocument.Parse(await (await Post(1, content.Length - 12, "Files")).Content.ReadAsStringAsync()).RootElement;
        string key = answer.GetProperty("fileKey").GetString();
        var served = await client.GetAsync($"/api/fileserver/{key}?fileName=scan.txt");
        var refused = await Post(0, 12, "Nowhere");

        Assert.Equal("scan.txt", answer.GetProperty("fileName").GetString());
        // The stored name is a new GUID with the original extension kept, not the uploaded file
        // name.
        Assert.True(Guid.TryParse(Path.GetFileNameWithoutExtension(key), out _) && key.EndsWith(".txt"));
        // The joined chunks land in the solution's files directory and byte for byte match the
        // original content.
        Assert.Equal(content, File.ReadAllBytes(Path.Combine(solutions, "Sample", "files", key)));
        Assert.Equal(content, await served.Content.ReadAsByteArrayAsync());
        Assert.Equal("scan.txt", served.Content.Headers.ContentDisposition.FileName);
        // A directory that is not allowed as a save path gives 400, with its name in the status
        // text.
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("Nowhere", JsonDocument.Parse(await refused.Content.ReadAsStringAsync()).RootElement.GetProperty("status").GetString());
    }

    [Fact]
    public void CleanupReportListsOnlyUnreferencedGuidOrHashNamedItemsAndDeletesThemAfterTheConfirm()
    {
        using var context = NewContext(out string solutions);
        string files = Path.Combine(solutions, "Sample", "files");
        // A folder named with 40 hex characters counts as a hash name, even though it sits in a
        // subfolder.
        string hashFolder = Path.Combine(files, "sub", new string('a', 40));
        Directory.CreateDirectory(hashFolder);
        File.WriteAllText(Path.Combine(files, "readme.txt"), "");
        // 31 characters is not a valid hash length, so this file, like readme.txt, must not be
        // listed.
        File.WriteAllText(Path.Combine(files, new string('b', 31) + ".txt"), "");
        // Both GUID-named files are expected to be in the sample already: one referenced by a
        // record, one not.
        string orphan = Path.Combine(files, "dea7d8c1-506b-469c-b2a5-bdc80f67d932.txt");
        string referenced = Path.Combine(files, "fe1b4c2d-1213-4ef8-8c26-bb738fcc5974.txt");

        var dialogs = context.Render<SfDialogProvider>();
        var report = context.Render<FileCleanupReport>();
        // Only the orphan file and the hash folder are expected; the referenced file and the odd
        // names are left out.
        report.WaitForAssertion(() => Assert.Equal(2, report.FindAll("tbody tr").Count));
        string listed = report.Find("tbody").TextContent;
        foreach (var box in report.FindAll("tbody input[type=checkbox]"))
            box.Change(true);
        report.Find("button.btn-warning").Click();
        // The dialog provider renders the confirm, so the primary button is found on it and not on
        // the report.
        dialogs.Find("button.btn-primary").Click();
        report.WaitForAssertion(() => Assert.Empty(report.FindAll("tbody tr")));

        Assert.Contains(Path.GetFileName(orphan), listed);
        Assert.Contains(Path.GetFileName(hashFolder), listed);
        // Confirming deletes every listed item, whether a file or a whole folder.
        Assert.False(File.Exists(orphan) || Directory.Exists(hashFolder));
        Assert.True(File.Exists(referenced) && File.Exists(Path.Combine(files, "readme.txt")));
    }

    [Fact]
    public void CleanupKeepsAnUnreferencedGuidNamedFolderThatHoldsAReferencedFile()
    {
        using var context = NewContext(out string solutions);
        string files = Path.Combine(solutions, "Sample", "files");
        string folder = Path.Combine(files, "0c6f3b7e-2f64-4c55-9d7e-5a1e1e0c9b21");
        string referenced = Path.Combine(folder, "fe1b4c2d-1213-4ef8-8c26-bb738fcc5974.txt");
        Directory.CreateDirectory(folder);
        // Moving the referenced file into the GUID-named folder makes the folder itself
        // unreferenced but not empty.
        File.Move(Path.Combine(files, Path.GetFileName(referenced)), referenced);

        var dialogs = context.Render<SfDialogProvider>();
        var report = context.Render<FileCleanupReport>();
        report.WaitForAssertion(() => Assert.Contains(Path.GetFileName(folder), report.Find("tbody").TextContent));
        foreach (var box in report.FindAll("tbody input[type=checkbox]"))
            box.Change(true);
        report.Find("button.btn-warning").Click();
        dialogs.Find("button.btn-primary").Click();

        // The folder still shows as the only row after the delete, and its referenced file
        // survives.
        report.WaitForAssertion(() => Assert.Contains(Path.GetFileName(folder), Assert.Single(report.FindAll("tbody tr")).TextContent));
        Assert.True(File.Exists(referenced));
    }

    [Fact]
    public async Task ADocumentPreviewsTheTextOfItsFileServerFile()
    {
        using var context = NewContext(out _);
        context.AddAuthorization();
        await TestApp.SignIn(context);
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/Documents/1");

        var page = context.Render<BusinessEntityPage>(p => p.Add(x => x.ControllerName, "Documents").Add(x => x.Id, "1"));

        // Document 1's file is on the file server, not in the record, so the preview text must be
        // fetched from there.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("textarea.sbep-text-preview"), t => t.TextContent.Trim() == "The manual, kept on the file server."));
    }

    [Theory]
    [InlineData("{\"a\": 1}", null, null, "pre code.language-json")]
    [InlineData("plain words", null, null, "textarea.sbep-text-preview")]
    [InlineData("<root>xml words</root>", null, null, "textarea:contains('xml words')")]
    [InlineData("\0\u0001\u0002\u0003", null, null, "a[target=_blank]")]
    [InlineData(null, "/api/fileserver/x.png", "x.png", "img[src='http://localhost/api/fileserver/x.png']")]
    public void PreviewShowsEachKindOfFileInItsOwnWay(string data, string link, string fileName, string shown)
    {
        using var context = NewContext(out _);

        var preview = context.Render<Silver.Blazor.Components.General.DataPreviewComponent>(p => p
            .Add(x => x.Data, data == null ? null : Encoding.UTF8.GetBytes(data)).Add(x => x.Link, link).Add(x => x.FileName, fileName));

        Assert.Single(preview.FindAll(shown));
    }

    [Fact]
    public void AnOfficeDocumentGivenAsDataIsPreviewedFromItsAbsoluteAddress()
    {
        using var context = NewContext(out _);
        // A zip that holds word/document.xml is enough to be recognised as a Word document.
        var docx = new MemoryStream();
        using (var zip = new System.IO.Compression.ZipArchive(docx, System.IO.Compression.ZipArchiveMode.Create, true))
            zip.CreateEntry("word/document.xml");

        var preview = context.Render<Silver.Blazor.Components.General.DataPreviewComponent>(p => p.Add(x => x.Data, docx.ToArray()));

        // Office documents are shown in an iframe; the byte data is exposed as a temp file, and
        // its absolute address is passed URL-encoded in the src.
        Assert.Contains("src=http%3A%2F%2Flocalhost%2Fapi%2Ffiles%2F", preview.Find("iframe.sbep-office-preview").GetAttribute("src"));
    }
}
