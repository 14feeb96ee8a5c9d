/*
 * Builds the data for the SIP business report. ProcessData gets a data-access object from
 * CreateDALInstance and runs it with the caller's parameters. Before handing the DataSet on, it
 * adds a computed average SIP size column to the RESIPBusinessTable table. The resulting dataset
 * is wrapped in one report member, with no report name or object type set here.
 */
using System;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class SIPBusinessBL
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public SIPBusinessBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            CommonLibBL objCommonBL = null;
            IProcessReportData objDAL = null;
            DataTable sourceTable = null;
            DataSet dataSource = null;
            ProcessParameter returnParameters = null;

            if (returnParameters != null)
            {
                objCommonBL = new CommonLibBL(Convert.ToString(returnParameters.Value), dataLibrary);
            }
            else
            {
                objCommonBL = new CommonLibBL(dataLibrary);

            }
            
            try
            {
                objDAL = CreateDALInstance();
                dataSource = objDAL.ProcessReportData(parameters);
              
                // Both null checks let a missing dataset or a missing table pass through without
                // the extra column instead of failing.
                if (dataSource != null) {
                    if (dataSource.Tables["RESIPBusinessTable"] != null)
                    {
                        // ADO.NET computes this expression column from each row: SIPAmount 12000
                        // with SIPCount 4 gives 3000, and a SIPCount of 0 gives 0 instead of
                        // dividing by zero.
                        dataSource.Tables["RESIPBusinessTable"].Columns.Add("AvgSipsize", typeof(decimal), "IIF (SIPCount <> 0,SIPAmount/SIPCount, 0)");
                    }
                }
                // The member is added even when the dataset is null or empty, so a call that does
                // not throw returns exactly one member.
                dataMember.DataSource = dataSource;
                dataMembers.Add(dataMember);

                if (dataSource != null && dataSource.Tables.Count > 0)
                {
                    sourceTable = dataSource.Tables[0];
                }
    
            }
            catch
            {
                throw;
            }
            finally
            {
                sourceTable = null;
                objDAL = null;
            }

            return dataMembers;
        }

        private Bralerio.Shared.Report.IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory dalFactory = null;
            try
            {
                dalFactory = new MFREOfficeDALFactory(dataLibrary);
                // The factory picks the SIP business implementation from the REOffice value passed
                // here.
                return dalFactory.GetMFREOfficeDAL(Bralerio.Shared.VMGold.MF.REOffice.SIPBusiness);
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
    }
}
