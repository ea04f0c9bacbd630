/*
 * Node of a tree over business entity data. It holds the path, property name, value and value
 * text, the selection state and type flags.
 */
using System.Collections.Generic;

namespace Silver.Blazor.Models
{
    public class BusinessEntityTreeViewModel
    {
        public string Path {get; set;}
        public  object Value {get; set;}
        public string PropertyName { get; set; }
        public string ValueToString { get; set; }
        
        /// <summary>
        /// No initializer, so this stays null until assigned.
        /// </summary>
        public List<BusinessEntityTreeViewModel> Child { get; set; } 
        public bool IsSelected { get; set; }

        public bool IsPrimitiveDataType { get; set; }
        public bool IsBooleanType { get; set; }

        public bool IsDataType { get; set; }


    }


}
