using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Silver.Services;

namespace Silver.Api.Controllers;

/// <summary>
/// The file server of file properties whose DataStorageType is not "Database" (their FileServerEndpoint is <see cref="Route"/>).
/// POST takes a file as FileInput's uploader sends it, whole or in chunks ("chunk-index", "total-chunk"; the chunks of one
/// file share "uploadSession"), and keeps it in the solution directory whose DirectoryName is "chunkSavePath", named by a
/// new GUID (by the content's SHA-256 when "namingEncryption" is true) and the file's extension; it answers
/// {fileKey, fileName}, or 400 {status} when it refuses. GET {id}?fileName= serves the stored file, as a download named
/// fileName when one is given.
/// </summary>
public static class FileServerEndpoints
{
    public const string Route = "/api/fileserver";

    public static void Map(IEndpointRouteBuilder endpoints)
    {
        endpoints.MapPost(Route, Upload);
        endpoints.MapGet(Route + "/{id}", async (string id, string fileName, IFileService files) =>
            await files.GetFileById(id) is { } file
                ? TypedResults.File(file.Content, SilverFileService.GetContentType(fileName ?? id), fileName)
                : (IResult)TypedResults.NotFound());
    }

    private static async Task<IResult> Upload(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        var file = form.Files["chunkFile"] ?? form.Files.FirstOrDefault();
        var directory = FileService.FindDirectory(form["chunkSavePath"]);
        if (file == null || directory == null)
            return TypedResults.BadRequest(new { status = file == null ? "No file was sent." : $"No file directory named '{form["chunkSavePath"]}'." });
        int.TryParse(form["chunk-index"], out int index);
        int total = int.TryParse(form["total-chunk"], out int count) ? count : 1;
        string part = Path.Combine(Path.GetTempPath(), "silver-upload-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(form["uploadSession"] + "/" + file.FileName))));
        await using (var stream = new FileStream(part, index == 0 ? FileMode.Create : FileMode.Append))
            await file.CopyToAsync(stream);
        if (index < total - 1)
            return TypedResults.Ok(new { });
        bool hashName = bool.TryParse(form["namingEncryption"], out bool encrypt) && encrypt;
        string name = (hashName ? Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(part))) : Guid.NewGuid().ToString()) + Path.GetExtension(file.FileName);
        Directory.CreateDirectory(directory.Path);
        File.Move(part, Path.Combine(directory.Path, name), true);
        return TypedResults.Ok(new { fileKey = name, fileName = Path.GetFileName(file.FileName) });
    }
}
