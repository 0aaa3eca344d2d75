/*
 * Runs one of a fixed set of paging lookup stored procedures and returns its result as a DataSet.
 * A caller assigns DataLibrary, then calls LookUpPageData, which maps the lookup type to a
 * procedure name and hands it with the parameters to GetLookUpSPBased. That method turns the
 * DBParameters into a literal, comma-separated argument list and executes an EXECUTE text command
 * through the data library. DataView parameters add no argument, and one named SelectedView with
 * rows is copied into a temporary table through CommonLib.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;
using Bralerio.Shared.VMGold;



namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI
{
    /// <summary>
    /// This class is used to get the require dat from the database related to 
    /// LookupPageItem Group
    /// </summary>
    internal class LookupPageItem
    {
        #region Class Level Variables, Constants & Properties

        /// <summary>
        /// Stays null until DataLibrary is assigned, and GetLookUpSPBased dereferences it for every
        /// call, so the setter must run before LookUpPageData.
        /// </summary>
        private DataLib dataLibrary = null;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        internal LookupPageItem()
        { }

        /// <summary>
        /// Returns and sets dataLibrary object
        /// </summary>
        public DataLib DataLibrary
        {
            get { return dataLibrary; }
            set { dataLibrary = value; }
        }

        #endregion

        #endregion

        #region Member Methods

        /// <summary>
        /// Method to get lookUpPage item group data on the basis of parameter passed.
        /// </summary>
        internal DataSet LookUpPageData(MILookUpType lookUpType, DBParameters parameters)
        {
            DataSet dsLookUp = null;
            string storedProcedureName = "";

            try
            {

                // Each lookup type selects one paging procedure; a type with no case leaves the
                // name at its initial value.
                switch (lookUpType)
                {
                    case MILookUpType.LookUpInsurer:
                        storedProcedureName = "spLookUpInsurerPaging";
                        break;

                    case MILookUpType.LookUpProduct:
                        storedProcedureName = "spLookUpProductPaging";
                        break;

                    case MILookUpType.LookupPolicyProduct:
                        storedProcedureName = "spLookUpPolicyProductPaging";
                        break;


                    case MILookUpType.LookUpInsurerBranch:
                        storedProcedureName = "spLookUpInsurerBranchPaging";
                        break;


                    case MILookUpType.LookUpAgency:
                        storedProcedureName = "spLookUpAgencyPaging";
                        break;

                    case MILookUpType.LookUpPolicy:
                        storedProcedureName = "spLookUpPolicyPaging";
                        break;

                    // This type and LookUpSXCombData both run spLookUpSXCombDataPaging, so they
                    // differ only in the parameters the caller supplies.
                    case MILookUpType.LookupSXCombDataBySource:
                        storedProcedureName = "spLookUpSXCombDataPaging";
                        break;

                    case MILookUpType.LookUpInsurerFund:
                        storedProcedureName = "spLookUpInsurerFundPaging";
                        break;

                    case MILookUpType.LookUpSXCombData:
                        storedProcedureName = "spLookUpSXCombDataPaging";
                        break;

                    case MILookUpType.LookUpProductGroup:
                        storedProcedureName = "spLookUpProductGroupPaging";
                        break;

                    case MILookUpType.LookUpSalesChannel:
                        storedProcedureName = "spLookUpSalesChannelPaging";
                        break;

                    case MILookUpType.LookupCompInsuCouncelor:
                        storedProcedureName = "spLookupCompInsuCouncelorPaging";
                        break;

                    case MILookUpType.LookUpProdBrochure:
                        storedProcedureName = "spLookUpProdBrochurePaging";
                        break;

                    case MILookUpType.LookUpPremiumMode:
                        storedProcedureName = "spLookUpPremiumModePaging";
                        break;

                    case MILookUpType.LookUpCustomerRating:
                        storedProcedureName = "spLookUpCustomerRatingPaging";
                        break;

                }

                // The parameters pass through unchanged; all conversion to SQL text happens in
                // GetLookUpSPBased.
                dsLookUp = GetLookUpSPBased(storedProcedureName, parameters);
                
            }
            catch (SqlException)
            {
                // A bare throw rethrows with the original stack trace, so both handlers behave as
                // if there were no try block.
                throw;
            }
            catch 
            {
                throw;
            }

            return dsLookUp;
        }


        /// <summary>
        /// Method to get lookUp item group data on the basis of parameter passed.
        /// </summary>
        private DataSet GetLookUpSPBased(string storedProcedureName, DBParameters parameters)
        {
            DataSet dsLookUp = null;
            string sqlCommand = "";
            string tableName = "";
            DataView dtView = null;
            // Cleared for one iteration after a DataView parameter so that parameter adds no
            // comma, then set back to true at the end of that iteration.
            bool addSeparator = true;

            CommonLib commonLib = null;
            IDbConnection connection = null;

            try
            {
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (DBParameter param in parameters)
                    {
                        // FilterTable is skipped entirely and adds neither a value nor a comma to
                        // the argument list.
                        if (param.Name == "FilterTable")
                            continue;

                        Type dataType = param.Value.GetType();
                        if (dataType == typeof(DateTime) || dataType == typeof(string))
                        {
                            // Strings and dates are trimmed and quoted, with embedded quotes
                            // doubled, so a value of " O'Neil " becomes 'O''Neil'.
                            sqlCommand += "'" + Convert.ToString(param.Value, CultureInfo.InvariantCulture).Trim().Replace("'", "''") + "'";
                        }
                        else if (dataType == typeof(DataView))
                        {
                            // A new CommonLib and a new connection from the data library are
                            // created for each DataView parameter met.
                            commonLib = new CommonLib(this.dataLibrary);
                            connection = dataLibrary.GetConnection();

                            if (param.Name == "SelectedView")
                            {
                                dtView = (DataView)param.Value;

                                if (dtView != null && dtView.Count != 0)
                                {
                                    // Copies the view's rows into a temporary table through
                                    // CommonLib, passing "TempLookup" and "LookUpID"; an empty or
                                    // null view creates nothing.
                                    tableName = commonLib.CreateTempTable(connection, "TempLookup", dtView, "LookUpID");
                                }
                            }

                            addSeparator = false;
                        }
                        else
                        {
                            // Other types are written unquoted with invariant culture, so a
                            // decimal 2.5 appears as 2.5 whatever the server's culture.
                            sqlCommand += Convert.ToString(param.Value, CultureInfo.InvariantCulture).Trim();
                        }

                        if (addSeparator)
                        {
                            sqlCommand += ",";
                        }
                        else
                        {
                            addSeparator = true;
                        }
                    }

                    // Drops the final character, which is the trailing comma after the last value:
                    // "'abc',1," becomes "'abc',1".
                    sqlCommand = sqlCommand.Substring(0, sqlCommand.Length - 1);
                }

                // Builds a three-part procedure name from the database chosen for the data
                // library's DBInUse and the object owner, e.g. "EXECUTE
                // Db.dbo.spLookUpAgencyPaging 'abc',1".
                dsLookUp = dataLibrary.ExecuteDataset(CommandType.Text, "EXECUTE " + DBSettings.AppDBName (dataLibrary.DBInUse) + "." +  DBSettings.DBObjectOwner + "." + storedProcedureName + " " + sqlCommand);
            }
            catch (SqlException)
            {
                throw;
            }
            catch 
            {
                throw;
            }

            return dsLookUp;
        }

        #endregion
    }
}
