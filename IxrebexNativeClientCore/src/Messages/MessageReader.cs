/*
 * Reads one length-prefixed message: a four-byte little-endian length, followed by that many bytes
 * of UTF-8 JSON.
 */
using System;
using System.IO;
using System.Text;

namespace Ixrebex.NativeClientCore.Messages
{
    public class MessageReader
    {
        private readonly Stream input;

        public MessageReader(Stream input)
        {
            this.input = input;
        }

        public Message ReadMessage()
        {
            return Message.FromString(ReadMessageString());
        }

        private string ReadMessageString()
        {
            using (var reader = new BinaryReader(input, Encoding.UTF8))
            {
                var length = reader.ReadInt32();
                // Accepts lengths from 1 to 1048576 bytes. Zero, negative or larger values throw
                // before any body is read.
                if (length < 1 || length > 1024*1024)
                {
                    throw new ArgumentException("Bad message size " + length);
                }

                // ReadBytes returns fewer bytes than the length if the stream ends early.
                var messageBytes = reader.ReadBytes(length);
                return Encoding.UTF8.GetString(messageBytes);
            }
        }
    }
}
