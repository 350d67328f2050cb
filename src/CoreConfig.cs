namespace Eco.Welbeto
{
    public class CoreConfig
    {
        // events the loggers record
        public enum LogEventType
        {
            Login,

            Logout,
        }
    }
}
