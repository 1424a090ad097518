/*
 * Internal contract for decoding one text overlay from a native buffer and its length.
 */
using System;


namespace garvito.ngp.mmss.Monitor
{
    internal interface ITextDataDeserializer
    {
        TextObject Deserialize(IntPtr buffer, int length);
    }
}
