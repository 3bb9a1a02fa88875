using System.Collections.Generic;

namespace PriroTia.Common
{
    /// <summary>
    /// An event posted through Log.PostEvent.
    /// </summary>
    public class Event
    {
        public string Message { get; set; }
        public string Source { get; set; }
        public LogLevel Level { get; set; }
        public IEnumerable<string> Tags { get; set; }
    }
}
