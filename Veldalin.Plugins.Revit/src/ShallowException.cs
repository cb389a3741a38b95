/*
 * Exception whose StackTrace reports the call stack captured by Environment.StackTrace at
 * construction, so it has a trace even if never thrown. That trace includes the constructor frame.
 */
namespace Veldalin.Plugins
{
    public class ShallowException : Exception
    {
        private readonly string _stackTrace;

        public ShallowException()
        {
            _stackTrace = Environment.StackTrace;
        }

        public ShallowException(string message) : base(message)
        {
            _stackTrace = Environment.StackTrace;
        }

        public ShallowException(string message, Exception innerException) : base(message, innerException)
        {
            _stackTrace = Environment.StackTrace;
        }

        public override string StackTrace => _stackTrace;
    }
}
