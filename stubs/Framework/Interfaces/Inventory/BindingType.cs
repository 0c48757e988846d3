// Stand-in for the provider engine's client library: the kinds of service binding.
namespace Framework.Interfaces.Inventory
{
    public enum BindingType
    {
        netTcp
    }
}
