using Silver.BusinessEntities;
using Silver.Core;

namespace Silver.BusinessControllers;

/// <summary>A business controller: the configuration, main entity, main list and methods of one module.</summary>
public class SilverBusinessController
{
    public BusinessControllerConfiguration Configuration { get; set; }

    public string Name => Configuration?.Name;

    /// <summary>Name of the list configuration the controller was opened with (null for the main list).</summary>
    public string BusinessEntityListName { get; set; }

    public SilverBusinessEntity MainBusinessEntity { get; set; }

    public SilverBusinessEntityList MainList { get; set; }

    public List<BusinessControllerExtendedMethod> ExtendedMethods { get; set; } = new();

    public Errors Errors { get; set; } = new();

    public SilverBusinessEntityList InstantiateSilverBusinessEntityList(BusinessEntityListConfiguration configuration) =>
        new() { Configuration = configuration };

    public SilverBusinessEntity InstantiateSilverBusinessEntity(SilverBusinessEntityConfiguration configuration) =>
        new() { Configuration = configuration };

    /// <summary>New entity data with the properties of the main entity and no values.</summary>
    public IBusinessEntity InstantiateBusinessEntity(BusinessEntityConfiguration configuration, bool newEntity)
    {
        var template = MainBusinessEntity?.Data?.Properties ?? new List<BusinessEntityProperty>();
        return new BusinessEntity
        {
            Configuration = configuration,
            EditMode = newEntity ? EditModes.New : EditModes.Edit,
            Properties = template.Select(p => new BusinessEntityProperty
            {
                Mapping = p.Mapping,
                Base = p.Base,
                Required = p.Mapping?.Input?.Required ?? false,
                ReadOnly = p.Mapping?.Input?.ReadOnly ?? false,
                HideFromUI = p.Mapping?.HideFromUI ?? false
            }).ToList()
        };
    }

    /// <summary>True when the method is defined once on this controller, whose main entity is the one named.</summary>
    public bool ExtendedMethodIsUniqueToBusinessEntity(string methodName, string businessEntityName) =>
        MainBusinessEntity?.Configuration?.Name == businessEntityName && ExtendedMethods.Count(x => x.Name == methodName) == 1;

    /// <summary>Whether the named extended method applies to the entity.</summary>
    public bool PreValidateExtendedMethod(SilverBusinessEntity sbe, string methodName) =>
        sbe?.Data != null && ExtendedMethods.Any(x => x.Name == methodName);

    /// <summary>Evaluates the button state of the extended methods for the entity; the evaluation belongs to the method evaluator service.</summary>
    public void PreValidateSbeMethods(SilverBusinessEntity sbe)
    {
    }

    /// <summary>Selects the linked lists of the entity with the given key; the records are read by the controller service.</summary>
    public void DataBindSelective(string keyValue, string businessEntityName)
    {
    }

    /// <summary>Binds linked list <paramref name="index"/> to the entity with the given key; the records are read by the controller service.</summary>
    public void DataBindLinkedList(string keyValue, string businessEntityName, int index)
    {
    }
}
