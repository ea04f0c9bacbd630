/*
 * Renders a Razor view to a string outside any real request. It builds a synthetic HttpContext and
 * ActionContext from the injected service provider, finds the view by name, and writes the view's
 * output into a StringWriter.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Silver.Blazor.ExtendedServices;

/// <summary>
/// Renders an MVC partial view through the Razor view engine into a string.
/// </summary>
public class RazorPartialToStringRenderer(IServiceProvider serviceProvider) : IRazorPartialToStringRenderer
{
    public async Task<string> RenderPartialToStringAsync<TModel>(string partialName, TModel model)
    {
        var viewEngine = serviceProvider.GetRequiredService<IRazorViewEngine>();
        var httpContext = new DefaultHttpContext { RequestServices = serviceProvider };
        var actionContext = new ActionContext(httpContext, new RouteData(), new ActionDescriptor());
        // Passing false for isMainPage treats the view as a partial, so _ViewStart files are not
        // applied; a view that is not found throws.
        var result = viewEngine.FindView(actionContext, partialName, false);
        if (!result.Success)
            throw new InvalidOperationException($"Partial view '{partialName}' was not found.");
        using var writer = new StringWriter();
        // Fresh view data carries only the model. GetRequiredService throws if no
        // ITempDataProvider is registered.
        var viewData = new ViewDataDictionary<TModel>(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = model };
        var tempData = new TempDataDictionary(httpContext, serviceProvider.GetRequiredService<ITempDataProvider>());
        await result.View.RenderAsync(new ViewContext(actionContext, result.View, viewData, tempData, writer, new HtmlHelperOptions()));
        return writer.ToString();
    }
}
