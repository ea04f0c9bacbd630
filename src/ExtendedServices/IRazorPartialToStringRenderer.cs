/*
 * Renders a named partial view with a model to a string, asynchronously.
 */
namespace Silver.Blazor.ExtendedServices;

public interface IRazorPartialToStringRenderer
{
    public Task<string> RenderPartialToStringAsync<TModel>(string partialName, TModel model);
}
