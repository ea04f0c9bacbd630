/*
 * Checks CSV import on a fresh sample copy, once through the /CSVImport page and once by calling
 * SilverCsvManager directly. It then reads the stored Order records back to see what each import
 * switch did. Each test builds and disposes its own context, and Dispose only deletes the copy.
 */
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Silver.Application;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Pages;
using Silver.Services;

namespace Silver.Tests;

/// <summary>/CSVImport and the CSV manager, on a temp copy of the sample (imports write records).</summary>
[Collection(TestApp.Name)]
public class CsvImportTests : IDisposable
{
    private readonly string solutions = TestApp.LoadCopy();
    private string SampleCsv => Path.Combine(solutions, "Sample", "orders-import.csv");

    public void Dispose() => Directory.Delete(solutions, true);

    private static Dictionary<long, Dictionary<string, object>> Orders() =>
        RecordStore.Read(SilverApplication.Instance.Solutions[0], "Order").ToDictionary(r => (long)r["OrderId"]);

    [Fact]
    public void PageUploadsTheCsvMapsItsHeadersAndImports()
    {
        using var context = TestApp.Context(solutions);
        var page = context.Render<CsvImport>();

        page.Find("select").Change(page.FindAll("select option").First(o => o.TextContent == "Orders").GetAttribute("value"));
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText(File.ReadAllText(SampleCsv), "orders-import.csv"));
        var headers = page.FindAll("th");
        // Once spaces and newlines are stripped, each header cell shows the CSV header followed by
        // its mapped property; for example, customer is mapped to Customer.
        Assert.Equal(["OrderIdOrderId", "customerCustomer", "OrderDateOrderDate", "QuantityQuantity", "PricePrice"], headers.Take(5).Select(h => h.TextContent.Replace(" ", "").Replace("\n", "")));
        Assert.Contains("Wayne, Inc.", page.FindAll(".e-grid tbody tr")[1].TextContent);
        var stateCombo = page.Find("th select");
        // Mapping the State column's select to Status makes the sixth header read StateStatus.
        stateCombo.Change(stateCombo.QuerySelectorAll("option").First(o => o.TextContent == "Status").GetAttribute("value"));
        Assert.Equal("StateStatus", page.FindAll("th")[5].TextContent.Replace(" ", "").Replace("\n", ""));
        page.FindAll("input[role=switch]")[1].Change(true);
        page.FindAll("input[role=switch]")[2].Change(true);
        page.Find("button.btn-primary").Click();

        // Retried until the stored orders reflect the import.
        page.WaitForAssertion(() =>
        {
            var orders = Orders();
            Assert.Equal(24, orders.Count);
            Assert.Equal(("Shipped", 5L), ((string)orders[3]["Status"], (long)orders[3]["Quantity"]));
            Assert.Equal(("Wayne, Inc.", 12.25), ((string)orders[24]["Customer"], (double)orders[24]["Price"]));
        });
    }

    /// <summary>
    /// With every switch off, the 23 sample orders stay as they are. Add brings in one new order
    /// (24), and generated ids add a 25th. Update changes order 3 to Shipped with quantity 5
    /// instead of 2.
    /// </summary>
    [Theory]
    [InlineData(false, false, false, 23, "Open")]
    [InlineData(true, false, false, 23, "Shipped")]
    [InlineData(false, true, false, 24, "Open")]
    [InlineData(false, true, true, 25, "Open")]
    [InlineData(true, true, true, 25, "Shipped")]
    public async Task ImportDataFollowsTheSwitches(bool update, bool add, bool generateIds, int count, string status3)
    {
        using var context = TestApp.Context(solutions);
        var controllers = context.Services.GetRequiredService<IControllerService>();
        var manager = new SilverCsvManager(controllers);
        var rows = manager.ParseCsv(File.ReadAllText(SampleCsv), ",", true);
        // Maps CSV headers to property names, renaming the lowercase customer header and the State
        // column.
        var mapped = new Dictionary<string, string> { ["OrderId"] = "OrderId", ["customer"] = "Customer", ["Quantity"] = "Quantity", ["State"] = "Status" };

        await manager.ImportData(controllers.GetController("Orders"), rows, update, add, generateIds, mapped);

        var orders = Orders();
        Assert.Equal(count, orders.Count);
        Assert.Equal(status3, orders[3]["Status"]);
        Assert.Equal(update ? 5L : 2L, orders[3]["Quantity"]);
        // Order 25 exists only when ids are generated.
        Assert.Equal(generateIds ? "Hooli" : null, orders.GetValueOrDefault(25)?["Customer"]);
    }

    /// <summary>
    /// The cases cover a quoted delimiter, doubled quotes and a line break inside quotes, and a
    /// blank line being skipped. They also cover a short row getting an empty field,
    /// Column1/Column2 names without a header, and no rows from a header alone or from empty text.
    /// </summary>
    [Theory]
    [InlineData("a,b\r\n1,\"x, y\"\r\n", ",", true, "a=1|b=x, y")]
    [InlineData("a;b\n\"say \"\"hi\"\"\";\"two\nlines\"", ";", true, "a=say \"hi\"|b=two\nlines")]
    [InlineData("1,2\n\n3\n", ",", false, "Column1=1|Column2=2/Column1=3|Column2=")]
    [InlineData("a,b\n", ",", true, "")]
    [InlineData("", ",", true, "")]
    public void ParseCsvReadsDelimitedAndQuotedFields(string csv, string delimiter, bool header, string expected)
    {
        // Parsing needs no controller service, so null is passed.
        var rows = new SilverCsvManager(null).ParseCsv(csv, delimiter, header);

        Assert.Equal(expected, string.Join("/", rows.Select(r => string.Join("|", r.Select(f => f.Key + "=" + f.Value)))));
    }
}
