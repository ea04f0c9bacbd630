using Microsoft.AspNetCore.Components.Server.Circuits;

namespace Silver.Blazor.ExtendedServices;

/// <summary>
/// The circuit of the current scope, set by AppCircuitHandler when the circuit opens.
/// </summary>
public class CircuitContext
{
    public Circuit Circuit { get; set; }
}

public class AppCircuitHandler(CircuitContext context) : CircuitHandler
{
    public override Task OnCircuitOpenedAsync(Circuit circuit, CancellationToken cancellationToken)
    {
        context.Circuit = circuit;
        return Task.CompletedTask;
    }
}
