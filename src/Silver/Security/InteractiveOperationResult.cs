namespace Silver.Security;

/// <summary>Outcome of an operation run with interactive sign-in: its value, or the problem that stopped it.</summary>
public class InteractiveOperationResult<T>
{
    public bool Succeeded { get; set; }
    public T Value { get; set; }
    public OutgoingAuthorizationProblemException Problem { get; set; }
}
