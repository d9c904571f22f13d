/*
 * Request and response pair for writing an object to an XML file path; the response type has no
 * members.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class XmlSerializeRequest : IReturn<XmlSerializeResponse>
    {
        /// <summary>
        /// シリアライズするオブジェクト
        /// </summary>
        public object SerializableObject { get; set; }

        /// <summary>
        /// XMLファイルのファイルパス
        /// </summary>
        public string XmlFilePath { get; set; }
    }

    public class XmlSerializeResponse
    {
    }
}
