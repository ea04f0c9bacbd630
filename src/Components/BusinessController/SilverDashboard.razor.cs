#pragma warning disable 1591

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Core;
using Silver.Services;
using Silver.Security;
using Syncfusion.Blazor.DropDowns;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Silver.Blazor.UIModels;
using Blazored.Modal;
using System.Net.Http;
using Blazored.Modal.Services;
using Silver.Blazor.Components.BusinessController.Actions;
using Silver.Blazor.Components.General;
using Silver.Blazor.Components.BusinessController.Tables;
using Silver.Blazor.Utils;
using Silver.Models;
using Silver.Blazor.Constants;
using Silver.Blazor.Components.BusinessController.Search;
using Syncfusion.Blazor.Buttons;
using Silver.Blazor.Models;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using AngleSharp.Text;

namespace Silver.Blazor.Components.BusinessController
{
    public class SilverDashboard : SilverSolutionComponentBase
    {

        /// <summary>
        /// Overrides rendering with an empty body and does not call the base method, so rendering
        /// this component adds nothing to the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }
    }
}
#pragma warning restore 1591
