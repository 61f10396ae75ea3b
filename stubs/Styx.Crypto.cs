// Stand-in for Styx.Crypto, the outside crypto library that the control is built
// against and that no package registry serves. Its types carry the names and members
// of System.Security.Cryptography.X509Certificates and .Pkcs, so nearly all of them
// are handed on to Mono's System.Security. Two need code of their own:
// X509Store keeps each store as a folder of .pfx/.cer/.crt files, because Mono's
// store gives no private key back, and EnvelopedCms.Decrypt looks for the
// recipient's key in that folder store's CurrentUser/My.
global using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
global using X509Certificate2Collection = System.Security.Cryptography.X509Certificates.X509Certificate2Collection;
global using X509Chain = System.Security.Cryptography.X509Certificates.X509Chain;
global using X509FindType = System.Security.Cryptography.X509Certificates.X509FindType;
global using X509IncludeOption = System.Security.Cryptography.X509Certificates.X509IncludeOption;
global using X509RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag;
global using X509RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode;
global using X509VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags;
global using StoreName = System.Security.Cryptography.X509Certificates.StoreName;
global using StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation;
global using OpenFlags = System.Security.Cryptography.X509Certificates.OpenFlags;
global using SignedCms = System.Security.Cryptography.Pkcs.SignedCms;
global using ContentInfo = System.Security.Cryptography.Pkcs.ContentInfo;
global using CmsSigner = System.Security.Cryptography.Pkcs.CmsSigner;
global using CmsRecipient = System.Security.Cryptography.Pkcs.CmsRecipient;
global using SignerInfoCollection = System.Security.Cryptography.Pkcs.SignerInfoCollection;
global using RecipientInfoCollection = System.Security.Cryptography.Pkcs.RecipientInfoCollection;
global using SubjectIdentifierType = System.Security.Cryptography.Pkcs.SubjectIdentifierType;
global using Pkcs9SigningTime = System.Security.Cryptography.Pkcs.Pkcs9SigningTime;
global using Pkcs9DocumentName = System.Security.Cryptography.Pkcs.Pkcs9DocumentName;
global using Pkcs9DocumentDescription = System.Security.Cryptography.Pkcs.Pkcs9DocumentDescription;

namespace Styx.Crypto.X509Certificates
{
    using System;
    using System.IO;

    public class X509Store
    {
        private readonly string _folder;
        private X509Certificate2Collection _certificates = new X509Certificate2Collection();

        public X509Store(StoreName storeName, StoreLocation storeLocation)
        {
            string root = Environment.GetEnvironmentVariable("STYX_CERT_STORE");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".styx", "certs");
            }
            _folder = Path.Combine(root, storeLocation.ToString(), storeName.ToString());
        }

        public X509Certificate2Collection Certificates
        {
            get { return _certificates; }
        }

        /// <summary>
        /// The flags are ignored. ReadOnly and ReadWrite give the same freshly read collection, and
        /// a missing folder just leaves the collection empty. The platform's X509Store, by
        /// contrast, throws on OpenExistingOnly when the store does not exist.
        /// </summary>
        public void Open(OpenFlags flags)
        {
            _certificates = new X509Certificate2Collection();
            if (!Directory.Exists(_folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(_folder))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension == ".pfx")
                {
                    _certificates.Add(new X509Certificate2(file, ""));
                }
                else if (extension == ".cer" || extension == ".crt")
                {
                    _certificates.Add(new X509Certificate2(file));
                }
            }
        }

        public void Close()
        {
        }
    }
}

namespace Styx.Crypto.Pkcs
{
    using System.Security.Cryptography.Pkcs;
    using Styx.Crypto.X509Certificates;

    public class EnvelopedCms
    {
        private readonly System.Security.Cryptography.Pkcs.EnvelopedCms _cms;

        public EnvelopedCms()
        {
            _cms = new System.Security.Cryptography.Pkcs.EnvelopedCms();
        }

        public EnvelopedCms(ContentInfo contentInfo)
        {
            _cms = new System.Security.Cryptography.Pkcs.EnvelopedCms(contentInfo);
        }

        public ContentInfo ContentInfo
        {
            get { return _cms.ContentInfo; }
        }

        public RecipientInfoCollection RecipientInfos
        {
            get { return _cms.RecipientInfos; }
        }

        public void Decode(byte[] encodedMessage)
        {
            _cms.Decode(encodedMessage);
        }

        public void Encrypt(CmsRecipient recipient)
        {
            _cms.Encrypt(recipient);
        }

        public void Decrypt(RecipientInfo recipientInfo)
        {
            // Only the folder store's CurrentUser/My is searched here. The platform's
            // EnvelopedCms.Decrypt(RecipientInfo) also looks in the LocalMachine My store.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            _cms.Decrypt(recipientInfo, store.Certificates);
            store.Close();
        }

        public byte[] Encode()
        {
            return _cms.Encode();
        }
    }
}
