/*
 * Fetches outstanding premium data and, for each policy row, counts the installments that fall due
 * within the StartDate to EndDate range and before PremEndDate. It also sums their scheduled
 * premiums from the PremiumSchedule table and writes UnpaidPrems and TotalPremium back into the
 * row. GetModeDiviFact turns the payment mode into the number of months between installments. The
 * data access object is created once and cached in a field. An eff.Exception passes through as it
 * is, and any other exception is wrapped in an eff.Exception.
 */
#region USING DIRECTIVES

using System;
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
    public class PremiumOutstandingBLMI
    {
        #region MEMBERS

        private DataLib dataLibrary = null;
        IProcessReportData iProcessReportData = null;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Leaves dataLibrary null, and that null is what the factory receives on the first
        /// ProcessData call.
        /// </summary>
        public PremiumOutstandingBLMI()
        {
        }

        public PremiumOutstandingBLMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region METHODS

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet ds = null;
            DataTable transDataTable = null;
            double modePrem = 0;
            int unpaidPrems = 0;
            try
            {
                CreateDALInstance();
                ds = iProcessReportData.ProcessReportData(parameters);
                transDataTable = ds.Tables["PremiumSchedule"];
                if (ds.Tables["REPremOutstandingData"].Rows.Count > 0)
                {
                    DateTime fromDate = DateTime.MinValue;
                    // The parameters must contain StartDate and EndDate. Both are cut to the date
                    // alone, so the range check below compares dates, not times.
                    DateTime startDate = Convert.ToDateTime(Convert.ToDateTime(parameters.Item("StartDate").Value).ToString("dd/MMM/yyyy"));
                    DateTime endDate = Convert.ToDateTime(Convert.ToDateTime(parameters.Item("EndDate").Value).ToString("dd/MMM/yyyy"));
                    foreach (DataRow row in ds.Tables["REPremOutstandingData"].Rows)
                    {
                        fromDate = Convert.ToDateTime(Convert.ToDateTime
                                (row["AmtToBePaidBefore1"]).ToString("dd/MMM/yyyy"));
                        DateTime commDate = Convert.ToDateTime(row["CommDate"]).Date;
                        int dueMonths = (fromDate.Year - commDate.Year) * 12 + fromDate.Month - commDate.Month;

                        // The loop stops at the first due date outside the range and never skips
                        // forward. For example, with a range of 1 Jan to 31 Mar, quarterly mode
                        // and a first unpaid date of 15 Feb, 15 Feb is counted and 15 May ends the
                        // loop, so UnpaidPrems is 1. A first unpaid date before StartDate counts
                        // nothing.
                        while (fromDate >= startDate && fromDate <= endDate && fromDate < Convert.ToDateTime(Convert.ToDateTime
                            (row["PremEndDate"]).ToString("dd/MMM/yyyy")))
                        {
                            // Only "MI" rows add scheduled premiums. Rows from other applications
                            // still have their installments counted, but their TotalPremium stays
                            // 0.
                            if (row["Application"].ToString() == "MI")
                            {
                                // Only the first schedule row for this policy and due date is
                                // added. A due date with no schedule row still counts as unpaid
                                // but adds nothing to the total.
                                DataRow[] rows = transDataTable.Select("PoliKey=" + row["PoliKey"] + " AND DueDate='"
                                                                                                        + fromDate + "'");
                                if (rows.Length > 0)
                                    modePrem += Convert.ToDouble(rows[0]["InstPrem"]);
                            }
                            else
                            {
                                modePrem = 0;
                            }
                            // Each later due date steps from the commencement date, so it keeps the
                            // policy's own due day after one cut short in a shorter month. A 0 step
                            // ("S" or an unknown mode) has no later due date, so that policy's one
                            // installment ends the count.
                            fromDate = commDate.AddMonths(dueMonths + GetModeDiviFact(Convert.ToString(row["Payment"])) * (unpaidPrems + 1));
                            unpaidPrems++;
                            if (GetModeDiviFact(Convert.ToString(row["Payment"])) == 0)
                            {
                                break;
                            }
                        }
                        // The counters are declared outside the loop, so they are written back and
                        // then reset before the next policy row.
                        row["UnpaidPrems"] = unpaidPrems;
                        row["TotalPremium"] = modePrem;
                        unpaidPrems = 0;
                        modePrem = 0;
                    }
                }
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                dataMember.DataSource = ds;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType = ReportObjectType.DataTable;
                dataMembers.Add(dataMember);
            }
            catch (eff.Exception err)
            {
                throw err;
            }
            catch (System.Exception e)
            {
                throw new eff.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.PremiumDueBL.ProcessData() "
                                        + e.Message, e);
            }
            finally
            {
                transDataTable = null;
            }
            return dataMembers;
        }

        /// <summary>
        /// Maps a payment mode to months per installment: "Y" 12, "H" 6, "Q" 3, "M" 1, "S" 0. The
        /// match is case-sensitive, and any other value, null included, gives 0.
        /// </summary>
        public int GetModeDiviFact(string premMode)
        {
            int modeFactor = 0;
            switch (premMode)
            {
                case "Y":
                    modeFactor = 12;
                    break;

                case "H":
                    modeFactor = 6;
                    break;

                case "Q":
                    modeFactor = 3;
                    break;

                case "M":
                    modeFactor = 1;
                    break;

                case "S":
                    modeFactor = 0;
                    break;
            }
            return modeFactor;
        }


        /// <summary>
        /// Runs its factory call only while the field is still null.
        /// </summary>
        private void CreateDALInstance()
        {
            try
            {
                if (iProcessReportData == null)
                {
                    iProcessReportData = MIReOfficeDALFactory.GetMIREOfficeDAL(dataLibrary, MIREOffice.PREMIUM_OUTSTANDING_MI);
                }
            }
            catch (eff.Exception err)
            {
                throw err;
            }
            catch (System.Exception e)
            {
                throw new eff.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.PremiumDueBL.ProcessData() "
                                        + e.Message, e);
            }
        }
        #endregion
    }
}
