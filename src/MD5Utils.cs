using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// MD5 of a file, as the bytes the portrait messages carry (empty when the file is missing).
/// </summary>
public static class MD5Utils
{
    public static List<byte> GetMD5Bytes(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return new List<byte>();
        using (MD5 md5 = MD5.Create())
        using (FileStream stream = File.OpenRead(path))
        {
            return new List<byte>(md5.ComputeHash(stream));
        }
    }

    /// <summary>The MD5 as lower-case hex.</summary>
    public static string ToHex(List<byte> md5)
    {
        return md5 == null ? string.Empty : BitConverter.ToString(md5.ToArray()).Replace("-", "").ToLowerInvariant();
    }
}
