// Stand-in for the provider engine's client library: writes a request's serialized parameters
// as a message body.
using System.IO;
using System.ServiceModel.Channels;
using System.Xml;

namespace Framework.Common
{
    /// <summary>
    /// Message body made of an XML text (the output of <see cref="ProviderEngine.PayloadXml"/>).
    /// </summary>
    public class ResultBodyWriter : BodyWriter
    {
        private readonly string _xml;

        public ResultBodyWriter(string xml)
            : base(true)
        {
            _xml = xml;
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(_xml)))
            {
                writer.WriteNode(reader, true);
            }
        }
    }
}
