/*
 * Shows a kilobyte amount as text in the largest fitting unit from KB up to TB, rounded to
 * Precision decimal places.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.General
{
    public class FileSizeViewer : SilverSolutionComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            __builder.AddContent(1, FormatKilobytes(Kilobytes));
            __builder.CloseElement();
        }

        [Parameter]
        public double Kilobytes { get; set; }
        [Parameter]
        public int Precision { get; set; } = 2;

        private string FormatKilobytes(double kb)
        {
            // Negative sizes show a dash instead of a number.
            if (kb < 0) return "—";

            string[] suffix = { "KB", "MB", "GB", "TB" };
            int i = 0;

            // Divides by 1024 per step and stops at TB, so 1536 becomes 1.5 MB.
            while (kb >= 1024 && i < suffix.Length - 1)
            {
                i++;
                kb /= 1024;
            }

            // Invariant culture keeps a dot as the decimal separator whatever the server locale
            // is.
            return Math.Round(kb, Precision).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + suffix[i];
        }
    }
}
