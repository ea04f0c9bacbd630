using Silver.Blazor;
using Silver.Host;
using Silver.Market;
using Silver.Services;

var builder = WebApplication.CreateBuilder(args);
// The library's files (_content/...) are served from the build output in every environment.
builder.WebHost.UseStaticWebAssets();
builder.AddSilverBlazor(Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["SolutionsPath"] ?? "Solutions"));
builder.Services.AddScoped<IMarketService, MarketService>();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.MapStaticAssets();
app.UseSilverblazor(app.Environment);
app.UseAntiforgery();
// Sign-in lives in the circuit (SilverToken cookie read through JS), not in HTTP requests: pages marked [Authorize]
// (LanguageManager) are checked by AuthorizeRouteView, so the HTTP endpoint lets the request through.
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(Routes.Assemblies)
    .AllowAnonymous();
app.Run();

public partial class Program { }
