namespace Melvimex.Utils
{
	using System;
	using System.Security.Cryptography;
	using System.Text;

	public static class PasswordHelper
	{
		private const string alphaNumericChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		/// <summary>
		/// A random code of upper case letters and digits, drawn from a cryptographic random
		/// number generator.
		/// </summary>
		public static string GenerateAlphaNumericCode(int length)
		{
			byte[] bytes = new byte[length];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(bytes);
			}

			StringBuilder sb = new StringBuilder(length);
			foreach (byte b in bytes)
			{
				sb.Append(alphaNumericChars[b % alphaNumericChars.Length]);
			}
			return sb.ToString();
		}
	}
}
