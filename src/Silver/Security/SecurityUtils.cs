using System.Security.Cryptography;
using System.Text;

namespace Silver.Security;

public static class SecurityUtils
{
    /// <summary>Deterministic hash of a text (SHA-256, upper-case hex): the same on every run and server.</summary>
    public static string HashCode(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value ?? "")));

    internal static byte[] KeyBytes(string key) => SHA256.HashData(Encoding.UTF8.GetBytes(key ?? ""));
}
