// Stand-in for the provider engine's client library: the quality of a sample.
namespace Framework.Interfaces.CommonDataStructures
{
    public enum DataQuality
    {
        Unknown = 0,
        Good,
        Bad
    }
}
