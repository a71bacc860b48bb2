using System.ComponentModel;

namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// <para>
    /// Specifies the type of user.
    /// Possible values: "INDIVIDUAL", "ORGANISATION", "COMPANY".
    /// </para>
    /// </summary>
    public enum PlanetDomainUserType {
        /// <summary>
        /// The Description text, not the member name, carries the uppercase spelling; keep the two
        /// aligned when adding members.
        /// </summary>
        [Description("INDIVIDUAL")]
        Individual,
        [Description("ORGANISATION")]
        Organisation,
        [Description("COMPANY")]
        Company
    }
}
