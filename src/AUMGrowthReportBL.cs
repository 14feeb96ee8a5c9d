/*
 * Loads AUM growth data, marks each row's direction against the row after it and adds a scaled AUM
 * column, then wraps the DataSet for the report. ProcessData gets a data-access object from
 * CreateDALInstance for REOffice.AUMGrowthReport and edits the "AUMGrowthReportTable" table in
 * place, adding the Trend and AUMInCr columns. The returned DataMembers stays null when the
 * DataSet is null or that table has no rows.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.MF;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class AUMGrowthReportBL
    {
        #region variable

        DataLib dataLibrary = null;
        #endregion

        #region Constructor

        public AUMGrowthReportBL(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        #endregion

        #region Public Function

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            IProcessReportData iProcessReportData = null;
            DataSet dataSet = null;
            DataTable dataTable = null;
            int countAUM,rowIndex=0;
            decimal currentAum = 0.00m;
            decimal nextAum = 0.00m;
            try
            {
                iProcessReportData = CreateDALInstance();
                dataSet = iProcessReportData.ProcessReportData(parameters);

                // If the DataSet has no table with this name, the indexer returns null and the
                // Rows access throws. An empty table leaves dataMembers null.
                if ((dataSet != null) && (dataSet.Tables["AUMGrowthReportTable"].Rows.Count > 0))
                {
                    dataTable = dataSet.Tables["AUMGrowthReportTable"];
                    // The columns are added to the fetched table itself, so the DataSet passed to
                    // the report carries them.
                    dataTable.Columns.Add("Trend", typeof(System.Int32));
                    dataTable.Columns.Add("AUMInCr", typeof(System.Decimal));
                    countAUM = dataTable.Rows.Count;
                    foreach (DataRow rowAUM in dataTable.Rows)
                    {
                        if (rowIndex < countAUM)
                        {
                            // A DBNull AUM counts as 0, both for the trend comparison and for
                            // AUMInCr.
                            currentAum = (rowAUM["AUM"] == System.DBNull.Value ? 0.00m : Convert.ToDecimal(rowAUM["AUM"]));
                            // The last row has no row after it, so its Trend stays DBNull.
                            if (rowIndex < dataTable.Rows.Count - 1)
                            {
                                nextAum = (dataTable.Rows[rowIndex + 1]["AUM"] == System.DBNull.Value ? 0.00m : Convert.ToDecimal(dataTable.Rows[rowIndex + 1]["AUM"]));
                                // Trend is 1 when the next row's AUM is lower and 0 when it is
                                // higher. Equal values leave it DBNull. Example: 500 followed by
                                // 450 gives 1; 500 followed by 600 gives 0.
                                if (nextAum < currentAum)
                                {
                                    dataTable.Rows[rowIndex]["Trend"] = 1;
                                }
                                else if (nextAum > currentAum)
                                {
                                    dataTable.Rows[rowIndex]["Trend"] = 0;
                                }
                            }
                        }
                        // Divides AUM by 10,000,000 and rounds to two places using Math.Round's
                        // default to-even rule for midpoints. For example, 123456789 becomes
                        // 12.35.
                        rowAUM["AUMInCr"] = Math.Round((currentAum / 10000000), 2);
                        rowIndex++;
                    }


                    dataMembers = new DataMembers();
                    dataMember = new DataMember();
                    dataMember.DataSource = dataSet;
                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = ReportObjectType.Report;
                    dataMembers.Add(dataMember);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;

            }
            finally
            {
                dataMember = null;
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
                // Each call builds a new factory, keyed to the AUM growth report kind.
                return objMFREOfficeDALFactory.GetMFREOfficeDAL(REOffice.AUMGrowthReport);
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
