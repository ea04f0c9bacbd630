using Silver.Application;
using Silver.Configuration;

namespace Silver.Services;

/// <summary>The building menu of the current solution: floors, rooms and controller links.</summary>
public interface IBuildingMenuService
{
    IEnumerable<Floor> GetFloors();
    bool ValidateFloor(Floor floor);
    bool ValidateRoom(Room room);
    bool ValidateController(ControllerReference controller);
    bool IsRootLink(Floor floor);
    bool IsRootLink(Room room);
    IEnumerable<ControllerReference> GetRootControllers(Floor floor);
    IEnumerable<ControllerReference> GetRootControllers(Room room);
    bool IsBlank(ControllerReference controller);
    List<OmniBoxSearch> GetOmniBoxSearches(string controllerName);
}

/// <summary>Reads the solution's BuildingConfiguration. A floor or room without a UiName shows its links directly.</summary>
public class BuildingMenuService(ISolutionService solutionService) : IBuildingMenuService
{
    private BuildingConfiguration Building => solutionService.GetCurrentSolution()?.BuildingConfiguration;

    public IEnumerable<Floor> GetFloors() => Building?.Floors ?? [];
    public bool ValidateFloor(Floor floor) => floor != null;
    public bool ValidateRoom(Room room) => room != null;
    public bool ValidateController(ControllerReference controller) => controller != null;
    public bool IsRootLink(Floor floor) => string.IsNullOrEmpty(floor.UiName);
    public bool IsRootLink(Room room) => string.IsNullOrEmpty(room.UiName);
    public IEnumerable<ControllerReference> GetRootControllers(Floor floor) => floor.Rooms.Where(ValidateRoom).SelectMany(GetRootControllers);
    public IEnumerable<ControllerReference> GetRootControllers(Room room) => room.ControllerList.SelectMany(l => l.Controllers).Where(ValidateController);

    /// <summary>True for a link to an outside address (no controller, an absolute AlternateURL).</summary>
    public bool IsBlank(ControllerReference controller) =>
        string.IsNullOrEmpty(controller.ControllerName) && Uri.TryCreate(controller.AlternateURL, UriKind.Absolute, out _);

    /// <summary>The searches of that controller, or all of them for null.</summary>
    public List<OmniBoxSearch> GetOmniBoxSearches(string controllerName) =>
        (Building?.OmniBoxSearches ?? []).Where(s => controllerName == null || s.BusinessController == controllerName).ToList();
}
