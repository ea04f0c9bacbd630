/*
 * Attribute carrying one business entity name, given through the constructor and marked Required
 * for data-annotation validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Silver.Blazor.ExtendedServices
{
    public class BusinessEntityType : Attribute
    {
        [Required]
        public string BusinessEntityName { get; set; }

        public BusinessEntityType(string businessEntityName)
        {
            BusinessEntityName = businessEntityName;
        }
    }
}
