// Stand-in for the provider engine's client library: the states of a submitted request.
namespace Framework.Interfaces.ProviderEngine
{
    public enum RequestState
    {
        Unknown = 0,
        Pending,
        Complete,
        Failed,
        CancelRequested
    }
}
