/*
 * Request and response pair for reading an XML file into a T; IReturn ties the path-carrying
 * request to its result.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class XmlDeserializeRequest<T> : IReturn<XmlDeserializeResponse<T>>
    {
        /// <summary>
        /// XMLファイルのファイルパス
        /// </summary>
        public string XmlFilePath { get; set; }
    }

    public class XmlDeserializeResponse<T>
    {
        /// <summary>
        /// デシリアライズしたオブジェクト
        /// </summary>
        public T DeserializedObject { get; set; }
    }
}
