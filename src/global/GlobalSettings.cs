/*
 * Holds process-wide static settings read by the services, such as the column threshold between
 * single-setting and multi-setting tweak lines and the choice between list view and tree view.
 */
using DoNotSpy11.Service;

namespace DoNotSpy11.global
{
    internal class GlobalSettings
    {
        public static bool DevAllowOtherOs = false;
        public static bool DevFakeBuildNumber = false;
        public static int DevFakeBuild = 22621;

        public static int ColumnsOfSingleSettingTweak = 20;

        public static bool UseListViewInsteadOfTreeView = true;

        public static string ProductNameRegistry = "DoNotSpy11";
        public static string ProductNameLicense = "DoNotSpy11";

        public static int RearmLimit = 10;
        /// <summary>
        /// These are evaluated once, when the class is first used, so the texts keep the language
        /// that was active at that moment.
        /// </summary>
        public static string MessageTextGraceExpired = LocalizationService.GetTranslation("Msg_Text_GraceExpired");
        public static string MessageTitleGraceExpired = LocalizationService.GetTranslation("Msg_Title_GraceExpired");

        /// <summary>
        /// Public keys in the .NET RSA XML format, holding only Modulus and Exponent, one for each
        /// edition.
        /// </summary>
        public static string PublicRSAKeyNonProVersion = @"<RSAKeyValue><Modulus>wV142+gb7KPCAyru80XCTSFUPitt8zhTtOREilLSB8t1ptANdnEjA2OVJEekG7e2LA7YjrqryW38p6N8lBHbE6+gMlNvWIn737EdYDD8fYTaJTm5Kzpx6Ta9IFNgjo4auCCSEinY4L3pkVad+7/H08Zm1DGKC59pVKW4wl7y3p0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        public static string PublicRSAKeyProVersion = @"<RSAKeyValue><Modulus>qtkSIsw83lbr3ObECs/0hZ4Qp1XdSGecyjZktWFHiwRrN9B9ATCdMyT5ZjAVvB+9gIGABonc/k7v7prXw3T0wFvW9z1Dv5lz9BGajonFae2xKJF9WWb0PvQKPGa2CGMApq9ARP07krbpB6BudOJluSLnnZwoO//yGpP1Zt3faek=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    }
}
