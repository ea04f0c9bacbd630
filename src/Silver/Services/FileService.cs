namespace Silver.Services;

/// <summary>Files kept on the file server.</summary>
public interface IFileService
{
    Task<StoredFile> GetFileById(string id);
}

/// <summary>No file server is configured yet, so no file is found.</summary>
public class FileService : IFileService
{
    public Task<StoredFile> GetFileById(string id) => Task.FromResult<StoredFile>(null);
}

public class StoredFile
{
    public byte[] Content { get; set; }
}
