using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;

namespace Silver.Security;

public interface IDecryptor
{
    string Decrypt(string cipher);
}

/// <summary>Inverse of <see cref="Encryptor"/> with the same key; throws on a wrong key or altered text.</summary>
public class Decryptor(string key) : IDecryptor
{
    public string Decrypt(string cipher)
    {
        var bytes = Base64Url.DecodeFromChars(cipher);
        if (bytes.Length < 28) throw new CryptographicException("The encrypted text is too short.");
        var plain = new byte[bytes.Length - 28];
        using var aes = new AesGcm(SecurityUtils.KeyBytes(key), 16);
        aes.Decrypt(bytes.AsSpan(0, 12), bytes.AsSpan(28), bytes.AsSpan(12, 16), plain);
        return Encoding.UTF8.GetString(plain);
    }
}
