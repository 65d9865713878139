/*
 * Holds one log entry: a text with a numeric id and two parameters, the business function, the
 * user, company and document references, the certificate issuer, CVR and RID, and the time.
 */
using System;
using GARRORIO.Common;

namespace GARRORIO.Interfaces
{
    /// <summary>
    /// One entry of the transaction log.
    /// </summary>
    public interface ITransactionLogInformation
    {
        Guid Id { get; set; }
        string TransactionText { get; set; }
        int TransactionTextId { get; set; }
        string TransactionTextP1 { get; set; }
        string TransactionTextP2 { get; set; }
        BusinessFunction BusinessFunction { get; set; }
        String UserId { get; set; }
        Guid CompanyId { get; set; }
        Guid BusinessDocRefId { get; set; }
        String CertificateIssuer { get; set; }
        String CertificateCvr { get; set; }
        String CertificateRid { get; set; }
        DateTime TransactionTime { get; set; }
    }
}
