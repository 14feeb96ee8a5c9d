/*
 * Builds the data behind the incentive computation payables report: one output row per incentive
 * payable and eligible sales channel, minus channels with no business done unless inactive
 * channels are requested. ProcessData gets a DAL from CreateDALInstance and loads the payable and
 * sales channel tables. For each payable that has reward slabs, it copies the payable row once per
 * eligible channel into a cloned table that AddSaleChannelColumns has widened. Each copy gets
 * business done and reward earned from BLCommon, then the next level, shortage to next slab and
 * next-slab reward text from the slab helpers, then channel address and phone details. The DAL
 * field set at the start of ProcessData is shared with GetTelePhoneNumbers, so that helper only
 * works once ProcessData has set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Performing business logic for the Incentive Computation report
    /// </summary>
    public class IncentiveCompPayablesBL
    {
        /// <summary>
        /// DAL used for every data call in this class; it is assigned at the start of ProcessData
        /// and read later by GetTelePhoneNumbers and by the BLCommon calls.
        /// </summary>
        IProcessReportDataEx iprocessReportDataEx = null;
        DataTable inceCompRewardTable = null;
        DataLib dataLibrary = null;

        /// <summary>
        /// Only stores the data library for CreateDALInstance; no DAL exists until ProcessData
        /// runs.
        /// </summary>
        public IncentiveCompPayablesBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns a DataMembers that holds one DataSet entry named MainReport when at least one
        /// payable and channel row was produced, and an empty collection otherwise.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {

            DataMembers datamembers = new DataMembers();
            DataMember datamember = new DataMember();
            DataSet inceCompPayaDS = null;
            DataSet rewardsDS = null;
            DataTable rewInceCompPayaTable = null;
            DataTable payaSalesChannelTable = null;
            DataRow drNewRow = null;
            DataTable channelPayaTable = null;
            TimeSpan datediff;
            string starDate = "";
            string endDate = "";
            string teleNo = "";
            string areaCode = "";
            int miniApplSize = 0;
            int miniMobiAmou = 0;
            int shortageToNextSlab = 0;
            int daysToGo = 0;
            string extn = "";
            string mobiNumber = "";
            int saleChanID = 0;
            int nextSlabLevel = 0;
            int nextLevelFromVal  = 0;
            double rewardQualified = 0;
            int businessDone = 0;
            bool includeInactiveSaleChannel = false;
            bool salesChannelEligible = false;
            BLCommon bLCommon = null;
            try
            {
                this.iprocessReportDataEx = CreateDALInstance();

                // The parameter must be present and convertible to a boolean; when it is false,
                // channels with no business done are dropped from the output below.
                includeInactiveSaleChannel = Convert.ToBoolean(parameters.Item("IncludeInactiveSalesChannel").Value);
                // The DAL returns both source tables in one data set, and the table names read
                // next must match the names it produces.
                inceCompPayaDS = iprocessReportDataEx.ProcessReportData(parameters);
                rewInceCompPayaTable = inceCompPayaDS.Tables["REInceCompPayaTable"];
                payaSalesChannelTable = inceCompPayaDS.Tables["RESalesChannelTable"];

                // Clone copies the payable schema and the table name but no rows, so the output
                // starts empty and the later lookup by the name REInceCompPayaTable finds this
                // table.
                channelPayaTable = rewInceCompPayaTable.Clone();
                // The channel and phone columns must exist before any row is imported, because
                // ImportRow fills only columns with matching names and the setters further down
                // index these columns by name.
                this.AddSaleChannelColumns(channelPayaTable);
                bLCommon = new BLCommon();

                foreach (DataRow dr in rewInceCompPayaTable.Rows)
                {
                    // The period bounds are passed as international date strings to
                    // GetBusinessDoneForPayable for every channel of this payable.
                    starDate = DateLibrary.ConvertDateToInternational(Convert.ToDateTime(dr["starDate"]));
                    endDate = DateLibrary.ConvertDateToInternational(Convert.ToDateTime(dr["endDate"]));
                    // A null minimum becomes 0 before being passed on to the business-done
                    // calculation.
                    if (dr["MiniApplSize"] != DBNull.Value)
                    {
                        miniApplSize = Convert.ToInt32(dr["MiniApplSize"]);
                    }
                    else
                    {
                        miniApplSize = 0;
                    }
                    if (dr["MiniMobiAmou"] != DBNull.Value)
                    {
                        miniMobiAmou = Convert.ToInt32(dr["MiniMobiAmou"]);
                    }
                    else
                    {
                        miniMobiAmou = 0;
                    }

                    // The slab rows for this payable drive every reward and next-slab figure; a
                    // payable with no slab rows produces no output row at all.
                    rewardsDS = bLCommon.GetRewardDetail(Convert.ToInt32(dr["IncePayaID"]), this.iprocessReportDataEx);
                    if (rewardsDS.Tables[0].Rows.Count != 0)
                    {
                        businessDone = 0;
                        daysToGo = 0;
                        rewardQualified = 0;
                        // Example: with EndDate 3 days and 6 hours ahead, datediff.Days is 3 and
                        // DaysToGo is 4, so the part day counts as a day; an end date that is now
                        // or past gives 0.
                        if (Convert.ToDateTime(dr["EndDate"]) > DateTime.Now)
                        {
                            datediff = Convert.ToDateTime(dr["EndDate"]) - DateTime.Now;
                            daysToGo = datediff.Days + 1;
                        }
                        else
                        {
                            daysToGo = 0;
                        }

                        // Written to the source row before the channel loop so that every imported
                        // copy carries the same value.
                        dr["DaysToGo"] = daysToGo;

                        // Each payable is checked against every sales channel, so the output can
                        // grow to the number of payables times the number of eligible channels.
                        foreach (DataRow drSaleChannel in payaSalesChannelTable.Rows)
                        {
                            saleChanID = Convert.ToInt32(drSaleChannel["SaleChanID"]);

                            salesChannelEligible = bLCommon.CheckSalesChannelEligibility(
                                Convert.ToInt32(dr["IncePayaID"]),
                                saleChanID,
                                this.iprocessReportDataEx);

                            if (!salesChannelEligible)
                            {
                                continue;
                            }

                            // ImportRow appends a copy at the end of the table, so the last row is
                            // the one just added and the one filled below; the source row itself
                            // is not changed.
                            channelPayaTable.ImportRow(dr);
                            drNewRow = channelPayaTable.Rows[channelPayaTable.Rows.Count - 1];

                            businessDone = bLCommon.GetBusinessDoneForPayable(Convert.ToInt32(drNewRow["IncePayaID"]),
                                Convert.ToInt32(drNewRow["Basis"]),
                                starDate, endDate,
                                miniApplSize, miniMobiAmou,
                                saleChanID,
                                this.iprocessReportDataEx);

                            // With inactive channels excluded, a copy whose business done is zero
                            // or negative is removed again, and AcceptChanges leaves the table
                            // with no pending changes, as at the end of each kept row.
                            if (!includeInactiveSaleChannel && businessDone <= 0)
                            {
                                channelPayaTable.Rows.Remove(drNewRow);
                                channelPayaTable.AcceptChanges();
                                continue;
                            }

                            drNewRow["BusinessDone"] = businessDone;
                            // A reward is computed only for nonzero business done: type 2 writes a
                            // kind reward straight to RewaQualKind, and type 1 gives a cash amount
                            // that is written to RewaQual below.
                            if (businessDone != 0)
                            {
                                if (Convert.ToInt32(dr["RewaInceType"]) == 2) // Kind
                                {
                                    drNewRow["RewaQualKind"] = bLCommon.GetKindTypeRewardEarnedForPayable(businessDone, drNewRow, rewardsDS.Tables[0]);
                                }
                                else if (Convert.ToInt32(dr["RewaInceType"]) == 1) // Cash 
                                {
                                    rewardQualified = bLCommon.GetCashRewardEarnedForPayable(businessDone, drNewRow, rewardsDS.Tables[0]);
                                }
                            }
                            else
                            {
                                rewardQualified = 0;
                            }

                            drNewRow["RewaQual"] = rewardQualified;
                            // GetNextLevel returns the slab level that GetRewardNextSlab uses in
                            // its text, and sets nextLevelFromVal through its ref, which is the
                            // value shown in the NextLevel column.
                            nextSlabLevel = GetNextLevel(businessDone, rewardsDS.Tables[0], ref nextLevelFromVal);
                            drNewRow["NextLevel"] = nextLevelFromVal;
                            shortageToNextSlab = GetShortageToNextSlab(businessDone, rewardsDS.Tables[0]);
                            drNewRow["ShorNextSlab"] = shortageToNextSlab;

                            // A shortage of 0 means there is no further slab to reach, so
                            // RewaNextSlab keeps the value copied from the payable row.
                            if (shortageToNextSlab != 0)
                            {
                                drNewRow["RewaNextSlab"] = GetRewardNextSlab(businessDone, nextSlabLevel, drNewRow, rewardsDS.Tables[0]);
                            }

                            // Phone fields are filled only when the channel has an address;
                            // GetTelePhoneNumbers sets all four outputs, using empty strings where
                            // no matching phone row exists.
                            if (drSaleChannel["AddrID"] != DBNull.Value)
                            {
                                this.GetTelePhoneNumbers(Convert.ToInt32(drSaleChannel["AddrID"]), ref areaCode, ref teleNo, ref extn, ref mobiNumber);
                                drNewRow["AreaCode"] = areaCode;
                                drNewRow["TeleNo"] = teleNo;
                                drNewRow["Extension"] = extn;
                                drNewRow["MobiNo"] = mobiNumber;
                            }
                            this.AddSalesChannelDetailsToRow(drNewRow, drSaleChannel);

                            // Commits the completed row, so the finished table holds only
                            // unchanged rows.
                            channelPayaTable.AcceptChanges();
                        }
                    }
                }

                // The cloned table does not belong to any DataSet, so it can be added to a new one
                // that is handed to the report.
                inceCompPayaDS = new DataSet();
                inceCompPayaDS.Tables.Add(channelPayaTable);

                // An empty result still returns the DataMembers object, just without an entry.
                if (inceCompPayaDS.Tables["REInceCompPayaTable"].Rows.Count != 0)
                {
                    datamember.DataSource = inceCompPayaDS;
                    datamember.ReportName = "MainReport";
                    datamember.ReportObjectType = ReportObjectType.DataSet;
                    datamembers.Add(datamember);
                }
            }
            catch
            {
                // Rethrows with the original stack trace; the finally block still runs.
                throw;
            }
            finally
            {
                bLCommon = null;
            }
            return datamembers;
        }

        /// <summary>
        /// Adds the sales channel details row.
        /// </summary>
        /// <param name="reportSourceRow">The report source row.</param>
        /// <param name="saleChanRow">The sale chan row.</param>
        private void AddSalesChannelDetailsToRow(DataRow reportSourceRow, DataRow saleChanRow)
        {
            try
            {
                // The target row must already have the columns added by AddSaleChannelColumns;
                // ChanType and SaleChanGrouID are typed short there, so the source values must
                // convert to short.
                reportSourceRow["SaleChanID"] = saleChanRow["SaleChanID"];
                reportSourceRow["ChanCode"] = saleChanRow["ChanCode"];
                reportSourceRow["ChanName"] = saleChanRow["ChanName"];
                reportSourceRow["ChanShorName"] = saleChanRow["ChanShorName"];
                reportSourceRow["ChanType"] = saleChanRow["ChanType"];
                reportSourceRow["ChanTypeDesc"] = saleChanRow["ChanTypeDesc"];
                reportSourceRow["SaleChanGrouID"] = saleChanRow["SaleChanGrouID"];
                reportSourceRow["SaleChanGrouDesc"] = saleChanRow["SaleChanGrouDesc"];
                reportSourceRow["EmaiID"] = saleChanRow["EmaiID"];
                reportSourceRow["Addr1"] = saleChanRow["Addr1"];
                reportSourceRow["Addr2"] = saleChanRow["Addr2"];
                reportSourceRow["Addr3"] = saleChanRow["Addr3"];
                reportSourceRow["Addr4"] = saleChanRow["Addr4"];
                reportSourceRow["AddrID"] = saleChanRow["AddrID"];
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the sale channel columns.
        /// </summary>
        /// <param name="inceCompTable">The table.</param>
        private void AddSaleChannelColumns(DataTable inceCompTable)
        {
            try
            {
                // Adding a column name that already exists throws, so this runs once per table,
                // right after the clone. AreaCode through MobiNo are filled from
                // GetTelePhoneNumbers, and the other columns from the channel row.
                inceCompTable.Columns.Add("SaleChanID", typeof(int));
                inceCompTable.Columns.Add("ChanCode", typeof(string));
                inceCompTable.Columns.Add("ChanName", typeof(string));
                inceCompTable.Columns.Add("ChanShorName", typeof(string));
                inceCompTable.Columns.Add("ChanType", typeof(short));
                inceCompTable.Columns.Add("ChanTypeDesc", typeof(string));
                inceCompTable.Columns.Add("SaleChanGrouID", typeof(short));
                inceCompTable.Columns.Add("SaleChanGrouDesc", typeof(string));
                inceCompTable.Columns.Add("EmaiID", typeof(string));
                inceCompTable.Columns.Add("Addr1", typeof(string));
                inceCompTable.Columns.Add("Addr2", typeof(string));
                inceCompTable.Columns.Add("Addr3", typeof(string));
                inceCompTable.Columns.Add("Addr4", typeof(string));
                inceCompTable.Columns.Add("AddrID", typeof(int));
                inceCompTable.Columns.Add("AreaCode", typeof(string));
                inceCompTable.Columns.Add("TeleNo", typeof(string));
                inceCompTable.Columns.Add("Extension", typeof(string));
                inceCompTable.Columns.Add("MobiNo", typeof(string));
            }
            catch
            {
                throw;
            }
        }

        private void PopulateMainReportData(DataRow inceRow)
        {
            DataRow drMinRewardComputation = null;
            try
            {
                drMinRewardComputation = inceCompRewardTable.NewRow();

                drMinRewardComputation["InceID"] = inceRow["InceID"];
                drMinRewardComputation["ScheTitl"] = inceRow["ScheTitl"];
                drMinRewardComputation["ShorName"] = inceRow["ShorName"];
                drMinRewardComputation["StarDate"] = inceRow["StarDate"];
                drMinRewardComputation["EndDate"] = inceRow["EndDate"];
                drMinRewardComputation["ScheBasis"] = inceRow["ScheBasis"];
                drMinRewardComputation["AvaiFrom"] = inceRow["AvaiFrom"];
                drMinRewardComputation["AvaiFromID"] = inceRow["AvaiFromID"];
                drMinRewardComputation["RewaInceType"] = inceRow["RewaInceType"];
                drMinRewardComputation["RewaInceUnit"] = inceRow["RewaInceUnit"];
                drMinRewardComputation["MiniMobiAmou"] = inceRow["MiniMobiAmou"];
                drMinRewardComputation["CalcOn"] = inceRow["CalcOn"];
                drMinRewardComputation["Source"] = inceRow["Source"];
                drMinRewardComputation["BusinessDone"] = inceRow["BusinessDone"];
                drMinRewardComputation["RewaQual"] = inceRow["RewaQual"];
                drMinRewardComputation["ShorNextSlab"] = inceRow["ShorNextSlab"];
                drMinRewardComputation["RewaNextSlab"] = inceRow["RewaNextSlab"];
                drMinRewardComputation["DaysToGo"] = inceRow["DaysToGo"];

                inceCompRewardTable.Rows.Add(drMinRewardComputation);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method to get the shortage to next incentive level.
        /// </summary>
        /// <param name="businessDoneValue">The business done value.</param>
        /// <param name="rewardTable">The reward table.</param>
        /// <returns></returns>
        private int GetShortageToNextSlab(int businessDoneValue, DataTable rewardTable)
        {
            // Slab rows are read in table order, and the scan stops at the first bounded slab that
            // contains the business or lies above it. The result stays 0 for an empty table, or
            // when business is above every bounded slab and no open slab follows.
            int shortageToNextSlab = 0;

            try
            {
                foreach (DataRow rewardRow in rewardTable.Rows)
                {
                    if (rewardRow["InceTo"] != DBNull.Value)
                    {
                        if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]))
                        {
                            if (businessDoneValue <= Convert.ToInt32(rewardRow["InceTo"]))
                            {
                                // Example with slabs 0–10, 11–20 and 21 upward: business 15 passes
                                // the first slab, falls in the second, and gives 20 - 15 + 1 = 6.
                                shortageToNextSlab = Convert.ToInt32(rewardRow["InceTo"]) - businessDoneValue + 1;
                                break;
                            }
                        }
                        else
                        {
                            // Business at or below this slab's lower bound. Example: business 0
                            // against a first slab starting at 0 gives 0 - 0 + 1 = 1.
                            shortageToNextSlab = Convert.ToInt32(rewardRow["InceFrom"]) - businessDoneValue + 1;
                            break;
                        }
                    }
                    else
                    {
                        // A slab with no upper bound does not stop the scan. When business exceeds
                        // its lower bound the shortfall is 0, meaning there is no next slab.
                        // Otherwise it is the distance past that bound.
                        if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]))
                        {
                            shortageToNextSlab = 0;
                        }
                        else
                        {
                            shortageToNextSlab = Convert.ToInt32(rewardRow["InceFrom"]) - businessDoneValue + 1;
                        }
                    }
                }

                return shortageToNextSlab;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Method to get the level from where a business done value falls in incentive range
        /// </summary>
        /// <param name="businessDoneValue">The business done value.</param>
        /// <param name="rewardTable">The reward table.</param>
        /// <returns></returns>
        private int GetNextLevel(int businessDoneValue, DataTable rewardTable, ref int nextLevelFromVal)
        {
            // Returns a slab level for the caller's next-slab text, and writes the next slab's
            // lower bound plus one into nextLevelFromVal; the examples below use slabs 0–10, 11–20
            // and 21 upward.
            int currSlabLevel = 0;

            try
            {
                // No slab above the business done leaves no next level (0).
                nextLevelFromVal = 0;
                for (int level = 0; level <= rewardTable.Rows.Count - 1; level++)
                {
                    if (rewardTable.Rows[level]["InceTo"] != DBNull.Value)
                    {
                        if (businessDoneValue > Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]))
                        {
                            if (businessDoneValue <= Convert.ToInt32(rewardTable.Rows[level]["InceTo"]))
                            {
                                // Business 5 falls in slab 0, giving level 2 and nextLevelFromVal
                                // 11 + 1 = 12; business 15 falls in slab 1, giving level 3 and 21
                                // + 1 = 22.
                                currSlabLevel = level + 2; // +1 to get the count from 1 instead of 0.
                                // +1 to check in next slab starting from; the last slab has none.
                                if (level + 1 < rewardTable.Rows.Count)
                                {
                                    nextLevelFromVal = Convert.ToInt32(rewardTable.Rows[level + 1]["InceFrom"]) + 1;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // Business at or below this slab's lower bound: the level takes the
                            // bound's value, or 1 when business is 0, so business 0 against a slab
                            // from 0 gives level 1 and nextLevelFromVal 1.
                            currSlabLevel = Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]);
                            // +1 to check in next slab starting from
                            nextLevelFromVal = Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]) + 1;
                            if (businessDoneValue == 0)
                            {
                                currSlabLevel = 1;
                            }
                            break;
                        }
                    }
                    else
                    {
                        // An open slab does not end the loop. Business 25, above its bound of 21,
                        // leaves level 0 and nextLevelFromVal 0.
                        if (businessDoneValue > Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]))
                        {
                            if (businessDoneValue == 0)
                            {
                                currSlabLevel = 1;
                                if (Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]) == 0)
                                {
                                    nextLevelFromVal = 1;
                                }
                                else
                                {
                                    nextLevelFromVal = Convert.ToInt32(rewardTable.Rows[1]["InceFrom"]);
                                }
                            }
                            else
                            {
                                currSlabLevel = 0;
                                nextLevelFromVal = 0;
                            }
                        }
                        else
                        {
                            // Business at or below the open slab's bound: the level takes the
                            // bound's value, or 1 when that bound is 0, and no next level is
                            // reported.
                            currSlabLevel = Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]);
                            if (Convert.ToInt32(rewardTable.Rows[level]["InceFrom"]) == 0)
                            {
                                currSlabLevel = 1;
                            }
                            nextLevelFromVal = 0;
                        }
                    }
                }
                return currSlabLevel;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Method to get reward for the next slab
        /// </summary>
        /// <param name="businessDoneValue">The business done value.</param>
        /// <param name="nextLevel">Next level.</param>
        /// <param name="inceRow">The ince row.</param>
        /// <param name="rewardTable">The reward table.</param>
        /// <returns></returns>
        private string GetRewardNextSlab(int businessDoneValue, int nextLevel, DataRow inceRow, DataTable rewardTable)
        {
            // Builds the display text for the next slab's reward; returns an empty string when no
            // Basis, type, CalcOn and unit combination below matches.
            string rewardForNextSlab = "";
            string description = "";
            double incentive = 0;

            try
            {
                // The first pass picks either the cash incentive value, when RewaInceUnit is set,
                // or the kind description, when RewaInceUnit is null, from the slab rows.
                foreach (DataRow rewardRow in rewardTable.Rows)
                {
                    // Reset on every row, so the value that survives comes from the last row
                    // examined.
                    incentive = 0;
                    if (inceRow["RewaInceUnit"] != DBNull.Value)
                    {
                        if (Convert.ToInt32(inceRow["RewaInceType"]) == 1) //Cash
                        {
                            if (rewardRow["InceTo"] != DBNull.Value)
                            {
                                // Cash example with incentives 5, 8 and 10 on slabs 0–10, 11–20
                                // and 21 upward: business 5 takes 5 in the first slab, then 8 from
                                // the second and stops; business 15 gets 0, then 8, then 10 from
                                // the open slab.
                                if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]))
                                {
                                    if (businessDoneValue <= Convert.ToInt32(rewardRow["InceTo"]))
                                    {
                                        //Rs. or %
                                        incentive = Convert.ToDouble(rewardRow["incentive"]);
                                    }
                                }
                                else
                                {
                                    // This is the first slab starting at or above the business, so
                                    // its incentive is kept and the scan stops.
                                    incentive = Convert.ToDouble(rewardRow["incentive"]);
                                    break;
                                }
                            }
                            else
                            {
                                // An open slab always supplies its incentive and replaces any
                                // value found before it.
                                if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]))
                                {
                                    incentive = Convert.ToDouble(rewardRow["incentive"]);
                                }
                                else
                                {
                                    incentive = Convert.ToDouble(rewardRow["incentive"]);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Convert.ToInt32(inceRow["RewaInceType"]) == 2) //Kind
                        {
                            // Kind rewards skip slabs that contain the business or lie wholly
                            // below it; the first other slab, or an open slab, supplies RewaDesc.
                            if (rewardRow["InceTo"] != DBNull.Value)
                            {
                                if (businessDoneValue > Convert.ToInt32(rewardRow["InceFrom"]) &&
                                    businessDoneValue <= Convert.ToInt32(rewardRow["InceTo"]))
                                {
                                    continue;
                                }
                                if (businessDoneValue > Convert.ToInt32(rewardRow["InceTo"]))
                                {
                                    continue;
                                }
                            }
                            description = Convert.ToString(rewardRow["RewaDesc"]);
                            break;
                        }
                    }
                }

                // The second pass formats the text; nextLevel from GetNextLevel appears only in
                // the cash texts for CalcOn 2.
                if (Convert.ToInt32(inceRow["Basis"]) == 1) //No Of applications done
                {
                    if (Convert.ToInt32(inceRow["RewaInceType"]) == 1) //Cash
                    {
                        if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                        {
                            //all applications
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1) // Rs.
                            {
                                // Example: incentive 8 gives "8 per application on all
                                // applications "; the double is formatted with the current
                                // culture.
                                rewardForNextSlab = Convert.ToString(incentive) + " per application on all applications ";
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2) //%
                            {
                                rewardForNextSlab = Convert.ToString(incentive) + "% of application amount on all applications";
                            }

                        }
                        else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                        {
                            //all applications except first 'N'
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1) // Rs.
                            {
                                // Example: incentive 8 and nextLevel 3 give "8 per application
                                // from application no. 3".
                                rewardForNextSlab = Convert.ToString(incentive) + " per application from application no. " +
                                    Convert.ToString(nextLevel);
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2) //%
                            {
                                rewardForNextSlab = Convert.ToString(incentive) + "% of application amount from application no. " + Convert.ToString(nextLevel);
                            }
                        }
                    }
                    else if (Convert.ToInt32(inceRow["RewaInceType"]) == 2) // Kind
                    {
                        //e.g. math set , 'N' calculator free etc
                        rewardForNextSlab = description;
                    }
                }
                else if (Convert.ToInt32(inceRow["Basis"]) == 2) //Amount mobilized
                {
                    if (Convert.ToInt32(inceRow["RewaInceType"]) == 1) //Cash
                    {
                        if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                        {
                            //total amount
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1) // Rs.
                            {
                                rewardForNextSlab = "Rs." + Convert.ToString(incentive);
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2) //%
                            {
                                rewardForNextSlab = Convert.ToString(incentive) + "% of total amount mobilized";
                            }

                        }
                        else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                        {
                            //amount beyond slab
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1) // Rs.
                            {
                                rewardForNextSlab = "Rs." + Convert.ToString(incentive);
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2) //%
                            {
                                // Example: incentive 2.5 and nextLevel 3 give "2.5% of
                                // mobilization beyond Rs.3".
                                rewardForNextSlab = Convert.ToString(incentive) + "% of mobilization beyond Rs." + Convert.ToString(nextLevel);
                            }
                        }
                    }
                    else if (Convert.ToInt32(inceRow["RewaInceType"]) == 2) // Kind
                    {
                        //e.g. math set , 'N' calculator free etc
                        rewardForNextSlab = description;
                    }
                }

                return rewardForNextSlab;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the phone fields from the address's phone rows. 'R' rows give area code, number
        /// and extension, and 'C' rows give the mobile number. In each case the row with IsDefault
        /// set sorts first. Where there is no 'R' row the first three become empty strings.
        /// </summary>
        private void GetTelePhoneNumbers(int addrID,
            ref string areaCode,
            ref string teleNumber,
            ref string extn,
            ref string mobiNumber)
        {
            DataRow[] sortedRow = null;
            try
            {
                DataSet addrTeleDs = null;
                ProcessParameters procParams = null;
                procParams = new ProcessParameters();
                // The address id is the only parameter sent to the GetTelePhoneNumbers DAL call,
                // which goes through the DAL field that ProcessData sets.
                procParams.Add(new ProcessParameter("AddrID", addrID));
                addrTeleDs = iprocessReportDataEx.ProcessReportDataEx(procParams, "GetTelePhoneNumbers");
                if (addrTeleDs.Tables.Count > 0 && addrTeleDs.Tables[0].Rows.Count > 0)
                {
                    // Select takes a filter on the ID column plus a sort order, and only the first
                    // row of the sorted result is used.
                    sortedRow = addrTeleDs.Tables[0].Select(" ID = 'R'", " IsDefault DESC ");
                    if (sortedRow.Length != 0)
                    {
                        areaCode = Convert.ToString(sortedRow[0]["AreaCode"]);
                        teleNumber = Convert.ToString(sortedRow[0]["TeleNo"]);
                        extn = Convert.ToString(sortedRow[0]["Extension"]);
                    }
                    else
                    {
                        areaCode = teleNumber = extn = "";
                    }
                    // The mobile lookup runs whatever the 'R' result was, so a missing landline
                    // does not clear a mobile number that is found.
                    sortedRow = addrTeleDs.Tables[0].Select(" ID = 'C'", " IsDefault DESC ");
                    mobiNumber = sortedRow.Length != 0 ? Convert.ToString(sortedRow[0]["TeleNo"]) : "";
                }
                else
                {
                    areaCode = "";
                    teleNumber = "";
                    extn = "";
                    mobiNumber = "";
                }
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a factory from the stored data library and asks it for the DAL registered for the
        /// incentive computation payables report; each call makes a new factory.
        /// </summary>
        private IProcessReportDataEx CreateDALInstance()
        {
            MFREOfficeDALFactory dalFactory;
            try
            {
                dalFactory = new MFREOfficeDALFactory(this.dataLibrary);
                return dalFactory.GetMFREOfficeDALEx(Bralerio.Shared.VMGold.MF.REOffice.INCENTIVECOMPPAYABLESREPORT);
            }
            catch
            {
                throw;
            }
            finally
            {
                dalFactory = null;
            }
        }
    }
}
