/*
 * Builds the input for the STP registration list report. ProcessData gets an extended DAL through
 * CreateDALInstance, runs its GetMainReportData operation with the caller's parameters, and wraps
 * the dataset as the main report. When sipstpTable comes back with no rows, the returned
 * collection is empty rather than null. Exceptions from the factory or the DAL reach the caller
 * unchanged.
 */
using System;
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    /// <summary>
    /// Gets data for showing in the STP Registration List Report
    /// </summary>
    public class SIPSTPBL
    {
        #region Members...
        /// <summary>
        /// Data access context, stored by the constructor and handed to the DAL factory.
        /// </summary>
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;
        #endregion

        #region Constructor..
        public SIPSTPBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion


        #region Business logic methods 
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            CommonLibBL objBLCommonLib = null;
            DataMembers objDataMembers = new DataMembers();
            DataMember objDataMember = new DataMember();
            IProcessReportDataEx oIProcessReportData = null;
            DataSet objDataSet = null;
            Bralerio.Shared.Financial objFinancial = new Bralerio.Shared.Financial();
            ProcessParameter objParameter = null;

            if (objParameter != null)
            {
                objBLCommonLib = new CommonLibBL(Convert.ToString(objParameter.Value), dataLibrary);
            }
            else
            {
                objBLCommonLib = new CommonLibBL(dataLibrary);
            }

            try
            {
              
                oIProcessReportData = CreateDALInstance();
                // ProcessReportDataEx takes an operation name in addition to the parameters, and
                // GetMainReportData selects what the DAL does for this call.
                objDataSet = oIProcessReportData.ProcessReportDataEx(parameters, "GetMainReportData");
                // The DataTableCollection indexer returns null for an unknown name, so the DAL
                // must return a table named sipstpTable. Zero rows skips the Add and leaves
                // objDataMembers empty.
                if (objDataSet.Tables["sipstpTable"].Rows.Count != 0)
                {

                    objDataMember.DataSource = objDataSet;
                    // These two settings tag the dataset as the main report for the report layer.
                    objDataMember.ReportName = "MainReport";
                    objDataMember.ReportObjectType = ReportObjectType.Report;
                    objDataMembers.Add(objDataMember);

                }

            }
            catch
            {
                throw;
            }
            finally
            {
                objDataMember = null;
                objDataSet = null;
                objFinancial = null;
                oIProcessReportData = null;
            }

            return objDataMembers;
        }
        #endregion

        #region private methods
        private IProcessReportDataEx CreateDALInstance()
        {
            MFREOfficeDALFactory oMFREOfficeDALFactory;
            try
            {
                oMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // GetMFREOfficeDALEx is used because ProcessData needs the overload that takes an
                // operation name.
                return oMFREOfficeDALFactory.GetMFREOfficeDALEx(REOffice.SIPSTPBL);
            }
            catch
            {
                throw;
            }
            finally
            {
                oMFREOfficeDALFactory = null;
            }
        }
        #endregion
    }
}
