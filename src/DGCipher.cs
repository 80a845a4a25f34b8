using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts request parameters for the game's server: AES (CBC, PKCS7) with this class's own key,
/// returned as Base64 text.
/// </summary>
public class DGCipher
{
	private static readonly byte[] Key = Encoding.UTF8.GetBytes("DGCipher-ParamKey-32bytes-000001");
	private static readonly byte[] IV = Encoding.UTF8.GetBytes("DGCipher-IV-0001");

	public static string EncryptParam(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.IV = IV;
			byte[] data = Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
		}
	}
}
