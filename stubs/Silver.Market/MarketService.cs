// Stand-in for the outside market service, which can't be reached from here: it refuses every partner.
using Silver.Models.ViewModels;
using Silver.Services;

namespace Silver.Market;

public class MarketService : IMarketService
{
    /// <summary>Null: every partner is refused. Only a test's own call sets a token to grant.</summary>
    public string GrantedToken { get; set; }

    public Task<string> AuthorizeAsync(LoginViewModel model) =>
        GrantedToken != null ? Task.FromResult(GrantedToken) : throw new UnauthorizedAccessException("The market service did not authorize this partner.");
}
