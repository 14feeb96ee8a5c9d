/*
 * Builds the data for an SIP expiry report. The DAL that MFREOfficeDALFactory returns for
 * REOffice.RESIP runs "GetMainReportData", and when "sipExpiryTable" has rows the DataSet is
 * wrapped in one DataMember named "MainReport". When getCalValue is "1", two text columns are
 * added: each row gets an absolute return in percent and an XIRR from CommonLibBL, or "NA" in both
 * where its MarketValue is "NA".
 */
using System;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.MF.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class SIPExpiryBL
    {
        private DataLib dataLibrary = null;

        public SIPExpiryBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns an empty DataMembers when sipExpiryTable has no rows. An exception while
        /// fetching or calculating propagates, so no partly filled result is returned.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            CommonLibBL objCommonLibBL = null;
            DataMembers cliDataMbrs = new DataMembers();
            DataMember itemDataMember = new DataMember();
            IProcessReportDataEx objIProcessReportData = null;
            DataSet dsSIPExpiry = null;
            Financial fnc = new Financial();
            ProcessParameter prcparam = null;

            if (prcparam != null)
            {
                objCommonLibBL = new CommonLibBL(Convert.ToString(prcparam.Value), dataLibrary);
            }
            else
            {
                objCommonLibBL = new CommonLibBL(dataLibrary);
            }
            try
            {
                objIProcessReportData = CreateDALInstance();
                dsSIPExpiry = objIProcessReportData.ProcessReportDataEx(parameters, "GetMainReportData");

                if (dsSIPExpiry.Tables["sipExpiryTable"].Rows.Count != 0)
                {
                    // The value is compared as text, so only exactly "1" turns the calculations
                    // on.
                    if ((parameters.Item("getCalValue").Value).ToString() == "1")
                    {
                        // The columns are typed String so that each row can hold either a number
                        // or "NA".
                        dsSIPExpiry.Tables["sipExpiryTable"].Columns.Add("XIRR", typeof(System.String));
                        dsSIPExpiry.Tables["sipExpiryTable"].Columns.Add("absRet", typeof(System.String));

                        for (int count = 0; count < dsSIPExpiry.Tables["sipExpiryTable"].Rows.Count; count++)
                        {
                            if (dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["MarketValue"].ToString() != "NA")
                            {
                                double XIRR;
                                double creditAmt = 0;
                                double investedAmount = 0;
                                double absret = 0;
                                // The amount redeemed; none gives 0.
                                double redeemedAmount= dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["DebitAmount"] == DBNull.Value ? 0 : Convert.ToDouble(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["DebitAmount"]);
                                // investedAmount is the row's CreditAmount, with DBNull read as 0.
                                investedAmount = dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["CreditAmount"] == DBNull.Value ? 0 : Convert.ToDouble(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["CreditAmount"]);
                                // MarketValue is rounded to a whole amount, half to even. This
                                // rounded value is both the XIRR input and the value written back
                                // to the row.
                                double Actualamt = Math.Round(Convert.ToDouble(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["MarketValue"].ToString()), 0);
                                int sAMCid = Convert.ToInt32(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["AMCID"]);
                                int cFoliID = Convert.ToInt32(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["FoliID"]);
                                int sFundID = Convert.ToInt32(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["FundID"]);
                                DateTime accNAVdate = Convert.ToDateTime(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["NAVDate"]);

                                // For TranTypeID "4", creditAmt equals investedAmount, so the
                                // guard below fails and absret stays 0.
                                if( dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["TranTypeID"].ToString()=="4")
                                {
                                    creditAmt = dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["CreditAmount"] == DBNull.Value ? 0 : Convert.ToDouble(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["CreditAmount"]);
                                }
                                if (investedAmount-creditAmt>0)
                                {
                                    // Example: invested 10000, redeemed 2000, market value 9000
                                    // and creditAmt 0 give ((9000 + 2000) - 10000) × 100 / 10000 =
                                    // 10.
                                    absret = ((Actualamt + Math.Abs(redeemedAmount - (creditAmt))) - (Math.Abs(investedAmount) - creditAmt)) * 100 / (investedAmount - creditAmt);
                                }
                                // The XIRR covers the row's StarDate to EndDate, with Actualamt as
                                // the value on NAVDate.
                                XIRR = objCommonLibBL.GetXIRRForSIP(sAMCid, cFoliID, sFundID, Actualamt, accNAVdate, 3, Convert.ToDateTime(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["StarDate"]), Convert.ToDateTime(dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["EndDate"]));                                
                                dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["XIRR"] = Math.Round(XIRR, 2);
                                dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["absRet"] = absret;
                                dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["MarketValue"] = Actualamt;
                            }
                            else
                            {
                                dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["XIRR"] = "NA";
                                dsSIPExpiry.Tables["sipExpiryTable"].Rows[count]["absRet"] = "NA";
                            }
                        }
                    }

                    itemDataMember.DataSource = dsSIPExpiry;
                    itemDataMember.ReportName = "MainReport";
                    itemDataMember.ReportObjectType = ReportObjectType.Report;
                    cliDataMbrs.Add(itemDataMember);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                itemDataMember = null;
                dsSIPExpiry = null;
                fnc = null;                
                objIProcessReportData = null;
            }
            return cliDataMbrs;
        }

        /// <summary>
        /// A new factory is built from dataLibrary on each call and returns the extended DAL
        /// registered under REOffice.RESIP.
        /// </summary>
        private IProcessReportDataEx CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory = null;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(this.dataLibrary);
                return objMFREOfficeDALFactory.GetMFREOfficeDALEx(REOffice.RESIP);
            }
            catch
            {
                throw;
            }
            finally
            {
                objMFREOfficeDALFactory = null;
            }
        }
    }
}
