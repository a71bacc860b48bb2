/*
 * Abstract base class holding three public, settable DnsResponse fields that subclasses share.
 */
namespace Melvimex.Net
{
    public abstract class DnsItemBase
    {
        public DnsResponse RecordExists;
        public DnsResponse CreateRecord;
        public DnsResponse DeleteRecord;
    }

}
