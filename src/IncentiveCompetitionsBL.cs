/*
 * Fills in progress and reward columns on each incentive competition row of a report DataSet, then
 * hands the DataSet on as the report's only data member. ProcessData loads the competitions, and
 * for each one fetches its slab table through GetRewardDetail and its qualifying transactions
 * through GetBusinessDone, which also leaves those transactions in the transTable field. The slab
 * helpers compare businessDone with slab ranges whose InceFrom bound is exclusive and InceTo bound
 * inclusive, and a null InceTo marks an open top slab. GetBusinessDone must run before
 * GetRewardQualifi for the same competition, because the reward and GetTotalAmount read what it
 * left in transTable. iprocessReportDataex is set at the start of ProcessData and cleared in its
 * finally block, so the helpers that query through it only work inside that call.
 */
using System;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;


namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// This is the Business Logic class for Incentive Competitions Report
    /// </summary>
    public class IncentiveCompetitionsBL
    {
        /// <summary>
        /// Target table for PopulateMainReportData; the field starts null, so a table with the
        /// copied columns must be assigned to it before that method runs.
        /// </summary>
        DataTable inceCompRewardTable = null;
        /// <summary>
        /// Transactions of the competition being processed, written by GetBusinessDone with an
        /// added TranId column numbered from 1 and read by GetRewardQualifi and GetTotalAmount;
        /// each GetBusinessDone call replaces it.
        /// </summary>
        DataTable transTable = null;
        /// <summary>
        /// Connection context handed to every new DAL factory built in CreateDALInstance.
        /// </summary>
        private DataLib dataLibrary = null;
        /// <summary>
        /// Extended DAL shared by GetRewardDetail and GetBusinessDone; it holds a value only from
        /// the start of ProcessData until that method's finally block resets it.
        /// </summary>
        private IProcessReportDataEx iprocessReportDataex = null;

        /// <summary>
        /// Only keeps the DataLib; no data access object exists until ProcessData runs.
        /// </summary>
        public IncentiveCompetitionsBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// ProcessData creates the DataMembers which is used to convert into MemoryStream
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            // Starts empty and gets one member only when the competition table has rows, so
            // callers must handle an empty collection.
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            DataSet rewardResultSet = null;
            DataSet dsReward = null;
            DataTable incTable = null;
            string sDate = "";
            string eDate = "";
            int businessDone = 0;
            int shortageNextSlab = 0;
            double rewaqual = 0;
            int daysToGo = 0;
            int minApplSize = 0;
            int minTurnOver = 0;
            int nextLevel = 0;
            int offerer = 0;
            try
            {
                // Assigned to the field rather than a local because GetRewardDetail and
                // GetBusinessDone query through this field.
                iprocessReportDataex = CreateDALInstance();
                // Passed to GetBusinessDone as the offerer type for every competition; a Value
                // that does not convert to int fails the whole report.
                offerer = Convert.ToInt32(parameters.Item("offerer").Value);
                // This DataSet both supplies the competition rows and, after the loop has written
                // into them, becomes the report's data source.
                rewardResultSet = iprocessReportDataex.ProcessReportData(parameters);
                // Rows are edited in place, so this table must already have the BusinessDone,
                // DaysToGo, RewaQual, RewaQualKind, NextLevel, ShorNextSlab and RewaNextSlab
                // columns.
                incTable = rewardResultSet.Tables["REInceCompTable"];
                //Duration of competetion
                foreach (DataRow inceRow in incTable.Rows)
                {
                    // Start and end dates become strings here because GetBusinessDone sends them
                    // to the business query as text parameters.
                    sDate = DateLibrary.ConvertDateToInternational(Convert.ToDateTime(inceRow["starDate"]));
                    eDate = DateLibrary.ConvertDateToInternational(Convert.ToDateTime(inceRow["endDate"]));
                    //Get reward calculation params
                    dsReward = GetRewardDetail(Convert.ToInt32(inceRow["InceID"]));
                    //Convert basis
                    if (inceRow["MiniApplSize"] != DBNull.Value)
                    {
                        // A null minimum application size becomes 0 and is passed to the business
                        // query as such.
                        minApplSize = Convert.ToInt32(inceRow["MiniApplSize"]);
                    }
                    else
                    {
                        minApplSize = 0;
                    }
                    if (inceRow["MiniMobiAmou"] != DBNull.Value)
                    {
                        // A null minimum turnover becomes 0, which GetBusinessDone treats as no
                        // turnover threshold.
                        minTurnOver = Convert.ToInt32(inceRow["MiniMobiAmou"]);
                    }
                    else
                    {
                        minTurnOver = 0;
                    }
                    if (dsReward.Tables[0].Rows.Count != 0)//To handle incentive has basis slab but unable to slab
                    {
                        // Besides returning the count or sum, this call refills transTable with
                        // this competition's transactions, which the reward calculation below
                        // reads; AvaiFromID goes to the query as the offerer ID.
                        businessDone = GetBusinessDone(Convert.ToInt32(inceRow["InceId"]), Convert.ToInt32(inceRow["Basis"]), offerer, Convert.ToInt32(inceRow["AvaiFromID"]), sDate, eDate, minApplSize, minTurnOver);
                        inceRow["BusinessDone"] = businessDone;
                        //Calculating days to go
                        if (Convert.ToDateTime(inceRow["EndDate"]) > System.DateTime.Now)
                        {
                            System.TimeSpan ts = Convert.ToDateTime(inceRow["EndDate"]) - System.DateTime.Now;
                            // ts.Days drops the part day and the +1 adds it back, so an end 2.5
                            // days away gives 3 and one an hour away gives 1.
                            daysToGo = ts.Days + 1;
                        }
                        else
                        {
                            daysToGo = 0;
                        }
                        inceRow["DaysToGo"] = daysToGo;
                        //Kind of reward
                        if (businessDone != 0)
                        {
                            // RewaInceType 2 is a kind reward stored as text, with no amount;
                            // 1 is an amount.
                            if (Convert.ToInt32(inceRow["RewaInceType"]) == 2)
                            {
                                // A kind reward is written as text to RewaQualKind, and RewaQual
                                // is set to 0.
                                inceRow["RewaQualKind"] = GetKindTypeRewardQualifi(businessDone, inceRow, dsReward.Tables[0]);
                                rewaqual = 0;
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceType"]) == 1)
                            {
                                // An amount reward is priced from the slabs and, for percentage
                                // units, the transaction amounts in transTable.
                                rewaqual = GetRewardQualifi(businessDone, inceRow, dsReward.Tables[0]);
                            }
                        }
                        else
                        {
                            // Zero business gives a zero reward whatever the reward type.
                            rewaqual = 0;
                        }
                        inceRow["RewaQual"] = rewaqual;
                        // Computed for every competition that has slabs, zero business included;
                        // then GetNextLevel gives 1 when the first slab is bounded.
                        nextLevel = GetNextLevel(businessDone, dsReward.Tables[0]);
                        inceRow["NextLevel"] = nextLevel;
                        //Shortage to reach next slab
                        shortageNextSlab = GetShortageToNextSlab(businessDone, dsReward.Tables[0]);
                        // Shortage is 0 once the value is past the open top slab's start or above
                        // every slab, and then RewaNextSlab is left as the query returned it.
                        inceRow["ShorNextSlab"] = shortageNextSlab;
                        //Incentive at next slab
                        if (shortageNextSlab != 0)
                        {
                            // nextLevel is only shown in the CalcOn 2 wordings, as an application
                            // number or a rupee threshold.
                            inceRow["RewaNextSlab"] = GetRewardNextSlab(businessDone, nextLevel, inceRow, dsReward.Tables[0]);
                        }
                    }

                }
                // Checked after the loop, so an empty competition table skips the loop and yields
                // an empty DataMembers.
                if (rewardResultSet.Tables["REInceCompTable"].Rows.Count != 0)
                {
                    dataMember.DataSource = rewardResultSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.DataSet;
                    dataMembers.Add(dataMember);
                }
            }
            catch
            {
                // Rethrows with the original stack; the finally block below still clears the DAL
                // field.
                throw;
            }
            finally
            {
                // After this reset the helpers that query through the field cannot run until
                // ProcessData assigns it again.
                iprocessReportDataex = null;
            }
            return dataMembers;
        }
       
        /// <summary>
        /// Copies the descriptive and computed columns of one processed competition row into a new
        /// row of inceCompRewardTable and appends it; with the field still null, NewRow throws.
        /// </summary>
        private void PopulateMainReportData(DataRow inceRow)
        {
            DataRow dRow = null;
            try
            {
                // Every named column must exist in both tables, or the assignment throws before
                // the row is added.
                dRow = inceCompRewardTable.NewRow();
                dRow["InceID"] = inceRow["InceID"];
                dRow["ScheTitl"] = inceRow["ScheTitl"];
                dRow["ShorName"] = inceRow["ShorName"];
                dRow["StarDate"] = inceRow["StarDate"];
                dRow["EndDate"] = inceRow["EndDate"];
                dRow["ScheBasis"] = inceRow["ScheBasis"];
                dRow["AvaiFrom"] = inceRow["AvaiFrom"];
                dRow["AvaiFromID"] = inceRow["AvaiFromID"];
                dRow["RewaInceType"] = inceRow["RewaInceType"];
                dRow["RewaInceUnit"] = inceRow["RewaInceUnit"];
                dRow["MiniMobiAmou"] = inceRow["MiniMobiAmou"];
                dRow["CalcOn"] = inceRow["CalcOn"];
                dRow["Source"] = inceRow["Source"];
                dRow["BusinessDone"] = inceRow["BusinessDone"];
                dRow["RewaQual"] = inceRow["RewaQual"];
                dRow["ShorNextSlab"] = inceRow["ShorNextSlab"];
                dRow["RewaNextSlab"] = inceRow["RewaNextSlab"];
                dRow["DaysToGo"] = inceRow["DaysToGo"];

                // Added only after all columns are set, so a failure part way leaves the target
                // table unchanged.
                inceCompRewardTable.Rows.Add(dRow);
            }
            catch
            {
                throw;
            }
        }
        //Shortage to reach next slab
        private int GetShortageToNextSlab(int businessDoneValue, DataTable rewardTable)
        {
            int shortage = 0;
            try
            {
                foreach (DataRow row in rewardTable.Rows)
                {
                    // Bounded slab: the value belongs to it when InceFrom < value <= InceTo.
                    if (row["InceTo"] != DBNull.Value)
                    {
                        if (businessDoneValue > Convert.ToInt32(row["InceFrom"]) && businessDoneValue <= Convert.ToInt32(row["InceTo"]))
                        {
                            // The +1 is needed because the upper bound is inclusive, so the next
                            // slab starts one above it.
                            shortage = Convert.ToInt32(row["InceTo"]) - businessDoneValue + 1;
                            break;
                        }
                        else if (businessDoneValue <= Convert.ToInt32(row["InceFrom"]))
                        {
                            shortage = Convert.ToInt32(row["InceFrom"]) - businessDoneValue + 1;
                            break;
                        }
                    }
                    else
                    {
                        // An open top slab does not stop the loop; a value past its start gives 0,
                        // otherwise the gap to one above its start.
                        if (businessDoneValue > Convert.ToInt32(row["InceFrom"]))
                        {
                            shortage = 0;
                        }
                        else
                        {
                            shortage = Convert.ToInt32(row["InceFrom"]) - businessDoneValue + 1;
                        }

                    }
                }
            }
            catch
            {
                throw;
            }
            // Also 0 for an empty slab table, or for a value above every bounded slab with no open
            // slab after them.
            return shortage;
        }
        //Next slab level
        private int GetNextLevel(int businessDoneValue, DataTable rewardTable)
        {
            int nextLevel = 0;
            try
            {
                for (int i = 0; i <= rewardTable.Rows.Count - 1; i++)
                {
                    if (rewardTable.Rows[i]["InceTo"] != DBNull.Value)
                    {
                        // Same membership test as the other slab helpers: InceFrom < value <=
                        // InceTo.
                        if (businessDoneValue > Convert.ToInt32(rewardTable.Rows[i]["InceFrom"]) && businessDoneValue <= Convert.ToInt32(rewardTable.Rows[i]["InceTo"]))
                        {
                            // The following row's start; the last slab has none, which leaves 0.
                            if (i + 1 < rewardTable.Rows.Count)
                            {
                                nextLevel = Convert.ToInt32(rewardTable.Rows[i + 1]["InceFrom"]);
                            }
                            break;
                        }
                        else if (businessDoneValue <= Convert.ToInt32(rewardTable.Rows[i]["InceFrom"]))
                        {
                            // A slab still ahead gives its own start; with no business yet the
                            // level is shown as 1 instead.
                            nextLevel = Convert.ToInt32(rewardTable.Rows[i]["InceFrom"]);
                            if (businessDoneValue == 0)
                            {
                                nextLevel = 1;
                            }
                            break;
                        }
                    }
                    else//Value to is null
                    {
                        // Open top slab: a positive value past its start has no next level and
                        // gives 0; otherwise its start is the next level, a start of 0 being shown
                        // as 1.
                        if (businessDoneValue > Convert.ToInt32(rewardTable.Rows[i]["InceFrom"]))
                        {
                            if (businessDoneValue == 0)
                            {
                                nextLevel = 1;
                            }
                            else
                            {
                                nextLevel = 0;
                            }
                        }
                        else
                        {
                            nextLevel = Convert.ToInt32(rewardTable.Rows[i]["InceFrom"]);
                            if (Convert.ToInt32(rewardTable.Rows[i]["InceFrom"]) == 0)
                            {
                                nextLevel = 1;
                            }
                        }

                    }
                }
                // Open-slab rows do not break, so a later row can still overwrite the value; an
                // empty table returns 0.
                return nextLevel;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Builds the display text of the reward at the next slab. The incentive (in kind, the
        /// description) of the first slab whose InceFrom is not yet passed is used; the text then
        /// depends on Basis, CalcOn and RewaInceUnit.
        /// </summary>
        private string GetRewardNextSlab(int businessDoneValue, int nextLevel, DataRow inceRow, DataTable rewardTable)
        {
            // Stays empty when the Basis, RewaInceType, CalcOn and RewaInceUnit values match none
            // of the wordings below.
            string rewardNextSlab = "";
            string kindReward = "";
            double reward = 0;
            try
            {
                foreach (DataRow row in rewardTable.Rows)
                {
                    // Reset on each slab, so the amount used is the one from the row where the
                    // loop stops, or 0 when the last row is a bounded slab already passed.
                    reward = 0;
                    // The amount path runs only when RewaInceUnit is set and the type is 1, the
                    // kind path only when RewaInceUnit is null and the type is 2; any other mix
                    // leaves both values empty.
                    if (inceRow["RewaInceUnit"] != DBNull.Value)
                    {
                        if (Convert.ToInt32(inceRow["RewaInceType"]) == 1)
                        {
                            if (row["InceTo"] != DBNull.Value)
                            {
                                if (businessDoneValue > Convert.ToInt32(row["InceFrom"]) && businessDoneValue <= Convert.ToInt32(row["InceTo"]))
                                {
                                    reward = Convert.ToDouble(row["incentive"]);
                                    
                                }
                                // Deliberately a separate if: a row that contains the value keeps
                                // its amount and the loop moves on, while the first row still
                                // ahead overwrites it and stops the loop.
                                if (businessDoneValue <= Convert.ToInt32(row["InceFrom"]))
                                {
                                    reward = Convert.ToDouble(row["incentive"]);
                                    break;
                                }
                            }
                            else
                            {
                                if (businessDoneValue > Convert.ToInt32(row["InceFrom"]))
                                {
                                    reward = Convert.ToDouble(row["incentive"]);
                                }
                                else
                                {
                                    reward = Convert.ToDouble(row["incentive"]);
                                }
                            }

                        }
                    }
                    else
                    {
                        // Unlike reward, kindReward is not reset per row, so it keeps the last
                        // description picked up.
                        if (Convert.ToInt32(inceRow["RewaInceType"]) == 2)
                        {

                            if (row["InceTo"] != DBNull.Value)
                            {
                                if (businessDoneValue > Convert.ToInt32(row["InceFrom"]) && businessDoneValue <= Convert.ToInt32(row["InceTo"]))
                                {
                                    kindReward = Convert.ToString(row["RewaDesc"]);
                                }
                                if (businessDoneValue <= Convert.ToInt32(row["InceFrom"]))
                                {
                                    kindReward = Convert.ToString(row["RewaDesc"]);
                                    break;
                                }
                            }
                            else
                            {
                                if (businessDoneValue > Convert.ToInt32(row["InceFrom"]))
                                {
                                    kindReward = Convert.ToString(row["RewaDesc"]);
                                }
                                else
                                {
                                    kindReward = Convert.ToString(row["RewaDesc"]);
                                }
                            }

                        }
                    }
                
                }
                // Basis 1 words the reward per application and treats nextLevel as an application
                // number; Basis 2 words it in rupees mobilized and treats nextLevel as an amount.
                if (Convert.ToInt32(inceRow["Basis"]) == 1)
                {

                    if (Convert.ToInt32(inceRow["RewaInceType"]) == 1)
                    {
                        if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                        {
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                            {
                                rewardNextSlab = reward + " per application on all applications ";
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                            {
                                rewardNextSlab = reward + "% of application amount on all applications";
                            }
                        }
                        else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                        {
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                            {
                                // Example: reward 50 and nextLevel 11 give "50 per application
                                // from application no. 11".
                                rewardNextSlab = reward + " per application from application no. " + nextLevel;
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                            {
                                rewardNextSlab = reward + "% of application amount from application no. " + nextLevel;
                            }
                        }
                    }
                    else if (Convert.ToInt32(inceRow["RewaInceType"]) == 2)
                    {
                        rewardNextSlab = kindReward;
                    }
                }
                else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                {

                    if (Convert.ToInt32(inceRow["RewaInceType"]) == 1)
                    {
                        if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                        {
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                            {
                                // With a flat unit under Basis 2 the text is the amount alone, the
                                // same for both CalcOn values.
                                rewardNextSlab = "Rs." + reward;
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                            {
                                rewardNextSlab = reward + "% of total amount mobilized";
                            }
                        }
                        else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                        {
                            if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                            {
                                rewardNextSlab = "Rs."+ reward;
                            }
                            else if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                            {
                                // Example: reward 2 and nextLevel 100000 give "2% of mobilization
                                // beyond Rs.100000".
                                rewardNextSlab = reward + "% of mobilization beyond Rs." + nextLevel;
                            }
                        }
                    }
                    else if (Convert.ToInt32(inceRow["RewaInceType"]) == 2)
                    {
                        rewardNextSlab = kindReward;
                    }
                }
            
                return rewardNextSlab;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the description of the last slab in table order that businessDone has reached,
        /// meaning a bounded slab containing it or an open slab it exceeds; the loop never breaks,
        /// and the result is empty when none is reached.
        /// </summary>
        private string GetKindTypeRewardQualifi(int businessDoneValue, DataRow inceRow, DataTable rewardTable)
        {
            string kindReward = "";
            string qualifiedReward = "";
            try
            {
                foreach (DataRow row in rewardTable.Rows)
                {
                    // A null description carries the previous row's text forward, so such a slab
                    // reports the description of the row before it.
                    if (row["RewaDesc"] != DBNull.Value)
                    {
                        kindReward = Convert.ToString(row["RewaDesc"]);
                    }
                    if (row["InceTo"] != DBNull.Value)
                    {
                        if (businessDoneValue > Convert.ToInt32(row["InceFrom"]) && businessDoneValue <= Convert.ToInt32(row["InceTo"]))
                        {
                            qualifiedReward = kindReward;
                        }
                    }
                    else
                    {
                        if (businessDoneValue > Convert.ToInt32(row["InceFrom"]))
                        {
                            qualifiedReward = kindReward;
                        }
                    }

                }
                return qualifiedReward;
            }
            catch
            {
                throw;
            }

        }
        //Amount to be paid (Max qualifying amount)
        private double GetRewardQualifi(int businessDoneValue, DataRow inceRow, DataTable rewardTable)
        {
            // Walks the slabs in table order and stops at the first one holding businessDone. With
            // CalcOn 1 the matched slab's rate prices everything and replaces the result; with
            // CalcOn 2 each passed slab adds its share first and the matched slab adds the part
            // inside it. Example, Basis 1, unit 1, CalcOn 2, slabs (0, 10] at 5 and (10, open) at
            // 8, businessDone 15: the first slab adds 5 × 10 = 50, the open slab adds 8 × (15 −
            // 10) = 40, total 90.
            double rewardQualification = 0;
            double totAmount = 0;
            double amount = 0;
            int amountPerApplication = 0;
            // Index of the current slab; it is read only in the Basis 2 percentage cases, where
            // the first slab counts from 0 rather than from its InceFrom.
            int sNo = 0;
            try
            {
                foreach (DataRow row in rewardTable.Rows)
                {
                    // Reset per slab so each row's rate and width are used only for that row.
                    amount = 0;
                    amountPerApplication = 0;
                    if (inceRow["RewaInceUnit"] != DBNull.Value)
                    {
                        if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                        {
                            amount = Convert.ToDouble(row["incentive"]);
                        }
                        if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                        {
                            // A percentage becomes a fraction, e.g. an incentive of 2.5 becomes
                            // 0.025.
                            amount = Convert.ToDouble(row["incentive"]) / 100;
                        }
                    }
                    if (row["InceTo"] != DBNull.Value)
                    {
                        // The slab holding businessDone: its part is computed and the loop ends.
                        if (businessDoneValue > Convert.ToInt32(row["InceFrom"]) && businessDoneValue <= Convert.ToInt32(row["InceTo"]))
                        {
                            if (Convert.ToInt32(inceRow["Basis"]) == 1)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        // All applications at this slab's rate, e.g. 15
                                        // applications at 50 give 750.
                                        rewardQualification = businessDoneValue * amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // Percentage of the summed Amount of every transaction
                                        // this competition's query returned into transTable.
                                        totAmount = Convert.ToDouble(transTable.Compute("sum(Amount)", ""));
                                        rewardQualification = totAmount * amount;
                                    }

                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        // Only applications above the slab start are paid at this
                                        // rate; lower slabs were added as they were passed.
                                        amountPerApplication = businessDoneValue - Convert.ToInt32(row["InceFrom"]);
                                        rewardQualification = rewardQualification + (amount * amountPerApplication);
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // Sums the transactions whose TranId falls in this slab's
                                        // range (InceFrom, InceTo].
                                        totAmount = GetTotalAmount(Convert.ToInt32(row["InceFrom"]), Convert.ToInt32(row["InceTo"]));
                                        rewardQualification = rewardQualification + (totAmount * amount);
                                    }

                                }
                            }
                            else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        // Under Basis 2 a flat unit pays the slab's amount as a
                                        // lump sum, replacing anything accumulated.
                                        rewardQualification = amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // Percentage of the total mobilized, e.g. 150000 at 0.02
                                        // gives 3000.
                                        rewardQualification = businessDoneValue * amount;
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardQualification = amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // The amount above the slab start is paid; for the first
                                        // slab the whole amount counts.
                                        if (sNo != 0)
                                        {
                                            amountPerApplication = businessDoneValue - Convert.ToInt32(row["InceFrom"]);
                                        }
                                        else
                                        {
                                            amountPerApplication = businessDoneValue;
                                        }
                                        rewardQualification = rewardQualification + (amountPerApplication * amount);
                                    }
                                }
                            }
                            // Slabs after the matched one are not looked at.
                            break;
                        }
                        else if (businessDoneValue > Convert.ToInt32(row["InceTo"]))
                        {
                            // A passed slab adds to the result only in the incremental CalcOn 2
                            // mode; under CalcOn 1 the matched slab later sets the whole result.
                            if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                            {
                                if (Convert.ToInt32(inceRow["Basis"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        // A passed count slab pays for its full width of InceTo −
                                        // InceFrom applications.
                                        amountPerApplication = Convert.ToInt32(row["InceTo"]) - Convert.ToInt32(row["InceFrom"]);
                                        rewardQualification = rewardQualification + (amount * amountPerApplication);
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        totAmount = GetTotalAmount(Convert.ToInt32(row["InceFrom"]), Convert.ToInt32(row["InceTo"]));
                                        rewardQualification = rewardQualification + (totAmount * amount);
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        // Lump sum of a passed slab; a later matching slab
                                        // replaces it.
                                        rewardQualification = amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // Example, slabs (0, 100000] at 1% and (100000, open) at
                                        // 2%, businessDone 150000: the passed first slab adds 0.01
                                        // × 100000 = 1000 and the open slab adds 0.02 × 50000 =
                                        // 1000, total 2000.
                                        if (sNo != 0)
                                        {
                                            amountPerApplication = Convert.ToInt32(row["InceTo"]) - Convert.ToInt32(row["InceFrom"]);
                                        }
                                        else
                                        {
                                            amountPerApplication = Convert.ToInt32(row["InceTo"]);
                                        }
                                        rewardQualification = rewardQualification + (amount * amountPerApplication);
                                    }
                                }
                            }
                        }
                    }
                    else//incetTo null
                    {
                        // Open top slab: the same rules as a matched bounded slab, but its range
                        // runs from InceFrom up to businessDone.
                        if (businessDoneValue > Convert.ToInt32(row["InceFrom"]))
                        {
                            if (Convert.ToInt32(inceRow["Basis"]) == 1)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardQualification = businessDoneValue * amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        totAmount = Convert.ToDouble(transTable.Compute("sum(Amount)", ""));
                                        rewardQualification = totAmount * amount;
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        amountPerApplication = businessDoneValue - Convert.ToInt32(row["InceFrom"]);
                                        rewardQualification = rewardQualification + (amount * amountPerApplication);
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        // Transactions with TranId from InceFrom + 1 up to
                                        // businessDone.
                                        totAmount = GetTotalAmount(Convert.ToInt32(row["InceFrom"]), businessDoneValue);
                                        rewardQualification = rewardQualification + (totAmount * amount);
                                    }
                                }

                            }
                            else if (Convert.ToInt32(inceRow["Basis"]) == 2)
                            {
                                if (Convert.ToInt32(inceRow["CalcOn"]) == 1)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardQualification = amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        rewardQualification = businessDoneValue * amount;
                                    }
                                }
                                else if (Convert.ToInt32(inceRow["CalcOn"]) == 2)
                                {
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 1)
                                    {
                                        rewardQualification = amount;
                                    }
                                    if (Convert.ToInt32(inceRow["RewaInceUnit"]) == 2)
                                    {
                                        if (sNo != 0)
                                        {
                                            amountPerApplication = businessDoneValue - Convert.ToInt32(row["InceFrom"]);
                                        }
                                        else
                                        {
                                            amountPerApplication = businessDoneValue;
                                        }
                                        rewardQualification = rewardQualification + (amountPerApplication * amount);
                                    }
                                }
                            }
                            break;
                        }
                    }
                    // Reached only for slabs that did not end the loop, keeping sNo equal to the
                    // index of the next row.
                    sNo++;
                }
                // 0 when no slab is reached or the Basis, CalcOn and unit values match no branch.
                return rewardQualification;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sums Amount over the transactions whose TranId lies in (inceFrom, inceTo], TranId being
        /// the 1-based position set by GetBusinessDone; e.g. 10 and 20 select the 11th to 20th
        /// transactions, and no match gives 0.
        /// </summary>
        private double GetTotalAmount(int inceFrom, int inceTo)
        {

            DataRow[] tranRows;
            double amountValue = 0;
            int fromRow = 0;
            try
            {
                // The slab's lower bound is exclusive, so selection starts one above it.
                fromRow = inceFrom + 1;
                tranRows = transTable.Select("TranId >= " + fromRow + "AND TranID <= " + inceTo);
                foreach (DataRow row in tranRows)
                {
                    amountValue = amountValue + Convert.ToDouble(row["Amount"]);
                }
                return amountValue;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Runs the GetRewardDetails query for one competition; ProcessData uses its first table as
        /// the slab list with InceFrom, InceTo, incentive and RewaDesc, so iprocessReportDataex
        /// must already be set.
        /// </summary>
        private DataSet GetRewardDetail(int inceId)
        {
            try
            {
                DataSet rewardDetails = null;
                ProcessParameters parameters = null;
                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("inceId", inceId));
                rewardDetails = iprocessReportDataex.ProcessReportDataEx(parameters, "GetRewardDetails");
                return rewardDetails;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Measures progress for one competition: the number of qualifying transactions when basis
        /// is 1, their summed Amount when basis is 2, and 0 for any other basis or no rows. basis
        /// and minTurnOver are not sent to the query; they are applied to its result here.
        /// </summary>
        private int GetBusinessDone(int inceID, int basis, int offererType, int offererID, string fromDate, string toDate, int minApplSize, int minTurnOver)
        {
            DataSet applDetails = null;
            ProcessParameters parameters = null;
            int businessDone = 0;
            // Starting at 1 makes TranId equal to a transaction's ordinal, which is what slab
            // bounds in applications count.
            int rowCount = 1;
            int totAmount = 0;
            try
            {
                parameters = new ProcessParameters();
                parameters.Add(new ProcessParameter("inceId", inceID));
                parameters.Add(new ProcessParameter("offererType", offererType));
                parameters.Add(new ProcessParameter("fromDate", fromDate));
                parameters.Add(new ProcessParameter("toDate", toDate));
                parameters.Add(new ProcessParameter("minApplSize", minApplSize));
                parameters.Add(new ProcessParameter("offererID", offererID));
                CreateDALInstance();
                applDetails = iprocessReportDataex.ProcessReportDataEx(parameters, "GetBusinessDone");
                // Written to the shared field for GetRewardQualifi and GetTotalAmount, replacing
                // the previous competition's transactions.
                transTable = applDetails.Tables[0];
                transTable.Columns.Add("TranId", typeof(int));
                // TranId follows the order in which the query returned the rows.
                foreach (DataRow row in transTable.Rows)
                {
                    row["TranId"] = rowCount++;
                }
                if (applDetails.Tables[0].Rows.Count > 0)
                {
                    if (basis == 1)
                    {
                        // A nonzero minimum turnover is all or nothing: if the summed Amount falls
                        // short the count stays 0, e.g. a 5000 minimum with 4800 mobilized gives
                        // 0.
                        if (minTurnOver != 0)
                        {
                            totAmount = Convert.ToInt32(applDetails.Tables[0].Compute("Sum(Amount)", ""));
                            if (totAmount >= minTurnOver)
                            {
                                businessDone = Convert.ToInt32(applDetails.Tables[0].Compute("Count(Amount)", ""));
                            }
                        }
                        else
                        {
                            businessDone = Convert.ToInt32(applDetails.Tables[0].Compute("Count(Amount)", ""));

                        }
                    }
                    else if (basis == 2)
                    {
                        // Convert.ToInt32 rounds a fractional sum to the nearest whole number.
                        businessDone = Convert.ToInt32(applDetails.Tables[0].Compute("Sum(Amount)", ""));
                    }
                }
            }
            catch
            {
                throw;
            }
            return businessDone;
        }

        /// <summary>
        /// Builds a new factory over dataLibrary on every call and returns the extended DAL chosen
        /// by the REOffice.IncentiveCompetitionsBL key, whose ProcessReportDataEx runs named
        /// queries.
        /// </summary>
        private IProcessReportDataEx CreateDALInstance()
        {
            MFREOfficeDALFactory mFREOfficeDALFactory = null;
            try
            {
                mFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                return mFREOfficeDALFactory.GetMFREOfficeDALEx(REOffice.IncentiveCompetitionsBL);
            }
            catch
            {
                throw;
            }
            finally
            {
                mFREOfficeDALFactory = null;
            }
        }
    }
}
