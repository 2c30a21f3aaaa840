/*
 * JSON envelope for a request. Body is itself a JSON string, so DeserializeBody parses it a second
 * time into the requested type, as Service does for LogonRequest.
 */
using Newtonsoft.Json;

namespace Ixrebex.NativeClientCore.Messages
{
    public class Message
    {
        public static Message FromString(string message)
        {
            return JsonConvert.DeserializeObject<Message>(message);
        }

        public string Method { get; set; }
        public string Body { get; set; }

        public T DeserializeBody<T>()
        {
            return JsonConvert.DeserializeObject<T>(Body);
        }

        public string AsString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
