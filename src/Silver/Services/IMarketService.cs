using Silver.Models.ViewModels;

namespace Silver.Services;

/// <summary>The outside market place; the host registers an implementation.</summary>
public interface IMarketService
{
    /// <summary>A market-place token for the partner.</summary>
    Task<string> AuthorizeAsync(LoginViewModel model);
}
