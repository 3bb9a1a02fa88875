namespace PriroTia.Games
{
    /// <summary>
    /// A pair of messages for one error: a friendly one for viewers and a technical one for logs.
    /// Either can be a fixed text or built from the arguments given when it is read; with one
    /// message given, it serves as both.
    /// </summary>
    public class ErrorMessage
    {
        public delegate string MessageSource(object[] parameters);

        public static readonly ErrorMessage Unknown = new ErrorMessage("An unknown error occurred.");

        private readonly MessageSource _friendly;
        private readonly MessageSource _technical;

        public ErrorMessage(string friendly) : this(friendly, friendly) { }
        public ErrorMessage(string friendly, string technical) : this(_ => friendly, _ => technical) { }
        public ErrorMessage(string friendly, MessageSource technical) : this(_ => friendly, technical) { }
        public ErrorMessage(MessageSource message) : this(message, message) { }

        private ErrorMessage(MessageSource friendly, MessageSource technical)
        {
            _friendly = friendly;
            _technical = technical;
        }

        public string Friendly(params object[] parameters) => _friendly(parameters);
        public string Technical(params object[] parameters) => _technical(parameters);

        /// <summary>
        /// These return a new message, so the shared catalogue entry is never changed.
        /// </summary>
        public ErrorMessage WithFriendly(string message) => new ErrorMessage(_ => message, _technical);
        public ErrorMessage WithFriendly(MessageSource message) => new ErrorMessage(message, _technical);
        public ErrorMessage WithTechnical(string message) => new ErrorMessage(_friendly, _ => message);
        public ErrorMessage WithTechnical(MessageSource message) => new ErrorMessage(_friendly, message);
    }
}
