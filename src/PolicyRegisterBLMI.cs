/*
 * Fetches policy register report data through a data access object and returns the DataSet
 * unchanged as a single "MainReport" data member. CreateDALInstance creates the object once and
 * caches it in a field, so repeated ProcessData calls on one instance reuse it. An eff.Exception
 * passes through as it is. Any other exception is wrapped in an eff.Exception that carries the
 * original message and keeps the original as the inner exception.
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
    public class PolicyRegisterBLMI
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
        public PolicyRegisterBLMI()
        {
        }

        public PolicyRegisterBLMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// The returned DataMembers wraps the whole DataSet, every table included, with
        /// ReportObjectType set to DataTable.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;

            DataSet ds = null;
            try
            {
                CreateDALInstance();
                ds = iProcessReportData.ProcessReportData(parameters);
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
                throw new eff.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.POlicyRegisterBL.ProcessData() "
                                        + e.Message, e);
            }
            return dataMembers;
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
                    iProcessReportData = MIReOfficeDALFactory.GetMIREOfficeDAL(dataLibrary, MIREOffice.POLICYREGISTERMI);
                }
            }
            catch (eff.Exception err)
            {
                throw err;
            }
            catch (System.Exception e)
            {
                throw new eff.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.PolicyRegisterBL.ProcessData() "
                                        + e.Message, e);
            }
        }


        #endregion
    }
}
