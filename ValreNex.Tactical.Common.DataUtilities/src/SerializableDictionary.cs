using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml;
using System.Xml.Serialization;

namespace ValreNex.Tactical.Common.DataUtilities
{
	#region Public Classes, Delegates, Enums, & Interfaces
	#endregion
	
	#region Component To Be Exposed Through XML Web Service
	#endregion	
	
	#region Helper and Support Classes

	//k so why is type safe serializaton so painful?
	//becase ms has a limited nummber of classes that support iserializable directly in the producs
	//so 1) they are not neccesarily serializable, or 2) they don't support recursion(wait, MS of all people to cop 
	//out here, geesh) of containers and non-serliazable objects.  Initially I tackled the problem using a recursive
	//approach, but alas, there were many unexpected behaviors, such as xml doesn't allow you to set the index properties
	//of an array to somehting other than 0-n, so after trying to find a 'hack' to do it, and produce it was going to ruin
	//the generics support...."to hell with the recursion" I said...why not just handle it...and as you can see the result
	//is much cleaner.  

	/// <summary>
	/// This Class Extends Dictionary&lt;TKey,TValue&gt;, Implementing IXmlSerializer.
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue>
		: Dictionary<TKey, TValue>, IXmlSerializable
	{
		#region IXmlSerializable members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		 public void ReadXml( XmlReader reader )
        {
			XmlSerializer keySerializer = new XmlSerializer( typeof( TKey ) );
            XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue ) ); 

			XmlTextReader xmlTextReader = reader as XmlTextReader;
			if (xmlTextReader != null)
			{
				// Only an XmlTextReader can be switched here; other reader types keep whatever DTD
				// setting they were created with.
				if (!xmlTextReader.DtdProcessing.Equals(DtdProcessing.Prohibit))
				{
					xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
				}
			}

			// Must be read before Read() moves off the element; an empty <dictionary/> has no end
			// tag to consume, so returning early keeps the reader in position.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();

			//if the original element was an empty element (since it
			//contains some attributes), you don't have an EndElement
			//so you don't need to move to the next node.
			if (wasEmpty)
			{
				return;
			}
			else
			{
				while (reader.NodeType != XmlNodeType.EndElement)
				{
					// Expects the exact layout written by WriteXml: item, then key, then value;
					// any other order or element name throws XmlException.
					reader.ReadStartElement("item");

					reader.ReadStartElement("key");
					TKey key = (TKey)keySerializer.Deserialize(reader);
					reader.ReadEndElement();

					reader.ReadStartElement("value");
					TValue value = (TValue)valueSerializer.Deserialize(reader);
                    reader.ReadEndElement();

                    // Add throws when the XML holds the same key twice.
                    this.Add(key, value);

					reader.ReadEndElement();
					// Skips whitespace between items so the EndElement check in the loop condition
					// sees the next real node.
					reader.MoveToContent();
				}
			}

			reader.ReadEndElement();
        }

		public void WriteXml(XmlWriter writer)
        {            
        	XmlSerializer keySerializer = new XmlSerializer( typeof( TKey ) );
            XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue ) );

			XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
			// The empty prefix/namespace pair stops the serializer from writing xmlns:xsi and
			// xmlns:xsd on every key and value.
			namespaces.Add("","");

			// Items come out in the dictionary's enumeration order; ReadXml relies on no
			// particular order.
			foreach (TKey key in this.Keys)
			{
				writer.WriteStartElement("item");

				writer.WriteStartElement("key");
				keySerializer.Serialize(writer, key, namespaces);
                writer.WriteEndElement();

	
				writer.WriteStartElement("value");
				TValue val = this[key];
				valueSerializer.Serialize(writer, val, namespaces);
		
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
	}	//end SerializableDictionary Class definition

	#endregion

	#endregion
}
