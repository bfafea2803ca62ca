/*
 * Static wrappers over Json.NET: Parse deserializes a response body into Many, and ToString
 * serializes any object to JSON text.
 */
using Pelrovel.Business.Model;
using Newtonsoft.Json;

namespace Pelrovel.Business
{
    /// <summary>
    /// Summary description for JsonParser
    /// </summary>
    public class JsonParser
    {

        public static Many Parse(string body)
        {
            return JsonConvert.DeserializeObject<Many>(body);
        }


        public static string ToString(object o)
        {
            return JsonConvert.SerializeObject(o);
        }
    }
}
