/*
 * Checks licence handling and language switching. With a freshly created LicenseManager and no
 * key, the licence is neither valid nor Pro, and tweak 4 is not supported. A server answer with
 * success true but license "invalid" is still rejected. Switching the UI culture to German and
 * reloading the tweaks gives German titles.
 */
using System.Globalization;
using System.Threading;
using Newtonsoft.Json;
using Xunit;

namespace DoNotSpy11.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void WithoutAKeyTheLicenceIsNotProAndTheProTweakIsNotSupported()
        {
            // Form1.Licman is static, so assigning a new manager discards any state an earlier
            // test left there.
            Form1.Licman = new LicenseManager();
            Form1.Licman.QuickLicenseCheck();

            Assert.False(Form1.Licman.FullLicenseCheck());
            Assert.False(Form1.Licman.LicenseIsPro);
            Assert.False(TestMachine.LoadCatalogue().GetRegistryTweakById(4).SupportedOnThisMachine);
        }

        [Fact]
        public void ServerAnswerWithSuccessAndLicenseInvalidIsNotAValidLicence()
        {
            var licman = new LicenseManager { LocalLicense = JsonConvert.DeserializeObject<License>("{\"success\": true, \"license\": \"invalid\"}") };

            Assert.False(licman.FullLicenseCheck());
        }

        [Fact]
        public void AfterSwitchingToGermanTheTweaksHaveGermanTitles()
        {
            var service = TestMachine.LoadCatalogue();
            // LoadCatalogue sets the culture to English, so German is set afterwards, and titles
            // change only once GetRegistryTweaksWithDifferentLanguage reloads them.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");

            service.GetRegistryTweaksWithDifferentLanguage();

            Assert.Equal("Werbe-ID deaktivieren", service.GetRegistryTweakById(1).Title);
        }
    }
}
