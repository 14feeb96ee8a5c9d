namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// The exception the reports throw, wrapping the system exception that caused it.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
