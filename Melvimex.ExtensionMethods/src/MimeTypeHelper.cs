using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;

namespace Melvimex.ExtensionMethods
{
    /// <summary>
    /// Helper class for finding mime types for various file type
    /// </summary>
    public static class MimeTypeHelper
    {
        /// <summary>
        /// Windows-only. The native call allocates the result string, which the caller must free
        /// with FreeCoTaskMem.
        /// </summary>
        [DllImport(@"urlmon.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern Int32 FindMimeFromData(IntPtr pBC,
          [MarshalAs(UnmanagedType.LPWStr)]  string pwzUrl,
          [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 3)] 
          byte[] pBuffer,
          Int32 cbSize,
          [MarshalAs(UnmanagedType.LPWStr)] string pwzMimeProposed,
          Int32 dwMimeFlags,
          out IntPtr ppwzMimeOut,
          Int32 dwReserved);

        public static string FindMimeType(string fileName, MimeHelperType helperType)
        {
            switch (helperType)
            {
                case MimeHelperType.FileData:
                    return MimeTypeHelper.FindMimeTypeFromFileData(fileName, null);
                case MimeHelperType.Registry:
                    return MimeTypeHelper.FindMimeTypeFromRegistry(fileName);
                default:
                    // Any helperType other than FileData or Registry falls back to the built-in
                    // list.
                    return MimeTypeHelper.FindMimeTypeFromList(fileName);
            }
        }
        /// <summary>
        ///   Retrieves the MIME type for the passed file from its content. An exception is raised if
        /// the given file does not exist.
        /// </summary>
        /// <returns>
        /// Name of the MIME type received.
        /// </returns>
        /// <param name="fileName">Name of the file the MIME type needed for.</param>
        /// <param name="mimeProposed">MIME type proposed for the file, may be null</param>
        /// <exception cref="Exception">Thrown when the file could not be found</exception>
        public static String FindMimeTypeFromFileData(String fileName, String mimeProposed)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception(string.Format("The file '{0}' could not be found.",fileName));
            }
            
            byte[] buffer;
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // At most the first 256 bytes are passed for content sniffing. Shorter files are
                // passed whole.
                if (fileStream.Length >= 256)
                {
                    buffer = new byte[256];
                    fileStream.Read(buffer, 0, 256);
                }
                else
                {
                    buffer = new byte[(int) fileStream.Length];
                    fileStream.Read(buffer, 0, (int) fileStream.Length);
                }
                
            }
            
            IntPtr mimeTypePtr = IntPtr.Zero;
            // A null URL means only the buffer and the proposed type guide the result. The
            // returned HRESULT is not checked.
            FindMimeFromData(IntPtr.Zero, null, buffer, buffer.Length, mimeProposed, 0, out mimeTypePtr, 0);
            
            // If no type was returned, the pointer stays zero, PtrToStringUni returns null, and
            // FreeCoTaskMem does nothing.
            String mime = Marshal.PtrToStringUni(mimeTypePtr);
            Marshal.FreeCoTaskMem(mimeTypePtr);

            return mime;
        }

        /// <summary>
        ///     Retrieves the MIME type on the base of the file extension provided. Here not found type returned is "application/unknown"
        /// </summary>
        /// <returns>
        ///		Name of the MIME type received.
        /// </returns>
        /// <param name="fileName">Name of the file the MIME type needed for.</param>
        public static String FindMimeTypeFromRegistry(string fileName)
        {
            string mimeType = "application/unknown";
            // GetExtension keeps the leading dot, such as ".pdf", which matches the key names
            // under the classes root.
            string extension = Path.GetExtension(fileName).ToLower();
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(extension);

            if (registryKey != null && registryKey.GetValue("Content Type") != null)
                mimeType = registryKey.GetValue("Content Type").ToString();
            if (registryKey != null)
                registryKey.Close();

            return mimeType;
        }

        /// <summary>
        /// find mime type from a list stored inside the dll
        /// </summary>
        /// <param name="fileName">path to file</param>
        /// <returns>mimetype for file if found</returns>
        public static String FindMimeTypeFromList(String fileName)
        {
            string mimeType = "application/unknown";
            // The lookup uses the lowercased extension with its dot, so list keys must be
            // lowercase and dotted to match, such as ".pdf".
            string extension = Path.GetExtension(fileName).ToLower();

            if (ExtensionMethodsSettings.MimeTypes.ContainsKey(extension))
            {
                mimeType = ExtensionMethodsSettings.MimeTypes[extension];
            }

            return mimeType;
        }
    }
}
