// Stand-in for the Android native plugin's result templates (SA.Foundation.Templates; outside code,
// not available here): a result is succeeded unless it carries an error.
namespace SA.Foundation.Templates
{
    public class SA_Error
    {
        public SA_Error(int code, string message) { FullMessage = code + "::" + message; }

        public string FullMessage { get; private set; }

        public override string ToString() { return FullMessage; }
    }

    public class SA_Result
    {
        public SA_Result() { }

        public SA_Result(SA_Error error) { Error = error; }

        public SA_Error Error { get; private set; }

        public bool IsSucceeded { get { return Error == null; } }
    }
}
