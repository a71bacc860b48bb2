namespace Melvimex.IO
{
	using System;
	using System.IO;

	public static class IOHelper
	{
		/// <summary>
		/// The full path of a file given relative to the application's folder (a leading ~/ is
		/// allowed, as in a web application); a rooted path is returned as it is.
		/// </summary>
		public static string GetApplicationFilePath(string fileName)
		{
			if (Path.IsPathRooted(fileName))
				return fileName;

			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName.TrimStart('~').TrimStart('/', '\\'));
		}
	}
}
