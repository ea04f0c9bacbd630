/*
 * An in-memory Identity role store. Roles live in a concurrent dictionary keyed by role Id, for
 * the lifetime of the instance only.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Identity;

namespace Silver.Security;

/// <summary>In-memory Identity role store (Silver's roles are records of the solution; nothing is persisted).</summary>
public class DummyRoleStore : IRoleStore<IdentityRole>
{
    /// <summary>
    /// Keyed by Id. Name lookups scan all the values.
    /// </summary>
    private readonly ConcurrentDictionary<string, IdentityRole> roles = new();

    public Task<string> GetRoleIdAsync(IdentityRole role, CancellationToken ct) => Task.FromResult(role.Id);
    public Task<string> GetRoleNameAsync(IdentityRole role, CancellationToken ct) => Task.FromResult(role.Name);
    /// <summary>
    /// Changes only the passed object. A stored role is the same reference, so the change shows
    /// there too.
    /// </summary>
    public Task SetRoleNameAsync(IdentityRole role, string roleName, CancellationToken ct) { role.Name = roleName; return Task.CompletedTask; }
    public Task<string> GetNormalizedRoleNameAsync(IdentityRole role, CancellationToken ct) => Task.FromResult(role.NormalizedName);
    public Task SetNormalizedRoleNameAsync(IdentityRole role, string normalizedName, CancellationToken ct) { role.NormalizedName = normalizedName; return Task.CompletedTask; }

    /// <summary>
    /// TryAdd fails on a duplicate Id, and the store then returns a Failed result instead of
    /// throwing.
    /// </summary>
    public Task<IdentityResult> CreateAsync(IdentityRole role, CancellationToken ct) =>
        Task.FromResult(roles.TryAdd(role.Id, role) ? IdentityResult.Success : IdentityResult.Failed(new IdentityError { Description = "The role exists already." }));

    /// <summary>
    /// Overwrites or adds by Id, so updating a role that was never created stores it.
    /// </summary>
    public Task<IdentityResult> UpdateAsync(IdentityRole role, CancellationToken ct) { roles[role.Id] = role; return Task.FromResult(IdentityResult.Success); }
    /// <summary>
    /// Reports success even when no role has that Id.
    /// </summary>
    public Task<IdentityResult> DeleteAsync(IdentityRole role, CancellationToken ct) { roles.TryRemove(role.Id, out _); return Task.FromResult(IdentityResult.Success); }
    /// <summary>
    /// Returns null for an unknown Id. A null Id makes the dictionary throw ArgumentNullException.
    /// </summary>
    public Task<IdentityRole> FindByIdAsync(string roleId, CancellationToken ct) => Task.FromResult(roles.GetValueOrDefault(roleId));
    /// <summary>
    /// Exact match on NormalizedName. Creation checks only Ids, so when several roles share a name,
    /// whichever the scan meets first is returned.
    /// </summary>
    public Task<IdentityRole> FindByNameAsync(string normalizedRoleName, CancellationToken ct) =>
        Task.FromResult(roles.Values.FirstOrDefault(r => r.NormalizedName == normalizedRoleName));

    public void Dispose() { }
}
