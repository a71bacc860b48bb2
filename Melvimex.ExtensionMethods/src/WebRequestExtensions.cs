namespace Melvimex.ExtensionMethods
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Extensions to .NET web requestion functions
    /// </summary>
    public static class WebRequestExtensions
    {
        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this HttpWebRequest request, string savePath)
        {
            return DownloadFile(request, null, ExtensionMethodsSettings.DefaultWebProxy, GetDownloadRequestMethod(request), ExtensionMethodsSettings.DefaultBufferSize, savePath, null);
        }

        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter. The download progress may be monitored by passing a delegate in to the <paramref name="progressHandler"/> parameter.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <param name="progressHandler">A delegate which will be called at regular intervals to update the caller with progress on the transfer.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this HttpWebRequest request, string savePath, EventHandler<FileProgressEventArgs> progressHandler)
        {
            return DownloadFile(request, null, ExtensionMethodsSettings.DefaultWebProxy, GetDownloadRequestMethod(request), ExtensionMethodsSettings.DefaultBufferSize, savePath, progressHandler);
        }

        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter. The credentials properties of the provided WebRequest object specified in the <paramref name="request"/> parameter will be overridden by the <paramref name="userName"/> and <paramref name="password"/> values.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="userName">The user name to authenticate the web request with.</param>
        /// <param name="password">The password to authenticate the web request with.</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this WebRequest request, string userName, string password, string savePath)
        {
            var credentials = new NetworkCredential(userName, password);
            return DownloadFile(request, credentials, null, GetDownloadRequestMethod(request), ExtensionMethodsSettings.DefaultBufferSize, savePath, null);
        }

        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter. The download progress may be monitored by passing a delegate in to the <paramref name="progressHandler"/> parameter. The credentials properties of the provided WebRequest object specified in the <paramref name="request"/> parameter will be overridden by the <paramref name="userName"/> and <paramref name="password"/> values.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="userName">The user name to authenticate the web request with.</param>
        /// <param name="password">The password to authenticate the web request with.</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <param name="progressHandler">A delegate which will be called at regular intervals to update the caller with progress on the transfer.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this WebRequest request, string userName, string password, string savePath, EventHandler<FileProgressEventArgs> progressHandler)
        {
            var credentials = new NetworkCredential(userName, password);
            return DownloadFile(request, credentials, null, GetDownloadRequestMethod(request), ExtensionMethodsSettings.DefaultBufferSize, savePath, progressHandler);
        }

        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter. The credentials properties of the provided WebRequest object specified in the <paramref name="request"/> parameter will be overridden by the values contained within the <paramref name="credentials"/> parameter.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="credentials">An ICredentials object which explicitly defines what credentials to authenticate the web request with.</param>
        /// <param name="proxy">A WebProxy object which explicitly defines what proxy to use to proxy the web request. Specify <c>null</c> to use the proxy settings of the HttpWebRequest.</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this WebRequest request, ICredentials credentials, IWebProxy proxy, string savePath)
        {
            return DownloadFile(request, credentials, proxy, GetDownloadRequestMethod(request), ExtensionMethodsSettings.DefaultBufferSize, savePath, null);
        }

        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter. The download progress may be monitored by passing a delegate in to the <paramref name="progressHandler"/> parameter. The credentials properties of the provided WebRequest object specified in the <paramref name="request"/> parameter will be overridden by the values contained within the <paramref name="credentials"/> parameter.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="credentials">An ICredentials object which explicitly defines what credentials to authenticate the web request with.</param>
        /// <param name="proxy">A WebProxy object which explicitly defines what proxy to use to proxy the web request. Specify <c>null</c> to use the proxy settings of the HttpWebRequest.</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <param name="progressHandler">A delegate which will be called at regular intervals to update the caller with progress on the transfer.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this WebRequest request, ICredentials credentials, IWebProxy proxy, string savePath, EventHandler<FileProgressEventArgs> progressHandler)
        {
            return DownloadFile(request, credentials, proxy, GetDownloadRequestMethod(request), ExtensionMethodsSettings.DefaultBufferSize, savePath, progressHandler);
        }

        /// <summary>
        /// Returns the appropriate request method for the type of WebRequest object provided.
        /// </summary>
        /// <param name="request">The WebRequest object.</param>
        /// <returns>The appropriate request method as a string.</returns>
        private static string GetDownloadRequestMethod(WebRequest request)
        {
            if (request.GetType() == typeof(HttpWebRequest))
            {
                return "GET";
            }
            else if (request.GetType() == typeof(FtpWebRequest))
            {
                return "RETR";
            }
            else if (request.GetType() == typeof(FileWebRequest))
            {
                return "GET";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads a file using an HttpWebRequest, saving it to the file path provided in the <paramref name="savePath"/> parameter. The download progress may be monitored by passing a delegate in to the <paramref name="progressHandler"/> parameter. The credentials properties of the provided WebRequest object specified in the <paramref name="request"/> parameter will be overridden by the values contained within the <paramref name="credentials"/> parameter.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest, FtpWebRequest or FileWebRequest object type is supported).</param>
        /// <param name="credentials">An ICredentials object which explicitly defines what credentials to authenticate the web request with.</param>
        /// <param name="proxy">A WebProxy object which explicitly defines what proxy to use to proxy the web request. Specify <c>null</c> to use the proxy settings of the HttpWebRequest.</param>
        /// <param name="method">The string value for the method in which to request the content. Specify <c>null</c> to use the request method of the HttpWebRequest.</param>
        /// <param name="bufferSize">The filesystem buffer size.</param>
        /// <param name="savePath">The local file path to which the requested file will be saved.</param>
        /// <param name="progressHandler">A delegate which will be called at regular intervals to update the caller with progress on the transfer.</param>
        /// <returns>An object which contains details of the transfer.</returns>
        public static FileTransferResponse DownloadFile(this WebRequest request, ICredentials credentials, IWebProxy proxy, string method, int bufferSize, string savePath, EventHandler<FileProgressEventArgs> progressHandler)
        {
            long transferStart = DateTime.Now.Ticks;
            long completedLength = 0;
            long totalBytes = 0;

            // Establish credentials and proxy
            request.Credentials = credentials;
            request.Proxy = proxy;

            // Specify method
            if (method != null)
            {
                request.Method = method;
            }

            // Execute the request to pull the total file length
            if (request.RequestUri.Scheme == Uri.UriSchemeFtp)
            {
                // FtpWebRequest WebResponse.ContentLength does not return the file size, so we explicitly request it
                FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(request.RequestUri);
                ftpRequest.Method = "SIZE";
                ftpRequest.Credentials = credentials;
                ftpRequest.Proxy = proxy;
                FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                totalBytes = ftpResponse.ContentLength;
                ftpResponse.Close();
            }

            // Execute the request and open the response streams and files
            using (WebResponse response = request.GetResponse())
            {
                using (Stream input = response.GetResponseStream())
                {
                    if (totalBytes == 0)
                    {
                        // Set the total length to the response ContentLength (NOTE: Could return -1 if server doesn't return the length, which will affect the progress percentage.  ie. HttpWebResponse when HTTP Content-Length header field not returned and response is chunked)
                        totalBytes = response.ContentLength;
                    }

                    using (FileStream output = File.Create(savePath, bufferSize))
                    {
                        // Initialize the download tick
                        long downloadTick = DateTime.Now.Ticks;

                        // Fire the event for the first time
                        if (progressHandler != null)
                        {
                            progressHandler.RaiseEventOnUIThread(request, new FileProgressEventArgs(FileTransferType.Download, request.RequestUri, response.ResponseUri, savePath, totalBytes, 0, DateTime.Now.Ticks - transferStart, 0));
                        }

                        // Initialize the read buffer for reading back the response stream contents
                        byte[] buffer = new byte[bufferSize];
                        int nBytesRead = 0;
                        completedLength = 0;

                        // Read the response stream contents until done
                        while ((nBytesRead = input.Read(buffer, 0, bufferSize)) > 0)
                        {
                            // Write the stream contents to the file
                            output.Write(buffer, 0, nBytesRead);

                            // Update the completed length
                            completedLength += nBytesRead;

                            // Fire progress event handler if specified
                            if (progressHandler != null)
                            {
                                FileProgressEventArgs args = new FileProgressEventArgs(FileTransferType.Download, request.RequestUri, response.ResponseUri, savePath, totalBytes, completedLength, DateTime.Now.Ticks - transferStart, DateTime.Now.Ticks - downloadTick);
                                progressHandler.RaiseEventOnUIThread(request, args);

                                // Check whether to cancel and return a cancelled result
                                if (args.Cancel)
                                {
                                    return new FileTransferResponse(FileTransferType.Download, 0, string.Empty, request.RequestUri, response.ResponseUri, savePath, totalBytes, completedLength, DateTime.Now.Ticks - transferStart, DateTime.Now.Ticks - downloadTick, true);
                                }
                            }
                        }

                        // Capture the finish tick
                        long finishTick = DateTime.Now.Ticks;

                        // Determine the status code and description to return
                        int statusCode = 0;
                        string statusDescription = string.Empty;
                        FtpWebResponse ftpResponse = response as FtpWebResponse;
                        HttpWebResponse httpResponse = response as HttpWebResponse;
                        if (ftpResponse != null)
                        {
                            statusCode = (int)ftpResponse.StatusCode;
                            statusDescription = ftpResponse.StatusDescription;
                        }
                        else if (httpResponse != null)
                        {
                            statusCode = (int)httpResponse.StatusCode;
                            statusDescription = httpResponse.StatusDescription;
                        }

                        // Return a response object to the caller with the outcome details of the operation
                        return new FileTransferResponse(FileTransferType.Download, statusCode, statusDescription, request.RequestUri, response.ResponseUri, savePath, totalBytes, completedLength, finishTick - transferStart, finishTick - downloadTick, false);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads a file using an HttpWebRequest as a multipart/form-data post, under its form control name and content type.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest).</param>
        /// <param name="fileToUpload">The information relating to the file to upload.</param>
        /// <param name="headers">Custom headers as key/value pairs.</param>
        /// <returns>An object containing the outcome of the upload.</returns>
        public static FileTransferResponse UploadFile(this HttpWebRequest request, FileUploadInfo fileToUpload, NameValueCollection headers)
        {
            return UploadFile(request, request.Credentials, ExtensionMethodsSettings.DefaultWebProxy, "POST", ExtensionMethodsSettings.DefaultBufferSize, new List<FileUploadInfo> { fileToUpload }, headers, null, null);
        }

        /// <summary>
        /// Uploads a list of files using an HttpWebRequest as one multipart/form-data post.
        /// </summary>
        /// <param name="request">The WebRequest object (HttpWebRequest).</param>
        /// <param name="filesToUpload">The list of files to upload.</param>
        /// <param name="uploadProgressHandler">A delegate for upload progress.</param>
        /// <param name="downloadProgressHandler">A delegate for download progress of the response after the upload.</param>
        /// <returns>An object containing the outcome of the upload.</returns>
        public static FileTransferResponse UploadFiles(this HttpWebRequest request, List<FileUploadInfo> filesToUpload, EventHandler<FileProgressEventArgs> uploadProgressHandler, EventHandler<FileProgressEventArgs> downloadProgressHandler)
        {
            return UploadFile(request, request.Credentials, ExtensionMethodsSettings.DefaultWebProxy, "POST", ExtensionMethodsSettings.DefaultBufferSize, filesToUpload, null, uploadProgressHandler, downloadProgressHandler);
        }

        /// <summary>
        /// Uploads files by streaming their content into the request stream as multipart/form-data, then reads the response.
        /// </summary>
        /// <param name="request">The WebRequest object.</param>
        /// <param name="credentials">The credentials to authenticate the web request with.</param>
        /// <param name="proxy">The proxy to use for the web request.</param>
        /// <param name="method">The request method.</param>
        /// <param name="bufferSize">The filesystem buffer size.</param>
        /// <param name="files">The files to upload.</param>
        /// <param name="headers">Custom headers as key/value pairs, or <c>null</c>.</param>
        /// <param name="progressHandler">A delegate which will be called at regular intervals to update the caller with progress on the upload.</param>
        /// <param name="downloadProgressHandler">A delegate which will be called while the response is read.</param>
        /// <returns>An object containing the outcome of the upload.</returns>
        private static FileTransferResponse UploadFile(this WebRequest request, ICredentials credentials, IWebProxy proxy, string method, int bufferSize, List<FileUploadInfo> files, NameValueCollection headers, EventHandler<FileProgressEventArgs> progressHandler, EventHandler<FileProgressEventArgs> downloadProgressHandler)
        {
            long transferStart = DateTime.Now.Ticks;
            long totalBytes = 0;
            long completedLength = 0;
            long uploadTick = 0;
            string filePath = null;
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");

            request.Credentials = credentials;
            request.Proxy = proxy;
            request.Method = method;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            if (headers != null)
            {
                request.Headers.Add(headers);
            }
            foreach (FileUploadInfo file in files)
            {
                totalBytes += new FileInfo(file.FileName).Length;
            }

            // Cache the request stream
            using (Stream output = request.GetRequestStream())
            {
                // Initialize the upload tick
                uploadTick = DateTime.Now.Ticks;

                foreach (FileUploadInfo file in files)
                {
                    // Read the file to upload
                    using (FileStream input = File.Open(file.FileName, FileMode.Open, FileAccess.Read))
                    {
                        filePath = file.FileName;
                        WriteText(output, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, file.FileUploadControlName, Path.GetFileName(file.FileName), file.ContentType));

                        // Fire the event for the first time
                        if (progressHandler != null)
                        {
                            progressHandler.RaiseEventOnUIThread(request, new FileProgressEventArgs(FileTransferType.Upload, request.RequestUri, request.RequestUri, filePath, totalBytes, completedLength, DateTime.Now.Ticks - transferStart, 0));
                        }

                        // Initialize the read buffer for reading back the response stream contents
                        byte[] buffer = new byte[bufferSize];
                        int nBytesRead = 0;

                        // Read the file data and stream it out to the output until done
                        while ((nBytesRead = input.Read(buffer, 0, bufferSize)) > 0)
                        {
                            // Write the stream contents to the file
                            output.Write(buffer, 0, nBytesRead);

                            // Update the completed length
                            completedLength += nBytesRead;

                            // Fire progress event handler if specified
                            if (progressHandler != null)
                            {
                                FileProgressEventArgs args = new FileProgressEventArgs(FileTransferType.Upload, request.RequestUri, request.RequestUri, filePath, totalBytes, completedLength, DateTime.Now.Ticks - transferStart, DateTime.Now.Ticks - uploadTick);
                                progressHandler.RaiseEventOnUIThread(request, args);

                                // Check whether to cancel and return a cancelled result
                                if (args.Cancel)
                                {
                                    request.Abort();
                                    return new FileTransferResponse(FileTransferType.Upload, 0, string.Empty, request.RequestUri, request.RequestUri, filePath, totalBytes, completedLength, DateTime.Now.Ticks - transferStart, DateTime.Now.Ticks - uploadTick, true);
                                }
                            }
                        }
                        WriteText(output, "\r\n");
                    }
                }
                WriteText(output, "--" + boundary + "--\r\n");
            }

            // Capture the finish tick
            long finishTick = DateTime.Now.Ticks;

            // Determine the status code and description to return
            int statusCode = 0;
            string statusDescription = string.Empty;
            using (WebResponse response = request.GetResponse())
            {
                FtpWebResponse ftpResponse = response as FtpWebResponse;
                HttpWebResponse httpResponse = response as HttpWebResponse;
                if (ftpResponse != null)
                {
                    statusCode = (int)ftpResponse.StatusCode;
                    statusDescription = ftpResponse.StatusDescription;
                }
                else if (httpResponse != null)
                {
                    statusCode = (int)httpResponse.StatusCode;
                    statusDescription = httpResponse.StatusDescription;
                }

                // Read the response, reporting its progress
                using (Stream input = response.GetResponseStream())
                {
                    byte[] buffer = new byte[bufferSize];
                    long responseLength = 0;
                    int nBytesRead = 0;
                    while ((nBytesRead = input.Read(buffer, 0, bufferSize)) > 0)
                    {
                        responseLength += nBytesRead;
                        downloadProgressHandler.RaiseEventOnUIThread(request, new FileProgressEventArgs(FileTransferType.Download, request.RequestUri, response.ResponseUri, null, response.ContentLength, responseLength, DateTime.Now.Ticks - transferStart, DateTime.Now.Ticks - finishTick));
                    }
                }

                // Return a response object to the caller with the outcome details of the operation
                return new FileTransferResponse(FileTransferType.Upload, statusCode, statusDescription, request.RequestUri, response.ResponseUri, filePath, totalBytes, completedLength, finishTick - transferStart, finishTick - uploadTick, false);
            }
        }

        private static void WriteText(Stream output, string text)
        {
            byte[] bytes = ExtensionMethodsSettings.DefaultEncoding.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }
}
