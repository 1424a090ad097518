/*
 * Declares how analytics buffers are decoded: a deserializer returns the objects in a native
 * buffer and says whether it was a full keyframe or a delta frame.
 */
using System;
using System.Collections.Generic;


namespace garvito.ngp.mmss.Monitor
{
    public enum EAppDataFrameType
    {
        FT_Keyframe, /* Полный кадр данных (ключевой кадр) */
        FT_Deltaframe /* Разностный кадр данных */
    }

    public interface IAppDataDeserializer
    {
        void Deserialize(IntPtr buffer, int length, out List<SAppDataObject> objects, out EAppDataFrameType frameType);
    }
}
