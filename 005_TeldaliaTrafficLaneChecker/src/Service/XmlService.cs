/*
 * Writes an object to a file as XML text, and reads a file back as a T.
 */
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.Utility.IO.Serializers;
using System.IO;

namespace Teldalia.TrafficLane.Checker.Service
{
    /// <summary>
    /// XMLファイルへのシリアライズとデシリアライズ
    /// </summary>
    public class XmlService
    {
        public XmlSerializeResponse Put(XmlSerializeRequest request)
        {
            // dynamic: the serializer is made for the object's own type, not for object.
            string xml = TextSerializer.ToXml((dynamic)request.SerializableObject);
            // Replaces any existing file and writes it as UTF-16 (Encoding.Unicode); ReadAllText
            // in Get detects that encoding from the byte order mark.
            File.WriteAllText(request.XmlFilePath, xml, System.Text.Encoding.Unicode);
            return new XmlSerializeResponse();
        }

        public XmlDeserializeResponse<T> Get<T>(XmlDeserializeRequest<T> request)
        {
            return new XmlDeserializeResponse<T>
            {
                DeserializedObject = TextSerializer.FromXml<T>(File.ReadAllText(request.XmlFilePath)),
            };
        }
    }
}
