/*
 * Start-up licence check. The key file (license.key in the program's folder) holds Name=Value
 * lines Expiry (yyyy-MM-dd), Mac, Cpu, Disk, Passcode and Signature. Signature is a base64
 * RSA/SHA-256 signature over the other lines, trimmed and joined with \n in file order, checked
 * with the public key below; no private key ships with the program. The checks run in the order
 * of the LicenseCheckStatus codes, and the first that fails decides the status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace DomainBasedEMailScraper
{
    /// <summary>
    /// What a valid key grants; the main window shows its expiry.
    /// </summary>
    public sealed class LicenseSession
    {
        public LicenseSession(DateTime expiry)
        {
            Expiry = expiry;
        }

        public DateTime Expiry { get; private set; }
    }

    public static class LicenseManager
    {
        private const string KeyFileName = "license.key";
        private const string ProductPasscode = "DomainBasedEMailScraper";
        private const string PublicKeyXml =
            "<RSAKeyValue><Modulus>j4ZRUX2ml2tL44tCzyQkAwwDWVH6ojccuQgAAc/z8nlUjrBtTNR9VlGMcafNhBW79AMacJi+4ocVp+A8sCECTESGtGx5mFB931raEAjv5CDh8Z90/cbZZNsZrMz8WCuAu2qf2l31HiwN59raizMsvmz3OP/40hTuUoksWwv2x5S/Q3UtC2KcCPpwa3TOr6D9EiEkZNY3DHH4iAdoNmFRTswYb6ZSNjfkULOCNDjXgC/t48KRs4/WhJ09gDtEZpovrgoYdYZV2nhO+B9ab9oPpzd+STsXXKSYU+WN4hM6bLFP80sw+AfYIuICNMPLEE1q38ZlKGzBTQesQKVpWoZlkw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private static readonly string[] RequiredFields = { "Expiry", "Mac", "Cpu", "Disk", "Passcode", "Signature" };

        /// <summary>
        /// Set only by a passing start-up check, so nothing else can hand Form1 a session.
        /// </summary>
        public static LicenseSession CurrentSession { get; private set; }

        public static bool IsTryVersionBuild()
        {
#if TRY_VERSION
            return true;
#else
            return false;
#endif
        }

        /// <summary>
        /// Shows the failing status by name and number, so a user can report it exactly.
        /// </summary>
        public static bool EnsureStartupLicense(IWin32Window owner)
        {
            LicenseSession session;
            LicenseCheckStatus status = CheckLicense(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, KeyFileName), out session);
            if (status != LicenseCheckStatus.Valid)
            {
                MessageBox.Show(owner,
                    string.Format("The licence check failed: {0} ({1}).", status, (int)status),
                    "DomainBasedEMailScraper",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            CurrentSession = session;
            return true;
        }

        public static LicenseCheckStatus CheckLicense(string keyFilePath, out LicenseSession session)
        {
            session = null;
            if (!File.Exists(keyFilePath))
            {
                return LicenseCheckStatus.MissingKeyFile;
            }

            Dictionary<string, string> fields;
            DateTime expiry;
            try
            {
                var signedLines = new List<string>();
                fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string line in File.ReadAllLines(keyFilePath).Select(x => x.Trim()).Where(x => x.Length > 0))
                {
                    int separator = line.IndexOf('=');
                    if (separator <= 0)
                    {
                        return LicenseCheckStatus.InvalidKeyFile;
                    }

                    string name = line.Substring(0, separator).Trim();
                    fields[name] = line.Substring(separator + 1).Trim();
                    if (!name.Equals("Signature", StringComparison.OrdinalIgnoreCase))
                    {
                        signedLines.Add(line);
                    }
                }

                if (RequiredFields.Any(x => !fields.ContainsKey(x)) || !IsSignedByProduct(string.Join("\n", signedLines), fields["Signature"]))
                {
                    return LicenseCheckStatus.InvalidKeyFile;
                }

                expiry = DateTime.ParseExact(fields["Expiry"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return LicenseCheckStatus.InvalidKeyFile;
            }

            if (DateTime.Today > expiry)
            {
                return LicenseCheckStatus.Expired;
            }

            if (!NetworkInterface.GetAllNetworkInterfaces().Any(x => SameId(x.GetPhysicalAddress().ToString(), fields["Mac"])))
            {
                return LicenseCheckStatus.MacMismatch;
            }

            if (!ReadHardwareIds("Win32_Processor", "ProcessorId").Any(x => SameId(x, fields["Cpu"])))
            {
                return LicenseCheckStatus.CpuMismatch;
            }

            if (!ReadHardwareIds("Win32_DiskDrive", "SerialNumber").Any(x => SameId(x, fields["Disk"])))
            {
                return LicenseCheckStatus.HardDiskMismatch;
            }

            if (!string.Equals(fields["Passcode"], ProductPasscode, StringComparison.Ordinal))
            {
                return LicenseCheckStatus.WrongPasscode;
            }

            session = new LicenseSession(expiry);
            return LicenseCheckStatus.Valid;
        }

        private static bool IsSignedByProduct(string signedText, string signature)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PublicKeyXml);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(signedText), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// MAC addresses and hardware ids are written with or without separators and in any case.
        /// </summary>
        private static bool SameId(string actual, string expected)
        {
            Func<string, string> plain = x => new string((x ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
            string value = plain(actual);
            return value.Length > 0 && value.Equals(plain(expected), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A value WMI cannot give, as on a machine without WMI, yields nothing and so fails the
        /// check.
        /// </summary>
        private static List<string> ReadHardwareIds(string className, string propertyName)
        {
            var values = new List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + propertyName + " FROM " + className))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        values.Add(Convert.ToString(item[propertyName]));
                    }
                }
            }
            catch (Exception)
            {
            }

            return values;
        }
    }
}
