/*
 * Turns the results of a finished provider request into client objects. Both GetProviderResults
 * methods build a ClaimCheck from the request token, fetch the result message from the channel and
 * dispose it when done. The compressed path reads the body as a string, Decompress turns it into
 * text, and ProcessResponse parses that text into TransportDataObject rows. The availability path
 * deserializes the body directly into a DeviceTopicAvailability.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;
using Framework.Common.ServiceModel;
using Framework.Interfaces.CommonDataStructures;
using Framework.Interfaces.Extract;
using Framework.Interfaces.ProviderEngine;
using System.Globalization;

namespace JaldeMex.ETL.PseProviderClientLogic
{
    public static class ProviderResultsUtilities
    {
        public static TransportDataObject GetProviderResultsAsTransportDataObjectCompressed(RequestDescription requestDescription,
            CommunicationClientHost<IRequest> requestHandler)
        {
            if (requestDescription == null)
            {
                throw new ArgumentNullException("requestDescription", "Parameter requestDescription cannot be null.");
            }

            if (requestHandler == null)
            {
                throw new ArgumentNullException("requestHandler", "Parameter requestHandler cannot be null.");
            }

            string requestToken = requestDescription.RequestToken;
            var claimCheck = new ClaimCheck { RequestToken = requestToken };

            // NOTE: per the method below own and manage the returned IDisposable.
            using (Message response = requestHandler.Channel.GetResults(claimCheck))
            {
                // NOTE: per the method below own and manage the returned IDisposable.
                XmlDictionaryReader xdr = response.GetReaderAtBodyContents();
                // The body reader is wrapped in a new SOAP 1.1 message so that GetBody<string> can
                // read the whole body as one string.
                using (Message normalized = Message.CreateMessage(
                    MessageVersion.Soap11, "newAction", xdr))
                {
                    string compressedText = normalized.GetBody<string>();
                    string rawText = Decompress(compressedText);
                    long valuesCount;
                    return ProcessResponse(rawText, out valuesCount);
                }
            }
        }

        public static DeviceTopicAvailability GetProviderResultsAsClientDeviceTopicAvailability(RequestDescription requestDescription,
            CommunicationClientHost<IRequest> requestHandler)
        {
            if (requestHandler == null)
            {
                throw new ArgumentNullException("requestHandler", "Parameter requestHandler cannot be null");
            }

            if (requestDescription == null)
            {
                throw new ArgumentNullException("requestDescription", "Parameter requestDescription cannot be null");
            }

            DeviceTopicAvailability deviceTopicAvailability;
            string requestToken = requestDescription.RequestToken;
            var claimCheck = new ClaimCheck { RequestToken = requestToken };
            // NOTE: per the method below own and manage the returned IDisposable.
            using (Message response = requestHandler.Channel.GetResults(claimCheck))
            {
                // NOTE: per the class MessageBuffer own and manage the returned IDisposable.
                MessageBuffer bufferCopy = response.CreateBufferedCopy(Int32.MaxValue);
                // The body is read from a buffered copy while the response is still open, before
                // the using block disposes it.
                deviceTopicAvailability = bufferCopy.CreateMessage().GetBody<DeviceTopicAvailability>();
            }

            return deviceTopicAvailability;
        }

        /// <summary>
        /// Expects base64 text whose first four bytes hold the uncompressed length as an Int32,
        /// followed by GZip data. For example, a prefix of 10 sizes the output buffer at 10 bytes.
        /// </summary>
        public static string Decompress(string compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                // A decoded buffer shorter than four bytes makes ToInt32 throw, and a negative
                // length fails when the array is allocated.
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                // Rewinds after the write so that GZipStream reads the compressed bytes from their
                // start.
                memoryStream.Position = 0;
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {

                    // Reads repeat until the buffer is full or the stream ends; any bytes not
                    // filled stay zero and are decoded as NUL characters.
                    int offset = 0;
                    int read;
                    while (offset < buffer.Length && (read = gzipStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                    return Encoding.UTF8.GetString(buffer);
                }
            }
        }

        /// <summary>
        /// Parses text of the form device#topic^ticks,value,quality^...#topic^...|device#... where
        /// each '^' segment after a topic is one sample. For example, "5#7^100,1.5,0" adds one row
        /// for device 5 and topic 7, at tick 100, with value 1.5.
        /// </summary>
        private static TransportDataObject ProcessResponse(string data, out long valuesCount)
        {
            string[] sampleSets = data.Split('|');
            var transportDataObject = new TransportDataObject();
            int count = 0;
            foreach (string sampleSet in sampleSets)
            {
                string[] parts = sampleSet.Split('#');
                // The device and topic ids are converted to long only when a sample row is added,
                // so a device part with no samples is never converted.
                string deviceId = parts.First();
                for (int i = 1; i < parts.Count(); i++)
                {
                    string[] dataParts = parts[i].Split('^');
                    string topicId = dataParts.First();
                    for (int j = 1; j < dataParts.Count(); j++)
                    {
                        string[] sampleData = dataParts[j].Split(',');

                        DataQuality dataQuality;
                        // Quality is the third comma field, and Enum.TryParse accepts a member
                        // name or a number. A sample with fewer than three fields throws
                        // IndexOutOfRangeException before this point is reached.
                        if (!Enum.TryParse(sampleData[2], out dataQuality))
                        {
                            string message = string.Format(CultureInfo.InvariantCulture, "Could not successfully parse string to retrieve a DataQuality value. The parsed string was {0}.", sampleData[2]);
                            throw new ArgumentException(message);
                        }

                        // Ticks are taken as UTC DateTime ticks. The value is parsed with the
                        // invariant culture.
                        transportDataObject.AddRow(
                            Convert.ToInt64(deviceId), Convert.ToInt64(topicId),
                            new Timestamp(new DateTime(Convert.ToInt64(sampleData[0]), DateTimeKind.Utc)),
                            double.Parse(sampleData[1], CultureInfo.InvariantCulture), dataQuality);
                        count++;
                    }
                }
            }

            // valuesCount ends as the number of rows added. Here it is 1 for the example above.
            valuesCount = count;
            return transportDataObject;
        }
    }
}
