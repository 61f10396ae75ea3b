/*
 * Tests the control's methods against one shared TestStore fixture, which holds the certificates,
 * the trusted CA and the registry settings. Each test builds a control, usually through
 * TestStore.Configured, and calls its methods. It decodes the results with
 * System.Security.Cryptography.Pkcs and checks ErrorMsg and the status text box against the
 * control's resource strings. The failure cases expect an empty string, null or false rather than
 * an exception. The helpers at the end decode messages, read signed attributes and split the
 * ';'-separated lists the control returns.
 */
namespace ASClient.Tests
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// This ties the class to StoreCollection, so a single TestStore is built for all the tests and
    /// handed to the constructor. xUnit runs tests of one collection one after another, which
    /// matters because Settings rewrites a shared registry key and the fixture sets a process-wide
    /// environment variable.
    /// </summary>
    [Collection("store")]
    public class ASClientControlTests
    {
        /// <summary>
        /// Cyrillic text makes the codepage visible. The 11 characters give 11 bytes in codepage
        /// 1251 but 20 in UTF-8: 9 letters at 2 bytes each, plus ", " at 2.
        /// </summary>
        private const string Letter = "Привет, мир";
        // self-signed, valid from 2020-01-01 15:00 to 2040-01-01 03:00 UTC: twelve hours apart,
        // so that in any time zone one of the two is an hour that a 12-hour clock shows wrong
        private const string Afternoon = "MIIBFTCBu6ADAgECAgEBMAoGCCqGSM49BAMCMBQxEjAQBgNVBAMMCWFmdGVybm9vbjAeFw0yMDAxMDExNTAwMDBaFw00MDAxMDEwMzAwMDBaMBQxEjAQBgNVBAMMCWFmdGVybm9vbjBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABMc1lwXX03hwkA3c6oGLL9L3RWXJ1Cd9oH3X5Z/LOEm2RzkGrJ9kaVPtkjKqI1lnWP/Ro0MHFKjPi66dVS1n9cMwCgYIKoZIzj0EAwIDSQAwRgIhAPyegxOLPaR1pLI9npC/uqWGy9foDGU5rnJUlmnGvPDYAiEA0DbYCNjum/iEz7rqewDdrmXmQimkkXKuRry1EGdVYeI=";
        /// <summary>
        /// Gives the bytes that a call made with codepage 1251 is expected to embed or read back.
        /// </summary>
        private static readonly Encoding _cp1251 = Encoding.GetEncoding(1251);
        private readonly TestStore _store;

        public ASClientControlTests(TestStore store)
        {
            _store = store;
        }

        [Fact]
        public void InitFindsTheConfiguredCertificatesOrSaysWhy()
        {
            // The control is created before the settings are written, and the same control is
            // re-initialised below under new settings. This shows that Init reads the registry
            // each time it is called.
            ASClientControl control = new ASClientControl();
            // Thumbprint "00" fits no certificate, yet Init succeeds because the serial number
            // fits. The signer is found by serial and the recipient by thumbprint, and the asserts
            // read back the other identifier of each certificate.
            _store.Settings("SignCertThumbprint", "00", "SignCertSerialNumber", _store.Signer.SerialNumber,
                "EncryptCertThumbprint", _store.Recipient.Thumbprint, "EncryptMode", 1, "Silent", 0);
            Assert.Equal(0, control.Init());
            Assert.Equal(_store.Signer.Thumbprint, control.SignCertificateThumbprint);
            Assert.Equal(_store.Recipient.SerialNumber, control.EncryptCertificateSerialNumber);
            // The integer values are stored as DWORDs and are read back as true and false.
            Assert.True(control.EncryptMode);
            Assert.False(control.Silent);
            Assert.Equal(TestStore.Text("TEXT_READY"), Status(control));

            // Settings deletes the key first, so only these values remain. A signer serial that is
            // not found makes Init return 2.
            _store.Settings("SignCertSerialNumber", _store.Stranger.SerialNumber, "EncryptMode", 0, "Silent", 1);
            Assert.Equal(2, control.Init());
            Assert.Equal(TestStore.Text("ERROR_SIGNCERT_NOTFOUND"), control.ErrorMsg);

            // The signer is found this time, but the encryption serial "0BAD" fits nothing, so the
            // failure names the encryption certificate.
            _store.Settings("SignCertThumbprint", _store.Signer.Thumbprint, "EncryptCertSerialNumber", "0BAD",
                "EncryptMode", 1, "Silent", 1);
            Assert.Equal(2, control.Init());
            Assert.Equal(TestStore.Text("ERROR_CRYPTCERT_NOTFOUND"), control.ErrorMsg);

            // With the key deleted, Init returns 1 instead of 2, and the message carries a numeric
            // prefix.
            _store.Settings();
            Assert.Equal(1, control.Init());
            Assert.StartsWith("112 ", control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_ERROR_INIT"), Status(control));
        }

        [Fact]
        public void SignMessageSignsWithTheConfiguredOrTheChosenCertificate()
        {
            ASClientControl control = _store.Configured();

            // SignMessage with a single string takes Base64 content, so the signed content is the
            // UTF-8 bytes of "letter".
            SignedCms configured = Decode(control.SignMessage(Base64("letter")));
            Assert.Equal(Encoding.UTF8.GetBytes("letter"), configured.ContentInfo.Content);
            // Certificate equality compares issuer and serial number, so this shows that the
            // configured signer signed.
            Assert.Equal(_store.Signer, configured.SignerInfos[0].Certificate);
            Assert.Equal(TestStore.Text("TEXT_OK_SIGN"), Status(control));

            // The text is encoded with codepage 1251, and the name and description become PKCS #9
            // signed attributes.
            SignedCms named = Decode(control.SignMessageNameDescription(Letter, 1251, "letter.txt", "Письмо"));
            Assert.Equal(_cp1251.GetBytes(Letter), named.ContentInfo.Content);
            Assert.Equal("letter.txt", Attribute<Pkcs9DocumentName>(named.SignerInfos[0]).DocumentName);
            Assert.Equal("Письмо", Attribute<Pkcs9DocumentDescription>(named.SignerInfos[0]).DocumentDescription);

            // A certificate passed to the call overrides the configured one. This overload adds a
            // signing time but no document name.
            SignedCms chosen = Decode(control.SignMessageCertCodepage(Letter, _store.Recipient.Thumbprint, 1251));
            Assert.Equal(_store.Recipient, chosen.SignerInfos[0].Certificate);
            Assert.Null(Attribute<Pkcs9DocumentName>(chosen.SignerInfos[0]));
            Assert.NotNull(Attribute<Pkcs9SigningTime>(chosen.SignerInfos[0]));

            // The certificate argument accepts a serial number as well as a thumbprint.
            SignedCms bySerial = Decode(control.SignMessage(Base64("letter"), _store.Recipient.SerialNumber, "a.txt", "A"));
            Assert.Equal(_store.Recipient, bySerial.SignerInfos[0].Certificate);
            Assert.Equal("a.txt", Attribute<Pkcs9DocumentName>(bySerial.SignerInfos[0]).DocumentName);

            // A certificate outside the control's store gives an empty result, while bad Base64
            // gives an empty result with some message. The status shows the last failure.
            Assert.Equal("", control.SignMessage(Base64("letter"), _store.Stranger.Thumbprint));
            Assert.Equal(TestStore.Text("ERROR_SIGNCERT_NOTFOUND"), control.ErrorMsg);
            Assert.Equal("", control.SignMessage("not base64!"));
            Assert.NotEqual("", control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_ERROR_SIGN"), Status(control));
        }

        [Fact]
        public void AddCmsSignAddsASecondSigner()
        {
            ASClientControl control = _store.Configured();
            string signed = control.SignMessage(Letter, 1251);

            // CheckSignature(true) checks both signatures without building chains, so the test
            // does not depend on trust here.
            SignedCms cosigned = Decode(control.AddCmsSignNameDescription(signed, _store.Recipient.Thumbprint, true, "b.txt", "B"));
            cosigned.CheckSignature(true);
            Assert.Equal(2, cosigned.SignerInfos.Count);
            // The added signer is found by its certificate rather than by position, so the order
            // of SignerInfos is not relied on.
            SignerInfo added = cosigned.SignerInfos.Cast<SignerInfo>().Single(s => s.Certificate.Equals(_store.Recipient));
            Assert.Equal("b.txt", Attribute<Pkcs9DocumentName>(added).DocumentName);
            Assert.Equal(_cp1251.GetBytes(Letter), cosigned.ContentInfo.Content);
            // Without a certificate argument, the configured signer cosigns its own message and
            // still adds a second SignerInfo.
            Assert.Equal(2, Decode(control.AddCmsSign(signed)).SignerInfos.Count);

            Assert.Equal("", control.AddCmsSign(signed, _store.Stranger.Thumbprint));
            Assert.Equal(TestStore.Text("ERROR_SIGNCERT_NOTFOUND"), control.ErrorMsg);
            // An uninitialised control has no configured signer to fall back on.
            ASClientControl unset = new ASClientControl();
            Assert.Equal("", unset.AddCmsSign(signed));
            Assert.Equal(TestStore.Text("ERROR_SIGNCERT_NOTFOUND"), unset.ErrorMsg);
            Assert.Equal("", control.AddCmsSignSilent("not base64!", _store.Signer.Thumbprint, true));
            Assert.Equal(TestStore.Text("TEXT_ERROR_SIGN"), Status(control));
        }

        [Fact]
        public void VerifyCmsTellsAGoodSignatureFromATamperedOne()
        {
            ASClientControl control = _store.Configured();
            // Base64 of this UTF-8 text decodes to the same ASCII bytes searched for below.
            string signed = control.SignMessage(Base64("pay 100 roubles"));
            Assert.True(control.VerifyCms(signed));
            Assert.Equal("", control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_OK_VERIFY"), Status(control));

            byte[] raw = Convert.FromBase64String(signed);
            // Offset 4 in "pay 100 roubles" is the '1', so the content becomes "pay 900 roubles"
            // while the signature stays the same. The StartsWith check holds only when "{0}" ends
            // the template.
            raw[IndexOf(raw, Encoding.ASCII.GetBytes("pay 100 roubles")) + 4] = (byte)'9';
            Assert.False(control.VerifyCms(Convert.ToBase64String(raw)));
            Assert.StartsWith(TestStore.Text("ERR_MSG_VERIFY").Replace("{0}", ""), control.ErrorMsg);
            // This message is well formed and its signature is valid, but the signer is the
            // Stranger certificate, which IsCertificateTrustBuildsTheChain shows has an untrusted
            // root. Rejecting it shows that VerifyCms checks trust as well as the signature.
            SignedCms selfMade = new SignedCms(new ContentInfo(Encoding.ASCII.GetBytes("pay 100 roubles")));
            selfMade.ComputeSignature(new CmsSigner(_store.Stranger));
            Assert.False(control.VerifyCms(Convert.ToBase64String(selfMade.Encode())));
            Assert.False(control.VerifyCms("not base64!"));
            Assert.Equal(TestStore.Text("TEXT_ERROR_VERIFY"), Status(control));
        }

        [Fact]
        public void EnsignMessageEncryptsASignedMessageForTheRecipient()
        {
            ASClientControl control = _store.Configured();
            // Both calls run while the array is built, before the loop starts. The status assert
            // inside the loop therefore sees the second call's status both times.
            foreach (string ensigned in new[]
            {
                control.EnsignMessage(Base64("letter")),
                control.EnsignMessageCodepage(Letter, _store.Signer.SerialNumber, _store.Recipient.Thumbprint, 1251),
            })
            {
                EnvelopedCms envelope = new EnvelopedCms();
                envelope.Decode(Convert.FromBase64String(ensigned));
                // The cast holds only if the control names the recipient by issuer and serial
                // number, not by subject key identifier.
                X509IssuerSerial recipient = (X509IssuerSerial)envelope.RecipientInfos[0].RecipientIdentifier.Value;
                Assert.Equal(_store.Recipient.SerialNumber, recipient.SerialNumber);
                Assert.Equal(TestStore.Text("TEXT_OK_ENSIGN"), Status(control));
            }

            // A recipient that cannot be found gives an empty result even though the signer is
            // valid.
            Assert.Equal("", control.EnsignMessage(Letter, _store.Signer.SerialNumber, "0BAD", 1251));
            Assert.NotEqual("", control.ErrorMsg);
            Assert.Equal("", control.EnsignMessage("not base64!"));
            Assert.Equal(TestStore.Text("TEXT_ERROR_ENSIGN"), Status(control));
        }

        [Fact]
        public void DeverifyCmsDecryptsWhatEnsignMessageMadeAndVerifiesIt()
        {
            ASClientControl control = _store.Configured();
            string ensigned = control.EnsignMessage(Letter, _store.Signer.SerialNumber, _store.Recipient.Thumbprint, 1251);
            // ErrorMsg is the assert message, so a failure shows the control's own reason.
            Assert.True(control.DeverifyCms(ensigned), control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_OK_DEVERIFY"), Status(control));

            // Encrypting for Stranger succeeds, and only the decryption side fails.
            string forStranger = control.EnsignMessage(Letter, _store.Signer.SerialNumber, _store.Stranger.Thumbprint, 1251);
            Assert.NotEqual("", forStranger);
            Assert.False(control.DeverifyCms(forStranger));
            Assert.NotEqual("", control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_ERROR_DEVERIFY"), Status(control));
        }

        [Fact]
        public void GetCmsContentReadsTheSignedContent()
        {
            ASClientControl control = _store.Configured();
            string signed = control.SignMessage(Letter, 1251);
            // With a codepage, the content is decoded back to text. Without one, it comes back as
            // Base64 of the raw bytes, and Content keeps those bytes from the last extraction.
            Assert.Equal(Letter, control.GetCmsContent(signed, 1251));
            Assert.Equal(Letter, control.GetCmsContentCodepage(signed, 1251));
            Assert.Equal(Convert.ToBase64String(_cp1251.GetBytes(Letter)), control.GetCmsContent(signed));
            Assert.Equal(_cp1251.GetBytes(Letter), control.Content);
            Assert.Equal(TestStore.Text("TEXT_OK_CONTENT"), Status(control));

            // Valid Base64 that is not a CMS message gives an empty result and ERROR_CONTENT.
            Assert.Equal("", control.GetCmsContent(Base64("not a message")));
            Assert.Equal(TestStore.Text("ERROR_CONTENT"), control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_ERROR_CONTENT"), Status(control));
        }

        [Fact]
        public void CBRUGetCmsUserIdReadsTheSignersTimesAndDocuments()
        {
            ASClientControl control = _store.Configured();
            string signed = control.SignMessage(Letter, 1251, "a.txt", "A");
            // The identifiers come from the certificates that make-certs.sh creates.
            Assert.Equal("SIGNER01", control.CBRUGetCmsUserId(signed));
            string cosigned = control.AddCmsSign(signed, _store.Recipient.Thumbprint, "b.txt", "B");

            // The list order is not fixed, so both sides are sorted before comparing.
            Assert.Equal(new[] { "RECIPIENT01", "SIGNER01" }, control.CBRUGetCmsUserIdList(cosigned).OrderBy(s => s));
            string[] docs = control.CBRUGetCmsUserIdAndDocList(cosigned).OrderBy(s => s).ToArray();
            // Each entry has the form id;time;name;description, and the asserts pick fields 0, 2
            // and 3. After sorting, the recipient's entry comes first.
            Assert.Equal(new[] { "RECIPIENT01", "b.txt", "B" }, Fields(docs[0], 0, 2, 3));
            Assert.Equal(new[] { "SIGNER01", "a.txt", "A" }, Fields(docs[1], 0, 2, 3));
            Assert.True(DateTime.TryParse(docs[0].Split(';')[1], out DateTime _));
            // The Ex form joins the same entries with '!' in some order, so both sides are sorted.
            Assert.Equal(docs.OrderBy(s => s), control.CBRUGetCmsUserIdAndDocListEx(cosigned).Split('!').OrderBy(s => s));
            string[] times = control.CBRUGetCmsUserIdAndTimeList(cosigned);
            // Each time entry equals the first two fields of the matching document entry.
            Assert.Equal(docs.Select(s => string.Join(";", s.Split(';').Take(2))), times.OrderBy(s => s));
            // Here the order must match exactly: the Ex form is the list form joined with '!'.
            Assert.Equal(string.Join("!", times), control.CBRUGetCmsUserIdAndTimeListEx(cosigned));
            Assert.Equal(TestStore.Text("TEXT_OK_USERIDEX"), Status(control));

            // Methods that return arrays give null on failure, and those that return strings give
            // an empty string.
            Assert.Null(control.CBRUGetCmsUserIdList(Base64("not a message")));
            Assert.Equal(TestStore.Text("ERROR_USERID"), control.ErrorMsg);
            Assert.Equal("", control.CBRUGetCmsUserIdAndTimeListEx("not base64!"));
            Assert.Equal(TestStore.Text("TEXT_ERROR_USERIDEX"), Status(control));
        }

        [Fact]
        public void GetCmsCertificatesTakesTheCertificatesOut()
        {
            ASClientControl control = _store.Configured();
            string signed = control.SignMessage(Base64("letter"));
            string cosigned = control.AddCmsSign(signed, _store.Recipient.Thumbprint);
            string[] both = { TestStore.Base64(_store.Recipient), TestStore.Base64(_store.Signer) };
            Assert.Equal(both.OrderBy(s => s), control.GetCmsCertificates(cosigned).OrderBy(s => s));
            Assert.Equal(both.OrderBy(s => s), control.GetCmsUserCertificates(cosigned).OrderBy(s => s));
            Assert.Equal(TestStore.Base64(_store.Signer), control.GetCmsCertificateSign(signed));
            Assert.Equal(TestStore.Text("TEXT_OK_CERT"), Status(control));

            Assert.Null(control.GetCmsCertificates(Base64("not a message")));
            Assert.Equal(TestStore.Text("ERROR_CERT"), control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_ERROR_CERT"), Status(control));
        }

        [Fact]
        public void CertificateFieldsAreRead()
        {
            // Reading certificate fields needs no Init and no settings.
            ASClientControl control = new ASClientControl();
            string signer = TestStore.Base64(_store.Signer);
            Assert.Equal(_store.Signer.SerialNumber, control.GetCertificateSerialNumber(signer));
            Assert.Equal(_store.Signer.Thumbprint, control.GetCertificateThumbprint(signer));
            // The lowercase parameter name "thumbprint" is accepted as well.
            Assert.Equal(_store.Signer.Thumbprint, control.GetCertificateParameter(signer, "thumbprint"));
            Assert.Equal(_store.Ca.Subject, control.GetCertificateParameter(signer, "IssuerName"));
            // There are eight ';'-separated fields: subject and issuer first, and the serial
            // number fifth.
            string[] fields = control.GetCertificateParams(signer).Split(';');
            Assert.Equal(8, fields.Length);
            Assert.Equal(new[] { _store.Signer.Subject, _store.Ca.Subject }, fields.Take(2));
            Assert.Equal(_store.Signer.SerialNumber, fields[4]);
            X509Certificate2 afternoon = new X509Certificate2(Convert.FromBase64String(Afternoon));
            // Local time on a 24-hour clock. At UTC+3, NotBefore is 15:00 UTC, which is local
            // 18:00 and prints "01/01/2020 18:00:00 +03:00". A 12-hour "hh" would print 06.
            Assert.Equal(afternoon.NotBefore.ToString("dd/MM/yyyy HH:mm:ss zzz"), control.GetCertificateParameter(Afternoon, "NotBefore"));
            Assert.Equal(afternoon.NotAfter.ToString("dd/MM/yyyy HH:mm:ss zzz"), control.GetCertificateParameter(Afternoon, "NotAfter"));
            Assert.True(control.IsCertificateFieldContain(signer, "OU=", "SIGNER"));
            Assert.True(control.IsCertificateFieldContain(signer, "C=", "RU"));
            Assert.False(control.IsCertificateFieldContain(signer, "OU=", "RECIPIENT"));
            // The status reflects only the last call, whose result was false.
            Assert.Equal(TestStore.Text("TEXT_CERTFIELD_NOCONTAIN"), Status(control));

            Assert.Equal("", control.GetCertificateParameter(signer, "Colour"));
            Assert.Equal("Unsupported Certificate Parameter", control.ErrorMsg);
            Assert.Equal("", control.GetCertificateThumbprint("not base64!"));
            Assert.Equal(TestStore.Text("TEXT_ERROR_CERTNUMBER"), Status(control));
            // A field the certificate lacks gives a different status from a field that is present
            // but does not contain the value.
            Assert.False(control.IsCertificateFieldContain(signer, "E=", "x"));
            Assert.Equal(TestStore.Text("TEXT_ERROR_FINDFIELD"), Status(control));
        }

        [Fact]
        public void FindCertificateLooksInItsOwnStore()
        {
            ASClientControl control = new ASClientControl();
            // No Init is done, and each search code is paired with a value of the kind shown here:
            // thumbprint, a name fragment, a subject, a serial number, and the current time.
            Assert.Equal(TestStore.Base64(_store.Signer), control.FindSignerCertificate(_store.Signer.Thumbprint, 0));
            Assert.Equal(TestStore.Base64(_store.Recipient), control.FindEncryptCertificate("recipient", 1));
            Assert.Equal(TestStore.Base64(_store.Ca), control.FindRootCertificate(_store.Ca.Subject, 2));
            Assert.Equal(TestStore.Base64(_store.Recipient), control.FindSignerCertificate(_store.Recipient.SerialNumber, 5));
            Assert.Equal(TestStore.Base64(_store.Ca), control.FindRootCertificate(DateTime.Now.ToString(), 6));
            Assert.Equal(TestStore.Text("TEXT_OK_FINDCERT"), Status(control));

            // A value that fits no certificate the control searches gives an empty result and
            // ERROR_FINDCERT.
            Assert.Equal("", control.FindSignerCertificate("stranger", 1));
            Assert.Equal(TestStore.Text("ERROR_FINDCERT"), control.ErrorMsg);
            Assert.Equal(TestStore.Text("TEXT_ERROR_FINDCERT"), Status(control));
        }

        [Fact]
        public void IsCertificateTrustBuildsTheChain()
        {
            ASClientControl control = _store.Configured();
            // With ExcludeRoot and NoCheck, only the chain is built and no revocation is looked
            // up.
            X509RevocationFlag flag = X509RevocationFlag.ExcludeRoot;
            X509VerificationFlags none = X509VerificationFlags.NoFlag;
            Assert.True(control.IsCertificateTrust(TestStore.Base64(_store.Signer), flag, X509RevocationMode.NoCheck, none, 0), control.ErrorMsg);
            Assert.True(control.IsSignCertTrust(flag, X509RevocationMode.NoCheck, none, 0));
            Assert.True(control.IsEncryptCertTrust(flag, X509RevocationMode.NoCheck, none, 0));
            Assert.Equal(TestStore.Text("TEXT_CERT_TRUSTED"), Status(control));

            // The short forms ask for revocation online: Mono finds the test CA's list in its store.
            Assert.True(control.IsSignCertTrust(), control.ErrorMsg);
            // Stranger passes only when an unknown root is allowed, so its chain ends at a root
            // that is not trusted.
            Assert.True(control.IsCertificateTrust(_store.Stranger, flag, X509RevocationMode.NoCheck, X509VerificationFlags.AllowUnknownCertificateAuthority, 0));
            Assert.False(control.IsCertificateTrust(_store.Stranger, flag, X509RevocationMode.NoCheck, none, 0));
            Assert.Equal(TestStore.Text("TEXT_CERT_NONTRUSTED"), Status(control));
            Assert.False(control.IsCertificateTrust("not base64!"));
            Assert.Equal(TestStore.Text("TEXT_ERROR_TRUST"), Status(control));
            ASClientControl unset = new ASClientControl();
            // An uninitialised control has no encryption certificate to check.
            Assert.False(unset.IsEncryptCertTrust());
            Assert.Equal(TestStore.Text("ERROR_CRYPTCERT_NOTFOUND"), unset.ErrorMsg);
        }

        [Fact]
        public void TheControlShowsItsLogoAndTheLastCallsStatus()
        {
            ASClientControl control = _store.Configured();
            // Disposing the form also disposes the control added to it.
            using (Form page = new Form())
            {
                page.Controls.Add(control);
                page.Show();
                // This processes pending window messages so the control is created and laid out
                // before its children are inspected.
                Application.DoEvents();
                // The logo is the child control named pictureBox1, and its image is 90 by 20
                // pixels.
                PictureBox logo = (PictureBox)control.Controls["pictureBox1"];
                Assert.True(control.Visible && logo.Visible);
                Assert.Equal(new Size(90, 20), logo.Image.Size);
                Assert.Equal(TestStore.Text("TEXT_READY"), Status(control));

                control.VerifyCms("not base64!");
                Application.DoEvents();
                Assert.Equal(TestStore.Text("TEXT_ERROR_VERIFY"), Status(control));
            }
        }

        [Fact]
        public void RegisterClassMarksTheClassAsAControl()
        {
            // The CLSID key name uses the class GUID in braces and in upper case.
            string clsid = @"CLSID\" + typeof(ASClientControl).GUID.ToString("B").ToUpperInvariant();
            string version = typeof(ASClientControl).Assembly.GetName().Version.ToString();
            Registry.ClassesRoot.CreateSubKey(clsid + @"\InprocServer32\" + version).Close();
            try
            {
                // RegisterClass takes the full key name, including the hive prefix.
                ASClientControl.RegisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    Assert.NotNull(key.OpenSubKey("Control"));
                    string codeBase = typeof(ASClientControl).Assembly.CodeBase;
                    Assert.Equal(codeBase, key.OpenSubKey("InprocServer32").GetValue("CodeBase"));
                    Assert.Equal(codeBase, key.OpenSubKey(@"InprocServer32\" + version).GetValue("CodeBase"));
                }
                // Unregistering removes the Control subkey but leaves the CLSID key, which the
                // next line opens.
                ASClientControl.UnregisterClass(@"HKEY_CLASSES_ROOT\" + clsid);
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    Assert.Null(key.OpenSubKey("Control"));
                }
            }
            finally
            {
                // Passing false means no error if the key is already gone. The finally block
                // cleans up even when an assert fails.
                Registry.ClassesRoot.DeleteSubKeyTree(clsid, false);
            }
            Assert.Throws<NullReferenceException>(() => ASClientControl.RegisterClass(@"HKEY_CLASSES_ROOT\" + clsid));
        }

        private static string Base64(string text)
        {
            // This is the Base64 form that the single-string overloads take as content.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static string Status(ASClientControl control)
        {
            // The text box tbId shows the status of the last call.
            return control.Controls["tbId"].Text;
        }

        private static SignedCms Decode(string cms)
        {
            SignedCms signedCms = new SignedCms();
            // An empty result from a failed call makes Decode throw, which ends the test.
            signedCms.Decode(Convert.FromBase64String(cms));
            return signedCms;
        }

        private static T Attribute<T>(SignerInfo signer) where T : class
        {
            // Returns the first signed attribute whose first value is of type T, or null when no
            // such attribute exists.
            return signer.SignedAttributes.Cast<CryptographicAttributeObject>()
                .Select(a => a.Values[0] as T).FirstOrDefault(v => v != null);
        }

        private static string[] Fields(string line, params int[] indexes)
        {
            // Throws if the line has fewer fields than an index asks for.
            string[] fields = line.Split(';');
            return indexes.Select(i => fields[i]).ToArray();
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            // Returns the first match by a plain byte-by-byte search, or -1 when there is none.
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
