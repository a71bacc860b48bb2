using System;
using System.IO;

namespace Melvimex.ExtensionMethods
{
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// Copy all files (and subfolders) from one directory to another
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destDirectory"></param>
		/// <param name="recursive"></param>
		public static void CopyTo(this DirectoryInfo source, string destDirectory, bool recursive)
		{
			// Arguments and the source are checked before anything is created at the destination.
			if (source == null) throw new ArgumentNullException("source");
			if (destDirectory == null) throw new ArgumentNullException("destDirectory");
			if (!source.Exists)
				throw new DirectoryNotFoundException("Source directory not found: " + source.FullName);

			// Cache directory.
			DirectoryInfo dir = new DirectoryInfo(destDirectory);

			// Ensure destination exists.
			if (!dir.Exists)
				dir.Create();

			// Copy each file into the new directory.
			foreach (FileInfo fileInfo in source.GetFiles())
			{
				// Existing files with the same name are overwritten. Files that exist only in the
				// destination stay.
				fileInfo.CopyTo(Path.Combine(dir.FullName, fileInfo.Name), true);
			}

			// Copy each subdirectory using recursion.
			if (recursive)
				foreach (DirectoryInfo subDirInfo in source.GetDirectories())
				{
					// recursive stays true all the way down, so the whole tree is copied.
					subDirInfo.CopyTo(Path.Combine(dir.FullName, subDirInfo.Name), recursive);
				}
		}
	}
}
