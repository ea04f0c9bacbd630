/*
 * Renders the header cell for one source column in a column-mapping screen. It shows the column
 * name, then either its current mapping with a clear button or a combo box of target columns. The
 * component keeps no mapping state: it reads MappedColumns and reports changes through OnChange
 * and OnCleared, so the parent must update the dictionary and re-render.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.DropDowns;

namespace Silver.Blazor.Components
{
    public class CsvImportHeaderMapping : ComponentBase
    {
        [Inject]
        private ExtendedServices.IAppState appState { get; set; }

        [Parameter]
        public string Column { get; set; }

        [Parameter]
        public List<string> AvailableColumns { get; set; }

        [Parameter]
        public Dictionary<string, string> MappedColumns { get; set; }

        [Parameter]
        public EventCallback<string> OnCleared { get; set; }

        [Parameter]
        public EventCallback<KeyValuePair<string, string>> OnChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Click and keydown events stop at this element, so using the mapping controls does
            // not trigger handlers on enclosing elements.
            builder.AddEventStopPropagationAttribute(1, "onclick", true);
            builder.AddEventStopPropagationAttribute(2, "onkeydown", true);
            builder.OpenElement(3, "div");
            builder.AddContent(4, Column);
            builder.CloseElement();
            // Requires both MappedColumns and Column to be non-null, because ContainsKey fails on
            // a null dictionary or a null key.
            if (MappedColumns.ContainsKey(Column))
            {
                builder.OpenElement(5, "div");
                builder.OpenElement(6, "span");
                builder.AddContent(7, MappedColumns[Column]);
                builder.CloseElement();
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "class", "btn btn-default");
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCleared.InvokeAsync(Column)));
                builder.AddAttribute(12, "title", appState.Translate("Clear"));
                builder.AddMarkupContent(13, "<i class=\"fas fa-times\"></i>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<SfComboBox<string, string>>(14);
                builder.AddAttribute(15, "DataSource", AvailableColumns);
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<ComboBoxEvents<string, string>>(17);
                    content.AddAttribute(18, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, ColumnMappingChanged));
                    content.CloseComponent();
                }));
                // Keying the combo by Column makes Blazor create a fresh combo when this position
                // is rendered for another column, instead of carrying over the previous combo's
                // state.
                builder.SetKey(Column);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private void ColumnMappingChanged(ChangeEventArgs<string, string> args)
        {
            // Example: choosing "Email" in the combo for column "E-mail address" raises OnChange
            // with key "E-mail address" and value "Email".
            var kvp = KeyValuePair.Create<string, string>(Column, args.Value);
            OnChange.InvokeAsync(kvp);
        }
    }
}
