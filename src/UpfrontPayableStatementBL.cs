/*
 * Builds the data for the upfront payable statement report from a DAL keyed by
 * REOffice.UpfrontPayableStmt. The caller's "WithZero" flag picks the path. When it is false, rows
 * with a zero brokerage rate are dropped and the rest are re-sorted by the "OrderBy" choice into a
 * cloned table, which replaces "UBPayableStmt" in the data set. When it is true, the
 * "UBPayableStmt" table is used as the DAL returned it. Either way, one "MainReport" member is
 * added only if the resulting table has rows.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory; 
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;
using Bralerio.Shared.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class UpfrontPayableStatementBL
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null;

        public UpfrontPayableStatementBL(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// The result holds at most one member, and it is empty rather than null when no rows
        /// remain. The parameters must carry "WithZero", and also "OrderBy" when WithZero is false.
        /// </summary>
        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = new DataMembers();
            DataMember dataMember = new DataMember();
            IProcessReportData processReportData = null;

            DataSet taDataSet = null;
            DataTable taTable = null;
            bool WithZero = false;

            string strSortBy = "";

            try
            {
                processReportData = CreateDALInstance();
                // The flag is converted before the query runs, so a value Convert.ToBoolean cannot
                // read (for example "yes") throws before any database work.
                WithZero = Convert.ToBoolean(parameters.Item("WithZero").Value);
                taDataSet = processReportData.ProcessReportData(parameters);
                if (WithZero == false)
                {
                    // After trimming, only "A" sorts by AMC name first. Any other value, including
                    // empty, sorts by channel first. For example, " A " gives "AMCName, ChanName,
                    // TranDate ASC". TranDate is the final tie-breaker in both orders.
                    strSortBy = parameters.Item("OrderBy").Value.ToString().Trim() == "A" ? "AMCName, ChanName, TranDate ASC" : "ChanName, AMCName, TranDate ASC";
                    // Filters and sorts the first table in the data set, not the one looked up by
                    // name. This path therefore expects the statement table to be at index 0.
                    DataRow[] drSelected = taDataSet.Tables[0].Select("BrokRate <> 0 ", strSortBy);
                    // Clone copies the schema and table name but no rows, so the filtered rows can
                    // be re-added in sorted order.
                    taTable = taDataSet.Tables[0].Clone();

                    foreach (DataRow drSelectedRow in drSelected)
                    {
                        // Values are copied by position 0 to 20. The source must have at least 21
                        // columns in the same order as the clone, or the indexer throws.
                        taTable.Rows.Add(new object[] { 
                                                drSelectedRow[0], 
                                                drSelectedRow[1],
                                                drSelectedRow[2], 
                                                drSelectedRow[3], 
                                                drSelectedRow[4],
                                                drSelectedRow[5], 
                                                drSelectedRow[6], 
                                                drSelectedRow[7], 
                                                drSelectedRow[8],
                                                drSelectedRow[9],
                                                drSelectedRow[10], 
                                                drSelectedRow[11],
                                                drSelectedRow[12],
                                                drSelectedRow[13],
                                                drSelectedRow[14],
                                                drSelectedRow[15],
                                                drSelectedRow[16],
                                                drSelectedRow[17],
                                                drSelectedRow[18],
                                                drSelectedRow[19],
                                                drSelectedRow[20]
                                    });
                    }

                    if (taTable.Rows.Count > 0)
                    {
                        taTable.TableName = "UBPayableStmt";
                    }
                    // The original is removed first because the clone carries the same name, and a
                    // DataSet rejects a second table with a name already present. Remove throws if
                    // no table named "UBPayableStmt" exists.
                    taDataSet.Tables.Remove("UBPayableStmt");
                    taDataSet.Tables.Add(taTable);

                    // If the filter removed every row, the emptied table still replaces the
                    // original in the data set, but no member is returned.
                    if (taTable.Rows.Count != 0)
                    {                        
                        dataMember.DataSource = taDataSet ;
                        dataMember.ReportName = "MainReport";
                        dataMember.ReportObjectType = ReportObjectType.DataTable;
                        dataMembers.Add(dataMember);
                    }
                }
                else
                {
                    // With zeros included, no filter or sort is applied here; rows keep the order
                    // the DAL produced.
                    taTable = taDataSet.Tables["UBPayableStmt"];
                    if (taTable.Rows.Count != 0)
                    {                       
                        dataMember.DataSource = taDataSet;
                        dataMember.ReportName = "MainReport";
                        dataMember.ReportObjectType = ReportObjectType.DataTable;
                        dataMembers.Add(dataMember);     
                    }
                }

            }

            catch
            {
                throw;
            }
            finally
            {
                processReportData = null;
            }

            return dataMembers;
        }

        /// <summary>
        /// Asks a new factory, built on the stored DataLib, for the payable statement DAL.
        /// </summary>
        private IProcessReportData CreateDALInstance()
        {
            MFREOfficeDALFactory df = null;
            try
            {
                df = new MFREOfficeDALFactory(dataLibrary);
                return df.GetMFREOfficeDAL(REOffice.UpfrontPayableStmt);
            }
            catch
            {
                throw;
            }
            finally
            {
                df = null;
            }
        }

    }
}
