// Stand-in for the encrypted PlayerPrefs helper (outside code, not available here): values live in
// UnityEngine.PlayerPrefs, encrypted.
// Stored key: "ep_" + the first 16 bytes of SHA-256(UTF-8 of the real key), as lower-case hex; e.g. the
// real key "selectedBoardId" is found under "ep_" + sha256("selectedBoardId")[0..32 hex digits].
// Stored value: a string, Base64 of IV (16 bytes) + AES-256-CBC ciphertext of "<i|f>|<real key>|<value>"
// + the first 16 bytes of HMAC-SHA256(IV + ciphertext) as checksum; both keys are constants below.
// A missing, unreadable or tampered value, or one of the other type, reads as the default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    const int IvSize = 16, MacSize = 16;
    static readonly byte[] CipherKey = SHA256.HashData(Encoding.UTF8.GetBytes("stand-in prefs cipher key"));
    static readonly byte[] MacKey = SHA256.HashData(Encoding.UTF8.GetBytes("stand-in prefs checksum key"));

    static string StoredKey(string key)
    {
        return "ep_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)), 0, 16).ToLowerInvariant();
    }

    static void Set(string key, string type, string value)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = CipherKey;
            byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(type + "|" + key + "|" + value), iv);
            byte[] data = new byte[IvSize + cipher.Length + MacSize];
            iv.CopyTo(data, 0);
            cipher.CopyTo(data, IvSize);
            Array.Copy(HMACSHA256.HashData(MacKey, data.AsSpan(0, IvSize + cipher.Length)), 0, data, IvSize + cipher.Length, MacSize);
            PlayerPrefs.SetString(StoredKey(key), Convert.ToBase64String(data));
        }
    }

    /// <summary>The stored value of that type under that key, or null.</summary>
    static string Get(string key, string type)
    {
        string stored = PlayerPrefs.GetString(StoredKey(key), null);
        if (string.IsNullOrEmpty(stored))
            return null;
        try
        {
            byte[] data = Convert.FromBase64String(stored);
            int cipherLength = data.Length - IvSize - MacSize;
            if (cipherLength <= 0)
                return null;
            byte[] mac = HMACSHA256.HashData(MacKey, data.AsSpan(0, IvSize + cipherLength));
            if (!CryptographicOperations.FixedTimeEquals(mac.AsSpan(0, MacSize), data.AsSpan(IvSize + cipherLength, MacSize)))
                return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = CipherKey;
                string plain = Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(IvSize, cipherLength), data.AsSpan(0, IvSize)));
                string prefix = type + "|" + key + "|";
                return plain.StartsWith(prefix, StringComparison.Ordinal) ? plain.Substring(prefix.Length) : null;
            }
        }
        catch (FormatException)
        {
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        return int.TryParse(Get(key, "i"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }

    public static float GetFloat(string key, float defaultValue)
    {
        float value;
        return float.TryParse(Get(key, "f"), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static bool HasKey(string key) { return PlayerPrefs.HasKey(StoredKey(key)); }
}
