using Microsoft.AspNetCore.Components;
using Silver.BusinessControllers;
using Silver.Blazor.Models;
using Silver.Services;
using Silver.Blazor.Components;
using System.Dynamic;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Pages;

public partial class CsvImport
{
    [Inject]
    private ISilverCsvManager silverCsvManager { get; set; }
    [Inject]
    private IControllerService controllerService { get; set; }

    [Inject]
    private IAppState appState { get; set; }

    private string csv;
    private bool includeHeader = true;
    private List<string> columns;
    private SilverBusinessController SelectedController;
    /// <summary>
    /// Keys are CSV column names and values are entity property names. Each property maps to at
    /// most one column.
    /// </summary>
    private Dictionary<string, string> MappedColumns;
    private List<string> AvailableColumns;

    private List<ExpandoObject> csvExpandoObjectList;

    private List<SilverBlazorComboBoxModel> businessControllersList;
    private string controllerName;
    private string delimiter = ",";

    protected override void OnInitialized()
    {
        var controllersName = controllerService.GetControllersName();
        businessControllersList = controllersName.Select(control => new SilverBlazorComboBoxModel()
        {
            ComboText = control,
            ComboValue = control
        }).ToList();

        // These start empty so the header mapping component never receives null before a file is
        // loaded.
        MappedColumns = new Dictionary<string, string>();
        AvailableColumns = new List<string>();
    }

    /// <summary>
    /// Toggling re-parses the CSV, because the first line switches between header and data.
    /// </summary>
    public bool IncludeHeader
    {
        get { return includeHeader; }
        set
        {
            includeHeader = value;
            CsvToDataTable();
            StateHasChanged();
        }
    }
    public bool UpdateRow { get; set; }
    public bool AddRows { get; set; }
    public bool GenerateIdsIfNotExist { get; set; }
    /// <summary>
    /// Every change re-parses the whole CSV and resets the mappings.
    /// </summary>
    public string Delimiter
    {
        get { return delimiter; }
        set
        {
            delimiter = value;
            CsvToDataTable();
            StateHasChanged();
        }
    }

    private void ValueChange(Syncfusion.Blazor.Inputs.UploadChangeEventArgs arg)
    {
        var stream = arg.Files[0].Stream;
        // The uploaded stream is rewound so the whole file is read. Only the first file is used.
        stream.Position = 0;
        StreamReader streamReader = new StreamReader(stream);
        csv = streamReader.ReadToEnd();

        CsvToDataTable();
    }

    private void BusinessControllerChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, SilverBlazorComboBoxModel> args)
    {
        SelectedController = controllerService.GetController(args.Value);
        // when changed the controller it should update the available columns and set the MappedColumns again
        UpdateAvailableColumns();
        // Re-parsing here auto-maps the existing file's headers against the new entity.
        if (this.csv != null)
            CsvToDataTable();
    }

    /// <summary>
    /// Lists the entity's properties not yet used as a mapped value, so one property cannot be
    /// offered twice.
    /// </summary>
    private void UpdateAvailableColumns()
    {
        AvailableColumns = new List<string>();
        if (SelectedController != null)
        {
            // get all the available columns from business entity and remove the Mapped columns.
            foreach (var e in SelectedController.MainBusinessEntity.Data.Properties.Where(x => !MappedColumns.ContainsValue(x.BaseMappingBaseEntityPropertyName)))
            {
                AvailableColumns.Add(e.BaseMappingBaseEntityPropertyName);
            }
        }
    }

    private void CsvToDataTable()
    {
        csvExpandoObjectList = new List<ExpandoObject>();
        if (csv != null)
        {
            // Re-parsing discards every manual mapping, so changing the delimiter or header switch
            // rebuilds mappings from auto-matching alone.
            MappedColumns = new Dictionary<string, string>();
            columns = new List<string>();
            csvExpandoObjectList = silverCsvManager.ParseCsv(csv, delimiter, includeHeader);

            // Column names come from the first row's keys only. With no rows, the empty
            // ExpandoObject leaves the column list empty.
            foreach (var item in csvExpandoObjectList.FirstOrDefault() ?? new ExpandoObject())
            {
                columns.Add(item.Key);
                // try to match headers with buiness entity modelColumn and add them in MappedColumns
                MapColumn(item.Key);
            }
            UpdateAvailableColumns();
        }
    }



    private void MapColumn(string columnName)
    {
        // Auto-mapping needs a selected controller. A file parsed before one is chosen gets no
        // mappings.
        if (SelectedController != null && !MappedColumns.ContainsKey(columnName))
        {
            // Matching ignores case. The value stored is the entity's own spelling, so a header
            // "name" maps to property "Name".
            var item = SelectedController.MainBusinessEntity.Data.Properties.Where(x => x.BaseMappingBaseEntityPropertyName.ToLower() == columnName.ToLower()).FirstOrDefault();
            if (item != null)
            {
                MappedColumns.Add(columnName, item.BaseMappingBaseEntityPropertyName);
            }
        }
    }

    /// <summary>
    /// Adds or overwrites the property's mapping, then rebuilds AvailableColumns so the property
    /// leaves the choices offered for other columns.
    /// </summary>
    private void MappedValueChanged(KeyValuePair<string, string> newValue)
    {
        // establecer nueva equivalencia columna delegado - columna csv
        if (MappedColumns.ContainsKey(newValue.Key))
        {
            MappedColumns[newValue.Key] = newValue.Value;
        }
        else
        {
            MappedColumns.Add(newValue.Key, newValue.Value);
        }
        UpdateAvailableColumns();

        StateHasChanged();
    }

    /// <summary>
    /// Removing the mapping puts the property back into AvailableColumns.
    /// </summary>
    private void MappedColumnCleared(string column)
    {
        // Clear the mapped values when it's clean the available columns available.
        MappedColumns.Remove(column);
        UpdateAvailableColumns();
        StateHasChanged();
    }

    private async Task StartImporting()
    {
        await silverCsvManager.ImportData(SelectedController, csvExpandoObjectList, UpdateRow, AddRows, GenerateIdsIfNotExist, MappedColumns);
    }

    /// <summary>
    /// Returns true when the import button must stay disabled: no add/update mode chosen, no file,
    /// no parsed rows, or no mapped columns. Each failed check clears valid.
    /// </summary>
    private bool IsInvalidImport()
    {
        var valid = true;

        if (!AddRows && !UpdateRow)
        {
            valid = false;
        }

        if (csv == null)
        {
            valid = false;
        }

        if (csvExpandoObjectList == null || csvExpandoObjectList.Count == 0)
        {
            valid = false;
        }

        if (MappedColumns == null || MappedColumns.Count == 0)
        {
            valid = false;
        }

        return !valid;
    }
}
