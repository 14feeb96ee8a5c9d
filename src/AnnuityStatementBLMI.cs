/*
 * Fetches annuity statement data through an MI data-access object and wraps the returned DataSet
 * as one "MainReport" Report member. CreateDALInstance creates the data-access object from
 * MIReOfficeDALFactory on first use and caches it in a field, so repeated ProcessData calls on one
 * instance reuse it. Application exceptions pass through as they are; any other exception is
 * wrapped in Bralerio.AppServices.Exception.Exception, with the original kept as the inner
 * exception.
 */
using System;
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;

using Bralerio.AppServices.Exception;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class AnnuityStatementBLMI
    {
         #region Variable 

        DataLib dataLibrary = null;
        /// <summary>
        /// Cached data-access object; it is null until the first CreateDALInstance call.
        /// </summary>
        IProcessReportData iProcessReportData = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary> 
        public AnnuityStatementBLMI()
        {
        }

        public AnnuityStatementBLMI(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }



        #endregion

        #region Process Data

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet dataSet = null;
            try
            {

                // Must run before the next line, which reads the cached field that this call
                // fills.
                CreateDALInstance();

                dataSet = iProcessReportData.ProcessReportData(parameters);
                dataMembers = new DataMembers();
                dataMember = new DataMember();
                dataMember.DataSource = dataSet;
                dataMember.ReportName = "MainReport";
                dataMember.ReportObjectType =  ReportObjectType.Report;
                dataMembers.Add(dataMember);
            }
            catch (Bralerio.AppServices.Exception.Exception dacExp)
            {
                throw dacExp;
            }
            catch (System.Exception systemExp)
            {
                // The wrapper's message appends the original exception's message, and the original
                // is passed on as the inner exception.
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.AnnuityStatementBL.ProcessData() " + systemExp.Message, systemExp);
            }


            return dataMembers;
        }

        #endregion

        #region Private Functions

        private void CreateDALInstance()
        {
            try
            {
                // Creates the object only once per instance. With the parameterless constructor,
                // dataLibrary is still null when it is passed to the factory.
                if (iProcessReportData == null)
                {
                    iProcessReportData = MIReOfficeDALFactory.GetMIREOfficeDAL(dataLibrary, MIREOffice.AnnuityStatementMi);
                }

            }
            catch (Bralerio.AppServices.Exception.Exception dacExp)
            {
                throw dacExp;
            }
            catch (System.Exception systemExp)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.AnnuityStatementBL.ProcessData() " + systemExp.Message, systemExp);
            }
        }

        #endregion

    }
}
