/*
 * Builds the certificate environment that ASClientControlTests shares. StoreCollection makes xUnit
 * create one TestStore for the "store" collection and dispose of it afterwards. The constructor
 * runs make-certs.sh into a fresh temporary folder and points STYX_CERT_STORE at it, so every
 * store the control opens reads that folder. It then loads the certificates, trusts the CA in the
 * platform's CurrentUser Root store and copies the CA's revocation list. Settings and Configured
 * prepare the registry values that Init reads, and Dispose removes the settings, the trust, the
 * list and the folder.
 */
namespace ASClient.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Resources;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The name must match the Collection attribute on the test class. xUnit reads only the
    /// attribute and the interface, so the class needs no body.
    /// </summary>
    [CollectionDefinition("store")]
    public class StoreCollection : ICollectionFixture<TestStore>
    {
    }

    // The certificates of make-certs.sh in a store folder of the Styx.Crypto stand-in,
    // the CA trusted as `cert-sync --user ca.crt` trusts it, its revocation list where
    // `certmgr -add -crl Trust ca.crl` puts it, and the control's settings.
    public class TestStore : IDisposable
    {
        private const string SettingsKey = @"Software\ASClient";
        /// <summary>
        /// GetString returns null for a name the resources lack.
        /// </summary>
        private static readonly ResourceManager _texts = new ResourceManager("ASClient.RASClient", typeof(ASClientControl).Assembly);
        private readonly string _folder;
        private readonly string _crl;

        public TestStore()
        {
            // The GUID suffix, 32 hex digits, keeps runs apart from each other and from leftovers
            // of earlier runs.
            _folder = Path.Combine(Path.GetTempPath(), "asclient-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // The folder path is quoted so that spaces survive. A non-zero exit fails the
            // constructor, and with it every test in the collection.
            Process openssl = Process.Start(new ProcessStartInfo("bash", "make-certs.sh \"" + _folder + "\"") { UseShellExecute = false });
            openssl.WaitForExit();
            Assert.Equal(0, openssl.ExitCode);
            // The stub store reads this variable in its constructor, so only stores created after
            // this line see the folder.
            Environment.SetEnvironmentVariable("STYX_CERT_STORE", _folder);
            Ca = Load("ca");
            Signer = Load("signer");
            Recipient = Load("recipient");
            // Loaded from a .pfx with an empty password, so it carries a private key; CmsSigner
            // needs that key to sign.
            Stranger = new X509Certificate2(Path.Combine(_folder, "stranger.pfx"), "");
            // This file uses the platform's X509Store, not the stub, so the CA is trusted in the
            // real CurrentUser Root store.
            Trust(store => store.Add(Ca));
            // The list is named after the CA thumbprint. File.Copy does not overwrite, so it
            // throws if a file of that name is already there.
            _crl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "certs", "Trust", Ca.Thumbprint + ".crl");
            File.Copy(Path.Combine(_folder, "ca.crl"), _crl);
        }

        public X509Certificate2 Ca { get; }
        public X509Certificate2 Signer { get; }
        public X509Certificate2 Recipient { get; }
        public X509Certificate2 Stranger { get; }

        public static string Text(string name)
        {
            return _texts.GetString(name);
        }

        public static string Base64(X509Certificate2 certificate)
        {
            return Convert.ToBase64String(certificate.RawData);
        }

        // Writes the control's settings as name, value pairs; none deletes them.
        public void Settings(params object[] namesAndValues)
        {
            // Passing false means no error when the key is absent, and deleting first keeps values
            // from an earlier call from mixing in.
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            if (namesAndValues.Length == 0)
            {
                return;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    // SetValue stores int values as DWORDs and strings as strings. An odd count of
                    // arguments throws on the last name.
                    key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        // The control set up as a host has it: the signer for signing, the recipient for encryption.
        public ASClientControl Configured()
        {
            Settings("SignCertThumbprint", Signer.Thumbprint, "EncryptCertSerialNumber", Recipient.SerialNumber,
                "EncryptMode", 1, "Silent", 1);
            ASClientControl control = new ASClientControl();
            // The test fails here unless Init returns 0.
            Assert.Equal(0, control.Init());
            return control;
        }

        public void Dispose()
        {
            Settings();
            Trust(store => store.Remove(Ca));
            File.Delete(_crl);
            Directory.Delete(_folder, true);
        }

        private X509Certificate2 Load(string name)
        {
            // A .crt has no private key, so these objects serve only for comparisons and as
            // sources of identifiers.
            return new X509Certificate2(Path.Combine(_folder, name + ".crt"));
        }

        private static void Trust(Action<X509Store> change)
        {
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            // ReadWrite is needed because the callers add and remove certificates.
            store.Open(OpenFlags.ReadWrite);
            change(store);
            store.Close();
        }
    }
}
