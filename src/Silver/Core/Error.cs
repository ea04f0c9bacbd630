/*
 * An error message with an Error or Warning severity, collected in Errors; ErrorType defaults to
 * Error.
 */
namespace Silver.Core;

/// <summary>One error reported by the core.</summary>
public class Error
{
    public Error() { }

    public Error(string message) => Message = message;

    public string Message { get; set; }

    public ErrorTypes ErrorType { get; set; }
}

public enum ErrorTypes
{
    Error,
    Warning
}

public class Errors : List<Error>
{
}
