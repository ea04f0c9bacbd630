using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Models;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Services;
using System;
using System.ComponentModel;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// The embedded component renders inside an ErrorBoundary. An exception it throws while
    /// rendering shows the boundary's error content instead of failing the surrounding page.
    /// </summary>
    public class EmbeddedComponent : SilverSolutionComponentBase
    {
        // Bool to controls displaying of exceptions
        private bool isValid { get; set; } = true;
        // Holds any exceptions
        private List<string> exceptionMessages = new List<string>();

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.ErrorBoundary>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                if (ComponentInfo != null)
                {
                    __builder2.OpenElement(2, "div");
                    // isValid is read here before GetComponent runs on the next line, so this
                    // class reflects the previous render. The error div below reads the value set
                    // during this render.
                    __builder2.AddAttribute(3, "class", isValid ? "" : "d-none");
                    __builder2.AddContent(4, GetComponent());
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(5, "\n        ");
                    __builder2.OpenElement(6, "div");
                    __builder2.AddAttribute(7, "title", DisplayExceptionMessages());
                    __builder2.AddAttribute(8, "class", "bg-danger text-white " + (isValid ? "d-none" : ""));
                    __builder2.AddAttribute(9, "style", "cursor:help;");
                    __builder2.OpenElement(10, "span");
                    __builder2.AddContent(11, ComponentInfo.Name);
                    __builder2.AddMarkupContent(12, " failed to render!\n            ");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }

        [Parameter] public string ComponentName { get; set; }
        [Parameter] public List<Parameter> Properties { get; set; }
        [Parameter] public CustomComponentInfo ComponentInfo { get; set; }
        [Inject] private IUserService userService { get; set; } = null!;

        /// <summary>
        /// Returns a render fragment that renders the embedded component and passes in the parameters to the component
        /// If the component type cannot be found nothing is rendered
        /// </summary>
        private RenderFragment GetComponent() => builder =>
        {
            // When no type is found, nothing is rendered, and isValid and exceptionMessages keep
            // their last values.
            var t = GetMyType();

            // isValid stays true until an exception is caught
            if (t != null)
            {
                // Reset on every render so errors from an earlier render don't persist.
                isValid = true;

                // Clear any exceptions
                exceptionMessages.Clear();

                builder.OpenComponent(0, t);
                foreach (var prop in Properties)
                {
                    // Properties are matched to ComponentInfo by exact, case-sensitive name.
                    // Unknown names and entries without a Type are skipped.
                    var propType = ComponentInfo.Properties.Any(x=>x.Name == prop.PropertyName)? ComponentInfo.Properties.FirstOrDefault(x => x.Name == prop.PropertyName).PropertyTypeName : null;
                    if(propType is null)
                    {
                        continue;
                    }
                    Type conversionType = ComponentInfo.Properties.First(x => x.Name == prop.PropertyName).Type;
                    if (conversionType is null)
                    {
                        continue;
                    }
                    // Try is wrapped in try/catch to allow for the displaying of errors
                    try
                    {

                        // Use a TypeConverter to convert the parameter type from a string to the correct the type
                        TypeConverter converter = TypeDescriptor.GetConverter(conversionType);

                        // Wrapping in try catch to allow for the displaying of errors
                        try
                        {
                            // Verify that the conversion is valid
                            if (converter != null && !string.IsNullOrEmpty(prop.Value))
                            {
                                // Add the property and convert it to the correct
                                builder.AddAttribute(1, prop.PropertyName, converter.ConvertFromString(prop.Value));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Displaying errors
                            Console.WriteLine(ex.Message);
                            // A failed conversion drops only this parameter. The rest are still
                            // passed and the component still renders.
                            isValid = false;
                            exceptionMessages.Add(prop.PropertyName + " Property Error => " + ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Displaying errors
                        Console.WriteLine(ex.Message);
                        isValid = false;
                        exceptionMessages.Add(prop.PropertyName + " Property Error => " + ex.Message);
                    }
                }

                builder.CloseComponent();
            }
        };
        /// <summary>
        /// GetType method, get the type of the component based on the name passed in
        /// </summary>

        private Type GetMyType()
        {
            if (ComponentName is not null)
            {
                // Without an assembly-qualified name, Type.GetType searches only the calling
                // assembly and the core library. The loaded assemblies are therefore scanned next,
                // and the first match wins.
                Type type = Type.GetType(ComponentName);

                if (type != null)
                    return type;

                // If you cannot find the type so far check the assemblies themselves
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // Get the type from the assembly
                    type = assembly.GetType(ComponentName);
                    if (type != null)
                        return type;
                }

            }

            // If the type is not found return null
            return null;
        }
        /// <summary>
        /// Builds the tooltip text with one line per message, e.g. "1 - Size Property Error =&gt;
        /// ... \n". Returns an empty string when there are no errors.
        /// </summary>
        private string DisplayExceptionMessages()
        {
            string returnVal = "";
            int x = 0;

            foreach (var errorMessage in exceptionMessages)
            {
                x++;
                returnVal += $"{x} - {errorMessage} \n";
            }

            return returnVal;
        }
    }
}
