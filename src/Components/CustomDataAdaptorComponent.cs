/*
 * Feeds a Syncfusion data grid from a business controller, turning each grid read request into a
 * paged, sorted controller query and returning the rows as dynamic objects. BuildRenderTree
 * publishes the adaptor as a cascading value so the child content can find it. ReadAsync copies
 * the grid's sort list into SortFieldsModel items, resolves the controller by ControllerName and
 * fetches one page with SearchFields, Skip and Take. On failure each error becomes a user
 * notification and null is returned. On success OnSbelUpdate sees the raw list before the rows are
 * converted, and a total count is attached when the grid asks for one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Services;
using SilverExtentions;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Data;

namespace Silver.Blazor.Components
{
    public class CustomDataAdaptorComponent : Syncfusion.Blazor.DataAdaptor<ExpandoObject>
    {
        [Inject]
        private IUserService userService { get; set; }

        [Inject]
        private IControllerService controllerService { get; set; }


        [Parameter]
        public List<SearchFieldModel> SearchFields { get; set; }

        [Parameter]
        [JsonIgnore]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string ControllerName { get; set; }

        [Parameter]
        public Action<SilverBusinessEntityList> OnSbelUpdate { get; set; }

        /// <summary>
        /// The ChildContent is wrapped in a CascadingValue that carries this instance, so
        /// descendants can receive the adaptor through a cascading parameter of this type.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<CustomDataAdaptorComponent>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(3, ChildContent);
            }));
            builder.CloseComponent();
        }

        public override async Task<object> ReadAsync(DataManagerRequest dm, string key = null)
        {
            Console.WriteLine("Custom Adapter ReadAsync");
            Stopwatch sw = new Stopwatch();
            sw.Start();

            List<ExpandoObject> babes;

            // The sort list stays null when the grid sends no sort, and null is passed on to the
            // query unchanged.
            List<SortFieldsModel> sortList = null;
            if (dm.Sorted != null)
            {
                sortList = new List<SortFieldsModel>();
                foreach (Sort item in dm.Sorted)
                {
                    sortList.Add(new SortFieldsModel() { Name = item.Name, Direction = item.Direction });
                }
            }


            var controller = controllerService.GetController(ControllerName);

            // Skip and Take come straight from the grid, so paging happens server side; for
            // example Skip 20 with Take 10 requests the third page of ten rows.
            var obejctList = await controllerService.GetSbelAsync(controller, SearchFields, sortList, dm.Skip, dm.Take);

            // Any error discards the whole result, and each error is shown with its error type
            // name as the title.
            if (obejctList.Errors.Count > 0)
            {
                foreach (var item in obejctList.Errors)
                {
                    userService.SetNotification(new Notification() { Message = item.Message, Title = item.ErrorType.ToString(), TypeOfNotification = INotification.NotificationType.Errorr });
                }

                return null;
            }
            else
            {
                // This is invoked before the projection, so subscribers get the full entity list
                // rather than the dynamic rows.
                OnSbelUpdate?.Invoke(obejctList);

                babes = obejctList.Select(x => x.Data.GetDynamicObject()).ToList();

                // When the pager needs a count, Count is the controller's SelectCount, the total
                // number of matches, not the page length; a 10 row page out of 137 matches reports
                // 137.
                if (dm.RequiresCounts)
                {
                    DataResult ds = new DataResult
                    {
                        Result = babes,

                        Count = obejctList.Base.SelectCount
                    };
                    return ds;
                }
                else
                {
                    return babes;
                }
            }
        }
    }
}
