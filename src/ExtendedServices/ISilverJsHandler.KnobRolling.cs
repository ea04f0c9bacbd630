/*
 * Part of the JavaScript handler interface: starts watching knob rolling for an id.
 */
namespace Silver.Blazor.ExtendedServices;
public partial interface ISilverJsHandler
{
    public Task WatchKnobRolling(string id);
}
