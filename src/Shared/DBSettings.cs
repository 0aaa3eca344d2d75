namespace Bralerio.Shared
{
    /// <summary>
    /// The names that go into the three-part names database.owner.object
    /// </summary>
    public static class DBSettings
    {
        /// <summary>Name of the system database</summary>
        public static string SysDBName = "VMSys";

        /// <summary>Owner of the database objects</summary>
        public static string DBObjectOwner = "dbo";

        /// <summary>Name of the application database in use</summary>
        public static string AppDBName(string dbInUse)
        {
            return dbInUse;
        }
    }
}
