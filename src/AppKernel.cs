/*
 * Shared enums for the numeric licence-check outcomes, grouped by code range, and for the proxy
 * kinds.
 */
namespace DomainBasedEMailScraper
{
    public enum LicenseCheckStatus
    {
        Valid = 0,
        MissingKeyFile = 1,
        InvalidKeyFile = 2,
        Expired = 100,
        MacMismatch = 1000,
        CpuMismatch = 1001,
        HardDiskMismatch = 1002,
        WrongPasscode = 1100
    }

    public enum ProxyType
    {
        None = 0,
        Http = 1,
        Socks5 = 2
    }
}
