using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;
using Stubs;
using Xunit;

public class LookUpTests
{
    private readonly DataLib dataLib = new DataLib(new SqlServerStandIn(), "VMApp");
    private readonly LookUp lookUp = new LookUp();
    private readonly string dueDate = new DateTime(2026, 3, 15).ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture);

    public LookUpTests()
    {
        lookUp.DataLibrary = dataLib;
        Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
        Run("INSERT INTO UXInsuMast VALUES (1, 'Life Insurance Corporation', 'LIC', 'lic'), (2, 'Bralerio Life', 'BRL', 'brl'), (7, 'Care Assurance', 'CAR', 'car');"
            + " INSERT INTO UXProdMast VALUES (10, 1, 'Jeevan', 'JV', 'T', 0), (20, 2, 'Growth Plan', 'GP', 'U', 1), (30, 7, 'Care Shield', 'CS', 'T', 0), (40, 7, 'Care Wealth', 'CW', 'U', 1);"
            + " INSERT INTO UXProdGrouNameMapp VALUES (30, 4), (30, 9), (40, 4);"
            + " INSERT INTO UXPolicy VALUES (100, 20, 2), (101, 30, 7), (102, 40, 7), (103, 30, 7);"
            + " INSERT INTO vwInsuProdRide VALUES (30, 1, 'Accident', 'AC', 'a'), (40, 2, 'Waiver', 'WV', 'w');"
            + " INSERT INTO vwULIPFundStatusGet VALUES (101), (102);"
            + " INSERT INTO SXProdCashFlowMast VALUES (1, 30, 'Yearly'), (2, 40, 'Monthly');"
            + " INSERT INTO UXPremDepo VALUES (500, 101, 'NEW', NULL), (501, 102, 'REN', NULL);"
            + " INSERT INTO UXCommReceivable VALUES (600, 500, @p0, 1000, 1, 50, 0, ''), (601, 500, 'other', 1000, 2, 40, 0, ''), (602, 501, @p0, 900, 1, 30, 0, '');"
            + " INSERT INTO UXCommBillMast VALUES (900);"
            + " INSERT INTO UXCommReceived VALUES (700, 600, 900, NULL, 50, 1, 0), (701, 601, 900, NULL, 40, 1, 0), (702, 602, 900, 1, 30, 1, 0);"
            + " INSERT INTO UXCommTolerance VALUES (7, 0, 1, 0)", dueDate);
    }

    private void Run(string sql, params object[] values)
    {
        using (IDbCommand command = dataLib.GetConnection().CreateCommand())
        {
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Takes the arguments as name-value pairs. An odd count fails at index i + 1, and a name that
    /// is not a string fails the cast.
    /// </summary>
    private static DBParameters Parameters(params object[] namesAndValues)
    {
        DBParameters parameters = new DBParameters();
        for (int i = 0; i < namesAndValues.Length; i += 2)
            parameters.Add((string)namesAndValues[i], namesAndValues[i + 1]);
        return parameters;
    }

    /// <summary>
    /// Returns the column's values in row order as objects, so that Assert.Equal compares them one
    /// by one. SQLite integers come back as long, which is why the expected values are written as
    /// 2L.
    /// </summary>
    private static object[] Column(DataTable table, string name)
    {
        return table.Rows.Cast<DataRow>().Select(row => row[name]).ToArray();
    }

    private DataTable LookUpData(MILookUpType kind, params object[] namesAndValues)
    {
        return lookUp.LookUpData(kind, Parameters(namesAndValues));
    }

    [Fact]
    public void InsurerAndProductListsBuiltAsSql()
    {
        Assert.Equal(new object[] { 2L, 7L }, Column(LookUpData(MILookUpType.INSU_MAST, "ShowLic", true), "LookUpID"));
        Assert.Equal(new object[] { 2L, 7L, 1L }, Column(LookUpData(MILookUpType.INSU_MAST, "ShowLic", false), "LookUpID"));
        // The unknown parameter Ignored does not change the result.
        Assert.Equal(new object[] { "brl", "car", "lic" }, Column(LookUpData(MILookUpType.INSU_LIST, "Ignored", 1), "WebSite"));
        // The id list is reduced to digits and separators: "7;x" selects as 7.
        Assert.Equal(new object[] { 30L, 40L, 20L }, Column(LookUpData(MILookUpType.PROD_MAST, "InsuID", "2,7;x"), "LookUpID"));
        Assert.Equal(new object[] { 30L }, Column(LookUpData(MILookUpType.PRODUCT, "InsuID", "7", "ProductCategory", "4,9"), "LookUpID"));
    }

    [Fact]
    public void PolicyLookupsBuiltAsSql()
    {
        Assert.Equal(new object[] { "Waiver" }, Column(LookUpData(MILookUpType.POLI_RIDER_DATA_GET, "ProdID", "40"), "RideName"));
        // Of the fund-status rows 101 and 102, only the one for the requested policy comes back.
        Assert.Equal(new object[] { 102L }, Column(LookUpData(MILookUpType.POLI_FUND_STATUS, "PoliKey", 102), "PoliKey"));
        // Product 30's rule is Yearly, while product 40 has Monthly.
        Assert.Equal(new object[] { "Yearly" }, Column(LookUpData(MILookUpType.CASH_FLOW_RULE, "Product", 30), "LookupDescription"));
    }

    [Fact]
    public void CommissionLookupsBuiltAsSql()
    {
        // The due date goes into the SQL in English month names whatever the culture.
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        // Receivable 601 has the same deposit 500 (policy 101) but its due date is 'other'.
        // Receivable 602 belongs to deposit 501, which is policy 102. So only 600 matches.
        Assert.Equal(new object[] { 600L }, Column(LookUpData(MILookUpType.COMM_RECV_OPEN, "PoliKey", 101, "DueDate", new DateTime(2026, 3, 15)), "ReceivableID"));
        // "--" would comment out the due date filter.
        Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => LookUpData(MILookUpType.COMM_RECV_OPEN, "PoliKey", "101--", "DueDate", new DateTime(2026, 3, 15)));

        // In Add mode, received rows 700 and 701 belong to bill 900 through policy 101's deposit,
        // while 702 belongs to policy 102. The sort is there because the row order is not fixed.
        DataTable added = LookUpData(MILookUpType.COMM_RECON_FOR_BILL_POLICY, "Mode", "Add", "ReceivedID", "", "CommBillID", 900, "PoliKey", 101);
        Assert.Equal(new object[] { 700L, 701L }, Column(added, "ReceivedID").OrderBy(id => id).ToArray());
        Assert.Equal(new object[] { false, false }, Column(added, "Select"));

        // In Edit mode only the named received row comes back, and it is marked as selected.
        DataTable edited = LookUpData(MILookUpType.COMM_RECON_FOR_BILL_POLICY, "Mode", "Edit", "ReceivedID", 702, "CommBillID", "", "PoliKey", "");
        Assert.Equal(new object[] { 702L }, Column(edited, "ReceivedID"));
        Assert.Equal(new object[] { true }, Column(edited, "Select"));
    }

    [Fact]
    public void ComboListsSendTheirCategory()
    {
        Run("CREATE PROCEDURE dbo.SpLookUpSXCombData @Category varchar(50) AS SELECT @Category AS Category");

        // A null parameter set is accepted for this lookup, and the echoed category shows what was
        // sent.
        Assert.Equal(new object[] { "Policy Status" }, Column(lookUp.LookUpData(MILookUpType.POLICY_STATUS_LIST, null), "Category"));
    }

    [Fact]
    public void StoredProcedureLookups()
    {
        Run("CREATE PROCEDURE spLookUpCommon @Id int, @Name varchar(10) AS SELECT @Id AS Id, @Name AS Name");
        Run("CREATE PROCEDURE spLookUpGroupCodes @Codes varchar(100) AS SELECT @Codes AS Codes");
        Run("CREATE PROCEDURE spLookUpREInsurer @UserID int AS SELECT 0 AS [Select], @UserID AS UserID UNION ALL SELECT -1, @UserID");
        Run("CREATE PROCEDURE spLookUpREAgencyWithVMPro @UserID int AS SELECT -1 AS [Select], @UserID AS UserID");

        // The quote in "A'B" comes back intact after passing through the EXECUTE text.
        DataRow common = LookUpData(MILookUpType.COMMON, "Id", 5, "Name", "A'B").Rows[0];
        Assert.Equal(new object[] { 5L, "A'B" }, common.ItemArray);

        DataTable ids = new DataTable();
        ids.Columns.Add("LookUpID", typeof(int));
        ids.Rows.Add(3);
        ids.Rows.Add(7);
        ids.Rows.Add(9);
        // The view's three LookUpID values arrive at the procedure as the single string "3,7,9".
        Assert.Equal(new object[] { "3,7,9" }, Column(LookUpData(MILookUpType.GROUP_CODES, "Codes", ids.DefaultView), "Codes"));

        // The procedure's Select values 0 and -1 come back as false and true.
        Assert.Equal(new object[] { false, true }, Column(LookUpData(MILookUpType.RE_INSURER, "UserID", 5), "Select"));

        // ShowLic is not passed to the procedure, which takes @UserID only. The procedure's -1 is
        // read as true.
        DataRow agency = LookUpData(MILookUpType.RE_AGENCY, "UserID", 5, "ShowLic", true).Rows[0];
        Assert.Equal(new object[] { true, 5L }, agency.ItemArray);
    }

    [Fact]
    public void LookupWithoutParameters()
    {
        // The call without parameters returns the same three products as the filtered call, and
        // product 10 of insurer 1 is not among them.
        Assert.Equal(new object[] { 30L, 40L, 20L }, Column(lookUp.LookUpData(MILookUpType.PROD_MAST), "LookUpID"));
    }

    [Fact]
    public void PagedLookups()
    {
        // The procedure returns #TempLookup sorted, together with its PageNo argument, so the test
        // can see which ids and which page number arrived.
        Run("CREATE PROCEDURE spLookUpInsurerPaging @PageNo int AS"
            + " SELECT LookUpID FROM #TempLookup ORDER BY LookUpID; SELECT @PageNo AS PageNo");
        DataTable selected = new DataTable();
        selected.Columns.Add("LookUpID", typeof(int));
        selected.Rows.Add(7);
        selected.Rows.Add(2);

        // FilterTable is not sent: the procedure takes one argument only.
        DataSet first = lookUp.LookUpPageData(MILookUpType.LookUpInsurer, Parameters("PageNo", 1, "FilterTable", "UXInsuMast", "SelectedView", selected.DefaultView));
        Assert.Equal(2, first.Tables.Count);
        Assert.Equal(new object[] { 2L, 7L }, Column(first.Tables[0], "LookUpID"));
        Assert.Equal(new object[] { 1L }, Column(first.Tables[1], "PageNo"));

        // After row 7 is removed, the second call returns only id 2, so the temp table holds the
        // current view's rows and none left over from the first call.
        selected.Rows.RemoveAt(0);
        DataSet second = lookUp.LookUpPageData(MILookUpType.LookUpInsurer, Parameters("PageNo", 2, "SelectedView", selected.DefaultView));
        Assert.Equal(new object[] { 2L }, Column(second.Tables[0], "LookUpID"));
    }

    [Fact]
    public void FailingLookupsAreWrappedWithTheirCause()
    {
        // Dropping the table makes the lookup built as SQL fail inside the database.
        Run("DROP TABLE UXInsuMast");

        Bralerio.AppServices.Exception.Exception query = Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => lookUp.LookUpData(MILookUpType.INSU_LIST));
        Assert.StartsWith("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.LookUp.GetLookUpQueryBased() ", query.Message);
        // The inner exception keeps the database error, which names the missing table.
        Assert.Contains("UXInsuMast", query.InnerException.Message);

        Bralerio.AppServices.Exception.Exception procedure = Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => lookUp.LookUpData(MILookUpType.NAV));
        Assert.StartsWith("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI.LookUp.GetLookUpSpBased() ", procedure.Message);
        Assert.Contains("spLookUpNAV", procedure.InnerException.Message);
    }
}
