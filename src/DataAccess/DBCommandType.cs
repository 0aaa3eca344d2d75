namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// How a lookup reaches the database
    /// </summary>
    public enum DBCommandType
    {
        /// <summary>No stored procedure: the built SQL text is run</summary>
        Unused,
        /// <summary>A stored procedure of the application database is run</summary>
        StoredProcedure
    }
}
