/*
 * Describes a component type. The Type is fixed by the constructor and can be reset only within
 * this assembly, while the names, description and property list are set afterwards.
 */
using System;
using System.Collections.Generic;

namespace Silver.Blazor.Models
{
    public class CustomComponentInfo
    {
        public CustomComponentInfo(Type type)
        {
            Type = type;
        }

        public string Name { get; set; }
        public string FullName { get; set; }
        public string ComponentName { get; set; }
        public string ComponentDescription { get; set; }
        public List<CustomComponentPropertyInfo> Properties { get; set; }
        public Type Type { get; internal set; }
    }
}
