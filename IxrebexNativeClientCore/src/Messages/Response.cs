/*
 * JSON reply sent back to the caller. Status defaults to Ok, the zero value, so only CreateError
 * sets it. Error replies carry the exception message and no Method or Body.
 */
using System;
using Newtonsoft.Json;

namespace Ixrebex.NativeClientCore.Messages
{
    public class Response
    {
        public Status Status { get; set; }
        public string ErrorMessage { get; set; }
        public string Method { get; set; }
        public object Body { get; set; }

        public string AsString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static Response CreateError(Exception e)
        {
            return new Response {Status = Status.Error, ErrorMessage = e.Message};
        }
    }
}
