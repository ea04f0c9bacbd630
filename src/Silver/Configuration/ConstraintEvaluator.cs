/*
 * Each constraint reads the named property's invariant-culture string and compares it with the
 * constraint's Value. A null list passes, and a null record or a missing property compares as an
 * empty string.
 */
using System.Globalization;
using Silver.BusinessEntities;

namespace Silver.Configuration;

/// <summary>Checks an entity against a list of constraints; all must hold (an empty list holds).</summary>
public class ConstraintEvaluator
{
    private readonly List<SilverConstraint> constraints;

    public ConstraintEvaluator(List<SilverConstraint> constraints) => this.constraints = constraints;

    public bool Evaluate(IBusinessEntity data) =>
        constraints == null || constraints.All(c => IsMet(c, data?.Property(c.PropertyName)?.ValueToString));

    private static bool IsMet(SilverConstraint c, string actual)
    {
        actual ??= "";
        string expected = c.Value ?? "";
        // The comparison is numeric when both sides parse as doubles, otherwise case-insensitive
        // ordinal text: "10" against "9" compares as 10 > 9, so GT holds.
        int cmp = double.TryParse(actual, NumberStyles.Any, CultureInfo.InvariantCulture, out double a)
            && double.TryParse(expected, NumberStyles.Any, CultureInfo.InvariantCulture, out double b)
            ? a.CompareTo(b)
            : string.Compare(actual, expected, StringComparison.OrdinalIgnoreCase);
        // A null or unrecognised operator falls back to equality.
        return (c.Operator ?? "EQ").ToUpperInvariant() switch
        {
            "NE" => cmp != 0,
            "GT" => cmp > 0,
            "GE" => cmp >= 0,
            "LT" => cmp < 0,
            "LE" => cmp <= 0,
            _ => cmp == 0
        };
    }
}
