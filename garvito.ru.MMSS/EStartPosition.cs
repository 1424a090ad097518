using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
	[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/EStartPosition:1.0")]	[Ch.Elca.Iiop.Idl.IdlEnum()]	[System.Serializable()]	public enum EStartPosition{spAtKeyFrame, spExactly, spOneFrameBack, spNearestKeyFrame, spAtKeyFrameOrAtEos, spStrict,
		// Names 044 ArchiveIterator uses: start at the frame itself, at its key frame, at the nearest key frame.
		ePosFrame = spExactly, ePosKey = spAtKeyFrame, ePosAuto = spNearestKeyFrame }
}
