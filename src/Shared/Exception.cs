namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// An error of the application services, with its cause inside
    /// </summary>
    public class Exception : System.Exception
    {
        /// <summary>Constructor</summary>
        public Exception(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
