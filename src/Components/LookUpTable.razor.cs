/*
 * Backs a lookup table component. Rows of the bound DataTable are matched by a case-insensitive
 * substring search of SearchTerm against every cell. Clicking a row sends that row's key and value
 * cells, as strings, to the parent through OnItemSelection. KeyColumnName and ValueColumnName must
 * be set before a row is clicked, because their getters throw when unset.
 */
using System.Data;
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;


namespace Silver.Blazor.Components
{
    public partial class LookUpTable
    {
        [Parameter]
        public string KeyColumnName { get => _keyColumnName ?? throw new NotImplementedException("KeyColumnName is not set this is required to identify the key column in the lookup"); set => _keyColumnName = value; }

        [Parameter]
        public string SearchTerm { get; set; }

        private string? _keyColumnName { get; set; }

        [Parameter]
        public string ValueColumnName { get => _valueColumnName ?? throw new NotImplementedException("ValueColumnName is not set this is required to identify the key column in the lookup"); set => _valueColumnName = value; }

        private string? _valueColumnName { get; set; }

        [Parameter]
        public DataTable SilverLookupTable { get; set; }

        [Parameter]
        public EventCallback<KeyValuePair<string, string>> OnItemSelection { get; set; }

        [Inject]
        private IAppState appState { get; set; }
        public async Task ThisIsClicked(DataRow row)
        {
            // A null cell comes back as DBNull.Value, whose ToString is an empty string, so the
            // pair gets "" rather than null.
            var res = KeyValuePair.Create(row[KeyColumnName].ToString(), row[ValueColumnName].ToString());

            await OnItemSelection.InvokeAsync(res);
        }
        public bool SearchTermIsInRow(DataRow row)
        {
            // Stops at the first matching cell, so a row with no cells, or any row while
            // SearchTerm is null, yields false.
            foreach (var item in row.ItemArray)
            {
                if (SearchTermIsInColumn(item))
                {
                    return true;
                }
            }

            return false;
        }
        public bool SearchTermIsInColumn(object obj)
        {
            // Both sides are lowered, so the cell "Abc" matches the term "bC". An empty term
            // matches every non-null cell, including DBNull, whose text is "".
            if (this.SearchTerm != null && obj != null && obj.ToString().ToLower().Contains(this.SearchTerm.ToLower()))
            {
                return true;
            }
            else
                return false;

        }
    }
}
