/*
 * Exception that reports a stack trace string supplied by the caller instead of the trace from
 * where it was thrown.
 */
namespace Veldalin.Plugins
{
    public class WebException : Exception
    {
        private readonly string _stackTrace;

        public WebException(string message, string stackTrace) : base(message)
        {
            _stackTrace = stackTrace;
        }

        public override string StackTrace => _stackTrace;
    }
}
