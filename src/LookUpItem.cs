/*
 * Turns a lookup type and an optional parameter collection into a DataTable of lookup rows read
 * from SQL Server. LookUpData picks, for each type, either a stored procedure name or a hand-built
 * SQL text, and some types rewrite or filter on the caller's parameters first. Stored procedures
 * run through GetLookUpSPBased, which turns the parameters into a positional argument list. SQL
 * text runs through GetLookUpQueryBased. Both helpers use the DataLib held in DataLibrary, which
 * must be set first, because many query texts take their database name from its DBInUse. Ids
 * spliced into SQL text pass through SafeIdList or Convert.ToInt32, and for five types the
 * result's Select column is retyped to bool before it is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.Shared.VMGold.MI;
using Bralerio.Shared.VMGold;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI
{
    /// <summary>
    /// Holds no state besides DataLibrary, so one instance can serve any number of lookups once
    /// that property is set.
    /// </summary>
    public class LookUpItem
    {
        /// <summary>
        /// Set through DataLibrary; every query and procedure call in this class runs on it.
        /// </summary>
        DataLib dataLibrary = null;

        /// <summary>
        /// Must be assigned before LookUpData is called. Many cases read DBInUse while building the
        /// SQL text, so a null value throws there, before the helpers' exception wrapping is
        /// reached.
        /// </summary>
        public DataLib DataLibrary
        {
            get { return dataLibrary; }
            set { dataLibrary = value; }
        }


        /// <summary>
        /// Returns the rows for lookUpType. parameters may be null for types that never index into
        /// it. POLI_RIDER_DATA_GET, POLI_FUND_STATUS, RE_AGENCY, CASH_FLOW_RULE and
        /// COMM_RECON_FOR_BILL_POLICY read items with no null check, so they need a collection
        /// holding the items they read. For stored procedure types the collection is passed on as
        /// given, so its order is the argument order.
        /// </summary>
        internal DataTable LookUpData(MILookUpType lookUpType, DBParameters parameters)
        {
            DataTable resultDataTable = null;
            string storedProcedureName = "";
            StringBuilder queryString = new StringBuilder();
            // Unused marks the SQL-text path. Each case either sets StoredProcedure together with
            // a procedure name, or appends to queryString and leaves this as Unused. A type with
            // no case, or a branch that appends nothing, leaves the text empty, and that empty
            // text is what GetLookUpQueryBased receives.
            DBCommandType dbComm = DBCommandType.Unused;

            switch (lookUpType)
            {
                case MILookUpType.COMMON:
                    storedProcedureName = "spLookUpCommon";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.GROUP_CODES:
                    StringBuilder paramValue = new StringBuilder();

                    if (parameters != null)
                    {
                        // Item 0 must hold a DataView whose rows have a LookUpID column. Any other
                        // value fails this cast with InvalidCastException.
                        DataView itemsDataView = (DataView)parameters.Item(0).Value;
                        for (int i = 0; i < itemsDataView.Count; i++)
                        {
                            // The comma goes only between ids. For example, rows with LookUpID 3,
                            // 5 and 9 give "3,5,9", and an empty view gives "".
                            if (i == 0)
                                paramValue.Append(itemsDataView[i].Row["LookUpID"].ToString());// Because of 'GROUP_CODES' MILookUpType enum value
                            else
                            {
                                paramValue.Append(",");
                                paramValue.Append(itemsDataView[i].Row["LookUpID"].ToString());// Because of 'GROUP_CODES' MILookUpType enum value
                            }
                        }

                        // Overwrites the caller's parameter in place, so spLookUpGroupCodes
                        // receives one quoted string argument. If the same collection is used for
                        // a second GROUP_CODES call, the cast above fails because the value is now
                        // a string.
                        parameters.Item(0).Value = paramValue.ToString();
                    }

                    storedProcedureName = "spLookUpGroupCodes";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.RE_INSURER:
                    storedProcedureName = "spLookUpREInsurer";
                    dbComm = DBCommandType.StoredProcedure;
                    break;


                case MILookUpType.INSU_MAST:

                    queryString.Append("SELECT 0 as [Select], A.InsuID as [LookUpID], A.InsuName AS [LookupDescription] ,");
                    queryString.Append("A.InsuShorName,A.InsuWebSiteURL as WebSite");
                    queryString.Append(" From " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS A ");
                    // The always-true condition lets the optional filter below start with "and"
                    // whether or not it is added.
                    queryString.Append(" Where 1 = 1 ");

                    if (parameters != null)
                    {
                        // ShowLic is read through its text, so it must be "True" or "False" in any
                        // letter case. Other text makes Convert.ToBoolean throw FormatException.
                        bool showLic = Convert.ToBoolean(parameters.Item("ShowLic").Value.ToString());
                        if (showLic)
                        {
                            // When ShowLic is true, insurers whose short name starts with LIC are
                            // left out. When it is false, or parameters is null, every insurer is
                            // listed.
                            queryString.Append(" and A.InsuShorName not like 'LIC%'");
                        }
                    }

                    queryString.Append(" Order by InsuName Asc ,InsuShorName Asc ");

                    break;
                case MILookUpType.INSU_LIST:
                    // Returns the same columns as INSU_MAST, with no filter and ordered by name
                    // only.
                    queryString.Append("SELECT 0 as [Select], InsuID as [LookUpID], InsuName AS [LookupDescription]," +
                        " InsuShorName,InsuWebSiteURL as WebSite FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner +
                        ".UXInsuMast " + " Order by InsuName ASC ");
                    break;

                case MILookUpType.PROD_MAST:
                    if (parameters == null)
                    {
                        queryString.Append("SELECT DISTINCT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ");
                        queryString.Append(",A.ProdShorName, B.InsuName, A.ProdTypeCode ,UnitLink");
                        // Joining UXPolicy lists only products that have policies; DISTINCT lists
                        // each of them once.
                        queryString.Append(" FROM  (" + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPolicy P ");
                        queryString.Append(" INNER Join " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A  On P.ProdID = A.prodID) ");
                        queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID");
                        queryString.Append(" ORDER BY A.ProdName ASC , A.ProdShorName ASC  ");
                    }
                    else
                    {
                        // Item 0 may hold one insurer id or a comma-separated list, for example
                        // "2,6". It is filtered by SafeIdList and placed inside IN (...).
                        string p_InsurerID = SafeIdList(parameters.Item(0).Value);

                        queryString.Append("SELECT DISTINCT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ");
                        queryString.Append(",A.ProdShorName, B.InsuName, A.ProdTypeCode ,UnitLink");
                        queryString.Append(" FROM  (" + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPolicy P ");
                        queryString.Append(" INNER Join " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A  On P.ProdID = A.prodID) ");
                        queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID");
                        queryString.Append(" WHERE A.InsuID IN (" + p_InsurerID + ")");
                        queryString.Append(" ORDER BY A.ProdName ASC , A.ProdShorName ASC  ");
                    }

                    break;
                case MILookUpType.PRODUCT:
                    if (parameters == null)
                    {
                        // With no parameters, every product is listed with its insurer name,
                        // including products that have no policies.
                        queryString.Append("SELECT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ,A.ProdShorName, B.InsuName, A.ProdTypeCode ,UnitLink");
                        queryString.Append(" FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A ");
                        queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID");
                        queryString.Append(" ORDER BY A.ProdName ASC ,A.ProdShorName ASC ");
                    }
                    else
                    {
                        // The insurer list is always computed here, but the ProductCategory branch
                        // adds it to the query only when item 0 is not blank.
                        string p_InsurerID = SafeIdList(parameters.Item(0).Value);
                        // A second item switches to the category filter only when its Name is
                        // exactly "ProductCategory". A second item with any other name gives the
                        // plain insurer-filtered query.
                        if (parameters.Count >= 2)
                        {
                            if (parameters.Item(1).Name == "ProductCategory")
                            {
                                int noOfCategories;
                                // Blank or null category text skips the category join, and every
                                // product stays eligible.
                                if (Convert.ToString(parameters.Item(1).Value).Trim() != "")
                                {
                                    string productCategories = Convert.ToString(parameters.Item(1).Value).Trim();
                                    // The count comes from the raw text. For example, "4,7" gives
                                    // 2, so a product qualifies only if it has mapping rows
                                    // matching 2 of the listed ids, which means both. A repeated
                                    // id such as "4,4" still counts 2 but matches one mapping row
                                    // per product, so a product needs two rows for group 4.
                                    noOfCategories = productCategories.Split(',').Length;
                                    // This branch returns only the selection, id, name, short name
                                    // and insurer name. It has no ProdTypeCode or UnitLink
                                    // columns, unlike the other PRODUCT queries.
                                    queryString.Append(" SELECT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ,A.ProdShorName, B.InsuName");
                                    queryString.Append(" FROM (" + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A ");
                                    queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID) ");
                                    queryString.Append(" INNER JOIN (SELECT ProdId FROM");
                                    // The inner query counts, for each product, its mapping rows
                                    // whose group is in the list. The outer query keeps only
                                    // products whose count equals noOfCategories.
                                    queryString.Append(" (SELECT P.ProdId,COUNT(M.ProdGrouId) AS cntProduct");
                                    queryString.Append(" FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast P ");
                                    queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdGrouNameMapp M ON P.ProdId= M.ProdId");
                                    queryString.Append(" WHERE M.ProdGrouId IN (" + SafeIdList(productCategories) + ") Group By P.ProdId) AS sub");
                                    queryString.Append(" WHERE sub.cntProduct=" + noOfCategories + ") AS C ON A.ProdId=C.ProdId");
                                }
                                else
                                {
                                    queryString.Append(" SELECT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ,A.ProdShorName, B.InsuName");
                                    queryString.Append(" FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A ");
                                    queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID");
                                }

                                // The insurer filter is tested on the raw item 0 text, and here it
                                // is applied to B.InsuID. That is the same value as A.InsuID
                                // through the join.
                                if (Convert.ToString(parameters.Item(0).Value).Trim() != "")
                                {
                                    queryString.Append(" WHERE B.InsuID IN (" + p_InsurerID + ")");
                                }
                                queryString.Append(" ORDER BY A.ProdName ASC ,A.ProdShorName ASC ");
                            }
                            else
                            {
                                queryString.Append("SELECT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ,A.ProdShorName, B.InsuName, A.ProdTypeCode ,UnitLink");
                                queryString.Append(" FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A ");
                                queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID");
                                queryString.Append(" WHERE A.InsuID IN (" + p_InsurerID + ")");
                                queryString.Append(" ORDER BY A.ProdName ASC ,A.ProdShorName ASC ");
                            }
                        }
                        else
                        {
                            queryString.Append("SELECT 0 as [Select], A.ProdID as [LookUpID],A.ProdName AS LookupDescription ,A.ProdShorName, B.InsuName, A.ProdTypeCode ,UnitLink");
                            queryString.Append(" FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXProdMast AS A ");
                            queryString.Append(" INNER JOIN " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".UXInsuMast AS B ON A.InsuID=B.InsuID");
                            queryString.Append(" WHERE A.InsuID IN (" + p_InsurerID + ")");
                            queryString.Append(" ORDER BY A.ProdName ASC ,A.ProdShorName ASC ");
                        }
                    }

                    break;
                case MILookUpType.PRODUCT_OF_INSURER:
                    storedProcedureName = "spLookUpProductOfInsurer";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.POLICY:
                    // Without parameters, or when the first item is named ShowLic, the call goes
                    // to spLookUpPolicyNew. Any other first item name sends it to spLookUpPolicy
                    // with the same collection.
                    if (parameters == null)
                    {
                        storedProcedureName = "spLookUpPolicyNew";
                        dbComm = DBCommandType.StoredProcedure;
                    }
                    else if (parameters.Item(0).Name == "ShowLic")
                    {
                        storedProcedureName = "spLookUpPolicyNew";
                        dbComm = DBCommandType.StoredProcedure;
                    }
                    else
                    {
                        storedProcedureName = "spLookUpPolicy";
                        dbComm = DBCommandType.StoredProcedure;
                    }
                    break;
                case MILookUpType.POLICY_DETAILS:
                    storedProcedureName = "spLookUpPolicyDetails";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.POLICY_OF_INSURER:
                    storedProcedureName = "spLookUpPolicyOfInsurer";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.POLICY_OF_MEMBER:
                    storedProcedureName = "spLookUpPolicyOfMemb";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.ULIP_POLICY:
                    storedProcedureName = "spLookUpUlipPolicy";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.ULIP:
                    storedProcedureName = "spLookUpUlip";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PROD_FUND_MAP:
                    storedProcedureName = "spLookUpProdFundMapping";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.INSU_PROD_FUND_MAP:
                    storedProcedureName = "spLookUpInsuProdFund";
                    dbComm = DBCommandType.StoredProcedure;
                    break;

                case MILookUpType.PRODUCT_PAY_MODE_LIST:
                    // Each SpLookUpSXCombData case runs that procedure in the application
                    // database, with a fixed category text as its only argument. The cases differ
                    // only in that text.
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Payment Modes'");
                    break;

                case MILookUpType.PREM_TRAN_TYPE_LIST:
                    queryString.Append(" Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Premium Transaction Types'");
                    break;

                case MILookUpType.PRODUCT_PREM_MODE_LIST:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Premium Modes'");
                    break;

                case MILookUpType.PROD_PREM_PAY_MODE:
                    storedProcedureName = "spLookUpProdPremPayMode";
                    dbComm = DBCommandType.StoredProcedure;
                    break;

                case MILookUpType.POLICY_STATUS_LIST:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Policy Status'");
                    break;

                case MILookUpType.NAV:
                    storedProcedureName = "spLookUpNAV";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.NAV_DETAILS:
                    // With null parameters no procedure is chosen, so this type falls through to
                    // the SQL-text path with an empty query.
                    if (parameters != null)
                    {
                        dbComm = DBCommandType.StoredProcedure;
                        storedProcedureName = "spNAVForLatestTranDateGet";
                    }
                    break;

                case MILookUpType.NOMINEE_TYPE_LIST:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Nominee Types'");
                    break;
                case MILookUpType.POLICY_CF_GET:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'CashFlow Types'");
                    break;
                case MILookUpType.PERIOD_UNITS:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Period Units'");
                    break;
                case MILookUpType.POLI_RIDER_DATA_GET:
                    // Reads Count with no null check. More than one item runs spPolicyRiderDataGet
                    // with all of them as arguments.
                    if (parameters.Count > 1)
                    {
                        dbComm = DBCommandType.StoredProcedure;
                        storedProcedureName = "spPolicyRiderDataGet";
                    }
                    else
                    {
                        // A single item gives rows only when it is named ProdID. Any other name
                        // appends nothing and leaves the query text empty.
                        if (parameters.Item(0).Name == "ProdID")
                        {
                            queryString.Append("SELECT ProdID,RideID, RideName, RideShorName,RideDeta");
                            queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".vwInsuProdRide ");
                            // Convert.ToInt32 turns a null value into 0 and throws FormatException
                            // on non-numeric text, so only an integer reaches the query.
                            queryString.Append(" Where ProdID = " + Convert.ToInt32(parameters.Item(0).Value));
                        }

                    }
                    break;
                case MILookUpType.INSU_BRANCH:
                    storedProcedureName = "spLookUpInsuBranch";
                    dbComm = DBCommandType.StoredProcedure;
                    break;


                case MILookUpType.FUND_WISE_CL_BAL_BY_DATE:
                    storedProcedureName = "spLookUpFundWiseCBofLatestDate";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.POLICY_TYPE:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Policy Types'");
                    break;
                case MILookUpType.INSURER_RIDER:
                    storedProcedureName = "spLookUpInsurerRider";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.INSURER_FUND:
                    storedProcedureName = "spLookUpInsurerFund";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.CASH_FLOW_PERIOD:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Cashflow Periods'");
                    break;
                case MILookUpType.DATA_TYPE:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'DataType'");
                    break;
                case MILookUpType.SXFUNDCATE:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Fund Category'");
                    break;
                case MILookUpType.SXULIPTRANSREM:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Ulip Transaction Remarks'");
                    break;
                case MILookUpType.PRODUCT_DETAILS:
                    storedProcedureName = "spLookUpProductDetails";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.CASH_FLOW_COMP_PERIOD:
                    storedProcedureName = "spLookUpComparePeriod";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCTS_OF_FUND:
                    storedProcedureName = "spLookUpProductsOfFund";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCTS_ADDITIONAL_INFORMATION:
                    storedProcedureName = "spProductAdditionalInfoGrid";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.POLICY_FACTSHEET:
                    storedProcedureName = "spLookUpPolicyFactSheet";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.SALES_CHANNEL_BRANCH:
                    storedProcedureName = "spLookUpSalesChannelBranch";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.SALES_CHANNEL:
                    storedProcedureName = "spLookUpSalesChannel";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.RE_SALESCHANNEL:
                    storedProcedureName = "spLookUpRESalesChannel";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCT_FORM:
                    storedProcedureName = "spLookUpInsurerForm";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.APPLICATION_FORM:
                    storedProcedureName = "spLookUpApplicationForm";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PAYMENT_SCHEDULE_MODE:
                    storedProcedureName = "spLookUpPolicyPremiumSchedule";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.ECS_DETAILS:
                    storedProcedureName = "spLookUpPolicyECSDeta";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.POLI_FUND_STATUS:
                    // Requires an item named PoliKey. Its value is filtered by SafeIdList and
                    // compared with =, so it should hold a single key.
                    queryString.Append("SELECT * FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".vwULIPFundStatusGet WHERE PoliKey = "
                        + SafeIdList(parameters.Item("PoliKey").Value));
                    break;
                case MILookUpType.SX_RATING:
                    storedProcedureName = "spLookUpRating";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.SX_AGENCY:
                    storedProcedureName = "spLookUpAgency";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.RE_AGENCY:
                    // UserID and ShowLic are both read before the branch, so an RE_AGENCY call
                    // needs both items even when UserID is not used.
                    int p_UserID = Convert.ToInt32(parameters.Item("UserID").Value);
                    bool showLicAgencies = Convert.ToBoolean(parameters.Item("ShowLic").Value.ToString());

                    // When ShowLic is false, spLookUpREAgency receives the whole collection,
                    // UserID and ShowLic included, as positional arguments in collection order.
                    if (!showLicAgencies)
                    {
                        storedProcedureName = "spLookUpREAgency";
                        dbComm = DBCommandType.StoredProcedure;
                    }
                    else
                    {
                        // Runs as plain text with no EXECUTE and no database prefix. SQL Server
                        // runs a procedure named at the start of a batch, resolved in the
                        // connection's current database. Only the integer UserID is passed.
                        queryString.Append("spLookUpREAgencyWithVMPro " + p_UserID);
                    }

                    break;
                case MILookUpType.RE_ULIP:
                    storedProcedureName = "spLookUpREUlip";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PROD_PLAN_GRID:
                    storedProcedureName = "spLookUpCommBillCode";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.COMM_RECV_CLOSED:
                    if (parameters == null)
                    {
                        // Without parameters, every receivable row joined to its premium deposit
                        // is returned.
                        queryString.Append(" SELECT R.ReceivableID ,D.PremDepoKey , R.DueDate , R.Premium , R.PoliYear ,R.CommReceivable , R.IsReco  ,R.Remarks ,D.DateOfPaym");
                        queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceivable R ");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPremDepo D ON R.PremDepoKey= D.PremDepoKey ");
                    }
                    else
                    {
                        queryString.Append(" SELECT R.ReceivableID ,D.PremDepoKey , R.DueDate , R.Premium , R.PoliYear ,R.CommReceivable , R.IsReco ,R.Remarks , D.DateOfPaym");
                        queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceivable R ");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPremDepo D ON R.PremDepoKey= D.PremDepoKey ");
                        // DueDate is sent as literal text in dd/MMM/yyyy form, with the
                        // invariant culture's month names. PoliKey passes through SafeIdList
                        // first.
                        queryString.Append(" Where D.PoliKey =" + SafeIdList(parameters.Item("PoliKey").Value) + " and R.DueDate = '" + Convert.ToDateTime(parameters.Item("DueDate").Value).ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture) + "'");
                    }
                    break;
                case MILookUpType.COMM_RECV_OPEN:
                    // Builds the same SQL text as COMM_RECV_CLOSED in both branches, so the two
                    // types return the same rows for the same parameters.
                    if (parameters == null)
                    {
                        queryString.Append(" SELECT R.ReceivableID ,D.PremDepoKey , R.DueDate , R.Premium , R.PoliYear ,R.CommReceivable , R.IsReco  ,R.Remarks ,D.DateOfPaym");
                        queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceivable R ");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPremDepo D ON R.PremDepoKey= D.PremDepoKey ");
                    }
                    else
                    {
                        queryString.Append(" SELECT R.ReceivableID ,D.PremDepoKey , R.DueDate , R.Premium , R.PoliYear ,R.CommReceivable , R.IsReco ,R.Remarks , D.DateOfPaym");
                        queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceivable R ");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPremDepo D ON R.PremDepoKey= D.PremDepoKey ");
                        queryString.Append(" Where D.PoliKey =" + SafeIdList(parameters.Item("PoliKey").Value) + " and R.DueDate = '" + Convert.ToDateTime(parameters.Item("DueDate").Value).ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture) + "'");
                    }
                    break;
                case MILookUpType.PRODUCT_BROCHURE_TYPES:
                    storedProcedureName = "spLookUpProductBrochure";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCT_GROUP:
                    storedProcedureName = "spLookUpProductGroup";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCT_COMPARE_CRITERIA:
                    storedProcedureName = "spLookUpProdComparCriteria";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.IMPORT_TYPE_LIST:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Import Transaction Types'");
                    break;
                case MILookUpType.IMPORT_FILE_STRUCTURE:
                    storedProcedureName = "spLookUpImpoFileStructure";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCT_FUND_MANAGEMENT:
                    storedProcedureName = "spLookUpProdFundManagement";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PROD_PREM_ALLO_CHARGES:
                    storedProcedureName = "spLookUpProdPremAlloCharges";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PROD_ADMIN_CHARGES:
                    storedProcedureName = "spLookUpProdAdminCharges";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PROD_FEATURES:
                    storedProcedureName = "spLookUpProdFeatures";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.CASH_FLOW_RULE:
                    queryString.Append("SELECT 0 AS [Select], CashFlowRuleId AS [LookUpID], CashFlowRuleName AS [LookupDescription] ");
                    // Item 0 is the product id, filtered by SafeIdList and compared with =.
                    queryString.Append("FROM " + DBSettings.SysDBName + "." + DBSettings.DBObjectOwner + ".SXProdCashFlowMast WHERE ProdId = " + SafeIdList(parameters.Item(0).Value));
                    break;
              

                case MILookUpType.RECOVERY_PURPOSE_LIST:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Recovery Causes'");
                    break;
                case MILookUpType.COMM_RECON_FOR_BILL_POLICY:
                    // All four items are read before Mode is checked, so both modes need Mode,
                    // ReceivedID, CommBillID and PoliKey present.
                    string strMode = parameters.Item("Mode").Value.ToString();
                    string strRecoId = SafeIdList(parameters.Item("ReceivedID").Value);
                    string strBID = SafeIdList(parameters.Item("CommBillID").Value);
                    string strPolKey = SafeIdList(parameters.Item("PoliKey").Value);
                    // The comparison is exact and case-sensitive. Only "Add" takes this branch,
                    // and any other text, "add" included, takes the edit branch.
                    if (strMode == "Add")
                    {
                        queryString.Append("SELECT 0 AS [Select],R.ReceivedID, R.ReceivableID,D.PremDepoKey, P.PoliKey, D.TranType, CR.DueDate, CR.Premium,");
                        // In Add mode RecoAmou starts out equal to CommReceived, and RecoCaus is
                        // cast to text of at most two characters.
                        queryString.Append("CR.CommReceivable,R.CommReceived, cast(R.RecoCaus as varchar(2)) as RecoCaus, R.CommReceived AS RecoAmou,");
                        queryString.Append(" IsNull(T.CommToleAmou,0) AS CommToleAmou,");
                        // When the tolerance amount is null or 0, the flag columns T.IsPlusTole
                        // and T.IsMinuTole are returned. Otherwise both columns carry the amount.
                        // For example, CommToleAmou 50 gives 50 in both columns.
                        queryString.Append(" CASE WHEN ISNULL(T.CommToleAmou,0) = 0 THEN T.IsPlusTole ELSE T.CommToleAmou  END  AS IsPlusTole,");
                        queryString.Append(" CASE WHEN ISNULL(T.CommToleAmou,0) = 0 THEN T.IsMinuTole ELSE T.CommToleAmou  END  AS IsMinuTole");
                        queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceived R ");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceivable CR ON R.ReceivableID=CR.ReceivableID");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommBillMast B ON B.CommBillID=R.CommBillID");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPremDepo D ON D.PremDepoKey=CR.PremDepoKey");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPolicy P ON P.PoliKey=D.PoliKey");
                        // LEFT JOIN keeps policies whose insurer has no tolerance row. They get
                        // CommToleAmou 0 and null in both flag columns.
                        queryString.Append(" LEFT JOIN  " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommTolerance T ON T.InsuId=P.InsuId");
                        queryString.Append(" WHERE R.CommBillID=" + strBID + " AND P.PoliKey=" + strPolKey);
                        // Only received rows of this bill and policy that have no reconciliation
                        // id yet are listed.
                        queryString.Append(" AND R.CommRecoID IS NULL");
                    }
                    else
                    {
                        // Edit mode returns Select as -1 and the stored RecoCaus and RecoAmou for
                        // one received row. After the bool retyping below, -1 becomes true and Add
                        // mode's 0 becomes false.
                        queryString.Append("SELECT -1 AS [Select],R.ReceivedID, R.ReceivableID,D.PremDepoKey, P.PoliKey, D.TranType, CR.DueDate, CR.Premium,");
                        queryString.Append("CR.CommReceivable,R.CommReceived, R.RecoCaus, R.RecoAmou,");
                        queryString.Append("ISNULL(T.CommToleAmou,0) AS CommToleAmou,");
                        queryString.Append("CASE WHEN ISNULL(T.CommToleAmou,0)= 0 THEN T.IsPlusTole ELSE T.CommToleAmou END AS IsPlusTole,");
                        queryString.Append("CASE WHEN ISNULL(T.CommToleAmou,0)= 0 THEN T.IsMinuTole ELSE T.CommToleAmou END AS IsMinuTole");

                        queryString.Append(" FROM " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceived R INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommReceivable CR ON R.ReceivableID=CR.ReceivableID");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPremDepo D ON D.PremDepoKey=CR.PremDepoKey");
                        queryString.Append(" INNER JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXPolicy P ON P.PoliKey=D.PoliKey");
                        queryString.Append(" LEFT JOIN " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".UXCommTolerance T ON T.InsuId=P.InsuId");
                        queryString.Append(" WHERE R.ReceivedID =" + strRecoId);
                    }
                    break;
                case MILookUpType.FUNDBENCHMARK:
                    storedProcedureName = "spFundBenchmarkGetMI";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.CASH_FLOW_DESC:
                    queryString.Append("Execute " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".SpLookUpSXCombData 'Cash Flow Description'");
                    break;
                case MILookUpType.PREMIUM_MODE:
                    storedProcedureName = "spLookUpPremiumMode";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.CUSTOMER_RATING:
                    storedProcedureName = "spLookUpCustomerRating";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.INSURER:
                    storedProcedureName = "spGetInsurer";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.PRODUCT_LIST:
                    storedProcedureName = "spLookUpProductList";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
                case MILookUpType.AGENCY_CODE:
                    storedProcedureName = "spGetLifeInsuAgency";
                    dbComm = DBCommandType.StoredProcedure;
                    break;
            }

            // dbComm is always one of the two values here, so exactly one helper runs and
            // resultDataTable is set, unless that helper throws.
            if (dbComm == DBCommandType.Unused)
            {

                resultDataTable = GetLookUpQueryBased(queryString.ToString());

            }
            else if (dbComm == DBCommandType.StoredProcedure)
            {

                resultDataTable = GetLookUpSPBased(storedProcedureName, parameters);

            }

            // For RE_INSURER, RE_AGENCY, POLICY_ADM, RE_SALESCHANNEL and
            // COMM_RECON_FOR_BILL_POLICY, the numeric Select column is turned into bool, for
            // example for check-box binding. The five blocks are the same.
            if (lookUpType == MILookUpType.RE_INSURER)
            {
                // Clone copies only the schema. The column type can be changed only while the
                // table holds no rows, so the type is changed on the empty copy and the rows are
                // imported afterwards.
                DataTable boolSelectTable = resultDataTable.Clone();
                // The result must contain a column named Select. Otherwise the indexer returns
                // null and this line throws NullReferenceException.
                boolSelectTable.Columns["Select"].DataType = typeof(bool);

                for (int i = 0; i < resultDataTable.Rows.Count; i++)
                {
                    // ImportRow converts each Select value to bool, 0 to false and any other
                    // number to true. It keeps the row's state and values.
                    boolSelectTable.ImportRow(resultDataTable.Rows[i]);
                }

                return boolSelectTable;
            }
            if (lookUpType == MILookUpType.RE_AGENCY)
            {
                DataTable boolSelectTable = resultDataTable.Clone();
                boolSelectTable.Columns["Select"].DataType = typeof(bool);

                for (int i = 0; i < resultDataTable.Rows.Count; i++)
                {
                    boolSelectTable.ImportRow(resultDataTable.Rows[i]);
                }

                return boolSelectTable;
            }
            if (lookUpType == MILookUpType.POLICY_ADM)
            {
                DataTable boolSelectTable = resultDataTable.Clone();
                boolSelectTable.Columns["Select"].DataType = typeof(bool);

                for (int i = 0; i < resultDataTable.Rows.Count; i++)
                {
                    boolSelectTable.ImportRow(resultDataTable.Rows[i]);
                }

                return boolSelectTable;
            }
            if (lookUpType == MILookUpType.RE_SALESCHANNEL)
            {

                DataTable boolSelectTable = resultDataTable.Clone();
                boolSelectTable.Columns["Select"].DataType = typeof(bool);

                for (int i = 0; i < resultDataTable.Rows.Count; i++)
                {
                    boolSelectTable.ImportRow(resultDataTable.Rows[i]);
                }

                return boolSelectTable;
            }
            if (lookUpType == MILookUpType.COMM_RECON_FOR_BILL_POLICY)
            {
                DataTable boolSelectTable = resultDataTable.Clone();
                boolSelectTable.Columns["Select"].DataType = typeof(bool);

                for (int i = 0; i < resultDataTable.Rows.Count; i++)
                {
                    boolSelectTable.ImportRow(resultDataTable.Rows[i]);
                }

                return boolSelectTable;
            }
            // All other types return the helper's table unchanged.
            return resultDataTable;
        }

        /// <summary>
        /// Runs "EXECUTE &lt;app db&gt;.&lt;owner&gt;.&lt;name&gt; &lt;args&gt;", with the
        /// parameter values written as positional arguments in collection order. Parameter names
        /// are not sent, so the order must match the procedure's declaration. With null or empty
        /// parameters the procedure is called with no arguments.
        /// </summary>
        private DataTable GetLookUpSPBased(string storedProcedureName, DBParameters parameters)
        {
            string commaSeperatedParams = "";

            try
            {
                // Forming Comma Seperated Parameters
                if (parameters != null)
                {
                    if (parameters.Count > 0)
                    {
                        foreach (DBParameter dbParameter in parameters)
                        {
                            // A parameter whose Value is null throws here at GetType. The general
                            // catch below wraps that error.
                            Type paramType = dbParameter.Value.GetType();
                            // Only DateTime and String values are quoted, with each apostrophe
                            // doubled. Every other type is written as its ToString text without
                            // quotes. A DateTime or number is written in the invariant
                            // culture's default format.
                            if (paramType == typeof(System.DateTime) || paramType == typeof(System.String))
                                commaSeperatedParams += " '" + Convert.ToString(dbParameter.Value, CultureInfo.InvariantCulture).Replace("'", "''") + "' ";
                            else
                                commaSeperatedParams += Convert.ToString(dbParameter.Value, CultureInfo.InvariantCulture);

                            // A comma follows every value, and the last one is cut off below. For
                            // example, int 12 and string x'y give "12, 'x''y' ".
                            commaSeperatedParams += ",";
                        }

                        // This runs only when Count is above 0, so at least one comma exists to
                        // remove.
                        commaSeperatedParams = commaSeperatedParams.Substring(0, commaSeperatedParams.Length - 1);
                    }
                }

                // End of - Forming Comma Seperated Parameters

                return dataLibrary.GetDataTable("EXECUTE " + DBSettings.AppDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + "." + storedProcedureName + " " + commaSeperatedParams);
            }
            catch (System.Data.SqlClient.SqlException sE)
            {
                // SqlException is caught before the general handler. Both handlers rethrow as the
                // application exception type, with the original exception kept as the inner
                // exception and its message added to the text.
                throw new Bralerio.AppServices.Exception.Exception("SQL EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.LookUp.GetLookUpSpBased() " + sE.Message, sE);
            }
            catch (System.Exception e)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.LookUp.GetLookUpSpBased() " + e.Message, e);
            }
            finally
            {
                commaSeperatedParams = "";
            }
        }

        /// <summary>
        /// Runs a complete SQL text built by LookUpData and returns the table. Errors are wrapped
        /// the same way as in GetLookUpSPBased, with this method's name in the message.
        /// </summary>
        private DataTable GetLookUpQueryBased(string queryString)
        {
            try
            {
                return dataLibrary.GetDataTable(queryString);
            }
            catch (System.Data.SqlClient.SqlException sE)
            {
                throw new Bralerio.AppServices.Exception.Exception("SQL EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.LookUp.GetLookUpQueryBased() " + sE.Message, sE);
            }
            catch (System.Exception e)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.LookUp.GetLookUpQueryBased() " + e.Message, e);
            }
        }

        // Keeps only the characters of a numeric id or a comma separated id list.
        private static string SafeIdList(object value)
        {
            string text = Convert.ToString(value);
            // The minus check looks at the last kept character, not the previous input character.
            // For example, "-x-" becomes "-", because the dropped x leaves the second minus next
            // to the first.
            StringBuilder safeText = new StringBuilder();

            foreach (char ch in text)
            {
                // Only digits, commas, spaces, minus signs and dots are kept, and no minus sign
                // right after another, as "--" would start an SQL comment. For example, "12,
                // 15" stays "12, 15", and "7;x" becomes "7". Null or empty input gives an empty
                // string.
                if (char.IsDigit(ch) || ch == ',' || ch == ' ' || ch == '.'
                    || (ch == '-' && (safeText.Length == 0 || safeText[safeText.Length - 1] != '-')))
                    safeText.Append(ch);
            }

            return safeText.ToString();
        }
    }
}
