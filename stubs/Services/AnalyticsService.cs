// Stand-in for the analytics service: it takes what it is started with and sent, and nothing
// leaves the program.
namespace Services
{
    public static class AnalyticsService
    {
        public static void Initialize()
        {
        }

        public static void SendResourceEvent(string flow, string source, string itemId, int amount, string resourceId)
        {
        }
    }
}
