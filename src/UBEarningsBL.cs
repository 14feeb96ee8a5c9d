/*
 * Fetches earnings report data through the report DAL and builds up to two report members over the
 * same DataSet. If the detail table or, when present, the summary table has rows, a sections
 * report is added whose layout depends on orderBy. The "MainReport" detail view is added too
 * unless Type is "OnlySummary". Only the constructor's DataLib is kept between calls.
 */
#region Using Directives
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

#endregion

//Namespace of UBEarningsBL
namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// This class provides necessary business logic for RE Office M516
    /// </summary>
    public class UBEarningsBL
    {
        #region Data Elements
        DataLib dataLibrary = null;
        #endregion

        #region Constructor(Data Initialization)
        /// <summary>
        /// Constructor for intializing the 'DataLib'
        /// </summary>
        /// <param name="dataLib"></param>
        public UBEarningsBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        #endregion

        #region Methodes
        #region CreateDALInstance
        /// <summary>
        /// Creates instance of MFREOfficeDALFactory Class
        /// </summary>
        /// <returns></returns>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory dalFactory = null;
            try
            {
                dalFactory = new MFREOfficeDALFactory(dataLibrary);
                return dalFactory.GetMFREOfficeDAL(REOffice.UBEarningsDAL);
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
        #endregion

        #region ProcessData
        /// <summary>
        /// Retrieves Report Data
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
           DataMembers dms = null;
            DataMember dm = null;
            DataSet ds = null;
            IProcessReportData iprocessReportData = null;
            string Type = null;
            string orderBy = null;
            try
            {
                iprocessReportData = CreateDALInstance();
                ds = iprocessReportData.ProcessReportData(parameters);
                // Type and orderBy are read after the query. Their Value must be non-null, because
                // ToString is called on it.
                Type = ((parameters.Item("Type").Value).ToString());
                orderBy = ((parameters.Item("orderBy").Value).ToString());

                dms = new DataMembers();
           
                // A report is built when the detail table has rows, or when a second table exists
                // and the summary table has rows. Checking Tables.Count > 1 first keeps the
                // summary lookup from reaching a missing table.
                if (ds.Tables["REUBEarningsTable"].Rows.Count != 0 || (ds.Tables.Count > 1 && ds.Tables["REUBEarningsSummaryTable"].Rows.Count > 0))
            {
                    // Every Type gets the sections report; "OnlySummary" leaves out MainReport.
                dm = new DataMember();
                dm.DataSource = ds;
                // orderBy picks the summary layout: "A" and "S" each name one. Any other value
                // leaves ReportName as a new DataMember has it.
                if (orderBy == "A")
                {
                    dm.ReportName = "UBEarnings_Summary";
                }
                        else if (orderBy == "S")
                {
                            dm.ReportName = "UBEarningsSalesChannel_Summary";
                        }
                        dm.ReportObjectType = ReportObjectType.Sections;
                        dms.Add(dm);
                    if (Type.Trim() != "OnlySummary")
                    {
                    // A fresh DataMember is needed for the detail view; both members point at the
                    // same DataSet.
                    dm = null;
                    dm = new DataMember();
                    dm.DataSource = ds;
                    dm.ReportName = "MainReport";
                dm.ReportObjectType = ReportObjectType.ReportView;
                dms.Add(dm);
                    }
            }
            }
            catch
            {
                throw;
            }
            finally
            {
                iprocessReportData = null;
            }
            // dms is assigned before any path that reaches here, so it is not null. It is empty
            // when neither table has rows.
            return dms;
        }
        #endregion
        #endregion
    }
}
