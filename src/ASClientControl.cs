/*
 * A COM-visible Windows Forms control that works on CMS messages passed in as Base64 strings: it
 * signs, co-signs, signs and then encrypts, decrypts and verifies them, reads signers and content
 * out of them, and finds and checks X.509 certificates in the current user's stores. Most
 * operations catch their own exceptions, write a status text to the tbId label, put the error text
 * in _errorMsg, and return "", null or false. Init reads certificate identifiers and two mode
 * flags from a key under HKEY_CURRENT_USER and resolves _signCert and _cryptCert; the
 * configuration-based entry points run it first and stop while _bInit is false. The inspection
 * methods call _ViewMsg, which decodes a message into shared fields that they read straight after.
 * Every signing path ends in _SignMsg, which reads and then clears the document name and
 * description fields.
 */
#region ActiveX Control

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Styx.Crypto.X509Certificates;
using Styx.Crypto.Pkcs;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using System.Text;
using X509ContentType = System.Security.Cryptography.X509Certificates.X509ContentType;

namespace ASClient
{
    //**********************************************************************
    /// \class	ASClient ASClientControl.cs
    /// \brief	Компонент создания и проверки подписи Uniform Electronic Message
    /// \date	21.12.2006
    /// 
    [Guid("F6FC22DD-9640-42d3-B0DD-14FC5E975794")]
    [ProgId("ASClient.ASClientControl")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IASClient))]
    [ComVisible(true)]
    public partial class ASClientControl : UserControl, IASClient    
    {
        #region Variables

        /// <summary>
        /// _docDescription and _docName are read by _SignMsg, which adds them as optional signed
        /// attributes. It resets both to empty after each successful encode, so a value set here
        /// applies to one signature only.
        /// </summary>
        private string _docDescription = "";
        private string _docName = "";
        /// <summary>
        /// Init fills these identifiers from the registry and then overwrites them from the
        /// certificates it resolved. The explicit-certificate signing paths overwrite them again
        /// after a successful signature, so they describe the last certificates actually used.
        /// </summary>
        private string _cryptCertSerialNumber = "";
        private string _cryptCertThumbprint = "";
        /// <summary>
        /// Exposed through ErrorMsg. Init clears it, and each failing method stores either an
        /// exception message or a RASClient error text here.
        /// </summary>
        private string _errorMsg = "";
        /// <summary>
        /// _findValue and _findMode are the search value and FindType index that
        /// _FindCertificateInStore uses. Each Find*Certificate method overwrites both before it
        /// searches.
        /// </summary>
        private string _findValue = "AS";
		/// <summary>
		/// Holds an IncludeOptions index that _SignMsg maps to the certificate include option. The
		/// default, EndCertOnly, is 2, and any value outside 0 to 3 falls back to None.
		/// </summary>
		private int _includeOption = (int)IncludeOptions.EndCertOnly;
        /// <summary>
        /// Set by _ViewMsg to the friendly name of the decoded content type.
        /// </summary>
        private string _oid = "";
        private string _signCertSerialNumber = "";
        private string _signCertThumbprint = "";
        /// <summary>
        /// Starts as true, but Init replaces it with the registry flag. Overloads without a Silent
        /// argument pass this field on to _SignMsg.
        /// </summary>
        private bool _silent = true;
        /// <summary>
        /// Holds the assembly version string that the constructor builds; the Version property
        /// exposes it.
        /// </summary>
        private string _ver = "";
		
		/// <summary>
		/// Init clears this at its start and sets it only in its success branch. Callers that run
		/// Init test it before doing any work.
		/// </summary>
		private bool _bInit;
        /// <summary>
        /// _certColl, _senderColl, _content, _signedcms and _version are all overwritten by each
        /// successful _ViewMsg call. The inspection method that made the call reads them, so they
        /// always describe the most recently decoded message.
        /// </summary>
        private X509Certificate2Collection _certColl;
        private byte[] _content;
        /// <summary>
        /// Init resets _cryptCert and _signCert to null and then resolves both again from the
        /// store. Any value set through the EncryptCertificate or SignCertificate property is
        /// therefore replaced whenever a method calls Init.
        /// </summary>
        private X509Certificate2 _cryptCert;
        /// <summary>
        /// Decides whether Init fails when no encryption certificate can be resolved. When it is
        /// false, Init still succeeds and leaves _cryptCert null.
        /// </summary>
        private bool _encryptMode;
        private int _findMode;
        /// <summary>
        /// Receives the recipient list of the last envelope decoded by _DecryptMsg.
        /// </summary>
        private RecipientInfoCollection _recColl;
        private SignerInfoCollection _senderColl;
        private X509Certificate2 _signCert;
        private SignedCms _signedcms;
        private int _version;
		
        /// <summary>
        /// Result codes returned by Init. RESULT_SUCCESS means both lookups passed,
        /// RESULT_ERROR_REGISTRY means opening the key threw, RESULT_ERROR_INIT means reading a
        /// value failed, and RESULT_ERROR_CERT means a certificate could not be determined or
        /// found.
        /// </summary>
        private const int RESULT_SUCCESS = 0;
        private const int RESULT_ERROR_INIT = 1;
        private const int RESULT_ERROR_CERT = 2;
        private const int RESULT_ERROR_SIGN = 3;
        private const int RESULT_ERROR_VERIFY = 4;
        private const int RESULT_ERROR_CRYPT = 5;
        private const int RESULT_ERROR_DECODE = 6;
        private const int RESULT_ERROR_REGISTRY = 7;
        private const string INSTALL_PATH = "InstallRoot";

        #endregion


        #region Properties

        /// <summary>
        /// Returns the content bytes of the message last decoded by _ViewMsg. It stays null until
        /// an inspection method has decoded a message successfully.
        /// </summary>
        [Category("Документ")]
        [Description("Содержимое документа")]
        public byte[] Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Setting this affects only the next signature, because _SignMsg clears the field after
        /// encoding.
        /// </summary>
        [Category("Документ")]
        [Description("Описание документа")]
        public string Description
        {
            get { return _docDescription; }
            set { _docDescription = value; }
        }

        /// <summary>
        /// Like Description, this is consumed and cleared by the next successful _SignMsg.
        /// </summary>
        [Category("Документ")]
        [Description("Название документа")]
        public string DocName
        {
            get { return _docName; }
            set { _docName = value; }
        }

        /// <summary>
        /// IsEncryptCertTrust reads a value set here directly. EnsignMessage(string) calls Init
        /// first, which clears and re-resolves _cryptCert, so it never sees this value.
        /// </summary>
        [Category("Сертификаты")]
        [Description("Сертификат шифрования (получателя документа)")]
        public X509Certificate2 EncryptCertificate
        {
            get { return _cryptCert; }
            set { _cryptCert = value; }
        }

        /// <summary>
        /// Init and the explicit-certificate EnsignMessage overloads overwrite this value, so after
        /// those calls it reports the certificate in use.
        /// </summary>
        [Category("Сертификаты")]
        [Description("Серийный номер сертификата шифрования (получателя документа)")]
        public string EncryptCertificateSerialNumber
        {
            get { return _cryptCertSerialNumber; }
            set { _cryptCertSerialNumber = value; }
        }

        [Category("Сертификаты")]
        [Description("Отпечаток SHA-1 сертификата шифрования (получателя документа)")]
        public string EncryptCertificateThumbprint
        {
            get { return _cryptCertThumbprint; }
            set { _cryptCertThumbprint = value; }
        }

        /// <summary>
        /// Init reloads this flag from the registry, so a value set here lasts only until the next
        /// Init.
        /// </summary>
        [Category("Режимы")]
        [Description("Режим шифрования")]
        public bool EncryptMode
        {
            get { return _encryptMode;}
            set { _encryptMode = value; }
        }

        /// <summary>
        /// Read-only; the value comes from the last failing call, or from Init, which clears it.
        /// </summary>
        [Category("Сообщения")]
        [Description("Сообщение об ошибке")]
        public string ErrorMsg
        {
            get { return _errorMsg; }
        }

        /// <summary>
        /// Index into FindType. 0 searches by thumbprint, and any value outside 0 to 14 falls back
        /// to a subject-name search in _FindCertificateInStore.
        /// </summary>
        [Category("Поиск сертификатов")]
        [Description("Режим поиска сертификатов")]
        public int FindMode
        {
            get { return _findMode; }
            set { _findMode = value; }
        }

        /// <summary>
        /// Defaults to "AS". For the three time-based find modes the value must parse as a date,
        /// because _FindCertificateInStore converts it with Convert.ToDateTime.
        /// </summary>
        [Category("Поиск сертификатов")]
        [Description("Параметр для поиска сертификатов")]
        public string FindValue
        {
            get { return _findValue; }
            set { _findValue = value; }
        }

		/// <summary>
		/// The mapping is 0 None, 1 ExcludeRoot, 2 EndCertOnly and 3 WholeChain. _SignMsg applies
		/// it when it builds each signer, and GetCmsCertificates later sees the result as the set
		/// of embedded certificates.
		/// </summary>
		[Category("Режимы")]
        [Description("Режим включения сертификатов в документ")]
        public int IncludeOption
		{
            get { return _includeOption; }
            set{_includeOption = value;}
		}

        /// <summary>
        /// AddCmsSign(string) and IsSignCertTrust use a value set here, because they do not call
        /// Init. SignMessage(string) and the other Init-based paths replace it before they sign.
        /// </summary>
        [Category("Сертификаты")]
        [Description("Сертификат формирования ЭЦП (отправителя документа)")]
        public X509Certificate2 SignCertificate
        {
            get { return _signCert; }
            set { _signCert = value; }
        }

        /// <summary>
        /// Refreshed by Init and by the explicit-certificate signing paths after they succeed.
        /// </summary>
        [Category("Сертификаты")]
        [Description("Серийный номер сертификата формирования ЭЦП (отправителя документа)")]
        public string SignCertificateSerialNumber
        {
            get { return _signCertSerialNumber; }
            set { _signCertSerialNumber = value; }
        }

        [Category("Сертификаты")]
        [Description("Отпечаток SHA-1 сертификата формирования ЭЦП (отправителя документа)")]
        public string SignCertificateThumbprint
        {
            get { return _signCertThumbprint; }
            set { _signCertThumbprint = value; }
        }

        /// <summary>
        /// Overloads that take no Silent parameter pass this value as the second argument of
        /// ComputeSignature. Init overwrites it from the registry.
        /// </summary>
        [Category("Режимы")]
        [Description("Использование тихого режима")]
        public bool Silent
        {
            get { return _silent; }
            set { _silent = value;}
        }

        /// <summary>
        /// A four-part assembly version string, set once in the constructor.
        /// </summary>
        [Category("Сообщения")]
        [Description("Версия компонента")]
        public string Version
        {
            get{ return _ver; }
        }

        #endregion

        /// <summary>
        /// Builds the child controls first, so tbId exists before any method writes status text. It
        /// then records the executing assembly's version in four-part form, such as 1.0.0.0.
        /// </summary>
        public ASClientControl()
        {
            InitializeComponent();
            _ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// The numeric values 0 to 14 follow the declaration order and are what callers pass as
        /// findType. _FindCertificateInStore maps each one to the X509FindType member with the same
        /// name.
        /// </summary>
        private enum FindType : int
        {
            FindByThumbprint,
            FindBySubjectName,
            FindBySubjectDistinguishedName,
            FindByIssuerName,
            FindByIssuerDistinguishedName,
            FindBySerialNumber,
            FindByTimeValid,
            FindByTimeNotYetValid,
            FindByTimeExpired,
            FindByTemplateName,
            FindByApplicationPolicy,
            FindByCertificatePolicy,
            FindByExtension,
            FindByKeyUsage,
            FindBySubjectKeyIdentifier,
        }

		/// <summary>
		/// Values 0 to 3 in declaration order; IncludeOption stores them as int.
		/// </summary>
		private enum IncludeOptions : int
		{
			None,
            ExcludeRoot, 
            EndCertOnly,
            WholeChain
		}


        //**********************************************************************
        /// \brief Функция добавления подписи к существующему CMS
        /// \param cmsBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string AddCmsSign(string cmsBase64)
        {
            // Uses the _signCert field as it stands, without calling Init, so a prior Init or a
            // SignCertificate assignment must have set it. A null certificate makes _AddCmsSign
            // report ERROR_SIGNCERT_NOTFOUND.
            return _AddCmsSign(cmsBase64, _signCert, _silent);
        }

        //**********************************************************************
        /// \brief Функция добавления подписи к существующему CMS
        /// \param cmsBase64 (string) Тип: out. 
        /// \param signerCertThumbOrSerial (string) Тип: out. 
        /// \param Silent (bool) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string AddCmsSign(string cmsBase64,
            string signerCertThumbOrSerial, bool Silent)
        {
            // A malformed Base64 string throws in this block and is reported with TEXT_ERROR_SIGN.
            // The decoded bytes are not passed on, because _AddCmsSign decodes cmsBase64 again
            // itself.
            X509Certificate2 tmpSignCert = null;
            byte[] rawSignMsg;

            try
            {
                rawSignMsg = Convert.FromBase64String(cmsBase64);
                // _GetSignCert returns null rather than throwing when nothing matches, so that
                // case is reported by _AddCmsSign, not by this catch.
                tmpSignCert = _GetSignCert(signerCertThumbOrSerial);
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }

            // The caller's Silent flag goes through unchanged; the signing certificate is the one
            // looked up here, not _signCert.
            return _AddCmsSign(cmsBase64, tmpSignCert, Silent);
        }

        public string AddCmsSign(string cmsBase64,
            string signerCertThumbOrSerial)
        {
            // Takes the Silent flag from the _silent field, which no Init on this path refreshes.
            return AddCmsSign(cmsBase64, signerCertThumbOrSerial, _silent);
        }

        public string AddCmsSign(string cmsBase64,
            string signerCertThumbOrSerial,
            string Name, 
            string Description)
        {
            // Name and Description go into the fields that _SignMsg reads, so they must be
            // assigned before the delegating call.
            _docDescription = Description;
            _docName = Name;
            return AddCmsSign(cmsBase64, signerCertThumbOrSerial); 
        }

        public string AddCmsSign(string cmsBase64,
            string signerCertThumbOrSerial,
            bool Silent,
            string Name, 
            string Description)
        {
            // Same pattern, with an explicit Silent flag that overrides _silent for this call.
            _docDescription = Description;
            _docName = Name;
            return AddCmsSign(cmsBase64, signerCertThumbOrSerial, Silent);
        }
        /// <summary>
        /// Routes through the five-argument AddCmsSign overload, which assigns the same Name and
        /// Description again before signing.
        /// </summary>
        public string AddCmsSignNameDescription(string cmsBase64,
            string signerCertThumbOrSerial,
            bool Silent,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return AddCmsSign(cmsBase64, signerCertThumbOrSerial, Silent,Name,Description);
        }

        /// <summary>
        /// Distinctly named entry point for the three-argument AddCmsSign overload.
        /// </summary>
        public string AddCmsSignSilent(string cmsBase64,
            string signerCertThumbOrSerial,
            bool Silent)
        {
            return AddCmsSign(cmsBase64, signerCertThumbOrSerial, Silent);
        }
        /// <summary>
        /// Same effect as the five-argument AddCmsSign overload, under its own name.
        /// </summary>
        public string AddCmsSignSilentNameDescription(string cmsBase64,
            string signerCertThumbOrSerial,
            bool Silent,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return AddCmsSign(cmsBase64, signerCertThumbOrSerial, Silent);
        }

        //**********************************************************************
        /// \brief Функция получения идентификатора подписанта из подписи
        /// \param cmsBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string CBRUGetCmsUserId(
            string cmsBase64)
        {
            // _ViewMsg only decodes the message, so the signature is not checked here. The ID
            // comes from the first signer's certificate; a message with no signers throws on the
            // index, and the catch reports it.
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    // _ViewMsg has already put the decode error in _errorMsg, and it is replaced
                    // here by the fixed ERROR_USERID text.
                    _errorMsg = RASClient.ERROR_USERID;
                    tbId.Text = RASClient.TEXT_ERROR_USERID;
                    return "";
                }
                // _GetUserID returns an empty string when the subject lacks the expected field, so
                // a successful call can still return "".
                string userId = _GetUserID(_senderColl[0].Certificate);
                tbId.Text = RASClient.TEXT_OK_USERID;
                return userId;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_USERID;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция получения идентификатора подписанта и названия документа из подписи
        /// \param cmsBase64 (string) Тип: out. 
        /// \return - (string[]) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string[] CBRUGetCmsUserIdAndDocList(
            string cmsBase64)
        {
            // Produces one entry per signer, in SignerInfos order, in the form
            // userId;signingTime;docName;docDesc, with an empty part for each attribute the signer
            // lacks. Take two signers A and B where only A set a name and description: the result
            // is two strings, and B's entry is "B;time;;".
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_USERIDEX;
                    tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                    return null;
                }
                string[] strings = new string[_senderColl.Count];
                string userId = "";
                string sigTime = "";
                string docName = "";
                string docDesc = "";
                for (int i = 0; i < _senderColl.Count; i++)
                {
                    userId = _GetUserID(_senderColl[i].Certificate);
                    // The three parts are cleared for each signer, so values from the previous
                    // signer do not carry over.
                    sigTime = docName = docDesc = "";
                    for (int j = 0; j < _senderColl[i].SignedAttributes.Count; j++)
                    {
                        // Only the first value of each signed attribute is examined, and if a type
                        // occurs more than once, the last one scanned wins. _senderColl and
                        // _signedcms.SignerInfos come from the same decode in _ViewMsg, so index i
                        // names the same signer in both.
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9SigningTime)
                        {
                            Pkcs9SigningTime t = (Pkcs9SigningTime)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            sigTime = t.SigningTime.ToString();
                        }
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9DocumentDescription)
                        {
                            Pkcs9DocumentDescription t = (Pkcs9DocumentDescription)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            docDesc = t.DocumentDescription;
                        }
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9DocumentName)
                        {
                            Pkcs9DocumentName t = (Pkcs9DocumentName)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            docName = t.DocumentName;
                        }
                    }
                    // The parts are joined with semicolons and nothing is escaped, so a name or
                    // description that contains ';' changes how a caller splitting on ';' sees the
                    // parts.
                    strings[i] = userId + ";" + sigTime + ";" + docName + ";" + docDesc;
                }
                tbId.Text = RASClient.TEXT_OK_USERIDEX;
                return strings;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                return null;
            }
        }

        /// <summary>
        /// Builds the same per-signer strings as CBRUGetCmsUserIdAndDocList but joins them into one
        /// string with '!' between entries. With signers A and B the result is
        /// "A;t1;n1;d1!B;t2;n2;d2". A decoded message with no signers yields "".
        /// </summary>
        public string CBRUGetCmsUserIdAndDocListEx(
            string cmsBase64)
        {
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_USERIDEX;
                    tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                    return "";
                }
                string strings = "";
                string userId = "";
                string sigTime = "";
                string docName = "";
                string docDesc = "";
                for (int i = 0; i < _senderColl.Count; i++)
                {
                    userId = _GetUserID(_senderColl[i].Certificate);
                    sigTime = docName = docDesc = "";
                    for (int j = 0; j < _senderColl[i].SignedAttributes.Count; j++)
                    {
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9SigningTime)
                        {
                            Pkcs9SigningTime t = (Pkcs9SigningTime)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            sigTime = t.SigningTime.ToString();
                        }
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9DocumentDescription)
                        {
                            Pkcs9DocumentDescription t = (Pkcs9DocumentDescription)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            docDesc = t.DocumentDescription;
                        }
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9DocumentName)
                        {
                            Pkcs9DocumentName t = (Pkcs9DocumentName)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            docName = t.DocumentName;
                        }
                    }
                    strings = strings + userId + ";" + sigTime + ";" + docName + ";" + docDesc;
					// The separator goes after every entry except the last, so the result never
					// ends in '!'.
					if(i != (_senderColl.Count - 1))
					    strings += "!";
                }
                tbId.Text = RASClient.TEXT_OK_USERIDEX;
                return strings;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция получения идентификатора подписанта из подписи
        /// \param cmsBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string[] CBRUGetCmsUserIdAndTimeList(
            string cmsBase64)
        {
            // Same walk as the document list, but each entry is only userId;signingTime, and the
            // document attributes are ignored.
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_USERIDEX;
                    tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                    return null;
                }
                string[] strings = new string[_senderColl.Count];
                string userId = "";
                string sigTime = "";
                for (int i = 0; i < _senderColl.Count; i++)
                {
                    userId = _GetUserID(_senderColl[i].Certificate);
                    sigTime = "";
                    for (int j = 0; j < _senderColl[i].SignedAttributes.Count; j++)
                    {
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9SigningTime)
                        {
                            Pkcs9SigningTime t = (Pkcs9SigningTime)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            sigTime = t.SigningTime.ToString();
                        }
                    }
                    strings[i] = userId + ";" + sigTime;
                }
                tbId.Text = RASClient.TEXT_OK_USERIDEX;
                return strings;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                return null;
            }
        }

        /// <summary>
        /// The '!'-joined form of CBRUGetCmsUserIdAndTimeList; for signers A and B it gives
        /// "A;t1!B;t2".
        /// </summary>
        public string CBRUGetCmsUserIdAndTimeListEx(
            string cmsBase64)
        {
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_USERIDEX;
                    tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                    return "";
                }
                string strings = "";
                string userId = "";
                string sigTime = "";
                for (int i = 0; i < _senderColl.Count; i++)
                {
                    userId = _GetUserID(_senderColl[i].Certificate);
                    sigTime = "";
                    for (int j = 0; j < _senderColl[i].SignedAttributes.Count; j++)
                    {
                        if (_signedcms.SignerInfos[i].SignedAttributes[j].Values[0] is Pkcs9SigningTime)
                        {
                            Pkcs9SigningTime t = (Pkcs9SigningTime)_signedcms.SignerInfos[i].SignedAttributes[j].Values[0];
                            sigTime = t.SigningTime.ToString();
                        }
                    }
                    strings = strings + userId + ";" + sigTime ;
					// As in the document-list form, no separator follows the last entry.
					if(i != (_senderColl.Count - 1))
					    strings += "!";
                }
                tbId.Text = RASClient.TEXT_OK_USERIDEX;
                return strings;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_USERIDEX;
                return "";
            }
        }


        //**********************************************************************
        /// \brief Функция получения идентификатора подписанта из подписи
        /// \param cmsBase64 (string) Тип: out. 
        /// \return - (string[])Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string[] CBRUGetCmsUserIdList(
            string encodedSignedCmsBase64)
        {
            // Returns one user ID per signer, in SignerInfos order. An entry is an empty string
            // when _GetUserID cannot find the field in that signer's subject.
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(encodedSignedCmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_USERID;
                    tbId.Text = RASClient.TEXT_ERROR_USERID;
                    return null;
                }
                string[] strings = new string[_senderColl.Count];
                for (int i = 0; i < _senderColl.Count; i++)
                {
                    strings[i] = _GetUserID(_senderColl[i].Certificate);
                }
                tbId.Text = RASClient.TEXT_OK_USERID;
                return strings;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_USERID;
                return null;
            }
        }


        //**********************************************************************
        /// \brief Функция верификации зашифрованного конверта
        /// \param envEncodedCms (string) Тип: out. 
        /// \return - (bool) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool DeverifyCms(string encodedEnvelopedCmsBase64)
        {
            // Requires a successful Init, although the decryption and the check do not read
            // _signCert or _cryptCert. If Init fails, the method returns false and ErrorMsg keeps
            // the message Init set.
            Init();
            if (!_bInit) return false;

            try
            {
                byte[] rawEncodedEnvelopedCms = Convert.FromBase64String(
                                                                encodedEnvelopedCmsBase64);
                // Decrypts the envelope with its first recipient entry, then checks the inner
                // bytes as a signed message. A failed check returns false with _errorMsg set by
                // _VerifyMsg, and the label keeps Init's ready text.
                if (_VerifyMsg(_DecryptMsg(rawEncodedEnvelopedCms)))
                {
                    tbId.Text = RASClient.TEXT_OK_DEVERIFY;
                    _errorMsg = "";
                    return true;
                }
                else return false;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_DEVERIFY;
                return false;
            }
        }

        //**********************************************************************
        /// \brief Функция шифрования и подписи сообщения
        /// \param srcMsgBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string EnsignMessage(string srcMsgBase64)
        {
            // Uses the certificates that Init resolved. After a successful Init _signCert is never
            // null, but _cryptCert is null when encryption mode is off and no encryption
            // thumbprint matched; this path reports that as ERROR_CRYPTCERT_NOTFOUND.
            Init();
            if (!_bInit) return "";

            try
            {
                byte[] rawSourceMsg;
                byte[] rawSignMsg;
                byte[] rawEncryptedSignMsg;
                rawSourceMsg = Convert.FromBase64String(srcMsgBase64);
                if (null == _signCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_ENSIGN;
                    return "";
                }
                // The message is signed first and the signed CMS becomes the envelope's content. A
                // recipient therefore has to decrypt before the signature can be checked, which is
                // the order DeverifyCms follows.
                rawSignMsg = _SignMsg(rawSourceMsg, _signCert, false, _silent);
                if (null == _cryptCert)
                {
                    _errorMsg = RASClient.ERROR_CRYPTCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_ENSIGN;
                    return "";
                }
                rawEncryptedSignMsg = _EncryptMsg(rawSignMsg, _cryptCert);
                string encodedEnvelopedSignedCms = Convert.ToBase64String(rawEncryptedSignMsg);
                tbId.Text = RASClient.TEXT_OK_ENSIGN;
                return encodedEnvelopedSignedCms;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_ENSIGN;
                return "";
            }
        }

        /// <summary>
        /// Looks up both certificates from the given strings, trying each first as a thumbprint and
        /// then as a serial number. The signing certificate comes from the personal store and the
        /// encryption certificate from AddressBook. Init still runs and must succeed, although the
        /// certificates it resolves are not used here.
        /// </summary>
        public string EnsignMessage(string srcMsgBase64,
            string signerCertThumbOrSerial,
            string cryptCertThumbOrSerial)
        {
            Init();
            if (!_bInit) return "";

            try
            {
                byte[] rawSourceMsg;
                byte[] rawSignMsg;
                byte[] rawEncryptedSignMsg;
                rawSourceMsg = Convert.FromBase64String(srcMsgBase64);
                X509Certificate2 tmpSignCert = _GetSignCert(signerCertThumbOrSerial);
                X509Certificate2 tmpCryptCert = _GetCryptCert(cryptCertThumbOrSerial);
                if (null == tmpSignCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                rawSignMsg = _SignMsg(rawSourceMsg, tmpSignCert, false, _silent);
                if (null == tmpCryptCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                rawEncryptedSignMsg = _EncryptMsg(rawSignMsg, tmpCryptCert);
                string encodedEnvelopedSignedCms = Convert.ToBase64String(rawEncryptedSignMsg);
                tbId.Text = RASClient.TEXT_OK_ENSIGN;
                // On success, the identifiers of the certificates this call used overwrite the
                // ones Init filled in, so the four properties report them.
                _signCertSerialNumber = tmpSignCert.SerialNumber;
                _signCertThumbprint = tmpSignCert.Thumbprint;
                _cryptCertSerialNumber = tmpCryptCert.SerialNumber;
                _cryptCertThumbprint = tmpCryptCert.Thumbprint;
                return encodedEnvelopedSignedCms;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_ENSIGN;
                return "";
            }
        }

        /// <summary>
        /// Text variant: it takes a plain string instead of Base64 and otherwise follows the
        /// three-string overload step by step.
        /// </summary>
        public string EnsignMessage(string sourceMsg,
            string signerCertThumbOrSerial,
            string cryptCertThumbOrSerial,
            int Codepage)
        {
            Init();
            if (!_bInit) return "";

            try
            {
                // Encodes the text with the given Windows code page number before signing, for
                // example 65001 for UTF-8. An unknown code page throws, and the catch reports it.
                byte[] rawSourceMsg = System.Text.Encoding.GetEncoding(Codepage).GetBytes(sourceMsg);
                byte[] rawSignMsg;
                byte[] rawEncryptedSignMsg;
                X509Certificate2 tmpSignCert = _GetSignCert(signerCertThumbOrSerial);
                X509Certificate2 tmpCryptCert = _GetCryptCert(cryptCertThumbOrSerial);
                if (null == tmpSignCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                rawSignMsg = _SignMsg(rawSourceMsg, tmpSignCert, false, _silent);
                if (null == tmpCryptCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                rawEncryptedSignMsg = _EncryptMsg(rawSignMsg, tmpCryptCert);
                string encodedEnvelopedSignedCms = Convert.ToBase64String(rawEncryptedSignMsg);
                tbId.Text = RASClient.TEXT_OK_ENSIGN;
                _signCertSerialNumber = tmpSignCert.SerialNumber;
                _signCertThumbprint = tmpSignCert.Thumbprint;
                _cryptCertSerialNumber = tmpCryptCert.SerialNumber;
                _cryptCertThumbprint = tmpCryptCert.Thumbprint;
                return encodedEnvelopedSignedCms;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_ENSIGN;
                return "";
            }
        }

        /// <summary>
        /// Distinctly named entry point for the four-argument EnsignMessage overload.
        /// </summary>
        public string EnsignMessageCodepage(string sourceMsg,
            string signerCertThumbOrSerial,
            string cryptCertThumbOrSerial,
            int Codepage)
        {
            return EnsignMessage (sourceMsg, signerCertThumbOrSerial, cryptCertThumbOrSerial, Codepage);
        }

        /// <summary>
        /// Same as the code-page overload, except that the Silent flag comes from the argument
        /// instead of _silent.
        /// </summary>
        public string EnsignMessage(string sourceMsg,
            string signerCertThumbOrSerial,
            string cryptCertThumbOrSerial,
            int Codepage,
            bool Silent)
        {
            Init();
            if (!_bInit) return "";

            try
            {
                byte[] rawSourceMsg = System.Text.Encoding.GetEncoding(Codepage).GetBytes(sourceMsg);
                byte[] rawSignMsg;
                byte[] rawEncryptedSignMsg;
                X509Certificate2 tmpSignCert = _GetSignCert(signerCertThumbOrSerial);
                X509Certificate2 tmpCryptCert = _GetCryptCert(cryptCertThumbOrSerial);
                if (null == tmpSignCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                rawSignMsg = _SignMsg(rawSourceMsg, tmpSignCert, false, Silent);
                if (null == tmpCryptCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                rawEncryptedSignMsg = _EncryptMsg(rawSignMsg, tmpCryptCert);
                string encodedEnvelopedSignedCms = Convert.ToBase64String(rawEncryptedSignMsg);
                tbId.Text = RASClient.TEXT_OK_ENSIGN;
                _signCertSerialNumber = tmpSignCert.SerialNumber;
                _signCertThumbprint = tmpSignCert.Thumbprint;
                _cryptCertSerialNumber = tmpCryptCert.SerialNumber;
                _cryptCertThumbprint = tmpCryptCert.Thumbprint;
                return encodedEnvelopedSignedCms;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_ENSIGN;
                return "";
            }
        }

        /// <summary>
        /// Distinctly named entry point for the five-argument EnsignMessage overload.
        /// </summary>
        public string EnsignMessageCodepageSilent(string sourceMsg,
            string signerCertThumbOrSerial,
            string cryptCertThumbOrSerial,
            int Codepage,
            bool Silent)
        {
            return EnsignMessage(sourceMsg, signerCertThumbOrSerial, cryptCertThumbOrSerial, Codepage, Silent);
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата шифрования в хранилище сертификатов
        /// \param findValue (string) Тип: ref. 
        /// \param findType (int) Тип: ref. 
        /// \return - (string) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string FindEncryptCertificate(string findValue, int findType)
        {
            // The criteria are stored in fields before the search, so FindValue and FindMode show
            // them afterwards even if the search fails. Encryption certificates are searched for
            // in the current user's AddressBook store, the same store _GetCryptCert uses.
            _findValue = findValue;
            _findMode = findType;
            try
            {
                return _FindCertificateInStore(
                    new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser));
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_FINDCERT;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата удостоверяющего центра в хранилище сертификатов
        /// \param findValue (string) Тип: ref. 
        /// \param findType (int) Тип: ref. 
        /// \return - (string) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string FindRootCertificate(string findValue, int findType)
        {
            // Same as FindEncryptCertificate, but it searches the current user's Root store.
            _findValue = findValue;
            _findMode = findType;
            try
            {
                return _FindCertificateInStore(
                    new X509Store(StoreName.Root, StoreLocation.CurrentUser));
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_FINDCERT;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата формирования ЭЦП в хранилище сертификатов
        /// \param findValue (string) Тип: ref. 
        /// \param findType (int) Тип: ref. 
        /// \return - (string) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string FindSignerCertificate(string findValue, int findType)
        {
            // Searches the current user's personal (My) store, the store _GetSignCert and Init use
            // for signing certificates.
            _findValue = findValue;
            _findMode = findType;
            try
            {
				return _FindCertificateInStore(
                         new X509Store(StoreName.My, StoreLocation.CurrentUser));
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_FINDCERT;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция получения параметра сертификата
        /// \param certBase64 (string) Тип: ref. 
        /// \param ParameterName (string) Тип: ref. 
        /// \return - (string) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string GetCertificateParameter(string certBase64, string ParameterName)
        {
            try
            {
                // ParameterName is compared after ToUpper, so "thumbprint" and "Thumbprint" both
                // select THUMBPRINT. An unrecognised name throws; the catch then returns "" with
                // "Unsupported Certificate Parameter" in ErrorMsg.
                string retStr = "";
                byte[] rawCertificate = Convert.FromBase64String(certBase64);
                X509Certificate2 certificate = new X509Certificate2(rawCertificate);
                string param = ParameterName.ToUpper();

                // NOTBEFORE and NOTAFTER use the pattern dd/MM/yyyy HH:mm:ss zzz. In it '/'
                // becomes the current culture's date separator and zzz is the signed
                // hours-and-minutes offset, such as +03:00. The other names return the matching
                // certificate property unchanged.
                if ("SUBJECTNAME" == param) retStr = certificate.SubjectName.Name;
                else if ("ISSUERNAME" == param) retStr = certificate.IssuerName.Name;
                else if ("NOTBEFORE" == param) retStr = certificate.NotBefore.ToString("dd/MM/yyyy HH:mm:ss zzz");
                else if ("NOTAFTER" == param) retStr = certificate.NotAfter.ToString("dd/MM/yyyy HH:mm:ss zzz");
                else if ("SERIALNUMBER" == param) retStr = certificate.SerialNumber;
                else if ("SIGNATUREALGORITHM" == param) retStr = certificate.SignatureAlgorithm.FriendlyName;
                else if ("SIGNATUREALGORITHMOID" == param) retStr = certificate.SignatureAlgorithm.Value;
                else if ("PUBLICKEYALGORITHM" == param) retStr = certificate.PublicKey.Oid.FriendlyName;
                else if ("PUBLICKEYALGORITHMOID" == param) retStr = certificate.PublicKey.Oid.Value;
                else if ("FRIENDLYNAME" == param) retStr = certificate.FriendlyName;
                else if ("CERTHASH" == param) retStr = certificate.GetCertHashString();
                else if ("THUMBPRINT" == param) retStr = certificate.Thumbprint;
                else throw new Exception("Unsupported Certificate Parameter");

                return retStr;
            }

            catch(Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return "";
            }
        }

        /// <summary>
        /// Returns eight fields joined by ';' in a fixed order: subject, issuer, not-before,
        /// not-after, serial number, signature algorithm name, friendly name and public key
        /// algorithm name. The dates use default formatting, unlike GetCertificateParameter, and
        /// tbId is changed only on failure.
        /// </summary>
        public string GetCertificateParams(string certBase64)
        {
            try
            {
                byte[] rawCertificate = Convert.FromBase64String(certBase64);
                X509Certificate2 certificate = new X509Certificate2(rawCertificate);
                string param = certificate.SubjectName.Name + ";" +
                               certificate.IssuerName.Name + ";" +
                               certificate.NotBefore.ToString() + ";" +
                               certificate.NotAfter.ToString() + ";" +
                               certificate.SerialNumber + ";" +
                               certificate.SignatureAlgorithm.FriendlyName + ";" +
                               certificate.FriendlyName + ";" +
                               certificate.PublicKey.Oid.FriendlyName;

                return param;
            }


            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция получения серийного номера сертификата для дальнейшего
        /// использования в качестве индификатора сертификата (параметр:certBase64)
        /// \param certBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string GetCertificateSerialNumber(string certBase64)
        {
            // This method and GetCertificateThumbprint both show TEXT_CERT_NUMBER on success and
            // TEXT_ERROR_CERTNUMBER on failure. Bad Base64 and bytes that do not parse as a
            // certificate both end in the catch.
            try
            {
                byte[] rawCert = System.Convert.FromBase64String(certBase64);
                X509Certificate2 cert = new X509Certificate2(rawCert);
                tbId.Text = RASClient.TEXT_CERT_NUMBER;
                return cert.SerialNumber;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERTNUMBER;
                return "";
            }
        }
        
        /// <summary>
        /// Same as GetCertificateSerialNumber, but it returns the certificate's Thumbprint
        /// property.
        /// </summary>
        public string GetCertificateThumbprint(string certBase64)
        {
            try
            {
                byte[] rawCert = System.Convert.FromBase64String(certBase64);
                X509Certificate2 cert = new X509Certificate2(rawCert);
                tbId.Text = RASClient.TEXT_CERT_NUMBER;
                return cert.Thumbprint;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERTNUMBER;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция получения сертификата формирователя ЭЦП из подписи
        /// \param encodedSignedCmsBase64 (string) Тип: out. 
        /// \return - (string[]) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string[] GetCmsCertificates(string cmsBase64)
        {
            // Exports every certificate embedded in the message, not only the signers' own, each
            // as Base64 of the certificate-form export. How many there are depends on the
            // IncludeOption in force when each signature was made.
            try
            {

                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    // The decode error that _ViewMsg stored is replaced by the fixed ERROR_CERT
                    // text.
                    _errorMsg = RASClient.ERROR_CERT;
                    tbId.Text = RASClient.TEXT_ERROR_CERT;
                    return null;
                }
                string[] strArr = new string[_certColl.Count];
                for (int i = 0; i < _certColl.Count; i++)
                {
                    byte[] exported = _certColl[i].Export(
                                      X509ContentType.Cert);
                    strArr[i] = Convert.ToBase64String(exported);
                }
                tbId.Text = RASClient.TEXT_OK_CERT;
                return strArr;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return null;
            }
        }

        //**********************************************************************
        /// \brief Функция получения сертификата формирователя подписи из подписи (первого сертификата)
        /// \param encodedSignedCmsBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string GetCmsCertificateSign(string cmsBase64)
        {
            // Exports the first certificate of the embedded set. An empty set makes the index
            // throw, and the catch reports it with ERROR text and "".
            try
            {

                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_CERT;
                    tbId.Text = RASClient.TEXT_ERROR_CERT;
                    return "";
                }
                byte[] exported = _certColl[0].Export(
                                  X509ContentType.Cert);
                string encCertificate = Convert.ToBase64String(exported);
                tbId.Text = RASClient.TEXT_OK_CERT;
                return encCertificate;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция получения расшифрованного контента из подписи зашифрованного сообщения
        /// \param encodedSignedCmsBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string GetCmsContent(
            string cmsBase64)
        {
            // Returns the embedded content re-encoded as Base64 rather than as text, so any bytes
            // survive the trip. The signature is not checked.
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_CONTENT;
                    tbId.Text = RASClient.TEXT_ERROR_CONTENT;
                    return "";
                }
                string decContent = Convert.ToBase64String(_content);
                tbId.Text = RASClient.TEXT_OK_CONTENT;
                return decContent;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CONTENT;
                return "";
            }
        }

        /// <summary>
        /// Decodes the content as text in the given code page. With the same page, this reverses
        /// the code-page signing overloads.
        /// </summary>
        public string GetCmsContent(
            string cmsBase64,
            int Codepage)
        {
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_CONTENT;
                    tbId.Text = RASClient.TEXT_ERROR_CONTENT;
                    return "";
                }
                string decContent = System.Text.Encoding.GetEncoding(Codepage).GetString(_content);
                tbId.Text = RASClient.TEXT_OK_CONTENT;
                return decContent;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CONTENT;
                return "";
            }
        }

        /// <summary>
        /// Distinctly named entry point for the code-page GetCmsContent overload.
        /// </summary>
        public string GetCmsContentCodepage(
            string cmsBase64,
            int Codepage)
        {
            return GetCmsContent(cmsBase64, Codepage);
        }

        //**********************************************************************
        /// \brief Функция получения сертификата формирователя ЭЦП из подписи
        /// \param encodedSignedCmsBase64 (string) Тип: out. 
        /// \return - (string[]) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string[] GetCmsUserCertificates(
            string cmsBase64)
        {
            // Unlike GetCmsCertificates, this takes each signer's own certificate, so the array
            // has exactly one entry per signer, in SignerInfos order.
            try
            {
                if (!_ViewMsg(Convert.FromBase64String(cmsBase64)))
                {
                    _errorMsg = RASClient.ERROR_CERT;
                    tbId.Text = RASClient.TEXT_ERROR_CERT;
                    return null;
                }
                string[] strArr = new string[_senderColl.Count];
                for (int i = 0; i < _senderColl.Count; i++)
                {
                    byte[] exported = _senderColl[i].Certificate.Export(
                                      X509ContentType.Cert);
                    strArr[i] = Convert.ToBase64String(exported);
                }
                tbId.Text = RASClient.TEXT_OK_CERT;
                return strArr;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return null;
            }
        }

        //**********************************************************************
        /// \brief Функция инициализации полей компонента
        /// \return int - Результат выполнения
		/// \date	02.03.2007   16:46:38	
        /// 
        public int Init()
        {
            // Resets the status text, the error text, both certificates and _bInit before anything
            // else. A failure at any later step therefore leaves _bInit false and no certificate
            // from an earlier call.
            RegistryKey key = null;


            tbId.Text = RASClient.TEXT_INIT;
            _errorMsg = "";
            _signCert = null;
            _cryptCert = null;
            _bInit = false;
            try
            {
                // OpenSubKey returns null rather than throwing when the key is missing, so a
                // missing configuration is caught by the next block as RESULT_ERROR_INIT. This
                // catch handles exceptions such as a security failure.
                key = Registry.CurrentUser.OpenSubKey(RASClient.ASCLIENT_REGKEY);

            }
            catch (Exception ex1)
            {
                _errorMsg = "111 Ошибка чтения конфигурации (элемент ActiveX не настроен). " + ex1.Message;
                tbId.Text = RASClient.TEXT_ERROR_INIT;
                return RESULT_ERROR_REGISTRY;
            }
            try
            {
                // String values come back null when they are absent. The two flags are unboxed to
                // int, so a missing or non-integer ENCRYPT or SILENT value throws and ends Init
                // with RESULT_ERROR_INIT. A stored 0 gives false and any other number gives true.
                _signCertSerialNumber = (string)key.GetValue(RASClient.REGKEY_VALUE_SIGNCERTNUM);
                _cryptCertSerialNumber = (string)key.GetValue(RASClient.REGKEY_VALUE_CRYPTCERTNUM);
                _encryptMode = Convert.ToBoolean((int)key.GetValue(RASClient.REGKEY_VALUE_ENCRYPT));
                _silent = Convert.ToBoolean((int)key.GetValue(RASClient.REGKEY_VALUE_SILENT));
                _signCertThumbprint = (string)key.GetValue(RASClient.REGKEY_VALUE_SIGNCERTTHUMB);
                _cryptCertThumbprint = (string)key.GetValue(RASClient.REGKEY_VALUE_CRYPTCERTTHUMB);
            }
            catch (Exception ex1)
            {
                _errorMsg = "112 Сбой чтения конфигурации (элемент ActiveX не настроен). " + ex1.Message;
                tbId.Text = RASClient.TEXT_ERROR_INIT;
                return RESULT_ERROR_INIT;
            }
            finally
            {
                // Closes the key whether the reads above succeeded or threw.
                if (key != null) key.Close();
            }

            // The signing certificate is looked up by thumbprint first. The serial number is tried
            // only when that finds nothing, and if the registry has no serial value Init fails
            // with the 113 text. For example, a stale thumbprint together with a valid serial
            // still succeeds through the second lookup.
            if (_signCertThumbprint != null) _signCert = _GetSignCertByThumbprint(_signCertThumbprint);
            if (_signCert == null)
            {
                if (_signCertSerialNumber != null) _signCert = _GetSignCertBySerial(_signCertSerialNumber);
                else
                {
                    _errorMsg = "113 Невозможно определить сертификат подписи. Элемент ActiveX не настроен.";
                    tbId.Text = RASClient.TEXT_ERROR_CERT;
                    return RESULT_ERROR_CERT;
                }
            }
            // Reached when the thumbprint or serial lookup ran and matched nothing in the personal
            // store.
            if (_signCert == null)
            {
                _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return RESULT_ERROR_CERT;
            }
            else
            {
                // The resolved certificate's own serial number and thumbprint replace the registry
                // strings, so after a successful Init the properties describe _signCert.
                _signCertSerialNumber = _signCert.SerialNumber;
                _signCertThumbprint = _signCert.Thumbprint;

                // The encryption certificate follows the same thumbprint-then-serial order.
                // Failing to find it ends Init only when _encryptMode is true; with the flag off,
                // a missing or unknown encryption certificate leaves _cryptCert null and Init
                // still succeeds.
                if (_cryptCertThumbprint != null) _cryptCert = _GetCryptCertByThumbprint(_cryptCertThumbprint);
                if ((_cryptCert == null) && (_encryptMode))
                {
                    if (_cryptCertSerialNumber != null) _cryptCert = _GetCryptCertBySerial(_cryptCertSerialNumber);
                    else
                    {
                        _errorMsg = "114 Невозможно определить сертификат шифрования. Элемент ActiveX не настроен.";
                        tbId.Text = RASClient.TEXT_ERROR_CERT;
                        return RESULT_ERROR_CERT;
                    }
                }
                if ((_cryptCert == null) && (_encryptMode))
                {
                    _errorMsg = RASClient.ERROR_CRYPTCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_CERT;
                    return RESULT_ERROR_CERT;
                }
                else
                {
                    // The identifiers are refreshed only when an encryption certificate was found;
                    // otherwise the registry strings stay in the fields.
                    if (_cryptCert != null)
                    {
                        _cryptCertSerialNumber = _cryptCert.SerialNumber;
                        _cryptCertThumbprint = _cryptCert.Thumbprint;
                    }
                    // The only place _bInit becomes true, after the signing certificate and, where
                    // required, the encryption certificate have been resolved.
                    _bInit = true;
                    tbId.Text = RASClient.TEXT_READY;
                    return RESULT_SUCCESS;
                }
            }
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата на соответствие значений полей сертификата
        /// \param certBase64 (string) Тип: Out. 
        /// \param Field (string) Тип: Out. 
        /// \param Value (string) Тип: Out. 
        /// \return - (bool) Тип: Out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsCertificateFieldContain(string certBase64, string Field, string Value)
        {
            // Only the subject name is searched, and Value is matched as a substring of the
            // field's text, not as a whole value.
            try
            {
                byte[] rawCertificate = Convert.FromBase64String(certBase64);
                X509Certificate2 certificate = new X509Certificate2(rawCertificate);
                string subject = certificate.SubjectName.Name;

                // Field is found as plain text in the subject, and the text after it up to the
                // next comma is taken; the appended comma lets the end of the string act as that
                // comma. For subject "CN=Test, O=Org", Field "O=" and Value "Or": fieldPos is 9,
                // the comma search in "CN=Test, O=Org," gives 14, and Substring(11, 3) is "Org",
                // which contains "Or", so the result is true.
                int fieldLength = Field.Length;
                int fieldPos = subject.IndexOf(Field);
                string fval = subject.Substring(fieldPos + fieldLength, (subject + ",").IndexOf(',', fieldPos) - fieldPos - fieldLength);
                if (!fval.Contains(Value))
                {
                    tbId.Text = RASClient.TEXT_CERTFIELD_NOCONTAIN;
                    return false;
                }
                else
                {
                    tbId.Text = RASClient.TEXT_CERTFIELD_CONTAIN;
                    return true;
                }
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_FINDFIELD;
                return false;
            }
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата на наличие доверия
        /// \param certificate (string) Тип: ref. 
        /// \param flagRevocation (X509RevocationFlag) Тип: ref. 
        /// \param modeRevocation (X509RevocationMode) Тип: ref. 
        /// \param flagsVerification (X509VerificationFlags) Тип: ref. 
        /// \param secondsTimeout (int) Тип: ref. 
        /// \return - (bool) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsCertificateTrust(X509Certificate2 certificate,
                X509RevocationFlag flagRevocation,
                X509RevocationMode modeRevocation,
                X509VerificationFlags flagsVerification,
                int secondsTimeout)
        {
            try
            {
                // Builds a chain under the caller's policy. When the build fails, the first chain
                // status entry's Status is converted to text and stored in ErrorMsg.
                X509Chain chain = new X509Chain();
                chain.ChainPolicy.RevocationFlag = flagRevocation;
                chain.ChainPolicy.RevocationMode = modeRevocation;
                // The URL retrieval timeout is set only in Online mode; a secondsTimeout of 30
                // becomes a TimeSpan of 0:00:30.
                if (X509RevocationMode.Online == modeRevocation)
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, secondsTimeout);
                chain.ChainPolicy.VerificationFlags = flagsVerification;
                if (!chain.Build(certificate))
                {
                    _errorMsg = Convert.ToString(chain.ChainStatus[0].Status);
                    tbId.Text = RASClient.TEXT_CERT_NONTRUSTED;
                    return false;
                }
                else
                {
                    tbId.Text = RASClient.TEXT_CERT_TRUSTED;
                    return true;
                }
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_TRUST;
                return false;
            }
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата на наличие доверия
        /// \param certificate (string) Тип: ref. 
        /// \return - (bool) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsCertificateTrust(X509Certificate2 certificate)
        {
            // Defaults: revocation flag ExcludeRoot, online revocation mode, no verification
            // flags, and a 30-second retrieval timeout.
            return IsCertificateTrust(
                    certificate,
                    X509RevocationFlag.ExcludeRoot,
                    X509RevocationMode.Online,
                    X509VerificationFlags.NoFlag,
                    30);
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата на наличие доверия
        /// \param certBase64 (string) Тип: out. 
        /// \param flagRevocation (X509RevocationFlag) Тип: out. 
        /// \param modeRevocation (X509RevocationMode) Тип: out. 
        /// \param flagsVerification (X509VerificationFlags) Тип: out. 
        /// \param secondsTimeout (int) Тип: out. 
        /// \return - (bool) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsCertificateTrust(string certBase64,
                    X509RevocationFlag flagRevocation,
                    X509RevocationMode modeRevocation,
                    X509VerificationFlags flagsVerification,
                    int secondsTimeout)
        {
            // Parsing errors are reported here with a fixed trust-failure prefix in front of the
            // exception message. Chain failures come from the certificate overload it then calls.
            byte[] rawCert = null;
            X509Certificate2 cert = null;

            try
            {
                rawCert = Convert.FromBase64String(certBase64);
                cert = new X509Certificate2(rawCert);
            }

            catch (Exception ex)
            {
                _errorMsg = "Сбой проверки доверия. " + ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_TRUST;
                return false;
            }

            return IsCertificateTrust(cert,
                    flagRevocation,
                    modeRevocation,
                    flagsVerification,
                    secondsTimeout);

        }

        //**********************************************************************
        /// \brief Функция проверки сертификата на наличие доверия
        /// \param base64Certificate (string) Тип: out. 
        /// \return - (bool) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsCertificateTrust(string base64Certificate)
        {
            // Same defaults as the certificate overload: ExcludeRoot, Online, NoFlag and 30
            // seconds.
            return IsCertificateTrust(base64Certificate,
                X509RevocationFlag.ExcludeRoot,
                X509RevocationMode.Online,
                X509VerificationFlags.NoFlag,
                30);
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата шифрования на наличие доверия с заданными параметрами
        /// \return - (bool) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsEncryptCertTrust()
        {
            // Checks the _cryptCert field without calling Init, so the result reflects the last
            // Init or EncryptCertificate assignment. A null field gives false with
            // ERROR_CRYPTCERT_NOTFOUND.
            if (_cryptCert == null)
            {
                _errorMsg = RASClient.ERROR_CRYPTCERT_NOTFOUND;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return false;
            }
            return IsCertificateTrust(_cryptCert);
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата шифрования на наличие доверия
        /// \param flagRevocation (X509RevocationFlag) Тип: ref. 
        /// \param modeRevocation (X509RevocationMode) Тип: ref. 
        /// \param flagsVerification (X509VerificationFlags) Тип: ref. 
        /// \param secondsTimeout (int) Тип: ref. 
        /// \return - (bool) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsEncryptCertTrust(
                X509RevocationFlag flagRevocation,
                X509RevocationMode modeRevocation,
                X509VerificationFlags flagsVerification,
                int secondsTimeout)
        {
            // Same as IsEncryptCertTrust, but with the caller's chain policy.
            if (_cryptCert == null)
            {
                _errorMsg = RASClient.ERROR_CRYPTCERT_NOTFOUND;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return false;
            }
            return IsCertificateTrust(_cryptCert, flagRevocation, modeRevocation,
                                        flagsVerification, secondsTimeout);
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата подписи на наличие доверия с заданными параметрами
        /// \return - (bool) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsSignCertTrust()
        {
            // Checks the _signCert field without calling Init; a null field gives false with
            // ERROR_SIGNCERT_NOTFOUND.
            if (_signCert == null)
            {
                _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return false;
            }
            return IsCertificateTrust(_signCert);
        }

        //**********************************************************************
        /// \brief Функция проверки сертификата подписи на наличие доверия
        /// \param flagRevocation (X509RevocationFlag) Тип: ref. 
        /// \param modeRevocation (X509RevocationMode) Тип: ref. 
        /// \param flagsVerification (X509VerificationFlags) Тип: ref. 
        /// \param secondsTimeout (int) Тип: ref. 
        /// \return - (bool) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        public bool IsSignCertTrust(
                X509RevocationFlag flagRevocation,
                X509RevocationMode modeRevocation,
                X509VerificationFlags flagsVerification,
                int secondsTimeout)
        {
            // Same as IsSignCertTrust, but with the caller's chain policy.
            if (_signCert == null)
            {
                _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                tbId.Text = RASClient.TEXT_ERROR_CERT;
                return false;
            }
            return IsCertificateTrust(_signCert, flagRevocation, modeRevocation,
                                        flagsVerification, secondsTimeout);
        }

        //**********************************************************************
        /// \brief Функция подписи сообщения
        /// \param srcMsgBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string SignMessage(string srcMsgBase64)
        {
            // Signs with the certificate that Init resolves from the registry; when _bInit is
            // true, _signCert is not null. Any Name and Description set before the call are added
            // as signed attributes and then cleared.
            Init();
            if (!_bInit) return "";

            try
            {
                byte[] rawSourceMsg;
                byte[] rawSignMsg;
                rawSourceMsg = Convert.FromBase64String(srcMsgBase64);
                rawSignMsg = _SignMsg(rawSourceMsg, _signCert, false, _silent);
                if (null != rawSignMsg)
                {
                    string encodedSignedCms = Convert.ToBase64String(rawSignMsg);
                    tbId.Text = RASClient.TEXT_OK_SIGN;
                    return encodedSignedCms;
                }
                else return "";
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }
        }

        /// <summary>
        /// sourceMsg is passed to the Base64 overload, so it must already be Base64-encoded despite
        /// its name.
        /// </summary>
        public string SignMessage(
                     string sourceMsg,
                     string Name,
                      string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg);
        }

        /// <summary>
        /// Text form: the string is encoded with the code page, and Silent overrides the field for
        /// this call only. Like the Base64 form, it signs with the certificate Init resolves.
        /// </summary>
        public string SignMessage(
                     string sourceMsg,
					 int Codepage,
                      bool Silent)
        {
            Init();
            if (!_bInit) return "";

            try
            {
                byte[] rawSourceMsg;
                byte[] rawSignMsg;
                rawSourceMsg = System.Text.Encoding.GetEncoding(Codepage).GetBytes(sourceMsg);
                rawSignMsg = _SignMsg(rawSourceMsg, _signCert, false, Silent);
                if (null != rawSignMsg)
                {
                    string encodedSignedCms = Convert.ToBase64String(rawSignMsg);
                    tbId.Text = RASClient.TEXT_OK_SIGN;
                    return encodedSignedCms;
                }
                else return "";
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }
        }
        /// <summary>
        /// Stores Name and Description, then delegates to the code-page-and-Silent overload, which
        /// consumes them.
        /// </summary>
        public string SignMessage(
                     string sourceMsg,
					 int Codepage,
                      bool Silent,
                     string Name,
                      string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, Codepage, Silent);
        }

        /// <summary>
        /// Distinctly named entry point for the code-page-and-Silent overload.
        /// </summary>
        public string SignMessageCodepageSilent(
         string sourceMsg,
		 int Codepage,
          bool Silent)
        {
            return SignMessage(sourceMsg, Codepage, Silent);
        }

        /// <summary>
        /// Same as the six-argument SignMessage overload, under its own name.
        /// </summary>
        public string SignMessageCodepageSilentNameDescription(
                     string sourceMsg,
					 int Codepage,
                      bool Silent,
                     string Name,
                      string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, Codepage, Silent);
        }

        /// <summary>
        /// _silent is read when this call is made, before the callee's Init reloads it from the
        /// registry. The flag used is therefore the one left by the previous Init, or true if Init
        /// has not run.
        /// </summary>
        public string SignMessage(
                     string sourceMsg,
					 int Codepage)
        {
            return SignMessage(sourceMsg, Codepage, _silent);
        }

        //**********************************************************************
        /// \brief Функция подписи сообщения
        /// \param srcMsgBase64 (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string SignMessage(string sourceMsg, int Codepage, string Name, string Description)
        {
            // The Name and Description fields survive the callee's Init, which does not touch
            // them, and are consumed by _SignMsg.
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, Codepage);
        }

        /// <summary>
        /// Same as the four-argument Name/Description overload above, under its own name.
        /// </summary>
        public string SignMessageNameDescription(string sourceMsg, int Codepage, string Name, string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, Codepage);
        }

        /// <summary>
        /// Distinctly named entry point for SignMessage(sourceMsg, Codepage).
        /// </summary>
        public string SignMessageCodepage(
                     string sourceMsg,
					 int Codepage)
        {
            return SignMessage(sourceMsg, Codepage);

        }
        
        //**********************************************************************
        /// \brief Функция подписи сообщения
        /// \param sourceMsg (string) Тип: out. 
        /// \param signerCertThumbOrSerial (string) Тип: out. 
        /// \return - (string) Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string SignMessage(string srcMsgBase64,
            string signerCertThumbOrSerial, bool Silent)
        {
            // Does not call Init, so it works without the registry configuration. The certificate
            // is found by _GetSignCert in the personal store, first by thumbprint and then by
            // serial number.
            try
            {
                X509Certificate2 tmpSignCert = _GetSignCert(signerCertThumbOrSerial);
                if (null == tmpSignCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                // The certificate lookup runs before the Base64 decode, so an unknown certificate
                // is reported as ERROR_SIGNCERT_NOTFOUND even when the message is also malformed.
                byte[] rawSourceMsg = System.Convert.FromBase64String(srcMsgBase64);
                byte[] rawSignMsg = _SignMsg(rawSourceMsg, tmpSignCert, false, Silent);
                if (null != rawSignMsg)
                {
                    string encodedSignedCms = Convert.ToBase64String(rawSignMsg);
                    tbId.Text = RASClient.TEXT_OK_SIGN;
                    // Stores the identifiers of the certificate used, so
                    // SignCertificateSerialNumber and SignCertificateThumbprint report it;
                    // _signCert itself is not changed.
                    _signCertSerialNumber = tmpSignCert.SerialNumber;
                    _signCertThumbprint = tmpSignCert.Thumbprint;
                    return encodedSignedCms;
                }
                else return "";
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }
        }

        /// <summary>
        /// Stores the document attributes, then delegates to the explicit-certificate Base64
        /// overload.
        /// </summary>
        public string SignMessage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            bool Silent,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Silent);
        }

        /// <summary>
        /// Distinctly named entry point for the explicit-certificate Base64 overload.
        /// </summary>
        public string SignMessageCertSilent(
            string sourceMsg,
            string signerCertThumbOrSerial,
            bool Silent)
        {
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Silent);
        }
        
         /// <summary>
         /// Same as the five-argument explicit-certificate overload, under its own name.
         /// </summary>
         public string SignMessageCertSilentNameDescription(
            string sourceMsg,
            string signerCertThumbOrSerial,
            bool Silent,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Silent);
        }

        //**********************************************************************
        /// \brief Функция подписи сообщения
        /// \param sourceMsgBase64 (string) Тип: out. 
        /// \param signerCertThumbOrSerial (string) Тип: out. 
        /// \return - (string)Тип: out.
		/// \date	02.03.2007   15:48:50	
        /// 
        public string SignMessage(
            string sourceMsgBase64,
            string signerCertThumbOrSerial)
        {
            // Passes the current _silent value, which no Init on this path refreshes.
            return SignMessage(sourceMsgBase64, signerCertThumbOrSerial, _silent);
        }

        /// <summary>
        /// Stores the document attributes, then delegates to the two-string overload; the message
        /// must be Base64.
        /// </summary>
        public string SignMessage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, signerCertThumbOrSerial);
        }

        /// <summary>
        /// Text-and-code-page counterpart of the explicit-certificate overload. Like that overload,
        /// it does not call Init and looks the certificate up before it encodes the text.
        /// </summary>
        public string SignMessage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage,
            bool Silent)
        {
            try
            {
                X509Certificate2 tmpSignCert = _GetSignCert(signerCertThumbOrSerial);
                if (null == tmpSignCert)
                {
                    _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                    tbId.Text = RASClient.TEXT_ERROR_SIGN;
                    return "";
                }
                byte[] rawSourceMsg = System.Text.Encoding.GetEncoding(Codepage).GetBytes(sourceMsg);
                byte[] rawSignMsg = _SignMsg(rawSourceMsg, tmpSignCert, false, Silent);
                if (null != rawSignMsg)
                {
                    string encodedSignedCms = Convert.ToBase64String(rawSignMsg);
                    tbId.Text = RASClient.TEXT_OK_SIGN;
                    _signCertSerialNumber = tmpSignCert.SerialNumber;
                    _signCertThumbprint = tmpSignCert.Thumbprint;
                    return encodedSignedCms;
                }
                else return "";
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }
        }
        /// <summary>
        /// Stores the document attributes, then delegates to the explicit-certificate code-page
        /// overload.
        /// </summary>
        public string SignMessage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage,
            bool Silent,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Codepage, Silent);
        }

        /// <summary>
        /// Distinctly named entry point for the explicit-certificate code-page overload.
        /// </summary>
        public string SignMessageCertCodepageSilent(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage,
            bool Silent)
        {
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Codepage, Silent);
        }
        /// <summary>
        /// Uses the current _silent value; nothing on this path calls Init.
        /// </summary>
        public string SignMessage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage)
        {
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Codepage, _silent);
        }
  
        /// <summary>
        /// Stores the document attributes, then delegates to the three-argument code-page overload.
        /// </summary>
        public string SignMessage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Codepage);
        }

        /// <summary>
        /// Distinctly named entry point for the three-argument code-page overload.
        /// </summary>
        public string SignMessageCertCodepage(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage)
        {
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Codepage);

        }

        /// <summary>
        /// Same as the five-argument code-page Name/Description overload, under its own name.
        /// </summary>
        public string SignMessageCertCodepageNameDescription(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessage(sourceMsg, signerCertThumbOrSerial, Codepage);
        }
         
         /// <summary>
         /// Stores the document attributes, then goes through SignMessageCertCodepageSilent to the
         /// explicit-certificate code-page overload.
         /// </summary>
         public string SignMessageCertCodepageSilentNameDescription(
            string sourceMsg,
            string signerCertThumbOrSerial,
            int Codepage,
            bool Silent,
            string Name,
            string Description)
        {
            _docDescription = Description;
            _docName = Name;
            return SignMessageCertCodepageSilent(sourceMsg, signerCertThumbOrSerial, Codepage, Silent);
        }

        //**********************************************************************
        /// \brief Функция проверки подписи Uniform Electronic Message
        /// \fn bool VerifyCms(string cmsBase64)
        /// \param cmsBase64 (string) Тип: ref.
        /// \return - (bool) Тип: ref.
		/// \date	02.03.2007   15:48:50	
        /// 
        /// \page ASClient_VerifyCms Page Title
        /// \fn public bool VerifyCms(string cmsBase64)
        /// \details VerifyCms(string cmsBase64) проверяет подпись сообщения. \n
        /// При ошибке ErrorMsg - сообщение об ошибки.
        /// \par Метод:
        /// public bool VerifyCms(string cmsBase64)
        /// \par Входные параметры
        /// -# <b>cmsBase64 (string)</b> Строка в формате Base64 подписанного сообщения
        /// \par Результат
        /// -# <b>true - (bool)</b> Подпись верна
        /// -# <b>false - (bool)</b> Подпись не верна

        public bool VerifyCms(string cmsBase64)
        {
            // Requires Init to succeed, although _VerifyMsg does not read _signCert or _cryptCert.
            // A message that fails the check returns false with _errorMsg from _VerifyMsg, and the
            // label still shows Init's ready text.
            Init();
            if (!_bInit) return false;

            try
            {
                if (_VerifyMsg(System.Convert.FromBase64String(cmsBase64)))
                {
                    tbId.Text = RASClient.TEXT_OK_VERIFY;
                    _errorMsg = "";
                    return true;
                }
                else return false;
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_VERIFY;
                return false;
            }
        }

        #region Private Function

        //**********************************************************************
        /// \brief Функция добавления подписи к существующему CMS
        /// \param string cmsBase64, X509Certificate2 signerCert, bool Silent
        /// \return - string
		/// \date	02.03.2007   15:48:50	
        /// 
        private string _AddCmsSign(string cmsBase64, X509Certificate2 signerCert, bool Silent)
        {
            // Co-signs the message: it passes iscms as true, so _SignMsg decodes the existing
            // SignedCms and adds a signer to it, instead of wrapping the Base64-decoded bytes as
            // new content.
            if (null == signerCert)
            {
                _errorMsg = RASClient.ERROR_SIGNCERT_NOTFOUND;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }

            try
            {
                byte[] rawSourceMsg = System.Convert.FromBase64String(cmsBase64);
                byte[] rawSignMsg = _SignMsg(rawSourceMsg, signerCert, true, Silent);
                if (null != rawSignMsg)
                {
                    string encodedSignedCms = Convert.ToBase64String(rawSignMsg);
                    tbId.Text = RASClient.TEXT_OK_SIGN;
                    // Records the identifiers of the certificate used; _signCert itself is left
                    // unchanged.
                    _signCertSerialNumber = signerCert.SerialNumber;
                    _signCertThumbprint = signerCert.Thumbprint;
                    return encodedSignedCms;
                }
                else return "";
            }

            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                tbId.Text = RASClient.TEXT_ERROR_SIGN;
                return "";
            }
        }

        //**********************************************************************
        /// \brief Функция дешифрации конверта
        /// \param rawEncodedEnvelopedCms(byte[]) - бинарный вход
        /// \return - (byte[])
		/// \date	02.03.2007   15:48:50	
        /// 
        private byte[] _DecryptMsg(
                    byte[] rawEncodedEnvelopedCms)
        {
            // Decrypts with the first recipient entry only, so the private key for that recipient
            // must be reachable by the crypto library; a message for several recipients is
            // decrypted as the first one. The recipient list is stored in _recColl before
            // decryption, so it is set even when Decrypt throws.
            EnvelopedCms encCms = new EnvelopedCms();
            encCms.Decode(rawEncodedEnvelopedCms);
            _recColl = encCms.RecipientInfos;
            encCms.Decrypt(encCms.RecipientInfos[0]);
            return encCms.ContentInfo.Content;
        }

        //**********************************************************************
        /// \brief Функция создания конверта для указанного адреса вложения
        /// \param (byte[]) msg - контент конверта, (X509Certificate2) recipientCert - сертификат адресата
        /// \return - (byte[])
		/// \date	02.03.2007   15:48:50	
        /// 
        private byte[] _EncryptMsg(byte[] msg, X509Certificate2 recipientCert)
        {
            // Creates an envelope for a single recipient, identified in it by issuer name and
            // serial number, and returns its encoded bytes.
            EnvelopedCms encCms = new EnvelopedCms(new ContentInfo(msg));
            encCms.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, recipientCert));
            return encCms.Encode();
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата по выбранному критерию в указанном хранилище
        /// \param X509Store store - Хранилище сертификатов
        /// \return - (string)
		/// \date	02.03.2007   15:48:50	
        /// 
        private string _FindCertificateInStore(X509Store store)
        {
            // Opens the store read-only and runs a single Find call chosen by _findMode, with
            // validOnly set to false, so certificates are returned whether or not they validate.
            X509Certificate2Collection coll = new X509Certificate2Collection();
            store.Open(OpenFlags.ReadOnly);
            switch(_findMode)
            {
            case (int)FindType.FindByThumbprint:
                coll = store.Certificates.Find(X509FindType.FindByThumbprint, _findValue, false);
                break;
            case (int)FindType.FindBySubjectName:
                coll = store.Certificates.Find(X509FindType.FindBySubjectName, _findValue, false);
                break;
            case (int)FindType.FindBySubjectDistinguishedName:
                coll = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, _findValue, false);
                break;
            case (int)FindType.FindByIssuerName:
                coll = store.Certificates.Find(X509FindType.FindByIssuerName, _findValue, false);
                break;
            case (int)FindType.FindByIssuerDistinguishedName:
                coll = store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, _findValue, false);
                break;
            case (int)FindType.FindBySerialNumber:
                coll = store.Certificates.Find(X509FindType.FindBySerialNumber, _findValue, false);
                break;
            case (int)FindType.FindByTimeValid:
                // The three time modes parse _findValue with Convert.ToDateTime in the current
                // culture. A string that does not parse throws, and the calling Find*Certificate
                // method reports it.
                coll = store.Certificates.Find(X509FindType.FindByTimeValid, Convert.ToDateTime(_findValue), false);
                break;
            case (int)FindType.FindByTimeNotYetValid:
                coll = store.Certificates.Find(X509FindType.FindByTimeNotYetValid, Convert.ToDateTime(_findValue), false);
                break;
            case (int)FindType.FindByTimeExpired:
                coll = store.Certificates.Find(X509FindType.FindByTimeExpired, Convert.ToDateTime(_findValue), false);
                break;
            case (int)FindType.FindByTemplateName:
                coll = store.Certificates.Find(X509FindType.FindByTemplateName, _findValue, false);
                break;
            case (int)FindType.FindByApplicationPolicy:
                coll = store.Certificates.Find(X509FindType.FindByApplicationPolicy, _findValue, false);
                break;
            case (int)FindType.FindByCertificatePolicy:
                coll = store.Certificates.Find(X509FindType.FindByCertificatePolicy, _findValue, false);
                break;
            case (int)FindType.FindByExtension:
                coll = store.Certificates.Find(X509FindType.FindByExtension, _findValue, false);
                break;
            case (int)FindType.FindByKeyUsage:
                coll = store.Certificates.Find(X509FindType.FindByKeyUsage, _findValue, false);
                break;
            case (int)FindType.FindBySubjectKeyIdentifier:
                coll = store.Certificates.Find(X509FindType.FindBySubjectKeyIdentifier, _findValue, false);
                break;
            // Any _findMode outside 0 to 14, such as -1 or 20, searches by subject name.
            default:
                coll = store.Certificates.Find(X509FindType.FindBySubjectName, _findValue, false);
                break;
            }
            // Only the first match is returned, exported in certificate form and Base64-encoded.
            // Both branches close the store before returning.
            if (0 == coll.Count)
            {
                _errorMsg = RASClient.ERROR_FINDCERT;
                store.Close();
                tbId.Text = RASClient.TEXT_ERROR_FINDCERT;
                return "";
            }
            else
            {
                store.Close();
                byte[] exported = coll[0].Export(X509ContentType.Cert);
                string encodedCert = Convert.ToBase64String(exported);
                tbId.Text = RASClient.TEXT_OK_FINDCERT;
                return encodedCert;
            }
        }

        //**********************************************************************
        /// \brief Функция получения сертификатов из CMS
        /// \param (byte[]) cms - бинарный вход
        /// \return - (X509Certificate2Collection)
		/// \date	02.03.2007   15:48:50	
        /// 
        private X509Certificate2Collection _GetCmsCertificates(byte[] cms)
        {
            // Decodes the message on its own, separate from _ViewMsg, and returns only its
            // certificate set. On a decode failure it stores the formatted verify error and
            // returns null.
            try
            {
                SignedCms signedCms = new SignedCms();
                signedCms.Decode(cms);
                return signedCms.Certificates;
            }
            catch (Exception ex)
            {
                _errorMsg = String.Format(RASClient.ERR_MSG_VERIFY, ex.Message);
                return null;
            }
        }
        //**********************************************************************
        /// \brief Функция поиска сертификата в системном хранилище
        /// \param (string) certThumbOrSerial
        /// \return - (X509Certificate2)
		/// \date	02.03.2007   15:48:50	
        /// 
        private X509Certificate2 _GetSignCert(string certThumbOrSerial)
        {
            // Opens the current user's personal store; if that fails, the method returns null,
            // which callers report as ERROR_SIGNCERT_NOTFOUND. The string is tried as a thumbprint
            // first and, when nothing matches, as a serial number, so either identifier can be
            // passed.
            X509Store store = null;
            X509Certificate2Collection coll = null;
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
            }
            catch { return null; }

            coll = store.Certificates.Find(X509FindType.FindByThumbprint, certThumbOrSerial, false);
            if (0 != coll.Count)
            {
                store.Close();
                return coll[0];
            }
            else
            {
                coll = store.Certificates.Find(X509FindType.FindBySerialNumber, certThumbOrSerial, false);
                store.Close();
                if (0 != coll.Count) return coll[0];
                else return null;
            }
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата в системном хранилище
        /// \param (string) certSerialNumber
        /// \return - (X509Certificate2)
        /// \date	02.03.2007   15:48:50
        /// 
        private X509Certificate2 _GetSignCertBySerial(string certSerialNumber)
        {
            // Serial-number-only lookup in the personal store; Init uses it after the thumbprint
            // lookup finds nothing.
            X509Store store = null;
            X509Certificate2Collection coll = null;
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
            }
            catch { return null; }

            coll = store.Certificates.Find(X509FindType.FindBySerialNumber, certSerialNumber, false);
            store.Close();
            if (0 == coll.Count) return null;
            else return coll[0];
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата в системном хранилище
        /// \param (string) certThumbprint
        /// \return - (X509Certificate2)
		/// \date	02.03.2007   15:48:50	
        /// 
        private X509Certificate2 _GetSignCertByThumbprint(string certThumbprint)
        {
            // Thumbprint-only lookup in the personal store; Init tries it first for the signing
            // certificate.
            X509Store store = null;
            X509Certificate2Collection coll = null;
            try
            {
                store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
            }
            catch { return null; }

            coll = store.Certificates.Find(X509FindType.FindByThumbprint, certThumbprint, false);
            store.Close();
            if (0 == coll.Count) return null;
            else return coll[0];
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата в системном хранилище
        /// \param (string) certThumbOrSerial
        /// \return - (X509Certificate2)
        /// \date	02.03.2007   15:48:50
        /// 
        private X509Certificate2 _GetCryptCert(string certThumbOrSerial)
        {
            // Same thumbprint-then-serial search as _GetSignCert, but in the AddressBook store,
            // which is also where FindEncryptCertificate searches.
            X509Store store = null;
            X509Certificate2Collection coll = null;
            try
            {
                store = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
            }
            catch { return null; }

            coll = store.Certificates.Find(X509FindType.FindByThumbprint, certThumbOrSerial, false);
            if (0 != coll.Count) 
            {
                store.Close();
                return coll[0];
            }
            else
            { 
                coll = store.Certificates.Find(X509FindType.FindBySerialNumber, certThumbOrSerial, false);
	            store.Close();
                if (0 != coll.Count) return coll[0]; 
                else return null;
            }
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата в системном хранилище
        /// \param (string) certSerialNumber
        /// \return - (X509Certificate2)
        /// \date	02.03.2007   15:48:50
        /// 
        private X509Certificate2 _GetCryptCertBySerial(string certSerialNumber)
        {
            // Serial-number-only lookup in AddressBook; Init uses it for the encryption
            // certificate when the thumbprint finds nothing and encryption mode is on.
            X509Store store = null;
            X509Certificate2Collection coll = null;
            try
            {
                store = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
            }
            catch { return null; }

            coll = store.Certificates.Find(X509FindType.FindBySerialNumber, certSerialNumber , false);
            store.Close();
            if (0 == coll.Count) return null; 
            else return coll[0];
        }

        //**********************************************************************
        /// \brief Функция поиска сертификата в системном хранилище
        /// \param (string) certThumbprint
        /// \return - (X509Certificate2)
		/// \date	02.03.2007   15:48:50	
        /// 
        private X509Certificate2 _GetCryptCertByThumbprint(string certThumbprint)
        {
            // Thumbprint-only lookup in AddressBook; Init tries it first for the encryption
            // certificate.
            X509Store store = null;
            X509Certificate2Collection coll = null;
            try
            {
                store = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
            }
            catch { return null; }

            coll = store.Certificates.Find(X509FindType.FindByThumbprint, certThumbprint , false);
            store.Close();
            if (0 == coll.Count) return null; 
            else return coll[0];
        }

        //**********************************************************************
        /// \brief Функция возвращает "дружественное имя" сертификата (контрагента)
        /// \param (X509Certificate2) cert
        /// \return - (string)
		/// \date	02.03.2007   15:48:50	
        /// 
        private string _GetUserID(X509Certificate2 cert)
        {
            // Any failure during extraction, including a field that is absent, is swallowed and
            // gives an empty string. Callers therefore cannot tell a missing field from an empty
            // one.
            string friendlyName = "";
            string certSubject =  cert.SubjectName.Name;
            // получим дружественное имя из необходимого поля
            try
            {
                // Takes the value from three characters past the match position up to the next
                // comma, or to the end of the subject through the appended comma. If the field is
                // found at position 20 and the next comma is at 30, Substring(23, 7) returns the
                // seven characters in between. A field that is not found makes the comma search
                // throw, and the empty catch returns "".
                int fieldPos = certSubject.IndexOf(RASClient.CERTFIELD_ORGUNIT);
                int fieldPos2 = (certSubject + ",").IndexOf(',', fieldPos);
                friendlyName = certSubject.Substring(fieldPos + 3, fieldPos2 - fieldPos - 3);
            }
            catch { }
            
            return friendlyName;
        }

        //**********************************************************************
        /// \brief Функция наложения подписи для указанного сертификата
        /// \param (byte[]) rawSourceMsg - бинарный вход, (X509Certificate2) senderCert - сертификат отправителя
        /// \return - (byte[])
		/// \date	02.03.2007   15:48:50	
        /// 
        private byte[] _SignMsg(byte[] rawSourceMsg, X509Certificate2 senderCert, bool iscms, bool silent)
        {
            // For a new message the raw bytes become the content of a fresh SignedCms. For
            // co-signing, the input is decoded as an existing SignedCms, and its content and
            // earlier signers are kept.
            SignedCms signedCms = new SignedCms();
            if (!iscms)
            {
               signedCms = new SignedCms(new ContentInfo(rawSourceMsg));
            }
            else
            {
                signedCms.Decode(rawSourceMsg);
            }

            CmsSigner signer = new CmsSigner(senderCert);

			// Maps the integer option to the library enum; for example, IncludeOption 3 maps to
			// WholeChain, and 7 falls to the default and maps to None.
			switch (_includeOption)
			{
			case (int)IncludeOptions.None:
                signer.IncludeOption = X509IncludeOption.None;
				break;
            case (int)IncludeOptions.ExcludeRoot:
                signer.IncludeOption =  X509IncludeOption.ExcludeRoot;
				break;
            case (int)IncludeOptions.EndCertOnly:
                signer.IncludeOption = X509IncludeOption.EndCertOnly;
				break;
            case (int)IncludeOptions.WholeChain:
                signer.IncludeOption = X509IncludeOption.WholeChain;
				break;
            default:
                signer.IncludeOption = X509IncludeOption.None;
				break;
			}

            // A signing-time attribute is always added; the description and name are added only
            // when they are non-empty. These are the attributes the CBRUGetCmsUserIdAnd... methods
            // read back for each signer.
            signer.SignedAttributes.Add(new Pkcs9SigningTime());
            // если описание документа не пусто - добавим его в дополнительный атрибут
            if ("" != _docDescription)
            {
                signer.SignedAttributes.Add(new Pkcs9DocumentDescription(_docDescription));
            }
            // если наименование документа не пусто - добавим его в дополнительный атрибут
            if ("" != _docName)
            {
                signer.SignedAttributes.Add(new Pkcs9DocumentName(_docName));
            }
            // The silent flag is passed to ComputeSignature unchanged.
            signedCms.ComputeSignature(signer, silent);
            byte[] encCms = signedCms.Encode();
            // обнулить значения (для последующих попыток работы с модулем!)
            _docDescription = "";
            _docName = "";
            return encCms;
        }

        //**********************************************************************
        /// \brief Функция проверки сигнатуры (все сертификаты)
        /// \param (byte[]) rawEncodedSignedCms - бинарный вход
        /// \return - (bool)
        /// \date	02.03.2007   15:48:50
        ///
        private bool _VerifyMsg(byte[] rawEncodedSignedCms)
        {
            bool rValue = true;

            foreach (X509Certificate2 c in _GetCmsCertificates(rawEncodedSignedCms))
            {
            }
            
            // Decodes the bytes and calls CheckSignature(false) on the result. Any exception from
            // decoding or checking becomes a false return, with ERR_MSG_VERIFY formatted around
            // the exception message.
            SignedCms signedCms = new SignedCms();
            try
            {
                signedCms.Decode(rawEncodedSignedCms);
                signedCms.CheckSignature(false);
            }
            catch (Exception ex)
            {
                _errorMsg = String.Format( RASClient.ERR_MSG_VERIFY, ex.Message);
                rValue = false;
            }
            return rValue;
        }
        //**********************************************************************
        /// \brief Функция проверки сигнатуры (все сертификаты)
        /// \param (SignedCms) signedCms - разобранное сообщение
        /// \return - (bool)
        /// \date	02.03.2007   15:48:50
        ///
        private bool _VerifyMsg(SignedCms signedCms)
        {
            // Overload for a message that is already decoded; it performs only the CheckSignature
            // step, with the same error handling.
            bool rValue = true;

            try
            {
                signedCms.CheckSignature(false);
            }
            catch (Exception ex)
            {
                _errorMsg = String.Format( RASClient.ERR_MSG_VERIFY, ex.Message);
                rValue = false;
            }
            return rValue;
        }
        //**********************************************************************
        /// \brief Функция разбора CMS для сообщения (без проверки сертификатов)
        /// \param (byte[]) rawEncodedSignedCms - бинарный вход
        /// \return - (bool)
        /// \date	02.03.2007   15:48:50
        ///
        private bool _ViewMsg(byte[] rawEncodedSignedCms)
        {
            // Decodes without checking signatures or certificates, then places the parts in the
            // shared fields that the inspection methods read straight after. On a decode failure
            // the fields keep the previous message's values, so callers must stop on false, as
            // every caller here does.
            bool rValue = true;

            SignedCms signedCms = new SignedCms();
            try
            {
                signedCms.Decode(rawEncodedSignedCms);
                _version = signedCms.Version;
                _senderColl = signedCms.SignerInfos;
                _certColl = signedCms.Certificates;
                _oid = signedCms.ContentInfo.ContentType.FriendlyName;
                _content = signedCms.ContentInfo.Content;
                _signedcms = signedCms;
            }
            catch (Exception ex)
            {
                _errorMsg = String.Format(RASClient.ERR_MSG_VERIFY, ex.Message);
                rValue = false;
            }
            return rValue;
        }
        #endregion

        /// <summary>
        /// Called during COM registration with the class's registry path. The HKEY_CLASSES_ROOT\
        /// prefix is stripped so the path can be opened under Registry.ClassesRoot with write
        /// access.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterClass(string key)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;
            string FullName = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build,
                version.Revision);
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            k.CreateSubKey("Control").Close();
            RegistryKey ip32 = k.OpenSubKey("InprocServer32", true);
            ip32.SetValue("CodeBase", assembly.CodeBase);
            ip32.Close();
            RegistryKey ip32v = k.OpenSubKey(@"InprocServer32" + @"\" + FullName, true);
            ip32v.SetValue("CodeBase", assembly.CodeBase);
            ip32v.Close();
            k.Close();
        }

        /// <summary>
        /// Removes the Control subkey and the CodeBase value under InprocServer32. The false
        /// arguments stop a missing entry from raising an error.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            k.DeleteSubKey("Control", false);
            RegistryKey ip32 = k.OpenSubKey("InprocServer32", true);
            ip32.DeleteValue("CodeBase", false);
            ip32.Close();
            k.Close();
        }
    }
}

#endregion
