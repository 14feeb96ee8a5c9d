/*
 * Lists the report keys of the mutual-fund and insurance offices. The factories pass a member's
 * ToString name to ReportDAL as the key, and ReportDAL looks for the resource Sql.{name}.sql. Each
 * member's exact spelling and case must therefore match its SQL file, and renaming a member
 * changes which file is read.
 */
namespace Bralerio.Shared.VMGold.MF
{
    /// <summary>
    /// The report keys of the mutual-fund office; each names the data layer object of a report.
    /// </summary>
    public enum REOffice
    {
        AUM,
        AUMGrowthReport,
        ActiveSTP,
        BrokerChange,
        EXCEPTIONREPORT,
        FDRD_MATHURITIS,
        FolioListReport,
        FundMaturity,
        GROWYOURBUSSINESS,
        INCENTIVECOMPPAYABLESREPORT,
        IncentiveCompetitionsBL,
        MFWealthMagicCRM,
        MutualFund,
        PortfolioBL,
        ProfitLossBL,
        PurchaseBL,
        RDINSTALLMENTDUE,
        RESIP,
        RESIP_OUTSTANDING,
        RE_TRAIL_COMMISSION,
        RE_TRAIL_COMMISSION_EARNING,
        RedemptionBL,
        ReversalTransaction,
        SIPBusiness,
        SIPDUE,
        SIPReconciliationDetailPage,
        SIPSTPBL,
        SIPTransactionList,
        SIP_RECONSILIATION,
        STPExpiry,
        SWPExpiry,
        ServiceCommissionInvoiceReport,
        ServiceCommissionStatement,
        /// <summary>
        /// The one key that MFREOfficeDALFactory maps to ShortTermGainLossDAL instead of a plain
        /// ReportDAL.
        /// </summary>
        ShortTermGainLossReport,
        Switch,
        TrailPayableStatementDAL,
        TransHistoryDAL,
        TransactionIntimationDAL,
        UBEarningsDAL,
        UBOutstanding,
        UpfrontPayable,
        UpfrontPayableStmt,
        UpfrontReceivable,
        schemesuccessnfailure
    }

    /// <summary>
    /// The report keys of the insurance office.
    /// </summary>
    public enum MIREOffice
    {
        /// <summary>
        /// MIReOfficeDALFactory passes these names to ReportDAL in the same way.
        /// </summary>
        AnnuityStatementMi,
        COMMISSION_PAYABLE_STATEMENT_MI,
        LAPSED_POLICY_STATEMENT_MI,
        LIFE_INSURANCE,
        POLICYREGISTERMI,
        PREMIUM_DEPOSIT_REGISTER_MI,
        PREMIUM_DUE__MI,
        PREMIUM_OUTSTANDING_MI
    }
}
