/*
 * Data contract types for exchanging JSON keyed by string, each with a serializer built once in
 * its static constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Teldalia.TrafficLane.AI
{
    [DataContract]
    public class RequestJson {

        [DataMember]
        public String FileName { get; set; }

        /// <summary>
        /// Without [DataMember], CheckData and Photo_filename are left out of the JSON; only
        /// FileName is written or read.
        /// </summary>
        public CheckResultItemAI CheckData;

        public String Photo_filename = "";


		public static System.Runtime.Serialization.Json.DataContractJsonSerializer SerializerDic = null;

		static RequestJson() {
			var settings = new System.Runtime.Serialization.Json.DataContractJsonSerializerSettings();
			// Writes dictionaries as a plain JSON object keyed by the string, instead of an array
			// of Key/Value pairs.
			settings.UseSimpleDictionaryFormat = true;
			SerializerDic = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Dictionary<String, List<RequestJson>>), settings);
		}

	}

	[DataContract]
	public class ResultJson {


		[DataMember]
		public String Image_filename { get; set; }

		[DataMember]
		public String result { get; set; }


		public static System.Runtime.Serialization.Json.DataContractJsonSerializer SerializerDic = null;

		static ResultJson() {
			var settings = new System.Runtime.Serialization.Json.DataContractJsonSerializerSettings();
			settings.UseSimpleDictionaryFormat = true;
			// Here each key maps to a single ResultJson, while the request serializer maps each
			// key to a list.
			SerializerDic = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Dictionary<String, ResultJson>), settings);
		}
	}
}
