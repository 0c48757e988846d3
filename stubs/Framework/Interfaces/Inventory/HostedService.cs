// Stand-in for the provider engine's client library: where a service is hosted.
namespace Framework.Interfaces.Inventory
{
    /// <summary>
    /// The binding (a <see cref="BindingType"/> name), server, port and endpoint of a service.
    /// </summary>
    public class HostedService
    {
        public string Binding { get; set; }

        public string ServerName { get; set; }

        public ushort Port { get; set; }

        public string EndpointName { get; set; }
    }
}
