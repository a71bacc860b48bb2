/*
 * Holds company activity as serializable data. CompanyData owns two lists, one of CompanyLogItem
 * entries and one of CompanyMessage entries, and its constructor creates both empty so callers can
 * add to them without a null check. Each CompanyMessage carries a sender, subject, body,
 * attachment string, timestamp and admin flag, all exposed through plain get/set properties.
 */
using System;
using System.Collections.Generic;

namespace Melvimex.Prospecting
{
    [Serializable]
    public class CompanyMessage
    {
        private DateTime timestamp;
        private string userName;
        private string subject;
        private string message;
        private string attachment;
        /// <summary>
        /// Nullable, so an unset flag is kept apart from an explicit false in storage; the
        /// IsAdminMessage getter turns null into false.
        /// </summary>
        private bool? isAdminMessage;

        /// <summary>
        /// Leaves every field at its default, so Timestamp reads DateTime.MinValue until it is set.
        /// </summary>
        public CompanyMessage() { }

        public CompanyMessage(string userName, string subject, string message, string attachment)
        {
            // Stamps local time, not UTC; isAdminMessage stays null here, so IsAdminMessage reads
            // false.
            this.timestamp = DateTime.Now;
            this.userName = userName;
            this.subject = subject;
            this.message = message;
            this.attachment = attachment;
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public string Attachment
        {
            get { return attachment; }
            set { attachment = value; }
        }

        public bool IsAdminMessage
        {
            get { return (isAdminMessage.HasValue && isAdminMessage.Value); }
            set { isAdminMessage = value; }
        }
    }

    [Serializable]
    public class CompanyData
    {
        private List<CompanyLogItem> logs;
        private List<CompanyMessage> messages;

        public CompanyData()
        {
            this.logs = new List<CompanyLogItem>();
            this.messages = new List<CompanyMessage>();
        }

        public List<CompanyLogItem> Logs
        {
            get { return logs; }
            // The setter replaces the whole list, so the empty list made by the constructor is
            // only the starting value.
            set { logs = value; }
        }

        public List<CompanyMessage> Messages
        {
            get { return messages; }
            set { messages = value; }
        }
    }
}
