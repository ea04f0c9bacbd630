using Silver.BusinessControllers;
using Silver.Models;

namespace Silver.Services;

public interface ISearchService
{
    List<SearchFieldModel> GetControllerDefaultSearchFields(SilverBusinessController sbc);
}

/// <summary>A controller's default search fields are those of its configuration (DefaultSearchFields).</summary>
public class SearchService : ISearchService
{
    public List<SearchFieldModel> GetControllerDefaultSearchFields(SilverBusinessController sbc) => [.. sbc?.Configuration?.DefaultSearchFields ?? []];
}
