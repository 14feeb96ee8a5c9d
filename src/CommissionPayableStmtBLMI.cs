/*
 * Loads the commission payable statement data through a data access object, gives each transaction
 * a commission rate from a rate master table, and hands the DataSet to the report layer.
 * ProcessData first has CreateDALInstance create and cache the data access object, then fetches
 * the DataSet and passes it to CalculateCommission, which edits it in place. CalculateCommission
 * takes the rate rows in table order. For each one it narrows the unprocessed transactions with a
 * DataView filter and passes each match to SetCommissionToTransaction, which runs the per-row
 * checks and sets CommRate and IsProcessed. Because CommAmount is an expression column, it follows
 * CommRate with no further code.
 */
#region USING DIRECTIVES

using System;
using System.Text;
using System.Data;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MF;


using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

using eff = Bralerio.AppServices.Exception;
#endregion

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Business logic for the commission payable statement. The DataLib given to the constructor is
    /// used for every data access factory call the class makes.
    /// </summary>
    public class CommissionPayableStmtBLMI
    {
        #region MEMBERS

        /// <summary>
        /// Passed to both factories: the report data factory and the common calculator factory.
        /// </summary>
        private DataLib dataLibrary = null;
        /// <summary>
        /// Starts as null and is created on the first ProcessData call by CreateDALInstance. Later
        /// calls on the same instance reuse it.
        /// </summary>
        IProcessReportData iProcessReportData = null;

        #endregion

        #region CONSTRUCTORS

        public CommissionPayableStmtBLMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Returns one DataMembers holding a single "MainReport" entry. Its source is the whole
        /// DataSet, after commission rates have been written into the transaction table. Exceptions
        /// are rethrown as they are.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet ds = null;

            try
            {
                // Must run before the next line, because iProcessReportData is null until
                // CreateDALInstance assigns it.
                CreateDALInstance();
                ds = iProcessReportData.ProcessReportData(parameters);
                // Works on ds in place, so the same DataSet object, now with rates filled in,
                // becomes the DataSource below.
                CalculateCommission(ds);

                dataMembers = new DataMembers();
                dataMember = new DataMember();
                dataMember.DataSource = ds;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.DataTable;
                dataMembers.Add(dataMember);
            }
            catch
            {
                throw;
            }
            return dataMembers;
        }

        /// <summary>
        /// Expects the transactions in table 0 and an optional rate master in table 1. A
        /// transaction takes the first rate row, in table order, whose filter and per-row checks it
        /// passes, because it is then marked IsProcessed = 1 and later filters leave it out. With
        /// no second table or no rate rows, only the CommAmount expression is set.
        /// </summary>
        private void CalculateCommission(DataSet commPayaSet)
        {
            string insuId = "", prodId = "", date = "", saleChanGrouId = "";
            string ageFr = "";
            string ageTo = "";
            string polyTermFr = "";
            string polyTermTo = "";
            string pptTermFr = "";
            string pptTermTo = "";
            string sumAssFr = "";
            string sumAssTo = "";
            string annPreFr = "";
            string annPreTo = "";
            bool isAgeParamPresent = false;

            StringBuilder rowFilter = null;
            DataView newTransView = null;
            DataTable transTable = null;
            DataTable rateMasterTable = null;
            
            ICalculatorDALMI iCommonCalculator = null;


            try
            {
                transTable = commPayaSet.Tables[0];
                if (commPayaSet.Tables.Count > 1)
                {
                    rateMasterTable = commPayaSet.Tables[1];
                }

                // Every later change to CommRate recalculates CommAmount through this expression.
                // For example, AnnuPrem 20000 and CommRate 5 give a CommAmount of 1000.
                transTable.Columns["CommAmount"].Expression = "AnnuPrem * CommRate/100";

                if (rateMasterTable != null && rateMasterTable.Rows.Count > 0)
                {
                    // The table's single DefaultView is reused, and its RowFilter is replaced for
                    // each rate row.
                    newTransView = transTable.DefaultView;
                    foreach (DataRow rateRow in rateMasterTable.Rows)
                    {
                        // A new filter is built for each rate row, so no conditions carry over
                        // from the previous rate.
                        rowFilter = new StringBuilder();

                        // has all transactions been procesed
                        if (transTable.Select("IsProcessed = 0 OR IsProcessed IS NULL").Length == 0)
                        {
                            // Leaves early once every transaction has IsProcessed = 1. The rate
                            // rows still to come are not examined.
                            return;
                        }
                        
                        #region COLLECTING RATE CONDITIONS

                        // The channel, insurer and product IDs are added to the filter without
                        // quotes, so the filter compares them as numbers.
                        saleChanGrouId = rateRow["SaleChanGrouID"].ToString();
                        date = Bralerio.Shared.DateLibrary.ConvertDateToInternational(Convert.ToDateTime(rateRow["WEFDate"]));

                        polyTermFr = rateRow["TermFrom"].ToString();
                        polyTermTo = rateRow["TermTo"].ToString();

                        pptTermFr = rateRow["PPTFrom"].ToString();
                        pptTermTo = rateRow["PPTTo"].ToString();

                        sumAssFr = rateRow["SumFrom"].ToString();
                        sumAssTo = rateRow["SumTo"].ToString();

                        annPreFr = rateRow["AnnuPremFrom"].ToString();
                        annPreTo = rateRow["AnnuPremTo"].ToString();

                        ageFr = rateRow["AgeFrom"].ToString();
                        ageTo = rateRow["AgeTo"].ToString();

                        // Every filter starts by keeping only rows that no earlier rate row has
                        // claimed.
                        rowFilter.Append(" ( IsProcessed = 0 OR IsProcessed IS NULL ) ");
                        rowFilter.Append(" AND SaleChanGrouID = " + saleChanGrouId);
                        
                        // When IsInsuProd is null or false, the rate covers every insurer and
                        // product in the sales channel.
                        if (rateRow["IsInsuProd"] != DBNull.Value && Convert.ToBoolean(rateRow["IsInsuProd"]))
                        {
                            insuId = rateRow["InsuID"].ToString();
                            prodId = rateRow["ProdID"].ToString();

                            rowFilter.Append(" AND InsuID = " + insuId + " AND ProdID = " + prodId);
                        }

                        // The effective date is put into the filter as a yyyy-MM-dd literal, which
                        // the DataView reads the same in any culture.
                        rowFilter.Append(" AND DateOfPaym >= '" + date + "' ");

                        // Both ends of each range are inclusive. For example, TermFrom 5 and
                        // TermTo 10 keep terms 5 through 10.
                        if (Convert.ToDouble(polyTermTo) > 0)
                        {
                            rowFilter.Append(" AND Term >= " + polyTermFr + " " +
                                              "AND Term <= " + polyTermTo + " ");
                        }

                        if (Convert.ToDouble(pptTermTo) > 0)
                        {
                            rowFilter.Append(" AND PremTerm >= " + pptTermFr + " " +
                                              "AND PremTerm <= " + pptTermTo + " ");
                        }

                        if (Convert.ToDouble(sumAssTo) > 0)
                        {
                            rowFilter.Append(" AND SumAssu >= " + sumAssFr + " " +
                                              "AND SumAssu <= " + sumAssTo + " ");
                        }

                        if (Convert.ToDouble(annPreTo) > 0)
                        {
                            rowFilter.Append(" AND AnnuPrem >= " + annPreFr + " " +
                                              "AND AnnuPrem <= " + annPreTo + " ");
                        }

                        // Age cannot be filtered in the view, because it must be computed for each
                        // transaction. The flag tells SetCommissionToTransaction to compute it and
                        // compare it.
                        if (Convert.ToDouble(ageTo) > 0)
                        {
                            isAgeParamPresent = true;
                        }
                        else
                        {
                            isAgeParamPresent = false;
                        }

                        #endregion

                        newTransView.RowFilter = "";
                        newTransView.RowFilter = rowFilter.ToString();

                        // A new calculator data access object is created for every rate row, even
                        // when no transactions match.
                        iCommonCalculator = CreateCommonLibDALInstance();

                        if (newTransView.Count > 0)
                        {
                            // Runs from the last index down. If a row drops out of the filtered
                            // view once it is marked processed, the rows not yet visited keep
                            // their indexes.
                            for (int i = newTransView.Count - 1; i >= 0; --i)
                            {
                                SetCommissionToTransaction(iCommonCalculator, rateRow, newTransView[i],
                                                                    isAgeParamPresent);
                            }
                            // Commits the CommRate and IsProcessed edits on the transaction rows
                            // before the next rate row's Select and RowFilter run.
                            transTable.AcceptChanges();
                        }
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// A transaction of type "T" (top-up) takes TopUpRate and is marked processed with no other
        /// checks. Any other type needs three things: an age within AgeFrom to AgeTo when the flag
        /// is set, a policy year within PoliYearFrom to PoliYearTo, and an allowed payment mode. If
        /// any check fails, the row stays unprocessed and a later rate row can still claim it.
        /// </summary>
        private void SetCommissionToTransaction(ICalculatorDALMI iCommonCalc, DataRow rateRow, DataRowView tranRow,
                                                bool isAgeParamPresent)
        {
            DateTime commDate, fupDate;
            int policyAge = 0;
            bool isPpt = true;
            int commYrMin = 0;
            int commYrMax = 0;
            int ageMin = 0;
            int ageMax = 0;
            int polYr = 1;
            string tranType = "";

            commDate = Convert.ToDateTime(tranRow["CommDate"]);
            commYrMin = Convert.ToInt16(rateRow["PoliYearFrom"]);
            // A null PoliYearTo sets the ceiling to 99 policy years.
            commYrMax = Convert.ToInt16(rateRow["PoliYearTo"] == DBNull.Value ? "99" : rateRow["PoliYearTo"]);
            // The age bounds are read even when no age check applies, so they must hold Int16
            // numbers.
            ageMin = Convert.ToInt16(rateRow["AgeFrom"]);
            ageMax = Convert.ToInt16(rateRow["AgeTo"]);
            tranType = tranRow["TranType"].ToString().Trim();


            if (tranType == "T")    //for topup
            {
                tranRow["CommRate"] = rateRow["TopUpRate"];
                tranRow["IsProcessed"] = 1;
            }
            else
            {
                if (isAgeParamPresent)     // checking of policy age
                {
                    // A transaction with no birth date cannot be checked for age. It is left
                    // unprocessed for a later rate row that has no age range.
                    if (tranRow["BirtDate"] != null && tranRow["BirtDate"] != DBNull.Value)
                    {
                        policyAge = iCommonCalc.GetAge(Convert.ToInt32(tranRow["ProdID"]),
                                                        false, commDate, Convert.ToDateTime(tranRow["BirtDate"]));
                    }
                    else
                    {
                        return;
                    }
                }
                // check whether the payment mode of the policy is allowed for the rate
                if (rateRow["PaymMode"].ToString().Contains(tranRow["PaymMode"].ToString().Trim())
                        || (Convert.ToInt16(rateRow["PPTFrom"]) == 1 && Convert.ToInt16(rateRow["PPTTo"]) == 1 
                            && tranRow["PaymMode"].ToString().Trim() == "S"))
                {
                    // Reached when the rate's PaymMode text contains the transaction's trimmed
                    // mode as a substring, or when a single-premium "S" transaction meets a rate
                    // whose PPTFrom and PPTTo are both 1. An empty transaction mode is contained
                    // in any string, so it matches every rate.
                    isPpt = true;
                }
                else
                {
                    isPpt = false;
                }

                fupDate = Convert.ToDateTime(tranRow["DueTo"]);
                // DueTo is used as the later date. The policy year counts from CommDate (see
                // GetPolicyYear).
                polYr = GetPolicyYear(commDate, fupDate);

                if (((!isAgeParamPresent || (isAgeParamPresent && policyAge >= ageMin && policyAge <= ageMax))
                    && (polYr >= commYrMin && polYr <= commYrMax)) && isPpt)
                {
                    if (tranType == "T")    //for topup
                    {
                        tranRow["CommRate"] = rateRow["TopUpRate"];
                    }
                    else
                    {
                        tranRow["CommRate"] = rateRow["CommRate"];
                    }
                    // Set only when all three checks pass, which also removes the row from later
                    // rate filters.
                    tranRow["IsProcessed"] = 1;
                }
            }
        }

        /// <summary>
        /// This method calculates and returns the policy year based on 
        /// Comm date and FUp date.
        /// </summary>
        /// <param name="commDate"></param>
        /// <param name="fupDate"></param>
        /// <returns>policy year number</returns>
        int GetPolicyYear(DateTime commDate, DateTime fupDate)
        {
            // Counts whole months from commDate to fupDate, taking off one month when the day of
            // the month has not yet been reached. For example, 15 Mar 2020 to 10 Mar 2022 gives 24
            // months, less 1 for 23, and 23 / 12 = 1, plus 1 gives policy year 2. Integer division
            // truncates toward zero, so an fupDate up to 11 months before commDate still gives
            // year 1.
            int polyYear = 0;
            try
            {
                if (fupDate.Equals(commDate))
                    return 1;

                int months;
                months = (fupDate.Year - commDate.Year) * 12 + fupDate.Month - commDate.Month;
                if (commDate.Day > fupDate.Day)
                {
                    months--;
                }
                polyYear = months / 12;
                polyYear++;

                return polyYear;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the report data access object only once per instance. An eff.Exception passes
        /// through. Any other exception is wrapped in an eff.Exception that carries the original
        /// message and keeps the original as the inner exception.
        /// </summary>
        private void CreateDALInstance()
        {
            try
            {
                if (iProcessReportData == null)
                {
                    iProcessReportData = MIReOfficeDALFactory.GetMIREOfficeDAL(dataLibrary,
                                            MIREOffice.COMMISSION_PAYABLE_STATEMENT_MI);
                }
                else
                {
                    return;
                }
            }
            catch (eff.Exception err)
            {
                throw err;
            }
            catch (System.Exception e)
            {
                throw new eff.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.PolicyRegisterBL.ProcessData() "
                                        + e.Message, e);
            }
        }

        /// <summary>
        /// Builds a new common library factory on each call and returns its calculator. Errors are
        /// rethrown as they are.
        /// </summary>
        private ICalculatorDALMI CreateCommonLibDALInstance()
        {
            ICalculatorDALMI iCommonCalculator = null;
            try
            {
                CommonLibDALFactoryMI commonLibDAL = new CommonLibDALFactoryMI(dataLibrary);

                iCommonCalculator = commonLibDAL.GetCommonCalculatorDAL();
            }
            catch
            {
                throw;
            }
            return iCommonCalculator;
        } 
        #endregion
    }
}
