using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.Shared.VMGold.MI;
using Bralerio.Shared;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MI
{
	#region Documentation
	#region --Narrative Description--
	///<summary>
	///	This class contains the methods which gets the MI type look up data both
	///	dataset and data table object.
	///</summary>
	#endregion
	#endregion

	#region class Definition Starts

	/// <summary>
	///	This Class would be used for looking up the data in the MI(Management Information) module
	/// </summary>
	public class LookUp : ILookUpDAL
	{
		#region Variable Definition starts
		
		/// <summary>
		/// Starts null and is only set through DataLibrary; every lookup hands this helper to a new
		/// worker, so it must be assigned before any lookup method is called.
		/// </summary>
		DataLib dataLibrary=null;
		/// <summary>
		/// DataLibrary
		/// </summary>
		public DataLib DataLibrary
		{
			get
			{
				return dataLibrary;
			}
			set
			{
				dataLibrary = value;
			}
		}
		/// <summary>Constructor</summary>
		public LookUp()
		{
		}
		#endregion
		#region Methods Definition starts

		///<summary>
		///	This function used to get the LookupType's data
		/// (generic function).
		///</summary>
		///<param name="lookUpType">
		///	looking type of the data
		///</param>
		///<param name="parameters">
		/// parameters for stored procedure
		///</param>
		///<returns>
		///	The lookup records in a DataTable.
		///</returns>
		public DataTable LookUpData(MILookUpType lookUpType, DBParameters parameters)
		{
			// A new worker is built per call and given the shared helper before use; the worker
			// does not hold a helper of its own.
			LookUpItem _lookupItem=new LookUpItem();
			_lookupItem.DataLibrary = dataLibrary;
			return _lookupItem.LookUpData (lookUpType, parameters);
		}

		///<summary>
		///	This function used to get the LookupType's data
		/// (generic function).
		///</summary>
		///<param name="lookUpType">
		///	looking type of the data
		///</param>
		///<param name="parameters">
		/// parameters for stored procedure
		///</param>
		///<returns>
		///	The lookup records in a DataSet.
		///</returns>
		public DataSet LookUpPageData(MILookUpType lookUpType, DBParameters parameters)
		{
			// The paged lookup uses its own worker class and returns a DataSet rather than a
			// DataTable, so callers read tables from the set.
			LookupPageItem _lookupPageItem=new LookupPageItem();
			_lookupPageItem.DataLibrary = dataLibrary;
			return _lookupPageItem.LookUpPageData(lookUpType,parameters);
		}
		
		
		///<summary>
		///	This function used to get the LookupType's data
		/// (generic function).
		///</summary>
		///<param name="lookUpType">
		///	looking type of the data
		///</param>
		///<returns>
		///	The lookup records in a DataTable.
		///</returns>
		public DataTable LookUpData(MILookUpType lookUpType)
		{
			// Same path as the two-argument overload, with null passed as the stored procedure
			// parameters, so a lookup type that needs parameters should use the other overload.
			LookUpItem _lookupItem=new LookUpItem();
			_lookupItem.DataLibrary = dataLibrary;
			return _lookupItem.LookUpData (lookUpType,null);
		}
		#endregion
	}
	#endregion
}
