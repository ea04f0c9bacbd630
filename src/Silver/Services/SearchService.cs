using Silver.BusinessControllers;
using Silver.Models;

namespace Silver.Services;

public interface ISearchService
{
    List<SearchFieldModel> GetControllerDefaultSearchFields(SilverBusinessController sbc);
}

/// <summary>Controllers have no default search fields yet.</summary>
public class SearchService : ISearchService
{
    public List<SearchFieldModel> GetControllerDefaultSearchFields(SilverBusinessController sbc) => [];
}
