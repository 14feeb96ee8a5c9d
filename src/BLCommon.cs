/*
 * Holds the incentive calculations used by payable reports: measuring the business a sales channel
 * did in a period, checking channel eligibility, loading reward slabs, and turning business done
 * into a kind reward description or a cash amount. GetBusinessDone runs the "GetBusinessDone"
 * query and keeps its rows, numbered by TranId, in the transactionTable field. GetCashRewardEarned
 * and GetTotalAmount later read that field, so on one instance a business-done call must come
 * before any cash calculation that sums amounts. The internal ForPayable methods forward to the
 * private ones, with overloads that drop the ref outputs.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    internal class BLCommon
    {

        #region "Variables"

        /// <summary>
        /// Transactions from the latest GetBusinessDone call, with an added TranId column. It is
        /// null until that call and replaced on every later call.
        /// </summary>
        DataTable transactionTable = null;

        #endregion


        #region "Constructor"

        internal BLCommon()
        {
        }

        #endregion


        #region "Private Methods"

        private int GetBusinessDone(int inceID, int basis, string fromDate, string toDate, int minApplSize, int minTurnOver,
                                    int saleChanID, IProcessReportDataEx iprocessReportDataEx, ref int totalAmount, ref bool isSucceeded)
        {
            DataSet businessDoneDataSet = null;
            ProcessParameters businessDoneProc = null;
            int businessDoneValue = 0;
            int tranIDInt = 1;

            try
            {

                // The query receives MinApplSize but not minTurnOver; minTurnOver is applied below
                // to the summed amounts.
                businessDoneProc = new ProcessParameters();
                businessDoneProc.Add(new ProcessParameter("IncePayaID", inceID));
                businessDoneProc.Add(new ProcessParameter("FromDate", fromDate));
                businessDoneProc.Add(new ProcessParameter("ToDate", toDate));
                businessDoneProc.Add(new ProcessParameter("SaleChanID", saleChanID));
                businessDoneProc.Add(new ProcessParameter("MinApplSize", minApplSize));

                businessDoneDataSet = iprocessReportDataEx.ProcessReportDataEx(businessDoneProc, "GetBusinessDone");

                transactionTable = businessDoneDataSet.Tables[0];

                // TranId numbers the rows 1, 2, 3 and so on in the order the query returned them.
                // GetTotalAmount uses these positions to pick the transactions that fall inside a
                // slab.
                transactionTable.Columns.Add("TranId", typeof(System.Int32));

                foreach (DataRow tranRow in transactionTable.Rows)
                {
                    tranRow["TranId"] = tranIDInt;
                    tranIDInt++;
                }

                // With no rows the method returns 0 and leaves totalAmount and isSucceeded as the
                // caller passed them. A basis other than 1 or 2 does the same.
                if (businessDoneDataSet.Tables[0].Rows.Count > 0)
                {
                    // Basis 1 counts transactions once the total meets minTurnOver. Example:
                    // amounts 40000 and 70000 with minTurnOver 100000 give totalAmount 110000,
                    // businessDoneValue 2 and isSucceeded true. With minTurnOver 120000 the value
                    // stays 0 and isSucceeded is false.
                    if (basis == 1)
                    {
                        totalAmount = Convert.ToInt32(businessDoneDataSet.Tables[0].Compute("Sum(Amount)", ""));
                        if (totalAmount >= minTurnOver)
                        {
                            businessDoneValue = Convert.ToInt32(businessDoneDataSet.Tables[0].Compute("Count(Amount)", ""));
                            if (businessDoneValue > 0)
                            {
                                isSucceeded = true;
                            }
                            else
                            {
                                isSucceeded = false;
                            }
                        }
                        else
                        {
                            isSucceeded = false;

                        }
                    }
                    else if (basis == 2)
                    {
                        // Basis 2 uses the summed amount itself as the business done, so the same
                        // rows give 110000. Convert.ToInt32 rounds a fractional sum to the nearest
                        // integer, with halves going to even.
                        businessDoneValue = Convert.ToInt32(businessDoneDataSet.Tables[0].Compute("Sum(Amount)", ""));
                        if (businessDoneValue > 0)
                        {
                            isSucceeded = true;
                        }
                        else
                        {
                            isSucceeded = false;
                        }
                    }


                }

            }
            catch
            {
                throw;
            }
            return businessDoneValue;
        }


        private string GetKindTypeRewardEarned(int businessDoneValue, DataRow inceRow, DataTable rewardTable,
                                               ref int rewardLevel)
        {
            // rewardList carries the latest non-null RewaDesc forward, so a slab with a null
            // description reports the previous slab's text.
            string rewardList = "";
            string rewardEarnedStr = "";
            try
            {
                // rewardLevel is reset and then counts every slab visited, including the matching
                // one, which gives that slab's 1-based position. With no match it ends at the slab
                // count and the result is the empty string.
                rewardLevel = 0;
                foreach (DataRow rewardRow in rewardTable.Rows)
                {
                    rewardLevel = rewardLevel + 1;
                    if (rewardRow["RewaDesc"] != System.DBNull.Value)
                    {
                        rewardList = Convert.ToString(rewardRow["RewaDesc"]);
                    }

                    // Slabs are tested in table order and the first match wins. A bounded slab
                    // matches when InceFrom < value <= InceTo; an open slab (InceTo null) matches
                    // when value > InceFrom. Example: with slabs 0–10, 10–20 and 20 upward, value
                    // 10 matches the first slab at level 1 and value 25 matches the third at level
                    // 3.
                    if (rewardRow["InceTo"] != System.DBNull.Value)
                    {
                        if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]) && businessDoneValue <= Convert.ToInt32(rewardRow["InceTo"]))
                        {
                            rewardEarnedStr = rewardList;
                            break;
                        }
                    }
                    else
                    {
                        if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]))
                        {
                            rewardEarnedStr = rewardList;
                            break;
                        }
                    }
                }
                return rewardEarnedStr;
            }
            catch
            {
                throw;
            }
        }

        //this method returns the total amount between two incentive limits
        private double GetTotalAmount(int inceFrom, int inceTo)
        {
            // Reads the transactionTable filled by GetBusinessDone, so a business-done call must
            // already have run on this instance.
            DataRow[] tranRows;
            double totalAmount = 0;
            int tranPos = 0;
            try
            {
                // Slab bounds are treated as transaction positions with an exclusive lower bound.
                // For example, inceFrom 5 and inceTo 10 build a filter for TranId 6 through 10.
                tranPos = (inceFrom + 1);
                tranRows = transactionTable.Select("TranId >= " + tranPos + "AND TranID <= " + inceTo);
                foreach (DataRow trans in tranRows)
                {
                    totalAmount += Convert.ToDouble(trans["Amount"]);
                }


                return totalAmount;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Walks the reward slabs in table order and builds the cash reward for businessDoneValue
        /// from the incentive row's Basis, CalcOn and RewaInceUnit. With CalcOn 1, only the slab
        /// containing the value counts, and its result replaces any earlier one. With CalcOn 2,
        /// every slab wholly below the value adds its full share, and the containing slab adds the
        /// part above its InceFrom. rewardLevel is not reset here and grows by one per slab
        /// visited.
        /// </summary>
        private double GetCashRewardEarned(int businessDoneValue, DataRow inceRow, DataTable rewardTable,
                                          ref int rewardLevel)
        {

            // rewardEarnedDecimal accumulates across slabs under CalcOn 2. i is the 0-based slab
            // index, used to treat the first slab differently for Basis 2 percentage slabs.
            double rewardEarnedDecimal = 0;
            double incentive = 0;
            double totalBusinessDone = 0;
            int units = 0;
            int i = 0;

            try
            {
                foreach (DataRow rewardRow in rewardTable.Rows)
                {
                    incentive = 0;
                    units = 0;
                    rewardLevel = rewardLevel + 1;
                    // RewaInceUnit 1 uses the slab's incentive as an amount, and 2 uses it as a
                    // percentage divided by 100. For any other value, incentive stays 0.
                    if (inceRow["RewaInceUnit"] != System.DBNull.Value)
                    {
                        if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1) //Amount
                        {
                            incentive = Convert.ToDouble(rewardRow["incentive"]);
                        }
                        if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2) // % 
                        {
                            incentive = Convert.ToDouble(rewardRow["incentive"]) / 100;
                        }
                    }

                    if (rewardRow["InceTo"] != System.DBNull.Value)
                    {
                        // This is the containing bounded slab: the value lies in (InceFrom,
                        // InceTo]. The break after this calculation ends the loop, so later slabs
                        // are never visited.
                        if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]) && businessDoneValue <= Convert.ToInt32(rewardRow["InceTo"]))
                        {
                            // Under Basis 1 the values are transaction counts. With CalcOn 1 and
                            // unit 1, the reward is count times amount; for example, 12
                            // transactions at 500 give 6000. With unit 2, it is the percentage of
                            // the summed Amount of every row in transactionTable.
                            if (Convert.ToInt32(inceRow["Basis"]) == 1)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardEarnedDecimal = businessDoneValue * incentive;
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        totalBusinessDone = Convert.ToDouble(transactionTable.Compute("sum(Amount)", ""));
                                        rewardEarnedDecimal = totalBusinessDone * incentive;

                                    }

                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        // Adds the per-transaction amount for each transaction
                                        // above InceFrom. For example, value 14 in slab 10–20 at
                                        // 150 adds 4 × 150 = 600.
                                        units = (businessDoneValue - Convert.ToInt32(rewardRow["InceFrom"]));
                                        rewardEarnedDecimal += (incentive * units);
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // Sums the amounts of the transactions numbered InceFrom +
                                        // 1 through this slab's InceTo and applies the percentage.
                                        totalBusinessDone = GetTotalAmount(Convert.ToInt32(rewardRow["InceFrom"]), Convert.ToInt32(rewardRow["InceTo"]));
                                        rewardEarnedDecimal += (totalBusinessDone * incentive);
                                    }
                                }

                            }
                            else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                            {
                                // Under Basis 2 the values are summed amounts. CalcOn 1 pays
                                // either the flat incentive or the percentage of the whole value;
                                // for example, 150000 at 2% gives 3000.
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardEarnedDecimal = incentive;
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        rewardEarnedDecimal = businessDoneValue * incentive;
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardEarnedDecimal += incentive;
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {

                                        // For the first slab the whole value is used. Later slabs
                                        // use only the excess over InceFrom.
                                        if (i != 0)
                                        {
                                            units = (businessDoneValue - Convert.ToInt32(rewardRow["InceFrom"]));
                                        }
                                        else
                                        {
                                            units = businessDoneValue;
                                        }
                                        rewardEarnedDecimal += (units * incentive);
                                    }
                                }
                            }
                            break;
                        }
                        else
                        {
                            // A bounded slab that lies wholly below the value contributes only
                            // under CalcOn 2 and is skipped under CalcOn 1. A value at or below
                            // InceFrom also reaches this else branch and adds nothing.
                            if (businessDoneValue > Convert.ToInt32(rewardRow["InceTo"]))
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["Basis"]) == 1)
                                    {
                                        if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                        {
                                            // Adds the full slab width in transactions times the
                                            // per-transaction amount; for example, slab 0–10 at
                                            // 100 adds 1000.
                                            units = (Convert.ToInt32(rewardRow["InceTo"]) - Convert.ToInt32(rewardRow["InceFrom"]));
                                            rewardEarnedDecimal += (incentive * units);
                                        }
                                        else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                        {
                                            totalBusinessDone = GetTotalAmount(Convert.ToInt32(rewardRow["InceFrom"]), Convert.ToInt32(rewardRow["InceTo"]));
                                            rewardEarnedDecimal += (totalBusinessDone * incentive);
                                        }

                                    }
                                    else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                                    {
                                        if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                        {
                                            // Each slab passed adds its flat amount, so reaching a
                                            // third slab under Basis 2 unit 1 adds all three
                                            // incentives.
                                            rewardEarnedDecimal += incentive;
                                        }
                                        else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                        {
                                            // Example: percentage slabs 0–100000 at 1% and 100000
                                            // upward at 2%, with value 150000. The first slab adds
                                            // 100000 × 0.01 = 1000, using InceTo because i is 0.
                                            // The open slab adds 50000 × 0.02 = 1000, for a total
                                            // of 2000.
                                            if (i != 0)
                                            {
                                                units = (Convert.ToInt32(rewardRow["InceTo"]) - Convert.ToInt32(rewardRow["InceFrom"]));
                                            }
                                            else
                                            {
                                                units = Convert.ToInt32(rewardRow["InceTo"]);
                                            }
                                            rewardEarnedDecimal += (incentive * units);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Open-ended slab (InceTo null): the same rules as a containing slab but
                        // without a break. It adds nothing when the value does not exceed
                        // InceFrom.
                        if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]))
                        {
                            if (Convert.ToInt32(inceRow["Basis"]) == 1)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardEarnedDecimal = businessDoneValue * incentive;
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        totalBusinessDone = Convert.ToDouble(transactionTable.Compute("sum(Amount)", ""));
                                        rewardEarnedDecimal = totalBusinessDone * incentive;
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        units = (businessDoneValue - Convert.ToInt32(rewardRow["InceFrom"]));
                                        rewardEarnedDecimal += (incentive * units);
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // The upper position is the value itself, so with 14
                                        // transactions and InceFrom 10 it sums TranId 11 through
                                        // 14.
                                        totalBusinessDone = GetTotalAmount(Convert.ToInt32(rewardRow["InceFrom"]), businessDoneValue);
                                        rewardEarnedDecimal += (totalBusinessDone * incentive);
                                    }
                                }
                            }
                            else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardEarnedDecimal = incentive;
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        rewardEarnedDecimal = businessDoneValue * incentive;
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardEarnedDecimal += incentive;
                                    }
                                    else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        if (i != 0)
                                        {
                                            units = (businessDoneValue - Convert.ToInt32(rewardRow["InceFrom"]));
                                        }
                                        else
                                        {
                                            units = businessDoneValue;
                                        }
                                        rewardEarnedDecimal += (units * incentive);
                                    }
                                }
                            }
                        }
                    }
                    // i advances for every slab visited, whether or not that slab contributed.
                    i = i + 1;
                }
                return rewardEarnedDecimal;
            }
            catch
            {
                throw;
            }
        }


        #endregion

        #region "Internal Methods"



        internal int GetBusinessDoneForPayable(int inceID, int basis, string fromDate, string toDate, int minApplSize, int minTurnOver,
            int saleChanID, IProcessReportDataEx iprocessReportDataEx, ref int totalAmount, ref bool isSucceeded)
        {
            try
            {

                // Passes the caller's totalAmount and isSucceeded through. GetBusinessDone sets
                // them only when rows come back for basis 1 or 2.
                return GetBusinessDone(inceID, basis, fromDate, toDate, minApplSize, minTurnOver, saleChanID, iprocessReportDataEx, ref totalAmount, ref isSucceeded);
            }
            catch
            {
                throw;
            }

        }

        internal int GetBusinessDoneForPayable(int inceID, int basis, string fromDate, string toDate, int minApplSize, int minTurnOver,
            int saleChanID, IProcessReportDataEx iprocessReportDataEx)
        {

            // Overload for callers that need only the business-done value; the turnover total and
            // success flag are discarded.
            int totalAmount = 0;
            bool isSucceeded = false;

            try
            {
                return GetBusinessDone(inceID, basis, fromDate, toDate, minApplSize, minTurnOver, saleChanID, iprocessReportDataEx, ref totalAmount, ref isSucceeded);

            }
            catch
            {
                throw;
            }

        }

        internal string GetKindTypeRewardEarnedForPayable(int businessDoneValue, DataRow inceRow, DataTable rewardTable, ref int rewardLevel)
        {
            try
            {
                return GetKindTypeRewardEarned(businessDoneValue, inceRow, rewardTable, ref rewardLevel);
            }
            catch
            {
                throw;
            }
        }

        internal string GetKindTypeRewardEarnedForPayable(int businessDoneValue, DataRow inceRow, DataTable rewardTable)
        {
            int rewardLevel = 0;
            try
            {
                // Discards the slab level and returns only the description, which is empty when no
                // slab matches.
                return GetKindTypeRewardEarned(businessDoneValue, inceRow, rewardTable, ref rewardLevel);
            }
            catch
            {
                throw;
            }
        }


        //High Level function defination

        internal bool CheckSalesChannelEligibility(int incePayaID, int saleChanID, IProcessReportDataEx iprocessReportDataEx)
        {
            // The channel is eligible only when the first row's RecCount is above 0. A null
            // DataSet, no tables or no rows give false, and any later rows are ignored.
            bool isEligible = false;
            DataSet eligibilityCheckDataSet = null;
            ProcessParameters eligibilityProc = null;

            try
            {

                eligibilityProc = new ProcessParameters();
                eligibilityProc.Add(new ProcessParameter("IncePayaID", incePayaID));
                eligibilityProc.Add(new ProcessParameter("SaleChanID", saleChanID));
                eligibilityCheckDataSet = iprocessReportDataEx.ProcessReportDataEx(eligibilityProc, "CheckSalesChannelEligibility");

                if (eligibilityCheckDataSet != null && eligibilityCheckDataSet.Tables.Count > 0)
                {
                    if (eligibilityCheckDataSet.Tables[0].Rows.Count > 0)
                        isEligible = Convert.ToInt32(eligibilityCheckDataSet.Tables[0].Rows[0]["RecCount"]) > 0 ? true : false;
                    else
                        isEligible = false;
                }
                else
                {
                    isEligible = false;
                }
                return isEligible;

            }
            catch
            {
                throw;
            }
        }

        internal DataSet GetRewardDetail(int incePayaID, IProcessReportDataEx iprocessReportDataEx)
        {


            ProcessParameters rewardDetailProc = null;

            try
            {
                DataSet rewardDetailDataSet = null;

                rewardDetailProc = new ProcessParameters();
                rewardDetailProc.Add(new ProcessParameter("IncePayaID", incePayaID));


                // Returns the "GetRewardDetails" DataSet exactly as the query gives it, with no
                // table or null checks.
                rewardDetailDataSet = iprocessReportDataEx.ProcessReportDataEx(rewardDetailProc, "GetRewardDetails");

                return rewardDetailDataSet;

            }
            catch
            {
                throw;
            }
        }

        internal double GetCashRewardEarnedForPayable(int businessDoneValue, DataRow inceRow, DataTable rewardTable, ref int rewardLevel)
        {
            try
            {
                // Adds to the caller's rewardLevel instead of resetting it, so pass 0 to get the
                // number of slabs visited.
                return GetCashRewardEarned(businessDoneValue, inceRow, rewardTable, ref rewardLevel);
            }
            catch
            {
                throw;
            }
        }

        internal double GetCashRewardEarnedForPayable(int businessDoneValue, DataRow inceRow, DataTable rewardTable)
        {
            // Starts the slab counter at 0 and discards it, returning only the cash amount.
            int rewardLevel = 0;

            try
            {
                return GetCashRewardEarned(businessDoneValue, inceRow, rewardTable, ref rewardLevel);
            }
            catch
            {
                throw;
            }
        }




        #endregion
    }
}
