/*
 * Keeps Identity users in a concurrent dictionary keyed by user Id, so they exist only while the
 * process runs. The name accessors read and write the user object directly, while create, update,
 * delete and the finders work on the dictionary.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Identity;

namespace Silver.Security;

/// <summary>In-memory Identity user store (Silver logs users in through IUserService; nothing is persisted).</summary>
public class DummyUserStore : IUserStore<ApplicationUser>
{
    /// <summary>
    /// Keyed by ApplicationUser.Id; the concurrent dictionary lets requests add and remove users at
    /// the same time.
    /// </summary>
    private readonly ConcurrentDictionary<string, ApplicationUser> users = new();

    public Task<string> GetUserIdAsync(ApplicationUser user, CancellationToken ct) => Task.FromResult(user.Id);
    public Task<string> GetUserNameAsync(ApplicationUser user, CancellationToken ct) => Task.FromResult(user.UserName);
    public Task SetUserNameAsync(ApplicationUser user, string userName, CancellationToken ct) { user.UserName = userName; return Task.CompletedTask; }
    public Task<string> GetNormalizedUserNameAsync(ApplicationUser user, CancellationToken ct) => Task.FromResult(user.NormalizedUserName);
    public Task SetNormalizedUserNameAsync(ApplicationUser user, string normalizedName, CancellationToken ct) { user.NormalizedUserName = normalizedName; return Task.CompletedTask; }

    /// <summary>
    /// TryAdd refuses a second user with the same Id, which becomes a failed IdentityResult.
    /// </summary>
    public Task<IdentityResult> CreateAsync(ApplicationUser user, CancellationToken ct) =>
        Task.FromResult(users.TryAdd(user.Id, user) ? IdentityResult.Success : IdentityResult.Failed(new IdentityError { Description = "The user exists already." }));

    /// <summary>
    /// The indexer adds the user when the Id is not yet stored, so an update also inserts.
    /// </summary>
    public Task<IdentityResult> UpdateAsync(ApplicationUser user, CancellationToken ct) { users[user.Id] = user; return Task.FromResult(IdentityResult.Success); }
    /// <summary>
    /// Removing an unknown user still reports success.
    /// </summary>
    public Task<IdentityResult> DeleteAsync(ApplicationUser user, CancellationToken ct) { users.TryRemove(user.Id, out _); return Task.FromResult(IdentityResult.Success); }
    /// <summary>
    /// GetValueOrDefault gives null for an unknown Id.
    /// </summary>
    public Task<ApplicationUser> FindByIdAsync(string userId, CancellationToken ct) => Task.FromResult(users.GetValueOrDefault(userId));
    /// <summary>
    /// A linear scan over every stored user; the first one whose normalized name matches wins.
    /// </summary>
    public Task<ApplicationUser> FindByNameAsync(string normalizedUserName, CancellationToken ct) =>
        Task.FromResult(users.Values.FirstOrDefault(u => u.NormalizedUserName == normalizedUserName));

    /// <summary>
    /// There is nothing to release; the dictionary lives as long as the store.
    /// </summary>
    public void Dispose() { }
}
