/*
 * Writes one response in the framing MessageReader expects: a four-byte little-endian length,
 * followed by the UTF-8 JSON.
 */
using System.IO;
using System.Text;

namespace Ixrebex.NativeClientCore.Messages
{
    public class ResponseWriter
    {
        private readonly Stream output;

        public ResponseWriter(Stream output)
        {
            this.output = output;
        }

        public void Write(Response message)
        {
            using (var writer = new BinaryWriter(output))
            {
                var asBytes = Encoding.UTF8.GetBytes(message.AsString());
                // The prefix counts bytes, not characters; é, for instance, takes two bytes.
                writer.Write(asBytes.Length);
                writer.Write(asBytes);
                writer.Flush();
            }
        }
    }
}
