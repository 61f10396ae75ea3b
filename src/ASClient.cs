namespace ASClient
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using Styx.Crypto.X509Certificates;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode]
    internal class RASClient
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal RASClient()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager manager = new ResourceManager("ASClient.RASClient", typeof(RASClient).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ASCLIENT_REGKEY
        {
            get
            {
                return ResourceManager.GetString("ASCLIENT_REGKEY", resourceCulture);
            }
        }

        internal static string CERTFIELD_ORGUNIT
        {
            get
            {
                return ResourceManager.GetString("CERTFIELD_ORGUNIT", resourceCulture);
            }
        }

        internal static string CHECK_CNAME_PHRASE
        {
            get
            {
                return ResourceManager.GetString("CHECK_CNAME_PHRASE", resourceCulture);
            }
        }

        internal static string CHECK_DEVELOPER_PHRASE
        {
            get
            {
                return ResourceManager.GetString("CHECK_DEVELOPER_PHRASE", resourceCulture);
            }
        }

        internal static string CHECK_ISSUER_PHRASE
        {
            get
            {
                return ResourceManager.GetString("CHECK_ISSUER_PHRASE", resourceCulture);
            }
        }

        internal static string ERR_MSG_VERIFY
        {
            get
            {
                return ResourceManager.GetString("ERR_MSG_VERIFY", resourceCulture);
            }
        }

        internal static string ERROR_CERT
        {
            get
            {
                return ResourceManager.GetString("ERROR_CERT", resourceCulture);
            }
        }

        internal static string ERROR_CONTENT
        {
            get
            {
                return ResourceManager.GetString("ERROR_CONTENT", resourceCulture);
            }
        }

        internal static string ERROR_CRYPTCERT_NOTFOUND
        {
            get
            {
                return ResourceManager.GetString("ERROR_CRYPTCERT_NOTFOUND", resourceCulture);
            }
        }

        internal static string ERROR_FINDCERT
        {
            get
            {
                return ResourceManager.GetString("ERROR_FINDCERT", resourceCulture);
            }
        }

        internal static string ERROR_SIGNCERT_NOTFOUND
        {
            get
            {
                return ResourceManager.GetString("ERROR_SIGNCERT_NOTFOUND", resourceCulture);
            }
        }

        internal static string ERROR_USERID
        {
            get
            {
                return ResourceManager.GetString("ERROR_USERID", resourceCulture);
            }
        }

        internal static string ERROR_USERIDEX
        {
            get
            {
                return ResourceManager.GetString("ERROR_USERIDEX", resourceCulture);
            }
        }

        internal static string REGKEY_VALUE_CRYPTCERTNUM
        {
            get
            {
                return ResourceManager.GetString("REGKEY_VALUE_CRYPTCERTNUM", resourceCulture);
            }
        }

        internal static string REGKEY_VALUE_CRYPTCERTTHUMB
        {
            get
            {
                return ResourceManager.GetString("REGKEY_VALUE_CRYPTCERTTHUMB", resourceCulture);
            }
        }

        internal static string REGKEY_VALUE_ENCRYPT
        {
            get
            {
                return ResourceManager.GetString("REGKEY_VALUE_ENCRYPT", resourceCulture);
            }
        }

        internal static string REGKEY_VALUE_SIGNCERTNUM
        {
            get
            {
                return ResourceManager.GetString("REGKEY_VALUE_SIGNCERTNUM", resourceCulture);
            }
        }

        internal static string REGKEY_VALUE_SIGNCERTTHUMB
        {
            get
            {
                return ResourceManager.GetString("REGKEY_VALUE_SIGNCERTTHUMB", resourceCulture);
            }
        }

        internal static string REGKEY_VALUE_SILENT
        {
            get
            {
                return ResourceManager.GetString("REGKEY_VALUE_SILENT", resourceCulture);
            }
        }

        internal static string TEXT_CERT_NONTRUSTED
        {
            get
            {
                return ResourceManager.GetString("TEXT_CERT_NONTRUSTED", resourceCulture);
            }
        }

        internal static string TEXT_CERT_NUMBER
        {
            get
            {
                return ResourceManager.GetString("TEXT_CERT_NUMBER", resourceCulture);
            }
        }

        internal static string TEXT_CERT_TRUSTED
        {
            get
            {
                return ResourceManager.GetString("TEXT_CERT_TRUSTED", resourceCulture);
            }
        }

        internal static string TEXT_CERTFIELD_CONTAIN
        {
            get
            {
                return ResourceManager.GetString("TEXT_CERTFIELD_CONTAIN", resourceCulture);
            }
        }

        internal static string TEXT_CERTFIELD_NOCONTAIN
        {
            get
            {
                return ResourceManager.GetString("TEXT_CERTFIELD_NOCONTAIN", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_CERT
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_CERT", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_CERTNUMBER
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_CERTNUMBER", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_CONTENT
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_CONTENT", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_DEVERIFY
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_DEVERIFY", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_ENSIGN
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_ENSIGN", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_FINDCERT
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_FINDCERT", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_FINDFIELD
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_FINDFIELD", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_INIT
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_INIT", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_SIGN
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_SIGN", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_TRUST
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_TRUST", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_USERID
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_USERID", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_USERIDEX
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_USERIDEX", resourceCulture);
            }
        }

        internal static string TEXT_ERROR_VERIFY
        {
            get
            {
                return ResourceManager.GetString("TEXT_ERROR_VERIFY", resourceCulture);
            }
        }

        internal static string TEXT_INIT
        {
            get
            {
                return ResourceManager.GetString("TEXT_INIT", resourceCulture);
            }
        }

        internal static string TEXT_OK_CERT
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_CERT", resourceCulture);
            }
        }

        internal static string TEXT_OK_CONTENT
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_CONTENT", resourceCulture);
            }
        }

        internal static string TEXT_OK_DEVERIFY
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_DEVERIFY", resourceCulture);
            }
        }

        internal static string TEXT_OK_ENSIGN
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_ENSIGN", resourceCulture);
            }
        }

        internal static string TEXT_OK_FINDCERT
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_FINDCERT", resourceCulture);
            }
        }

        internal static string TEXT_OK_SIGN
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_SIGN", resourceCulture);
            }
        }

        internal static string TEXT_OK_USERID
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_USERID", resourceCulture);
            }
        }

        internal static string TEXT_OK_USERIDEX
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_USERIDEX", resourceCulture);
            }
        }

        internal static string TEXT_OK_VERIFY
        {
            get
            {
                return ResourceManager.GetString("TEXT_OK_VERIFY", resourceCulture);
            }
        }

        internal static string TEXT_READY
        {
            get
            {
                return ResourceManager.GetString("TEXT_READY", resourceCulture);
            }
        }
    }

    [Guid("CF2328B4-6C77-4459-8FED-B9AF20542435"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IASClient
    {
        [DispId(1)]
        byte[] Content { get; }

        string Description { get; set; }

        string DocName { get; set; }

        X509Certificate2 EncryptCertificate { get; set; }

        string EncryptCertificateSerialNumber { get; set; }

        string EncryptCertificateThumbprint { get; set; }

        bool EncryptMode { get; set; }

        string ErrorMsg { get; }

        int FindMode { get; set; }

        string FindValue { get; set; }

        int IncludeOption { get; set; }

        X509Certificate2 SignCertificate { get; set; }

        string SignCertificateSerialNumber { get; set; }

        string SignCertificateThumbprint { get; set; }

        bool Silent { get; set; }

        string Version { get; }

        string AddCmsSign(string Cms);

        string AddCmsSign(string Cms, string signerCertSerialNumber);

        string AddCmsSign(string Cms, string signerCertSerialNumber, bool Silent);

        string AddCmsSign(string Cms, string signerCertSerialNumber, bool Silent, string Name, string Description);

        string AddCmsSign(string Cms, string signerCertSerialNumber, string Name, string Description);

        string AddCmsSignNameDescription(string Cms, string signerCertSerialNumber, bool Silent, string Name, string Description);

        string AddCmsSignSilent(string Cms, string signerCertSerialNumber, bool Silent);

        string AddCmsSignSilentNameDescription(string Cms, string signerCertSerialNumber, bool Silent, string Name, string Description);

        string CBRUGetCmsUserId(string Cms);

        string[] CBRUGetCmsUserIdAndDocList(string Cms);

        string CBRUGetCmsUserIdAndDocListEx(string Cms);

        string[] CBRUGetCmsUserIdAndTimeList(string Cms);

        string CBRUGetCmsUserIdAndTimeListEx(string Cms);

        string[] CBRUGetCmsUserIdList(string Cms);

        bool DeverifyCms(string encryptCms);

        string EnsignMessage(string sourceMsg);

        string EnsignMessage(string sourceMsg, string signerCertSerialNumber, string cryptCertSerialNumber);

        string EnsignMessage(string sourceMsg, string signerCertSerialNumber, string cryptCertSerialNumber, int Codepage);

        string EnsignMessage(string sourceMsg, string signerCertSerialNumber, string cryptCertSerialNumber, int Codepage, bool Silent);

        string EnsignMessageCodepage(string sourceMsg, string signerCertSerialNumber, string cryptCertSerialNumber, int Codepage);

        string EnsignMessageCodepageSilent(string sourceMsg, string signerCertSerialNumber, string cryptCertSerialNumber, int Codepage, bool Silent);

        string GetCertificateParameter(string Certificate, string ParameterName);

        string GetCertificateSerialNumber(string certBase64);

        string GetCertificateThumbprint(string certBase64);

        string[] GetCmsCertificates(string Cms);

        string GetCmsCertificateSign(string Cms);

        string GetCmsContent(string Cms);

        string GetCmsContent(string Cms, int Codepage);

        string GetCmsContentCodepage(string Cms, int Codepage);

        string[] GetCmsUserCertificates(string Cms);

        int Init();

        bool IsCertificateTrust(string base64Certificate);

        bool IsCertificateTrust(string base64certificate, X509RevocationFlag flagRevocation, X509RevocationMode modeRevocation, X509VerificationFlags flagsVerification, int secondsTimeout);

        bool IsCertificateTrust(X509Certificate2 certificate);

        bool IsCertificateTrust(X509Certificate2 certificate, X509RevocationFlag flagRevocation, X509RevocationMode modeRevocation, X509VerificationFlags flagsVerification, int secondsTimeout);

        bool IsEncryptCertTrust();

        bool IsEncryptCertTrust(X509RevocationFlag flagRevocation, X509RevocationMode modeRevocation, X509VerificationFlags flagsVerification, int secondsTimeout);

        bool IsSignCertTrust();

        bool IsSignCertTrust(X509RevocationFlag flagRevocation, X509RevocationMode modeRevocation, X509VerificationFlags flagsVerification, int secondsTimeout);

        string SignMessage(string sourceMsg);

        string SignMessage(string sourceMsg, int Codepage);

        string SignMessage(string sourceMsg, int Codepage, bool Silent);

        string SignMessage(string sourceMsg, int Codepage, bool Silent, string Name, string Description);

        string SignMessage(string sourceMsg, int Codepage, string Name, string Description);

        string SignMessage(string sourceMsg, string signerCertSerialNumber);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, bool Silent);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, bool Silent, string Name, string Description);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, int Codepage);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, int Codepage, bool Silent);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, int Codepage, bool Silent, string Name, string Description);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, int Codepage, string Name, string Description);

        string SignMessage(string sourceMsg, string Name, string Description);

        string SignMessage(string sourceMsg, string signerCertSerialNumber, string Name, string Description);

        string SignMessageCertCodepage(string sourceMsg, string signerCertSerialNumber, int Codepage);

        string SignMessageCertCodepageNameDescription(string sourceMsg, string signerCertSerialNumber, int Codepage, string Name, string Description);

        string SignMessageCertCodepageSilent(string sourceMsg, string signerCertSerialNumber, int Codepage, bool Silent);

        string SignMessageCertCodepageSilentNameDescription(string sourceMsg, string signerCertSerialNumber, int Codepage, bool Silent, string Name, string Description);

        string SignMessageCertSilent(string sourceMsg, string signerCertSerialNumber, bool Silent);

        string SignMessageCertSilentNameDescription(string sourceMsg, string signerCertSerialNumber, bool Silent, string Name, string Description);

        string SignMessageCodepage(string sourceMsg, int Codepage);

        string SignMessageCodepageSilent(string sourceMsg, int Codepage, bool Silent);

        string SignMessageCodepageSilentNameDescription(string sourceMsg, int Codepage, bool Silent, string Name, string Description);

        string SignMessageNameDescription(string sourceMsg, int Codepage, string Name, string Description);

        bool VerifyCms(string cms);
    }
}
