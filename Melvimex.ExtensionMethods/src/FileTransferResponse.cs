namespace Melvimex.ExtensionMethods
{
    using System;

    /// <summary>
    /// Details of the outcome of a file upload and download operation.
    /// </summary>
    [Serializable]
    public class FileTransferResponse
    {
        /// <summary>
        /// Private fields of a [Serializable] type form its binary serialized shape, so renaming or
        /// retyping them breaks previously serialized data.
        /// </summary>
        private FileTransferType transferType;
        private int statusCode;
        private string statusDescription;
        private Uri requestUri;
        private Uri responseUri;
        private string localPath;
        private long totalLength;
        private long completedLength;
        private long timeElapsed;
        private long transferTimeElapsed;
        private bool cancelled;

        /// <summary>
        /// elapsed is TimeSpan ticks, as TimeElapsed wraps it in TimeSpan.
        /// </summary>
        public FileTransferResponse(FileTransferType transferType, int statusCode, string statusDescription, Uri request, Uri response, string path, long total, long completed, long elapsed, long transferElapsed, bool cancelled)
        {
            this.transferType = transferType;
            this.statusCode = statusCode;
            this.statusDescription = statusDescription;
            this.requestUri = request;
            this.responseUri = response;
            this.localPath = path;
            this.totalLength = total;
            this.completedLength = completed;
            this.timeElapsed = elapsed;
            this.transferTimeElapsed = transferElapsed;
            this.cancelled = cancelled;
        }

        /// <summary>
        /// Gets the file transfer direction.
        /// </summary>
        public FileTransferType FileTransferType
        {
            get { return this.transferType; }
        }

        /// <summary>
        /// Gets the the status code of the outcome of the file transfer.
        /// </summary>
        public int StatusCode
        {
            get { return this.statusCode; }
        }

        /// <summary>
        /// Gets the status description of the outcome of the file transfer.
        /// </summary>
        public string StatusDescription
        {
            get { return this.statusDescription; }
        }

        /// <summary>
        /// Gets the requested url of the file transfer.
        /// </summary>
        public Uri RequestUri
        {
            get { return this.requestUri; }
        }

        /// <summary>
        /// Gets the resulting url of the file transfer.
        /// </summary>
        public Uri ResponseUri
        {
            get { return this.responseUri; }
        }

        /// <summary>
        /// Gets the local storage path of the file transfer.
        /// </summary>
        public string LocalPath
        {
            get { return this.localPath; }
        }

        /// <summary>
        /// Gets the total length of the file, in bytes.
        /// </summary>
        public long TotalLength
        {
            get { return this.totalLength; }
        }

        /// <summary>
        /// Gets the total length of the file as a formatted string (eg. 4.35 MB).
        /// </summary>
        public string TotalLengthString
        {
            get { return WebRequestHelpers.FormatBytes(this.totalLength); }
        }

        /// <summary>
        /// Gets the amount that has completed, in bytes.
        /// </summary>
        public long CompletedLength
        {
            get { return this.completedLength; }
        }

        /// <summary>
        /// Gets the completed length as a formatted string (eg. 4.35 MB).
        /// </summary>
        public string CompletedLengthString
        {
            get { return WebRequestHelpers.FormatBytes(this.completedLength); }
        }

        /// <summary>
        /// Gets the completed fraction of the transfer, between 0 and 1.
        /// </summary>
        public float PercentComplete
        {
            // A zero or negative total gives 0, and completed at or beyond total is clamped to 1.
            // For example, 5,000 of 20,000 bytes gives 0.25.
            get { return this.totalLength > 0 ? (this.completedLength < this.totalLength ? (float)this.completedLength / (float)this.totalLength : 1.0f) : 0.0f; }
        }

        /// <summary>
        /// Gets the rate, in bytes per second, of the transfer.
        /// </summary>
        public double BytesPerSecond
        {
            // This divides by the whole elapsed time. A zero duration yields infinity, or NaN when
            // nothing completed, instead of an exception.
            get { return completedLength / this.TimeElapsed.TotalSeconds; }
        }

        /// <summary>
        /// Gets the bytes per second rate as a formatted string (eg. 70 kb/s).
        /// </summary>
        public string BytesPerSecondString
        {
            get { return WebRequestHelpers.FormatBytes(this.BytesPerSecond); }
        }

        /// <summary>
        /// Gets the total time the transfer took to complete.
        /// </summary>
        public TimeSpan TimeElapsed
        {
            // The stored value is ticks, so 10,000,000 means one second.
            get { return new TimeSpan(this.timeElapsed); }
        }

        /// <summary>
        /// Gets whether the transfer was cancelled.
        /// </summary>
        public bool Cancelled
        {
            get { return this.cancelled; }
            // Unlike the other outcome details, Cancelled can still be changed after construction.
            set { this.cancelled = value; }
        }
    }

    /// <summary>
    /// File transfer message information holder.
    /// </summary>
    [Serializable]
    public class FileUploadInfo
    {
        /// <summary>
        /// With the parameterless constructor every field stays null until its property is set.
        /// </summary>
        private string fileName;
        private string fileUploadControlName;
        private string contentType;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadInfo"/> class.
        /// </summary>
        public FileUploadInfo()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadInfo"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="controlName">Name of the control.</param>
        /// <param name="helperType">The source of content type information.</param>
        public FileUploadInfo(string fileName, string controlName, MimeHelperType helperType)
        {
            this.fileName = fileName;
            this.fileUploadControlName = controlName;
            // The content type is looked up once from fileName here. Setting FileName afterwards
            // does not update ContentType.
            this.contentType = MimeTypeHelper.FindMimeType(fileName, helperType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadInfo"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="controlName">Name of the control.</param>
        /// <param name="contentType">Type of the content.</param>
        public FileUploadInfo(string fileName, string controlName, string contentType)
        {
            this.fileName = fileName;
            this.fileUploadControlName = controlName;
            // A caller-supplied content type is stored as given, with no lookup.
            this.contentType = contentType;
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the file upload control.
        /// </summary>
        /// <value>The name of the file upload control.</value>
        public string FileUploadControlName
        {
            get { return this.fileUploadControlName; }
            set { this.fileUploadControlName = value; }
        }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>The type of the content.</value>
        public string ContentType
        {
            get { return this.contentType; }
            set { this.contentType = value; }
        }
    }
}
