/*
 * Holds the details of one logged transaction: a message code with its text and two parameters,
 * the user and company, a referenced business document, a business function, certificate issuer,
 * CVR and RID values, and a timestamp. Each constructor assigns a new Guid and the local current
 * time. The full constructor also reads the user from the current principal, and the two-argument
 * constructor delegates to it. Every field has a read-write property, so any captured value,
 * including Id and TransactionTime, can be overwritten later.
 */
using System;
using GARRORIO.Interfaces;
using GARRORIO.Framework;
using GARRORIO.Common;

namespace GARRORIO.Common.Domain
{
    /// <summary>
    /// Marked serializable, so serializers that honour this attribute write every private field
    /// below; renaming or retyping a field changes the serialized form.
    /// </summary>
    [Serializable]    
    public class TransactionLogInformation : ITransactionLogInformation
    {
        private Guid _transactionId;
        private string _transactionText;
        private string _userId;
        /// <summary>
        /// Stored as the enum but exposed only as an int through TransactionTextId.
        /// </summary>
        private TransactionLogMessage _transactionTextId;
        private string _transactionTextP1;
        private string _transactionTextP2;
        private Guid _companyId;
        private Guid _businessDocRefId;
        private BusinessFunction _businessFunction;

        private String _certificateIssuer;
        private String _certificateCvr;
        private String _certificateRid;
        private DateTime _transactionTime;



        #region Constructors
        /// <summary>
        /// Leaves the text, user and certificate fields null, BusinessDocRefId and CompanyId
        /// Guid.Empty, and the message code 0. It does not read the current principal, so UserId
        /// stays null until it is set.
        /// </summary>
        public TransactionLogInformation()
        {
            this._transactionId = Guid.NewGuid();
            // DateTime.Now gives local time, so stored times depend on the machine's time zone.
            this._transactionTime = DateTime.Now;
        }

        /// <summary>
        /// Passes null for both parameters and all certificate values, Guid.Empty for the document
        /// reference and BusinessFunction.None, so UserId is still taken from the current
        /// principal.
        /// </summary>
        public TransactionLogInformation(string transactionText, TransactionLogMessage transactionTextID)
            : this( transactionText, transactionTextID, null, null, Guid.Empty, BusinessFunction.None, null, null, null)
        {
        }

        /// <summary>
        /// UserId is the current principal's name. CompanyId is not set by any constructor and stays
        /// Guid.Empty until assigned through its property.
        /// </summary>
        public TransactionLogInformation(string transactionText,
                                         TransactionLogMessage transactionTextID,
                                         string p1,
                                         string p2,
                                         Guid businessDocRefId,
                                         BusinessFunction businessFunction,
                                         String certificateIssuer,
                                         String certificateCvr,
                                         String certificateRid)
        {
            this._transactionId = Guid.NewGuid();
            this._transactionText = transactionText;
            this._transactionTextId = transactionTextID;

            this._transactionTextP1 = p1;
            this._transactionTextP2 = p2;
            this._businessFunction = businessFunction;

            // The principal and its Identity are dereferenced, so both must be non-null when this
            // constructor runs or it throws.
            this._userId = Functions.CurrentPrincipal().Identity.Name;

            this._businessDocRefId = businessDocRefId;

            #region Certificat info
            _certificateIssuer = certificateIssuer;
            _certificateRid = certificateRid;
            _certificateCvr = certificateCvr;
            #endregion

            this._transactionTime = DateTime.Now;
        }
        #endregion

        #region Properties
        public Guid Id
        {
            get { return _transactionId; }
            // Setting Id replaces the Guid generated at construction, and nothing here keeps it
            // unique.
            set { _transactionId = value; }

        }
        public string TransactionText
        {
            get { return this._transactionText; }
            set { this._transactionText = value; }
        }
        public int TransactionTextId
        {
            get { return (int)_transactionTextId; }
            // The int is cast straight to the enum without a range check. Setting 999 stores
            // (TransactionLogMessage)999 even if no member has that value, and the getter then
            // returns 999.
            set
            {
                _transactionTextId = (TransactionLogMessage)value;
            }
        }
        public string TransactionTextP1
        {
            get { return _transactionTextP1; }
            set { _transactionTextP1 = value; }
        }
        public string TransactionTextP2
        {
            get { return _transactionTextP2; }
            set { _transactionTextP2 = value; }
        }
        public BusinessFunction BusinessFunction
        {
            get { return _businessFunction; }
            set { _businessFunction = value; }
        }
        public String UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public Guid CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }
        public Guid BusinessDocRefId
        {
            get { return _businessDocRefId; }
            set { _businessDocRefId = value; }
        }
        public String CertificateIssuer
        {
            get { return this._certificateIssuer; }
            set { this._certificateIssuer = value; }
        }
        public String CertificateCvr
        {
            get { return this._certificateCvr; }
            set { this._certificateCvr = value; }
        }
        public String CertificateRid
        {
            get { return this._certificateRid; }
            set { this._certificateRid = value; }
        }
        public DateTime TransactionTime
        {
            get { return this._transactionTime; }
            set { this._transactionTime = value; }
        }
        #endregion
    }
}
