// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
namespace Syncfusion.Blazor.Popups;

/// <summary>
/// Holds pending confirm/alert requests; SfDialogProvider shows the first one and completes it
/// when the user presses a button.
/// </summary>
public class SfDialogService
{
    private readonly List<DialogRequest> pending = new();

    internal event Action Changed;

    internal DialogRequest Current
    {
        get { lock (pending) return pending.FirstOrDefault(); }
    }

    public Task<bool> ConfirmAsync(string content, string title = null, DialogOptions options = null) =>
        Open(new DialogRequest(content, title, options, true));

    public Task AlertAsync(string content, string title = null, DialogOptions options = null) =>
        Open(new DialogRequest(content, title, options, false));

    internal void Complete(DialogRequest request, bool result)
    {
        lock (pending) pending.Remove(request);
        request.Completion.TrySetResult(result);
        Changed?.Invoke();
    }

    private Task<bool> Open(DialogRequest request)
    {
        lock (pending) pending.Add(request);
        Changed?.Invoke();
        return request.Completion.Task;
    }
}

internal sealed class DialogRequest(string content, string title, DialogOptions options, bool isConfirm)
{
    public string Content { get; } = content;
    public string Title { get; } = title;
    public DialogOptions Options { get; } = options;
    public bool IsConfirm { get; } = isConfirm;
    public TaskCompletionSource<bool> Completion { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
}
