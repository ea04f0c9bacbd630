/*
 * Renders an expandable tree of an object's public properties, found by reflection, in which each
 * node is a BusinessEntityTreeViewModel. A click on a node runs WalkThorough once to fill its
 * Child list and toggle IsSelected. The next render then nests one BusinessEntityViewer per child
 * and hands it that child's view model. A root instance with no view model from its parent builds
 * its own in OnParametersSet, and only that self-built model is replaced when BusinessEntity
 * changes.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Models;
using Silver.BusinessEntities;
namespace Silver.Blazor.Components.General;
public class BusinessEntityDataViewer : SilverSolutionComponentBase
{
    [Parameter]
    public IBusinessEntity? BusinessEntity { get; set; }
    [Parameter]
    public string? DisplayText { get; set; }
    [Parameter]
    public BusinessEntityTreeViewModel? BusinessEntityViewModel { get; set; }
    /// <summary>
    /// The view model this instance built itself, kept to tell it apart from one passed in by a
    /// parent viewer.
    /// </summary>
    private BusinessEntityTreeViewModel? _ownViewModel;

    protected override void OnParametersSet()
    {
        // Rebuilds the model when none was passed, or when this instance owns it and
        // BusinessEntity is now a different reference, so a parent-supplied child model is never
        // replaced here.
        if (BusinessEntityViewModel == null || (BusinessEntityViewModel == _ownViewModel && !ReferenceEquals(BusinessEntityViewModel.Value, BusinessEntity)))
        {
            // The root node's Path and label are both DisplayText, so child paths start from it.
            BusinessEntityViewModel = _ownViewModel = new BusinessEntityTreeViewModel() { Path = DisplayText, Value = BusinessEntity, PropertyName = DisplayText };
        }
        
        base.OnParametersSet();
    }
    private void WalkThorough()
    {
        // A non-null Child marks a node as already walked, so later clicks return here without any
        // change. Values of simple types have no properties worth listing and are never expanded.
        if (BusinessEntityViewModel.Child != null || (BusinessEntityViewModel.Value != null && IsPrimitiveDataType(BusinessEntityViewModel.Value.GetType())))
        {
            return;
        }
        BusinessEntityViewModel.IsSelected = !BusinessEntityViewModel.IsSelected;
        // Set before the null check, so a node whose Value is null still counts as walked and
        // renders an empty child container.
        BusinessEntityViewModel.Child = [];
        object obj = BusinessEntityViewModel.Value;
        if (obj == null)
        {
            return;
        }
        Type type = obj.GetType();
        PropertyInfo[] properties = type.GetProperties();
        foreach (PropertyInfo property in properties)
        {
            object value;
            // Indexers need arguments and can't be read with GetValue(obj), so they are skipped.
            if (property.GetIndexParameters().Length > 0)
            {
                continue;
            }
            try
            {
                value = property.GetValue(obj);
            }
            catch
            {
                // A getter that throws only drops that property, so one failing property does not
                // break the rest of the walk.
                continue;
            }
            // For example, parent Path "Order" and property "Customer" give "Order.Customer",
            // while an empty parent Path gives just "Customer".
            string path = string.IsNullOrEmpty(BusinessEntityViewModel.Path) ? property.Name : BusinessEntityViewModel.Path + "." + property.Name;
            var child = new BusinessEntityTreeViewModel { Path = path, PropertyName = property.Name, Value = value, IsSelected = false };
            BusinessEntityViewModel.Child.Add(child);
        }
        return;
    }
    private bool IsPrimitiveDataType(Type type)
    {
        // string, DateTime, decimal and Guid are not primitive to the runtime, so they are listed
        // here by hand.
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(int) || type == typeof(bool) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(Guid);
    }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (BusinessEntityViewModel != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "debug-businessEntity hand");
            // Blazor re-renders this component after the click handler runs, and that render shows
            // the children just added.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, WalkThorough));
            builder.AddContent(5, BusinessEntityViewModel.PropertyName);
            builder.AddMarkupContent(6, " ");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "ms-1");
            builder.AddContent(9, "->");
            builder.CloseElement();
            builder.CloseElement();
            if (BusinessEntityViewModel.IsSelected)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "d-flex flex-column");
                foreach (var child in BusinessEntityViewModel.Child)
                {
                    builder.OpenComponent<BusinessEntityDataViewer>(12);
                    // The child also gets the root's BusinessEntity, but because it receives a
                    // non-null view model, its OnParametersSet keeps that model and draws from
                    // child.Value.
                    builder.AddComponentParameter(13, "BusinessEntity", BusinessEntity);
                    builder.AddComponentParameter(14, "DisplayText", child.PropertyName);
                    builder.AddComponentParameter(15, "BusinessEntityViewModel", child);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
