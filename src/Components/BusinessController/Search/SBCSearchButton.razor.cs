/*
 * Code-behind for a search button that takes a list of search fields and a business controller,
 * both cascaded by name from an ancestor. It also offers an OnSearch callback that carries a list
 * of search fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.Models;
using System.Collections.Generic;
using Silver.Services;
using Silver.Blazor.Components.General;

namespace Silver.Blazor.Components.BusinessController.Search
{
    public partial class SBCSearchButton : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SearchFields")]
        public List<SearchFieldModel> SearchFields { get; set; }

        [CascadingParameter(Name = "SilverBC")]
        public SilverBusinessController SilverBC { get; set; }

        [Parameter]
        public EventCallback<List<SearchFieldModel>> OnSearch { get; set; }

        /// <summary>
        /// Starts false. It is a plain public field rather than a [Parameter], so a parent cannot
        /// set it through component attributes.
        /// </summary>
        public bool ShowSearchFields = false;
        
    }
}
