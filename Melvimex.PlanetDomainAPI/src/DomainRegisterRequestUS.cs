using System.Collections.Generic;
using Melvimex.ExtensionMethods;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// Used to register .us TLDs
    /// </summary>
    public class DomainRegisterRequestUS : DomainRegisterRequest
    {
        /// <summary>
        /// Intended use of the domain, see the PlanetDomainUsIntendedUse enum for values - required
        /// </summary>
        public PlanetDomainUsIntendedUse IntendedUse { get; set; }

        /// <summary>
        /// Nexus Category of the domain, the see PlanetDomainUsNexusCategory for values - required
        /// </summary>
        public PlanetDomainUsNexusCategory NexusCategory { get; set; }

        public DomainRegisterRequestUS() : base()
        {

        }
        
        /// <summary>
        /// Hides rather than overrides the base GetNameValues, so it runs only when called through
        /// a DomainRegisterRequestUS-typed reference.
        /// </summary>
        public new Dictionary<string, string> GetNameValues()
        {
            // The base call already adds the operation, credentials and domain fields. The keys
            // added here must not repeat any of them, because Dictionary.Add throws on a
            // duplicate.
            var nameValues = base.GetNameValues();

            // format of this api call is different so we need to override to get
            // correct values

            nameValues.Add("us.intended_use", IntendedUse.Description());
            // Both enum values are sent as their Description text, not as the enum names.
            nameValues.Add("us.category", NexusCategory.Description());

            return nameValues;
        }
    }
}
