// Stand-in for the SDK's analytics service: nothing is sent; it keeps the events logged, in order.
using System.Collections.Generic;

namespace TabTale.Analytics
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed);
        void EndLogEvent(string eventName, Dictionary<string, object> parameters);
    }

    public class AnalyticsService : IAnalyticsService
    {
        public class Entry
        {
            public string Name;
            public Dictionary<string, object> Parameters;
            public bool Timed;
            public bool Ended;
        }

        public List<Entry> Events { get; } = new List<Entry>();

        public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed)
        {
            Events.Add(new Entry { Name = eventName, Parameters = parameters, Timed = timed });
        }

        public void EndLogEvent(string eventName, Dictionary<string, object> parameters)
        {
            Events.Add(new Entry { Name = eventName, Parameters = parameters, Ended = true });
        }
    }
}
