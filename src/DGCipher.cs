/*
 * Encrypts the JSON sent in the params form field of every game server request.
 * AES-256-CBC with PKCS7 padding and the key below; a random IV is put in front of the
 * ciphertext and the whole is Base64 encoded.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class DGCipher
{
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("dg-params-key-0123456789abcdefgh");

    public static string EncryptParam(string param)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(param), aes.IV);
            byte[] packet = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, packet, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, packet, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(packet);
        }
    }
}
