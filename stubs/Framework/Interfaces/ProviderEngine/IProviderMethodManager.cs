// Stand-in for the provider engine's client library: the list of providers an engine offers.
namespace Framework.Interfaces.ProviderEngine
{
    public interface IProviderMethodManager
    {
    }
}
