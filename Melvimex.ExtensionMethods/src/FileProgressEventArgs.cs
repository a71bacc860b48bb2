namespace Melvimex.ExtensionMethods
{
    using System;

    /// <summary>
    /// EventArgs object for the WebRequest extensions file transfer progress event handlers.
    /// </summary>
    [Serializable]
    public class FileProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Private fields of a [Serializable] type form its binary serialized shape, so renaming or
        /// retyping them breaks previously serialized data.
        /// </summary>
        private FileTransferType transferType;
        private Uri requestUri;
        private Uri responseUri;
        private string localPath;
        private long totalLength;
        private long completedLength;
        private long timeElapsed;
        private long transferTimeElapsed;
        private bool cancel;

        /// <summary>
        /// elapsed and transferElapsed are TimeSpan ticks, because TimeElapsed and TimeRemaining
        /// wrap them in TimeSpan.
        /// </summary>
        public FileProgressEventArgs(FileTransferType transferType, Uri request, Uri response, string path, long total, long completed, long elapsed, long transferElapsed)
        {
            this.transferType = transferType;
            this.requestUri = request;
            this.responseUri = response;
            this.localPath = path;
            this.totalLength = total;
            this.completedLength = completed;
            this.timeElapsed = elapsed;
            this.transferTimeElapsed = transferElapsed;
        }

        /// <summary>
        /// Gets the file transfer direction..
        /// </summary>
        public FileTransferType FileTransferType
        {
            get { return this.transferType; }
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
            // For example, 2,500 of 10,000 bytes gives 0.25.
            get { return this.totalLength > 0 ? (this.completedLength < this.totalLength ? (float)this.completedLength / (float)this.totalLength : 1.0f) : 0.0f; }
        }

        /// <summary>
        /// Gets the rate, in bytes per second, of the transfer.
        /// </summary>
        public double BytesPerSecond
        {
            // This uses the overall elapsed time, not the transfer time. With zero elapsed the
            // double division yields infinity, or NaN when nothing has completed, rather than
            // throwing.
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
        /// Gets the time since the transfer was started.
        /// </summary>
        public TimeSpan TimeElapsed
        {
            get { return new TimeSpan(this.timeElapsed); }
        }

        /// <summary>
        /// Gets the estimated time remaining to complete the transfer.
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get
            {
                // The total transfer time is estimated as transfer time divided by the fraction
                // done, and the time so far is subtracted. For example, 0.25 done after 30 s gives
                // 30 / 0.25 − 30 = 90 s. Zero is returned before any progress, avoiding division
                // by zero, and once complete.
                return this.PercentComplete <= 0 || this.PercentComplete >= 1 ? new TimeSpan(0L) : new TimeSpan((long)(1.0f / this.PercentComplete * transferTimeElapsed - transferTimeElapsed));
            }
        }

        /// <summary>
        /// Gets or sets whether the transfer should be cancelled.
        /// </summary>
        public bool Cancel
        {
            get { return this.cancel; }
            // This is the only writable member, so a handler can pass a value back to the raiser
            // through the same instance.
            set { this.cancel = value; }
        }
    }
}
