/*
 * For the host's lifetime, calls RemoveExpired on each tick of a periodic timer, so expired files
 * are dropped even when nobody asks for their tokens.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Silver.Services.TempFile;

/// <summary>Removes expired temporary files every <see cref="TempFileOptions.CleanupInterval"/>.</summary>
public class TempFileCleanupHostedService(ITempFileService files, IOptions<TempFileOptions> options) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // A zero or negative setting falls back to one minute, because PeriodicTimer rejects such
        // periods.
        var interval = options.Value.CleanupInterval > TimeSpan.Zero ? options.Value.CleanupInterval : TimeSpan.FromMinutes(1);
        using var timer = new PeriodicTimer(interval);
        try
        {
            while (await timer.WaitForNextTickAsync(stoppingToken))
                files.RemoveExpired();
        }
        catch (OperationCanceledException) { }
    }
}
