// Stand-in for the Syncfusion.Licensing package, written from the project's calls.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    /// <summary>Accepts the call; the stand-in has no license to check, so the key is neither read nor kept.</summary>
    public static void RegisterLicense(string licenseKey)
    {
    }
}
