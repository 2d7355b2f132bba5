using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


/// <summary>
/// Back end of SecurePlayerPrefs: keeps one string, AES-encrypted with the game's fixed key, in one file under
/// Application.persistentDataPath. It hides the save from casual editing; it is not a secret.
/// </summary>
public class EncryptedFileWriter {

	private const string FILE_NAME = "secureprefs.dat";
	private const string KEY_PHRASE = "Aces_WW2_MOBILE SecurePlayerPrefs";

	private byte[] key;


	public EncryptedFileWriter()
	{
		using (SHA256 sha = SHA256.Create())
		{
			key = sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_PHRASE));
		}
	}


	private string GetFilePath()
	{
		return Path.Combine(Application.persistentDataPath, FILE_NAME);
	}


	/// <summary>
	/// Encrypts the data and replaces the file with it.
	/// </summary>
	public void SaveFile(string _data)
	{
		string path = GetFilePath();

		try
		{
			byte[] plain = Encoding.UTF8.GetBytes(_data ?? string.Empty);
			byte[] cipher;
			byte[] iv;

			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				aes.GenerateIV();
				iv = aes.IV;

				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				}
			}

			byte[] fileData = new byte[iv.Length + cipher.Length];
			Buffer.BlockCopy(iv, 0, fileData, 0, iv.Length);
			Buffer.BlockCopy(cipher, 0, fileData, iv.Length, cipher.Length);

			Directory.CreateDirectory(Path.GetDirectoryName(path));
			string tempPath = path + ".tmp";
			File.WriteAllBytes(tempPath, fileData);
			File.Move(tempPath, path, true);
		}
		catch (Exception e)
		{
			Debug.LogError("EncryptedFileWriter: cannot write " + path + ": " + e.Message);
		}
	}


	/// <summary>
	/// Reads and decrypts the file; "" when there is none (or it cannot be read).
	/// </summary>
	public string LoadFile()
	{
		string path = GetFilePath();

		if (!File.Exists(path))
		{
			return string.Empty;
		}

		try
		{
			byte[] fileData = File.ReadAllBytes(path);

			using (Aes aes = Aes.Create())
			{
				int ivLength = aes.BlockSize / 8;
				if (fileData.Length < ivLength)
				{
					return string.Empty;
				}

				byte[] iv = new byte[ivLength];
				Buffer.BlockCopy(fileData, 0, iv, 0, ivLength);
				aes.Key = key;
				aes.IV = iv;

				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plain = decryptor.TransformFinalBlock(fileData, ivLength, fileData.Length - ivLength);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("EncryptedFileWriter: cannot read " + path + ": " + e.Message);
			return string.Empty;
		}
	}
}
