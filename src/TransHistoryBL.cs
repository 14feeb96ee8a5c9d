/*
 * Fetches transaction history report data through the DAL the factory returns for this report. The
 * DataSet is packaged as a single "MainReport" view when its RETransHistoryTable has rows;
 * otherwise an empty collection is returned. The DataLib passed to the constructor is the only
 * state kept, and it goes to the factory on each call.
 */
#region Using Directives
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.Shared.DataAccess;
#endregion

//Namespace of TransHistoryBL
namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
	/// <summary>
	/// This class provides necessary business logic for RE Office M508
	/// </summary>
	public class TransHistoryBL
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
		public TransHistoryBL(DataLib dataLib)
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
		/// <returns>Datamembers object</returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dms = new DataMembers();
            DataMember dm = new DataMember();
            DataSet ds = null;
            IProcessReportData iprocessReportData = null;

            try
            {
                iprocessReportData = CreateDALInstance();
                ds = iprocessReportData.ProcessReportData(parameters);

                // The DataSet must contain a table with this name. The string indexer returns null
                // for a missing name, and the Rows access then throws.
                if (ds.Tables["RETransHistoryTable"].Rows.Count!=0)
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
                iprocessReportData = null;
                // Runs on every path. ds is still null only if the DAL call threw before returning
                // a DataSet.
                if (ds != null)
                    ds.Dispose();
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
                // Asks the factory, built over the stored DataLib, for the plain
                // IProcessReportData DAL keyed to this report.
                return dalFactory.GetMFREOfficeDAL(REOffice.TransHistoryDAL);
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
