// Stands in for the host API's Agilent.SeriesM80XX.Api.Logging.LogManager (not served): hands out the
// host's one logger.
namespace Agilent.SeriesM80XX.Api.Logging
{
    public static class LogManager
    {
        private static readonly ILogger s_Logger = new Logger();

        public static ILogger GetLogger()
        {
            return s_Logger;
        }
    }
}
