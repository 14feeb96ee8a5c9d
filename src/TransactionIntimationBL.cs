/*
 * Fetches transaction intimation report data through the DAL the factory returns for this report.
 * The result is wrapped as one "MainReport" view when RETransactionIntimationTable has at least
 * one row; otherwise an empty DataMembers is returned. Only the constructor's DataLib is kept, and
 * it is handed to the factory on each call.
 */
#region Using Directives
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;

#endregion

//Namespace of TransactionIntimationBL
namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// This class provides necessary business logic for RE Office M505
    /// </summary>
    public class TransactionIntimationBL
    {
        #region Data Elements
        //------------------------------
        DataLib dataLibrary = null;
        //------------------------------
        #endregion

        #region Constructor(Data Initialization)
        /// <summary>
        /// Constructor for intializing the 'DataLib'
        /// </summary>
        /// <param name="dataLib"></param>
        public TransactionIntimationBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        #endregion

        #region Methodes
        #region ProcessData
        /// <summary>
        /// Retrieves Report Data
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMember dm = new DataMember();
            DataMembers dms = new DataMembers();
            DataSet ds = null;
            IProcessReportData iprocessReportData = null;
            
            try
            {
                iprocessReportData = CreateDALInstance();
                ds = iprocessReportData.ProcessReportData(parameters);
                
                // The named table must exist in the DataSet, since the string indexer returns null
                // for an unknown name and Rows would then throw.
                if(ds.Tables["RETransactionIntimationTable"].Rows.Count > 0)
                {
                    dm.DataSource = ds;
                    dm.ReportName = "MainReport";
                    dm.ReportObjectType = ReportObjectType.ReportView;
                    dms.Add(dm);
                }               
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and on failure. The null check covers a DAL call that threw
                // before ds was assigned.
                if (ds != null)
                    ds.Dispose();
                iprocessReportData = null;
            }
            return dms;
        }
        #endregion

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
                // The factory receives the stored DataLib and returns the plain report DAL keyed
                // to this report. Clearing the local afterwards does not affect the returned
                // instance.
                return dalFactory.GetMFREOfficeDAL(REOffice.TransactionIntimationDAL);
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
        #endregion
    }
}
