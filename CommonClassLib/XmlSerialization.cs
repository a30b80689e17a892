/*
 * Converts objects of a type T to XML text and back with XmlSerializer, working through in-memory
 * streams and readers.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CommonClassLib
{
    public class XmlSerialization
    {
        public static T DeSerialize<T>(string xml)
        {
            try
            {
                using (StringReader stringReader = new StringReader(xml))
                {
                    XmlSerializer xmldes = new XmlSerializer(typeof(T));
                    return (T)xmldes.Deserialize(stringReader);

                }
            }
            catch
            {                
                // Any failure, such as null or malformed input, returns default(T), so callers get
                // null for reference types and cannot tell the failure apart from a null result.
                return default(T);
            }
        }

        public static String Serializer<T>(T t)
        {
            MemoryStream stream = new MemoryStream();
            XmlSerializer xml = new XmlSerializer(typeof(T));

            try
            {
                xml.Serialize(stream, t);
            }
            catch (InvalidOperationException)
            {
                throw;
            }

            // Serialize leaves the position at the end, so without rewinding, ReadToEnd would
            // return an empty string.
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream);
            // Strips the xsi and xsd namespace declarations that XmlSerializer writes on the root
            // element, matching only this exact text.
            return sr.ReadToEnd().Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", string.Empty);

        }
    }
}
