namespace SafePLC.Common.Logger.Interfaces
{
    /// <summary>
    /// Source of ILogger instances; Create(component) names the component whose lines the logger
    /// writes.
    /// </summary>
    public interface ILoggerFactory
    {
        ILogger Create();

        ILogger Create(string component);
    }
}
