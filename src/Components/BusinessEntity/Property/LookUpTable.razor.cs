/*
 * Renders a DataTable as a clickable HTML lookup grid and reports the chosen row to the parent.
 * OnParametersSet rebuilds AvailableColumns from the table's columns minus the key column, and
 * BuildRenderTree uses that list for both the header cells and each row's cells. When SearchTerm
 * is set, SearchTermIsInRow filters the rows and SearchTermIsInColumn highlights matching cells. A
 * row click runs ThisIsClicked, which sends the texts of the row's key and value columns through
 * OnItemSelection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.BusinessControllers;
using Silver.Services.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Silver.BusinessEntities;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class LookUpTable : SilverSolutionComponentBase
    {
        [Inject] private IAppState appState { get; set; } = null!;
        [Parameter]

        public string KeyColumnName
        {
            // Reading the key column name before it has been supplied throws instead of returning
            // null, and both OnParametersSet and ThisIsClicked read it.
            get => _keyColumnName ?? throw new System.NotImplementedException("KeyColumnName is not set this is required to identify the key column in the lookup");
            set => _keyColumnName = value;
        }
        /// <summary>
        /// OnParametersSet fills this on every parameter update with the column names in table
        /// order, leaving out the key column, so the key is never shown as a column.
        /// </summary>
        public List<string> AvailableColumns  { get; set; }
        [Parameter]

        public string SearchTerm { get; set; }
        private string _keyColumnName { get; set; }
        [Parameter]
        public string ValueColumnName
        {
            get => _valueColumnName ?? throw new System.NotImplementedException("ValueColumnName is not set this is required to identify the key column in the lookup");
            set => _valueColumnName = value;
        }
        private string _valueColumnName { get; set; }
        [Parameter]
        public DataTable SilverLookupTable { get; set; }
        [Parameter] public EventCallback<KeyValuePair<string, string>> OnItemSelection { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null table or one with zero rows shows the translated "No records found!" heading
            // instead. A table whose rows all fail the search still renders the header with an
            // empty body.
            if (SilverLookupTable != null && SilverLookupTable.Rows.Count > 0)
            {
                builder.OpenElement(0, "table");
                builder.AddAttribute(1, "class", "table table-striped table-responsive lookup-table");
                builder.OpenElement(2, "thead");
                builder.OpenElement(3, "tr");
                foreach (var column in AvailableColumns)
                {
                    builder.OpenElement(4, "th");
                    builder.AddAttribute(5, "scope", "col");
                    builder.AddContent(6, appState.Translate(column));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(7, "\n        ");
                builder.OpenElement(8, "tbody");
                foreach (DataRow row in SilverLookupTable.Rows)
                {
                    // Row filtering scans every field in ItemArray, including the key column that
                    // is not displayed, so a row can appear with no highlighted cell.
                    if (SearchTerm is null || SearchTermIsInRow(row))
                    {
                        builder.OpenElement(9, "tr");
                        // The lambda captures this iteration's row, so each rendered table row
                        // reports its own DataRow when clicked.
                        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ThisIsClicked(row)));
                        builder.AddAttribute(11, "class", "sbel-row");
                        foreach (var column in AvailableColumns)
                        {
                            builder.OpenElement(12, "td");
                            // Cells that contain the search term get the bg-warning class. For
                            // example, SearchTerm "ab" and cell "ABC" compare as "abc" containing
                            // "ab", so that cell is highlighted.
                            builder.AddAttribute(13, "class", SearchTermIsInColumn(row[column]) ? "bg-warning" : "");
                            builder.AddContent(14, row[column].ToString());
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(15, "h4");
                builder.AddContent(16, appState.Translate("No records found!"));
                builder.CloseElement();
            }
        }
        
        public async Task ThisIsClicked(DataRow row)
        { 
            // Both column names are read through their throwing getters, so an unset key or value
            // column name fails at click time.
            KeyValuePair<string, string> res = new KeyValuePair<string, string>( row[KeyColumnName].ToString(), row[ValueColumnName].ToString());
            await OnItemSelection.InvokeAsync(res);
        }

        public bool SearchTermIsInRow(DataRow row)
        {
            
            foreach(var column in row.ItemArray)
            {
                if (SearchTermIsInColumn(column))
                {
                    return true;
                }
            }
            return false;
        }

        public bool SearchTermIsInColumn(object obj)
        {
            // The comparison ignores case by lowercasing both sides. A null search term or a null
            // cell value gives false.
            var condition = (SearchTerm is not null && obj is not null && obj.ToString().ToLower().Contains(SearchTerm.ToLower()));
            
            return condition;
        }

        protected override void OnParametersSet()
        {
            // The list is replaced on each parameter set, so a new table never keeps columns from
            // the previous one.
            AvailableColumns = new List<string>();
            if(SilverLookupTable != null)
            {
                
                foreach (DataColumn column in SilverLookupTable.Columns)
                {
                    // Comparing against KeyColumnName throws if it was never set, but only when
                    // the table has at least one column.
                    if (column.ColumnName != KeyColumnName)
                    {
                        AvailableColumns.Add(column.ColumnName);
                    }
                }
            }
        }


    }
}
