/*
 * Fetches active STP data through a data-access object that MFREOfficeDALFactory builds for
 * REOffice.ActiveSTP. The DataSet is returned as a "MainReport" member only when its
 * "ActiveSTPTable" table has rows. The DataMembers collection is created at the start, so with no
 * rows the caller gets an empty collection rather than null. A CommonLibBL is built from the
 * DataLib before the data is fetched.
 */
using System;
using System.Data;

using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;



namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class ActiveSTPBL
    {
        #region variable

        DataLib dataLibrary = null;
        #endregion

        #region Constructor

        public ActiveSTPBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        #endregion

        #region Public Function

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            CommonLibBL oCommonLibBl = null;
            DataMember dm = new DataMember();
            DataMembers dataMembers = new DataMembers();
            DataSet dataSet = null;
            IProcessReportData iProcessReportData = null;
            ProcessParameter param = null;
            try
            {

                if (param != null)
                {
                    oCommonLibBl = new CommonLibBL(Convert.ToString(param.Value), dataLibrary);
                }
                else
                {
                    oCommonLibBl = new CommonLibBL(dataLibrary);
                }
                iProcessReportData = CreateDALInstance();
                // If the DataSet is null or has no ActiveSTPTable, the row check below throws, and
                // the catch rethrows that exception.
                dataSet = iProcessReportData.ProcessReportData(parameters);
                //Check dataset and then add
                if (dataSet.Tables["ActiveSTPTable"].Rows.Count > 0)
                {
                    dm.DataSource = dataSet;
                    dm.ReportName = "MainReport";
                    dm.ReportObjectType = ReportObjectType.Report;
                    dataMembers.Add(dm);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and on failure, and disposes the fetched DataSet whenever one
                // was returned.
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
                iProcessReportData = null;
            }
            return dataMembers;
        }

        #endregion

        #region Private Functions

        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // Each call builds a new factory for the ActiveSTP report kind, and exceptions
                // propagate unchanged.
                return objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.ActiveSTP);
            }
            catch 
            {
                throw;
            }
            finally
            {
                objMFREOfficeDALFactory = null;
            }
        }

        #endregion


    }
}
