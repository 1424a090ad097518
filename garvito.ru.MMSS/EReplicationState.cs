using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
	[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/EReplicationState:1.0")]	[Ch.Elca.Iiop.Idl.IdlEnum()]	[System.Serializable()]	public enum EReplicationState{RS_Unknown, RS_InProgress, RS_Idle,
		// Names 044 EventTypes maps: replication runs, it is done (the source is idle again), its state is
		// not known (an error).
		RS_INPROGRESS = RS_InProgress, RS_SUCCESS = RS_Idle, RS_ERROR = RS_Unknown }
}
