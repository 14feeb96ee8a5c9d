/*
 * Sorts incentive scheme results into a success table and a failure table, with one row per scheme
 * and sales channel pair, for the scheme success and failure report. ProcessData loads the scheme
 * rows and the sales channels through one extended data-access object. For every scheme that has
 * reward detail rows and every eligible channel, it asks BLCommon for the business done and
 * whether the pair qualified. Qualifying pairs get a reward computed from the scheme's incentive
 * type. Both tables are added to the loaded dataset, which a main report and two sub-reports
 * share.
 */
using System;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MF;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MF
{
    public class SchemeSuccessNFailureBL
    {
        private Bralerio.Shared.DataAccess.DataLib dataLibrary = null; 

        /// <summary>
        /// Numeric codes compared against the RewaInceType column of a scheme row.
        /// </summary>
        private enum INCENTIVETYPE
        {
            Cash = 1,
            Kind = 2
        }
        private enum INCENTIVEUNIT
        {
            Amount = 1,
            Percentage = 2
        }
        private enum BASIS
        {
            NoOfApplication = 1,
            Mobilization = 2
        }
        public SchemeSuccessNFailureBL(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataMembers ProcessData(ProcessParameters parameters)
        {
            DataMembers dataMembers = null;
            DataMember dataMember = null;
            DataSet dataSource = null;
            DataSet paySource = null;
            DataTable schemeTable = null;
            DataTable saleschanTable = null;
            DataRow channelRow;

            DataTable successTable = null;
            DataTable failureTable = null;

            string schemestarDate = "";
            string schemeEndDate = "";
            int miniApplSize = 0;
            int miniMobiAmount = 0;
            int salesChannelID = 0;
            int BusinessDone = 0;
            double RewaQual = 0;
            int totalAmount = 0;
            int RewaLeve = 0;
            bool IsQualified = false;

            BLCommon objBLCom = null;
            IProcessReportDataEx objIDAL = null;
            try
            {
                // The same DAL object is passed into every BLCommon call below, so all lookups run
                // through one data-access instance.
                objIDAL = CreateDALInstance();
                dataSource = objIDAL.ProcessReportData(parameters);
                
                schemeTable = dataSource.Tables["RESchemeSuccessNFailureTable"];
                saleschanTable = dataSource.Tables["RESalesChannelTable"];
                
                // Clone copies only the schema, so the success table starts empty with the scheme
                // table's columns. The channel columns are added before the failure table is
                // cloned from it, which gives both tables the same schema.
                successTable = schemeTable.Clone();

                AddSaleChannelColumns(successTable);

                failureTable = successTable.Clone();

                // These names must differ from tables already in the dataset, since Tables.Add
                // rejects duplicate names.
                failureTable.TableName = "RESchemFailureTable";
                successTable.TableName = "RESchemSuccessTable";

                objBLCom = new BLCommon();

                bool isEligible = false;

                foreach (DataRow schemeRow in schemeTable.Rows)
                {
                    // The dates are converted to strings through the shared date library because
                    // GetBusinessDoneForPayable takes the scheme period as strings.
                    schemestarDate = Bralerio.Shared.DateLibrary.ConvertDateToInternational(Convert.ToDateTime(schemeRow["starDate"]));
                    schemeEndDate = Bralerio.Shared.DateLibrary.ConvertDateToInternational(Convert.ToDateTime(schemeRow["endDate"]));

                    // A null minimum application size or minimum mobilization amount becomes 0
                    // before being passed on.
                    if (schemeRow["MiniApplSize"] != DBNull.Value)
                    {
                        miniApplSize = Convert.ToInt32(schemeRow["MiniApplSize"]);
                    }
                    else
                    {
                        miniApplSize = 0;
                    }

                    if (schemeRow["MiniMobiAmou"] != DBNull.Value)
                    {
                        miniMobiAmount = Convert.ToInt32(schemeRow["MiniMobiAmou"]);
                    }
                    else
                    {
                        miniMobiAmount = 0;
                    }

                    isEligible = false;

                    // These are the reward detail rows for the scheme's payable ID; with none, the
                    // scheme adds no rows to either table and its channels are not checked.
                    paySource = objBLCom.GetRewardDetail(Convert.ToInt32(schemeRow["IncePayaID"]), objIDAL);

                    if (paySource.Tables[0].Rows.Count == 0)
                        continue;
 
                    foreach (DataRow saleChannelRow in saleschanTable.Rows)
                    {
                        // Both ref outputs are reset for each channel so a value from the previous
                        // channel cannot carry over if a call leaves them untouched.
                        IsQualified = false;
                        RewaLeve = 0;

                        salesChannelID = Convert.ToInt32(saleChannelRow["SaleChanID"]);
                        // Channels that the payable does not cover are skipped and appear in
                        // neither table.
                        isEligible = objBLCom.CheckSalesChannelEligibility(Convert.ToInt32(schemeRow["IncePayaID"]), salesChannelID, objIDAL);

                        //Relased if sales channel is not eligible.
                        if (!isEligible)
                            continue;

                        // The result is stored as BusinessDone, and IsQualified and totalAmount
                        // are set through ref; the scheme's basis, period and minimums are passed
                        // in.
                        BusinessDone = objBLCom.GetBusinessDoneForPayable(Convert.ToInt32(schemeRow["IncePayaID"]), Convert.ToInt32(schemeRow["Basis"]), schemestarDate, schemeEndDate, miniApplSize, miniMobiAmount, salesChannelID, objIDAL, ref totalAmount, ref IsQualified);

                        RewaQual = 0;

                        if (IsQualified == true)
                        {
                            // ImportRow appends a copy of the scheme row, so the last row is the
                            // one just added; its channel columns stay null until filled below.
                            successTable.ImportRow(schemeRow);
                            channelRow = successTable.Rows[successTable.Rows.Count - 1];

                            // With zero business done no reward is computed, so RewaQual and
                            // RewaLeve stay 0 and RewaQualKind keeps the value copied from the
                            // scheme row.
                            if (BusinessDone != 0)
                            {
                                // A Kind reward writes its result straight into RewaQualKind and
                                // leaves RewaQual at 0. A Cash reward stores the amount and a text
                                // form, so 500 becomes "Rs.500".
                                if (Convert.ToInt32(schemeRow["RewaInceType"]) == (int)INCENTIVETYPE.Kind)
                                {
                                    channelRow["RewaQualKind"] = objBLCom.GetKindTypeRewardEarnedForPayable(BusinessDone, channelRow, paySource.Tables[0], ref RewaLeve);
                                }
                                else if (Convert.ToInt32(schemeRow["RewaInceType"]) == (int)INCENTIVETYPE.Cash)
                                {
                                    RewaQual = objBLCom.GetCashRewardEarnedForPayable(BusinessDone, channelRow, paySource.Tables[0], ref RewaLeve);
                                    channelRow["RewaQualKind"]="Rs."+ RewaQual.ToString();

                                }

                            }
                            else
                            {
                                RewaQual = 0;
                            }
                        }
                        else
                        {
                            // A pair that does not qualify goes to the failure table with RewaQual
                            // and RewaLeve at 0.
                            failureTable.ImportRow(schemeRow);
                            channelRow = failureTable.Rows[failureTable.Rows.Count - 1];
                        }

                        // These columns, like RewaQualKind, must exist in the scheme table's
                        // schema, because the DataRow indexer throws for unknown column names.
                        channelRow["BusinessDone"] = BusinessDone;
                        channelRow["RewaQual"] = RewaQual;
                        channelRow["RewaLeve"] = RewaLeve;
                        AddSalesChannelDetailsToRow(channelRow, saleChannelRow);
                        // AcceptChanges marks the rows of the table just written as Unchanged once
                        // the pair's row is filled.
                        if (IsQualified == true)
                        {
                            successTable.AcceptChanges();
                        }
                        else
                        {
                            failureTable.AcceptChanges();
                        }
                    }
                }

                // The new tables join the dataset that also holds the source scheme and channel
                // tables, so one dataset feeds all three report members.
                dataSource.Tables.Add(successTable);
                dataSource.Tables.Add(failureTable);
                dataSource.DataSetName = "RESchemeSuccessNFailureDataset";
                dataMembers = new DataMembers();
                // Members are created only when there are scheme rows; otherwise the caller gets
                // an empty collection even though the tables were built.
                if (dataSource.Tables["RESchemeSuccessNFailureTable"].Rows.Count != 0)
                {
                    dataMember = new DataMember();
                    dataMember.DataSource = dataSource;

                    dataMember.ReportName = "MainReport";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.WebReport;
                    dataMembers.Add(dataMember);

                    dataMember = new DataMember();
                    dataMember.DataSource = dataSource;
                    dataMember.ReportName = "SubRepo_SchemeFailure";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.SubReport;
                    dataMembers.Add(dataMember);

                    dataMember = new DataMember();
                    dataMember.DataSource = dataSource;
                    dataMember.ReportName = "SubRepo_SchemeSuccess";
                    dataMember.ReportObjectType = Bralerio.Shared.Report.ReportObjectType.SubReport;
                    dataMembers.Add(dataMember);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                objIDAL = null;
                objBLCom = null;
            }
            return dataMembers;
        }
        /// <summary>
        /// Copies the six channel fields from a sales channel row onto a report row; the target row
        /// needs the columns added by AddSaleChannelColumns.
        /// </summary>
        private void AddSalesChannelDetailsToRow(DataRow reportSourceRow, DataRow saleChanRow)
        {
            reportSourceRow["SaleChanID"] = saleChanRow["SaleChanID"];
            reportSourceRow["ChanCode"] = saleChanRow["ChanCode"];
            reportSourceRow["ChanName"] = saleChanRow["ChanName"];
            reportSourceRow["ChanShorName"] = saleChanRow["ChanShorName"];
            reportSourceRow["ChanType"] = saleChanRow["ChanType"];
            reportSourceRow["ChanTypeDesc"] = saleChanRow["ChanTypeDesc"];

        }

        /// <summary>
        /// Adds the channel columns to a cloned table. Their names match the ones filled by
        /// AddSalesChannelDetailsToRow, and a second call on the same table would throw for
        /// duplicate names.
        /// </summary>
        private void AddSaleChannelColumns(DataTable inceCompTable)
        {
            inceCompTable.Columns.Add("SaleChanID", typeof(System.Int32));
            inceCompTable.Columns.Add("ChanCode", typeof(System.String));
            inceCompTable.Columns.Add("ChanName", typeof(System.String));
            inceCompTable.Columns.Add("ChanShorName", typeof(System.String));
            inceCompTable.Columns.Add("ChanType", typeof(System.Int16));
            inceCompTable.Columns.Add("ChanTypeDesc", typeof(System.String));
        }

        private Bralerio.Shared.Report.IProcessReportDataEx CreateDALInstance()
        {
            MFREOfficeDALFactory dalFactory = null;

            try
            {
                dalFactory = new MFREOfficeDALFactory(dataLibrary);
                // This is the extended factory method, which returns the IProcessReportDataEx type
                // that the BLCommon calls take.
                return dalFactory.GetMFREOfficeDALEx(Bralerio.Shared.VMGold.MF.REOffice.schemesuccessnfailure);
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
