using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;

namespace Silver.Security;

public interface IEncryptor
{
    string Encrypt(string plain);
}

/// <summary>AES-GCM encryption with a key derived from a text; the result is URL-safe base64 of nonce, tag and cipher text.</summary>
public class Encryptor(string key) : IEncryptor
{
    public string Encrypt(string plain)
    {
        var data = Encoding.UTF8.GetBytes(plain ?? "");
        var result = new byte[12 + 16 + data.Length];
        var nonce = result.AsSpan(0, 12);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(SecurityUtils.KeyBytes(key), 16);
        aes.Encrypt(nonce, data, result.AsSpan(28), result.AsSpan(12, 16));
        return Base64Url.EncodeToString(result);
    }
}
