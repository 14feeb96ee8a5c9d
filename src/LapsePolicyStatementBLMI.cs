/*
 * Fetches the lapsed policy data and, for each policy row, counts the installments from
 * AmtToBePaidBefore1 up to PremEndDate. It also sums their scheduled premiums from the
 * PremiumSchedule table and writes UnpaidPrems and TotalPremium back into the row. GetModeDiviFact
 * turns the payment mode into the number of months between installments, and that number drives
 * the stepping from one due date to the next. The data access object is created once and cached in
 * a field, and the edited DataSet is returned as a "MainReport" data member.
 */
#region USING DIRECTIVES

using System;
using System.Data;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

#endregion


namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class LapsePolicyStatementBLMI
    {
        #region MEMBERS

        private DataLib dataLibrary = null;
        IProcessReportData iProcessReportData = null;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Leaves dataLibrary null, and that null is what the factory then receives.
        /// </summary>
        public LapsePolicyStatementBLMI()
        {
        }

        public LapsePolicyStatementBLMI(DataLib dataLib)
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
                if (ds.Tables["RELapsePolicyData"].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables["RELapsePolicyData"].Rows)
                    {
                        // Formatting to "dd/MMM/yyyy" and parsing back drops the time of day, so
                        // the loop compares dates only.
                        DateTime fromDate = Convert.ToDateTime(Convert.ToDateTime
                                (row["AmtToBePaidBefore1"]).ToString("dd/MMM/yyyy"));
                        DateTime commDate = Convert.ToDateTime(row["CommDate"]).Date;
                        // Whole months from commencement to the first unpaid due date. For
                        // example, commencement 31 Jan 2020 and first unpaid 30 Apr 2020 give 3.
                        // Monthly steps then give 31 May, 30 Jun, 31 Jul.
                        int dueMonths = (fromDate.Year - commDate.Year) * 12 + fromDate.Month - commDate.Month;
                        while (fromDate < Convert.ToDateTime(Convert.ToDateTime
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
                                DataRow[] rows = transDataTable.Select("poliKey=" + row["poliKey"] + " AND DueDate='"
                                                                                                        + fromDate + "'");
                                if (rows.Length > 0)
                                    modePrem += Convert.ToDouble(rows[0]["InstPrem"]);
                            }
                            else
                            {
                                modePrem = 0;
                            }
                            // Each later due date steps from the commencement date, so it keeps the
                            // policy's own due day after one cut short in a shorter month. A mode
                            // step of 0 ("S") or an unknown mode has no later due date, so that
                            // policy's one installment ends the count.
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
            catch (System.Exception ex)
            {
                throw ex;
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
        /// Creates the data access object only on the first call. Exceptions are rethrown.
        /// </summary>
        private void CreateDALInstance()
        {
            try
            {
                if (iProcessReportData == null)
                {
                    iProcessReportData = MIReOfficeDALFactory.GetMIREOfficeDAL(dataLibrary,
                                            MIREOffice.LAPSED_POLICY_STATEMENT_MI);
                }
            }
            catch (System.Exception e)
            {
                throw e;

            }
        }
        #endregion

    }
}
