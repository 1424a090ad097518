/*
 * Holds the most recent text overlay decoded from a native buffer. Each Update replaces the
 * previous object, and Object stays the default struct until the first Update.
 */
using System;


namespace garvito.ngp.mmss.Monitor
{
    internal class CTextCollector: ISimpleDataCollector<TextObject>
    {
        private TextObject _object;

        public void Update(IntPtr buf, int len)
        {
            _object = _deserializer.Deserialize(buf, len);
        }

        public TextObject Object 
        { 
            get { return _object; }
        }

        private CTextDataDeserializerImpl _deserializer = new CTextDataDeserializerImpl();
    }
}
