using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.MI
{
    /// <summary>
    /// Looks up the data of the MI(Management Information) module
    /// </summary>
    public interface ILookUpDAL
    {
        /// <summary>The lookup records in a DataTable</summary>
        DataTable LookUpData(MILookUpType lookUpType, DBParameters parameters);

        /// <summary>The lookup records in a DataSet, a table for each result</summary>
        DataSet LookUpPageData(MILookUpType lookUpType, DBParameters parameters);

        /// <summary>The lookup records in a DataTable, without parameters</summary>
        DataTable LookUpData(MILookUpType lookUpType);
    }
}
