/*
 * The start: the licence check that guards it, and the main window's settings in config.ini.
 */
using System;
using System.IO;
using Xunit;

namespace DomainBasedEMailScraper.Tests
{
    public class StartupTests
    {
        [Fact]
        public void LicenceCheckRefusesAMissingOrForgedKeyFile()
        {
            LicenseSession session;
            // GetTempFileName creates an empty file, and it is deleted at once so that the path
            // names a file that does not exist, which the first check must report as missing.
            string keyFile = Path.GetTempFileName();
            try
            {
                File.Delete(keyFile);
                Assert.Equal(LicenseCheckStatus.MissingKeyFile, LicenseManager.CheckLicense(keyFile, out session));

                // Text with no key file fields is refused as invalid, not as missing.
                File.WriteAllText(keyFile, "not a key file");
                Assert.Equal(LicenseCheckStatus.InvalidKeyFile, LicenseManager.CheckLicense(keyFile, out session));

                // Every field is present here but the signature is made up, so the file must still
                // be refused and no session handed back.
                File.WriteAllText(keyFile, "Expiry=2099-01-01\nMac=000000000000\nCpu=1\nDisk=1\nPasscode=x\nSignature=" + Convert.ToBase64String(new byte[256]));
                Assert.Equal(LicenseCheckStatus.InvalidKeyFile, LicenseManager.CheckLicense(keyFile, out session));
                Assert.Null(session);
            }
            finally
            {
                File.Delete(keyFile);
            }
        }

        [Fact]
        public void SettingsComeBackAfterTheWindowIsMadeAnew()
        {
            // Starting without config.ini means the first window opens on defaults, so only the
            // values set below can come back.
            MainWindow.DeleteConfig();
            MainWindow.Run(form =>
            {
                form.txtKeywords.Text = "alpha\r\nbeta";
                form.chkSearchBing.Checked = true;
                form.numMaxThreads.Value = 7;
                form.numMaxPage.Value = 9;
                form.radioGetOnlyList.Checked = true;
                form.radioProxySocks5.Checked = true;
                form.chkSaveToFile.Checked = false;
                return System.Threading.Tasks.Task.CompletedTask;
            });
            // A new window must show each value set in the first one, which config.ini, written as
            // the first window closed, carries across.
            MainWindow.Run(form =>
            {
                Assert.Equal("alpha\r\nbeta", form.txtKeywords.Text);
                Assert.True(form.chkSearchBing.Checked);
                Assert.Equal(7, form.numMaxThreads.Value);
                Assert.Equal(9, form.numMaxPage.Value);
                Assert.True(form.radioGetOnlyList.Checked);
                Assert.True(form.radioProxySocks5.Checked);
                Assert.False(form.chkSaveToFile.Checked);
                return System.Threading.Tasks.Task.CompletedTask;
            });

            // Values that do not parse fall back to defaults: MaxThreads=many gives 2 threads and
            // ChkSaveToFile=maybe leaves saving ticked.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"), "[TaskConfig]\nMaxThreads=many\nChkSaveToFile=maybe\n");
            MainWindow.Run(form =>
            {
                Assert.Equal(2, form.numMaxThreads.Value);
                Assert.True(form.chkSaveToFile.Checked);
                return System.Threading.Tasks.Task.CompletedTask;
            });
            // Removed so that later tests start from defaults.
            MainWindow.DeleteConfig();
        }
    }
}
