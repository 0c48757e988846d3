using log4net;

namespace JaldeMex.ETL.Core
{
    /// <summary>
    /// This interface is implemented by a LogImpl class to combine both the "ICustomerLog" behavior and behavior of the
    /// workbench (thick client) logs. The utility of this interface is that it allows the underlying logger, if it is a 
    /// ConsoleLog for example, to utilize both system and customer log messages. 
    /// </summary>
    public interface ICustomerLog : ILog
    {
        void Log(object message);

        void Log(object message, System.Exception t);
        
        void LogFormat(string format, params object[] args);

        bool IsCustomerLogEnabled { get; }
    }
}
