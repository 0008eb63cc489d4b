using System;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Console
{
	/// <summary>
	/// What the forms share: the string resources, warnings and the stored form of a password.
	/// </summary>
	public class Global
	{
		public static ResourceManager strings = new ResourceManager("Console.Strings", typeof(Global).Assembly);

		public static void ShowWarning(string msg)
		{
			MessageBox.Show(msg, strings.GetString("DS_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// The text stored for a password: AES keyed by the SHA-256 of key, with a random IV
		/// before the cipher text, as Base64.
		/// </summary>
		public static string GetPwd(string key, string pwd)
		{
			using (Aes aes = Aes.Create())
			using (SHA256 sha = SHA256.Create())
			{
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
				byte[] plain = Encoding.UTF8.GetBytes(pwd);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] stored = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(stored, 0);
				cipher.CopyTo(stored, aes.IV.Length);
				return Convert.ToBase64String(stored);
			}
		}
	}
}
