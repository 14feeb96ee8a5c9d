/*
 * Fetches broker-change data through a data-access object that MFREOfficeDALFactory builds for
 * REOffice.BrokerChange and returns the DataSet in one DataMember. A CommonLibBL is built from the
 * DataLib before the try block. CreateDALInstance then supplies a new data-access object, whose
 * ProcessReportData result becomes the member's data source.
 */
using System;
using System.Data;

using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;


namespace Bralerio.AppServices.BusinessLogic.VMGold.MF

{
    /// <summary>
    /// Summary compilation of this file
    /// This file executes the Business Logic for the Report
    /// It must return only DataMembers
    /// </summary>
    public class BrokerChangeBL
    {
        #region "Variable"


        /// <summary>
        /// Connection context handed to the factory and to CommonLibBL; it is set once by the
        /// constructor.
        /// </summary>
        DataLib dataLibrary = null;

        #endregion

        #region "Constructor"


        public BrokerChangeBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Public function to process the Report.
        /// </summary>
        /// <param name="parameters">Parameters</param>
        /// <returns>DataMembers</returns>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            CommonLibBL objCommonLibBl = null;

            IProcessReportData iProcessReportData = null;
            DataTable dataTable = null;
            DataSet dataSet = null;
            ProcessParameter param = null;

            
                // This runs outside the try block, so an exception here leaves the method before
                // the finally block is entered.
                if (param != null)
                {
                    objCommonLibBl = new CommonLibBL(Convert.ToString(param.Value), dataLibrary);
                }
                else
                {
                    objCommonLibBl = new CommonLibBL(dataLibrary);
                }

            try
            {
                //used to call create instance
                iProcessReportData = CreateDALInstance();

                dataSet = iProcessReportData.ProcessReportData(parameters);
                // Only DataSource is set here; ReportName and ReportObjectType keep the defaults
                // DataMember gives them.
                dataMember.DataSource = dataSet;
                dataMembers.Add(dataMember);
                
                // A null DataSet, or one with no tables, makes this lookup throw. The collection
                // is therefore returned only when at least one table came back.
                dataTable = dataSet.Tables[0];
                
            }
            catch 
            {
                throw;
            }
            finally
            {
                dataTable = null;
                iProcessReportData = null;
            }


            return dataMembers;
        }

        #endregion

        #region "Private Methods"

        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory objMFREOfficeDALFactory;
            try
            {
                objMFREOfficeDALFactory = new MFREOfficeDALFactory(dataLibrary);
                // Each call builds a new factory for the BrokerChange report kind, and exceptions
                // propagate unchanged.
                return objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.BrokerChange);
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
