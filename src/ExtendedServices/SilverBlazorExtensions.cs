/*
 * Extension methods that build navigation paths. An entity uses its own NavigationUrl when that is
 * non-empty, otherwise controller name plus key value. A controller page uses its configuration
 * name, or an empty string when the name is null.
 */
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using System;

namespace Silver.Blazor.ExtendedServices
{
    public static class SilverBlazorExtensions
    {
        public static string GetSbeURl(this SilverBusinessEntity sbe)
        {
            if (String.IsNullOrEmpty(sbe.Data.NavigationUrl))
            {
                // Example: controller name Orders and key value 42 give Orders/42.
                return sbe.Configuration.BusinessControllerName+"/"+sbe.Data.KeyProperty.ValueToString;
            }
            else
            {
                return sbe.Data.NavigationUrl;
            }


        }

        public static string GetSilverControllerPageUrl(this SilverBusinessController sbc)
        {

            return sbc.Configuration.Name??"";
            
        }
    }
}
