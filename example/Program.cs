using System;
using System.Data;
using System.IO;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;
using Stubs;

// Looks up insurers through LookUp on the SQL Server stand-in from stubs/: a lookup built as SQL,
// a stored-procedure lookup and a paged lookup.
DataLib dataLib = new DataLib(new SqlServerStandIn(), "VMApp");
// Schema.sql is read from the output directory and must create UXInsuMast before the insert below.
dataLib.ExecuteDataset(CommandType.Text, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
dataLib.ExecuteDataset(CommandType.Text, "INSERT INTO UXInsuMast VALUES (1, 'Life Insurance Corporation', 'LIC', 'www.licindia.in'),"
    + " (2, 'Bralerio Life', 'BRL', 'www.bralerio.com'), (3, 'Care Assurance', 'CAR', 'www.care.com')");
dataLib.ExecuteDataset(CommandType.Text, "CREATE PROCEDURE dbo.spLookUpREInsurer @UserID int AS"
    + " SELECT -1 AS [Select], InsuID AS LookUpID, InsuName AS LookupDescription FROM UXInsuMast WHERE InsuID > @UserID");
// Rows are numbered by InsuName, and page 1 of size 10 takes rows 1 to 10, so Care Assurance (3)
// comes before Life Insurance Corporation (1). The second result counts #TempLookup, which gives 2
// for ids 1 and 3.
dataLib.ExecuteDataset(CommandType.Text, "CREATE PROCEDURE dbo.spLookUpInsurerPaging @PageNo int, @PageSize int AS"
    + " SELECT LookUpID, LookupDescription FROM (SELECT InsuID AS LookUpID, InsuName AS LookupDescription,"
    + " ROW_NUMBER() OVER (ORDER BY InsuName) AS RowNo FROM UXInsuMast WHERE InsuID IN (SELECT LookUpID FROM #TempLookup)) AS P"
    + " WHERE RowNo BETWEEN (@PageNo - 1) * @PageSize + 1 AND @PageNo * @PageSize;"
    + " SELECT COUNT(*) AS TotalRows FROM #TempLookup");

LookUp lookUp = new LookUp();
lookUp.DataLibrary = dataLib;

DBParameters showLic = new DBParameters();
showLic.Add("ShowLic", true);
// The tests' seed shows that ShowLic true leaves insurer 1 out of this list.
Print("INSU_MAST, ShowLic true", lookUp.LookUpData(MILookUpType.INSU_MAST, showLic));

DBParameters user = new DBParameters();
user.Add("UserID", 1);
Print("RE_INSURER for user 1", lookUp.LookUpData(MILookUpType.RE_INSURER, user));

DataTable selected = new DataTable();
selected.Columns.Add("LookUpID", typeof(int));
selected.Rows.Add(1);
selected.Rows.Add(3);
DBParameters page = new DBParameters();
page.Add("PageNo", 1);
page.Add("PageSize", 10);
// The LookUpID values of this view end up in #TempLookup, and the procedure limits the page to
// them.
page.Add("SelectedView", selected.DefaultView);
DataSet pageData = lookUp.LookUpPageData(MILookUpType.LookUpInsurer, page);
Print("LookUpInsurer page 1 of insurers 1 and 3", pageData.Tables[0]);
Print("LookUpInsurer rows in all", pageData.Tables[1]);

// Prints the title and then each row's values joined with " | ".
static void Print(string title, DataTable table)
{
    Console.WriteLine(title + ":");
    foreach (DataRow row in table.Rows)
        Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
}
