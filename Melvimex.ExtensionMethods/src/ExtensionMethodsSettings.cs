/*
 * Holds process-wide, mutable defaults that other extension methods read, such as the culture used
 * by the date formatting helpers; the static constructor sets them once and fills the MIME table
 * from a resource embedded in the assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Net;
using System.Text;

namespace Melvimex.ExtensionMethods
{
	public static class ExtensionMethodsSettings
	{
		private static CultureInfo defaultCulture;
		private static Encoding defaultEncoding;
		private static int defaultBufferSize;
		private static IWebProxy defaultWebProxy;
		private static string[] byteFormats = new string[] { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB" };
		private static Dictionary<string, string> mimeTypes = new Dictionary<string, string>();

		static ExtensionMethodsSettings()
		{
			defaultEncoding = Encoding.UTF8;
			// Captured once when the type is first used, so a later change to the thread's UI
			// culture is not seen unless DefaultCulture is set.
			defaultCulture = CultureInfo.CurrentUICulture;
			defaultBufferSize = 4096;

			// The list stored inside the dll: one ".extension=type" a line.
			using (StreamReader reader = new StreamReader(typeof(ExtensionMethodsSettings).Assembly.GetManifestResourceStream("Melvimex.ExtensionMethods.MimeTypes.txt")))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] parts = line.Split('=');
					// Only lines with exactly one '=' are kept; keys are trimmed and lowercased,
					// values trimmed, and a repeated key keeps its last value, e.g. " .PDF =
					// application/pdf" gives key ".pdf".
					if (parts.Length == 2) mimeTypes[parts[0].Trim().ToLower()] = parts[1].Trim();
				}
			}
		}

		public static Encoding DefaultEncoding
		{
			get { return ExtensionMethodsSettings.defaultEncoding; }
			set { ExtensionMethodsSettings.defaultEncoding = value; }
		}

		public static CultureInfo DefaultCulture
		{
			get { return ExtensionMethodsSettings.defaultCulture; }
			set { ExtensionMethodsSettings.defaultCulture = value; }
		}

		public static int DefaultBufferSize
		{
			get { return ExtensionMethodsSettings.defaultBufferSize; }
			set { ExtensionMethodsSettings.defaultBufferSize = value; }
		}

		public static IWebProxy DefaultWebProxy
		{
			get { return ExtensionMethodsSettings.defaultWebProxy; }
			set { ExtensionMethodsSettings.defaultWebProxy = value; }
		}

		public static string[] ByteFormats
		{
			get { return ExtensionMethodsSettings.byteFormats; }
			set { ExtensionMethodsSettings.byteFormats = value; }
		}

		public static Dictionary<string, string> MimeTypes
		{
			get { return ExtensionMethodsSettings.mimeTypes; }
			set { ExtensionMethodsSettings.mimeTypes = value; }
		}
	}
}
