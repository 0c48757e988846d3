// Stand-in for the provider engine's client library: serializes provider parameters.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Framework.Common.ProviderEngine
{
    /// <summary>
    /// Writes provider parameters as one XML text: a Payload element holding each parameter in
    /// order, each written by the data contract serializer of its type hint.
    /// </summary>
    public class PayloadXml
    {
        public const string RootElementName = "Payload";

        /// <summary>
        /// Returns null when the parameters and type hints are missing or do not match one to one.
        /// </summary>
        public string Serialize(object[] parameters, Type[] typeHints)
        {
            if (parameters == null || typeHints == null || parameters.Length != typeHints.Length)
            {
                return null;
            }

            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement(RootElementName);
                for (int i = 0; i < parameters.Length; i++)
                {
                    new DataContractSerializer(typeHints[i]).WriteObject(writer, parameters[i]);
                }

                writer.WriteEndElement();
            }

            return text.ToString();
        }
    }
}
