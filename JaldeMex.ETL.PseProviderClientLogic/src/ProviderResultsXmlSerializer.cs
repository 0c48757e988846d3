/*
 * Deserializes XML from the reader with an XmlSerializer built for the given type and extra types,
 * then casts the result to T.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    public class ProviderResultsXmlSerializer<T>
    {
        public T Deserialize(Type type, Type[] extraTypes, TextReader textReader)
        {
            var xs = new XmlSerializer(type, extraTypes);
            return (T)xs.Deserialize(textReader);
        }
    }
}
