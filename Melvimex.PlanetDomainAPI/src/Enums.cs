namespace Melvimex.PlanetDomainAPI
{
    /// <summary>
    /// Format of requests sent to PlanetDomain API.
    /// </summary>
    public enum RequestFormat
    {
        KEY_VALUE,
        XML
    }

    /// <summary>
    /// Purpose for which the domain is to be used.
    /// </summary>
    public enum PlanetDomainUsIntendedUse
    {
        P1,
        P2,
        P3,
        P4,
        P5
    }

    /// <summary>
    /// No explicit values are given, so the members number 0 to 4 in order; reordering or inserting
    /// one changes any stored or cast integer.
    /// </summary>
    public enum PlanetDomainUsNexusCategory
    {
        C11,
        C12,
        C21,
        C31,
        C32
    }

    /// <summary>
    /// Member names can reach the service as text, so renaming one may change what is sent.
    /// </summary>
    public enum PlanetDomainAuOrgType
    {
        COMPANY,
        TRADING,
        PARTNERSHIP,
        SOLETRADER,
        FOREIGN
    }
}
