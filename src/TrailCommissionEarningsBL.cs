/*
 * Turns the trail commission earnings query into report entries. ProcessData gets a data access
 * object from the factory and runs the query with the caller's parameters. When the earnings table
 * has rows, it returns a summary report chosen by orderBy and, depending on Type, the main report
 * as well, both over the same dataset.
 */
using System;
using System.Data;

using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class TrailCommissionEarningsBL
    {
        private DataLib dataLibrary = null;

        #region Constructor
        public TrailCommissionEarningsBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region Create DAL Instance

        /// <summary>
        /// Gets the data access object for the earnings report from the factory, using the data
        /// library passed to the constructor.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            try
            {
                MFREOfficeDALFactory factory = new MFREOfficeDALFactory(dataLibrary);
                return factory.GetMFREOfficeDAL(Bralerio.Shared.VMGold.MF.REOffice.RE_TRAIL_COMMISSION_EARNING);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Process Data

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers ReportsTobeGenerated = null;
            DataMember dataMember = null;
            DataSet mainDataSet = null;
            IProcessReportData idal = null;
            string type = null;
            string orderBy = null;

            try
            {
                idal = CreateDALInstance();
                mainDataSet = idal.ProcessReportData(parameters);
                type = parameters.Item("Type").Value.ToString();
                orderBy = parameters.Item("orderBy").Value.ToString();

                ReportsTobeGenerated = new DataMembers();

                // The dataset must contain a table with this name; when that table has no rows,
                // the returned collection is empty rather than null.
                if (mainDataSet.Tables["RETrailCommissionEarningsTable"].Rows.Count != 0)
                {
                    // Every Type gets the summary report; any Type other than "OnlySummary" adds
                    // the main report after it.
                    dataMember = new DataMember();
                    dataMember.DataSource = mainDataSet;
                    // orderBy "A" or "S" picks the summary layout; any other value leaves
                    // ReportName unassigned, but the summary entry is still added.
                    if (orderBy == "A")
                    {
                        dataMember.ReportName = "TrailCommissionEarnings_Summary";
                    }
                    else if (orderBy == "S")
                    {
                        dataMember.ReportName = "TrailCommissionEarningsSalesChannel_Summary";
                    }

                    dataMember.ReportObjectType = ReportObjectType.DataSummaryReport;
                    ReportsTobeGenerated.Add(dataMember);

                    // Trim lets surrounding spaces in Type still match OnlySummary; the comparison
                    // is case-sensitive.
                    if (type.Trim() != "OnlySummary")
                    {
                        dataMember = null;
                        dataMember = new DataMember();
                        dataMember.DataSource = mainDataSet;
                        dataMember.ReportName = "MainReport";
                        dataMember.ReportObjectType = ReportObjectType.DataReport;
                        ReportsTobeGenerated.Add(dataMember);
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                idal = null;
            }
            return ReportsTobeGenerated;
        }
        #endregion
    }
}
