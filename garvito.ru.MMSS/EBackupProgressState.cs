/*
 * Lists the states a backup reports, marshalled as ordinals from BSP_InProgress at 0 up to
 * BSP_NoData at 4; each BPS_ alias shares its BSP_ value, so both names send the same number.
 */
using System;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using omg.org.CosNaming;
using omg.org.CORBA;
namespace garvito.ru.MMSS{
	[Ch.Elca.Iiop.Idl.RepositoryIDAttribute("IDL:garvito.ru/MMSS/EBackupProgressState:1.0")]	[Ch.Elca.Iiop.Idl.IdlEnum()]	[System.Serializable()]	public enum EBackupProgressState{BSP_InProgress, BSP_Finished, BSP_TimeoutError, BSP_InternalError, BSP_NoData,
		// The names 044 EventTypes maps.
		BPS_InProgress = BSP_InProgress, BPS_Finished = BSP_Finished, BPS_TimeoutError = BSP_TimeoutError, BPS_NoData = BSP_NoData }
}
