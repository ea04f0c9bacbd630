/*
 * Describes one property of a custom component. The name, type name and required flag are fixed by
 * the constructor and read-only afterwards, while BusinessEntityType and Type stay settable.
 */
using System;

namespace Silver.Blazor.Models
{
    public class CustomComponentPropertyInfo
    {
        public CustomComponentPropertyInfo(string name, string propertyTypeName, bool required,Type type)
        {
            Name = name;
            PropertyTypeName = propertyTypeName;
            Required = required;
            Type=type;
            
        }
        public string Name {  get; }
        public string PropertyTypeName {  get; }
        public bool Required { get; }

        public string BusinessEntityType {  get; set; }

        public Type Type { get; set; }

    }
}
