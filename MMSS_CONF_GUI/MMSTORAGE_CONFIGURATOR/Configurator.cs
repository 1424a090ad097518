/*
 * Holds the storage component's configuration, serialized to XML as volumes, contexts,
 * replications and limits, and turns it into trading service offers. FillOffers walks every
 * context and replication and resolves each source name to a MediaSource offer through
 * GetMediaSourceOffer. For each source it finds, it adds a StorageSource or BackupSource offer.
 * Sources that cannot be resolved are removed from the configuration in place, so the stored
 * settings change as a side effect. StorageUtils separately reads the 4 KB header of a volume
 * stream to estimate its block layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using ConfiguratorInterface;
using garvito.ngp.Component;
namespace MMSTORAGE_CONFIGURATOR {
	public class ReplicationSource {
		[XmlElement("name")]
		public string Name;
		[XmlElement("id")]
		public Guid ID;
		[XmlElement("depth_restriction")]
		public ulong Depth = 0;
	}
	/// <summary>
	/// The Storage name is the base that FillOffers uses to qualify this replication's source
	/// names, and it is passed on in each replicated source's offer.
	/// </summary>
	public class ReplicationSettings {
		[XmlElement("storage")]
		public string Storage;
		[XmlElement("priority")]
		public int Priority;
		[XmlElement("sources")]
		public garvito.ngp.Common.Config.BoostVector<ReplicationSource> Sources = new garvito.ngp.Common.Config.BoostVector<ReplicationSource>();
		public ReplicationSettings() {
			Sources.version = new string[] { "0" };
		}
	}
	public class StorageSettings {
		[XmlElement("volumes")]
		public garvito.ngp.Common.Config.BoostVector<VolumeSettings> Volumes = new garvito.ngp.Common.Config.BoostVector<VolumeSettings>();
		[XmlElement("contexts")]
		public garvito.ngp.Common.Config.BoostVector<ContextSettings> Contexts = new garvito.ngp.Common.Config.BoostVector<ContextSettings>();
		[XmlElement("replications")]
		public garvito.ngp.Common.Config.BoostVector<ReplicationSettings> Replications = new garvito.ngp.Common.Config.BoostVector<ReplicationSettings>();
		[XmlElement("space_limit")]
		public int FreeSpaceLimit = 20;
		[XmlElement("depth_restriction")]
		public ulong DepthRestriction = 0;
		[XmlElement("flush_timeout")]
		public ulong FlushTimeout = 10;
		[XmlElement("event_channel")]
		public string OutputEventChannel = "-";
		// 044's Archive: 1 is a writeless (flash) storage, whose object volumes it carries over as they are
		[XmlElement("storage_type")]
		public int StorageType;
		[XmlElement("object_volumes")]
		public garvito.ngp.Common.Config.BoostVector<VolumeSettings> ObjectVolumes = new garvito.ngp.Common.Config.BoostVector<VolumeSettings>();
		public StorageSettings() {
			Volumes.version = new string[] { "0" };
			Contexts.version = new string[] { "0" };
			Replications.version = new string[] { "0" };
		}
	}
	public class Configuration : garvito.ngp.Common.Config.BoostConfig {
		[XmlElement("storage")]
		public StorageSettings Storage = new StorageSettings();
		public Configuration() {
			version = "8";
		}
		/// <summary>
		/// Format "D" gives the hyphenated 8-4-4-4-12 hex form, upper-cased, so every offer ID
		/// built here has the same case.
		/// </summary>
		public static string MakeStorageSourceId(Guid id) { return id.ToString("D").ToUpper(); }
		/// <summary>
		/// Fills offers with one MultimediaStorage offer plus one offer per resolvable source, then
		/// overwrites Storage.Contexts.Data and Storage.Replications.Data with only the surviving
		/// entries. Each context needs non-null Sources.Data, Backups.Data and Name, and each
		/// replication needs non-null Sources.Data.
		/// </summary>
		internal void FillOffers(IList<ServiceOffer> offers, IList<string> dependencies, string uid, IManager theManager, string friendlyName) {
			garvito.ngp.Common.RelativeNamesConverter rc = new garvito.ngp.Common.RelativeNamesConverter(uid);
			List<string> volumes = new List<string>();
			if (Storage.Volumes.Data != null) volumes.AddRange(Array.ConvertAll<VolumeSettings, string>(Storage.Volumes.Data, o => o.FileName));
			offers.Add(new Offers.MultimediaStorage(friendlyName));
			List<ContextSettings> cntx = new List<ContextSettings>();
			if (Storage.Contexts.Data != null) {
				foreach (ContextSettings ns in Storage.Contexts.Data) {
					int index = ns.Name.IndexOf('~');
					// The part before the first '~' becomes the binding name, so "Hall~2" gives
					// "Hall"; a name that starts with '~' is kept whole because index must be
					// above zero.
					string stn = (index > 0 ? ns.Name.Substring(0, index) : ns.Name);
					List<SourceSettings> srcs = new List<SourceSettings>();
					List<BackupSourceSettings> bcks = new List<BackupSourceSettings>();
					foreach (SourceSettings ss in ns.Sources.Data) {
						Offers.MediaSource mediaSrc = GetMediaSourceOffer(ss.Name, theManager, rc);
						if (mediaSrc != null) {
							Offers.StorageSource sto = new Offers.StorageSource(ss.AutoConnect != 0, ss.Name, MakeStorageSourceId(ss.ID), mediaSrc.origin, mediaSrc.mimetype, uid + "/EventSupplier", uid + "/MultimediaStorage", string.Empty, stn);
							offers.Add(sto);
							srcs.Add(ss);
						}
					}
					foreach (BackupSourceSettings bs in ns.Backups.Data) {
						// Backup names are resolved relative to their ReserveSource rather than to
						// this component's uid.
						garvito.ngp.Common.RelativeNamesConverter bcvt = new garvito.ngp.Common.RelativeNamesConverter(bs.ReserveSource);
						Offers.MediaSource mediaSrc = GetMediaSourceOffer(bs.Name, theManager, bcvt);
						if (mediaSrc != null) {
							Offers.BackupSource bck = new Offers.BackupSource(bs.AutoConnect != 0, bs.Name, MakeStorageSourceId(bs.ID), mediaSrc.origin, mediaSrc.mimetype, uid + "/EventSupplier", uid + "/MultimediaStorage", bs.ReserveSource, stn);
							offers.Add(bck);
							bcks.Add(bs);
						}
					}
					// A context is dropped entirely when none of its sources or backups resolve.
					// Arrays are replaced only when the kept count differs, so a context whose
					// sources all resolved keeps its original arrays.
					if (srcs.Count > 0 || bcks.Count > 0) {
						if (srcs.Count != ns.Sources.count) ns.Sources.Data = srcs.ToArray();
						if (bcks.Count != ns.Backups.count) ns.Backups.Data = bcks.ToArray();
						cntx.Add(ns);
					}
				}
				// This assignment runs even when every context was dropped, leaving an empty array
				// rather than null.
				Storage.Contexts.Data = cntx.ToArray();
			}
			List<ReplicationSettings> rs = new List<ReplicationSettings>();
			if (Storage.Replications.Data != null) {
				foreach (ReplicationSettings srs in Storage.Replications.Data) {
					garvito.ngp.Common.RelativeNamesConverter rcvt = new garvito.ngp.Common.RelativeNamesConverter(srs.Storage);
					List<ReplicationSource> rsrc = new List<ReplicationSource>();
					foreach (ReplicationSource ss in srs.Sources.Data) {
						Offers.MediaSource mediaSrc = GetMediaSourceOffer(ss.Name, theManager, rcvt);
						// The ID is upper-cased in its default hyphenated form, which matches the
						// IDs that MakeStorageSourceId gives the local StorageSource offers.
						string bindingName = GetLocalArchiveBindingName(String.Format("{0}/Sources/src.{1}", uid, ss.ID.ToString().ToUpper()), theManager);
						// The camera fallback is computed before mediaSrc is checked, so it also
						// runs for sources that are discarded.
						if (bindingName == null) bindingName = GetAssociatedCamera(ss.Name, theManager, rcvt);
						if (mediaSrc != null) {
							// Replicated sources are always offered with auto-connect on, whatever
							// the settings say.
							Offers.StorageSource sto = new Offers.StorageSource(true, ss.Name, MakeStorageSourceId(ss.ID), mediaSrc.origin, mediaSrc.mimetype, uid + "/EventSupplier", uid + "/MultimediaStorage", srs.Storage, bindingName);
							offers.Add(sto);
							rsrc.Add(ss);
						}
					}
					if (rsrc.Count > 0) {
						if (rsrc.Count != srs.Sources.count) srs.Sources.Data = rsrc.ToArray();
						rs.Add(srs);
					}
				}
				Storage.Replications.Data = rs.ToArray();
			}
		}

		/// <summary>
		/// Returns the bindingName of the first StorageSource offer whose access_point contains
		/// src; the loop body returns at once, so only one offer is ever read. Returns null if no
		/// offer matches.
		/// </summary>
		public static string GetLocalArchiveBindingName(string src, IManager theManager) {
			foreach (omg.org.CosTrading.Offer of in theManager.Trading.FindOffers("StorageSource", String.Format("'{0}'~access_point", src), false)) {
				return garvito.ngp.Component.Trading.GetPropertyValue(of, "bindingName", false) as string;
			}
			return null;
		}

		/// <summary>
		/// Qualifying through cvt resolves a relative name against the converter's base, which is
		/// the uid, a ReserveSource or a replication storage depending on the caller.
		/// </summary>
		public static Offers.MediaSource GetMediaSourceOffer(string name, IManager theManager, garvito.ngp.Common.RelativeNamesConverter cvt) {
			return theManager.GetOffer<Offers.MediaSource>(cvt.Qualify(name));
		}

		/// <summary>
		/// Searches Association offers for one that refers to the service, checking access_point
		/// first and then each object_ids entry. If the qualified name has no parent, matching is
		/// by substring of the raw service name; otherwise it must equal the qualified name
		/// exactly. The matching offer's access_point is returned, or the service name itself if
		/// nothing matches.
		/// </summary>
		public static string GetAssociatedCamera(string service, IManager theManager, garvito.ngp.Common.RelativeNamesConverter cvt) {
			garvito.ngp.Common.ObjectName on = garvito.ngp.Common.ObjectName.Parse(cvt.Qualify(service));
			foreach (omg.org.CosTrading.Offer of in theManager.Trading.FindOffers("Association", "TRUE", !string.IsNullOrEmpty(on.ObjectParent))) {
				string name = garvito.ngp.Component.Trading.GetPropertyValue(of, "access_point", false) as string;
				if (string.IsNullOrEmpty(on.ObjectParent)) {
					if(name.Contains(service))
						return name;
				} else {
					if(name == cvt.Qualify(service))
						return name;
				}
				string[] snames = garvito.ngp.Component.Trading.GetPropertyValue(of, "object_ids", false) as string[];
				foreach (string s in snames) {
					if (string.IsNullOrEmpty(on.ObjectParent)) {
						if (s.Contains(service))
							return name;
					} else {
						if (s == cvt.Qualify(service))
							return name;
					}
				}
			}
			return service;
		}
	}
	public static class StorageUtils {
		private const uint VFS_VERSION = 5;
		private const uint nVideoFileSystemVersion = 0xFFFF0005;
		/// <summary>
		/// The stream is disposed only once the full header has been read; the two earlier exits
		/// leave it open. A blockSize equal to the whole length means the header was not recognized
		/// as a usable block layout.
		/// </summary>
		public static garvito.ru.MMSS.Volume_package.VolumeStatistics EstimateVolumeStatistics(System.IO.Stream rvolume) {
			garvito.ru.MMSS.Volume_package.VolumeStatistics stat = new garvito.ru.MMSS.Volume_package.VolumeStatistics();
			long length = rvolume.Length;
			stat.blockSize = 0;
			// Volumes under 1 MiB return with blockSize 0.
			if (length < 1 << 20) {//20 - megabyte; 10 - 10^
				return stat;
			}
			byte[] header = new byte[4 << 10]; //10 - kilobyte
			if (rvolume.Read(header, 0, header.Length) != header.Length) {
				return stat;
			}
			rvolume.Dispose();
			stat.blockSize = length;
			using (MemoryStream hs = new MemoryStream(header))
			using (BinaryReader r = new BinaryReader(hs)) {
				uint dwFourCC = r.ReadUInt32();
				if (dwFourCC != nVideoFileSystemVersion) {
					return stat;
				}
				// VideoFileSystemHeader
				stat.nVersion = (int)VFS_VERSION;
				uint dwFlags = r.ReadUInt32();
				stat.blockSize = (int)r.ReadUInt32();
				// The block size must be nonzero, a whole multiple of 1 MiB, and no larger than
				// the volume. Otherwise the volume is reported as a single block of its full
				// length.
				if (stat.blockSize == 0 || stat.blockSize % (1<<20) != 0 || stat.blockSize > length) {
					stat.blockSize = length;
					return stat;
				}
				uint dwPackHeaderOffset = r.ReadUInt32();
				uint dwPackHeaderSize = r.ReadUInt32();
				// VideoControlHeader including VideoParamsHeader
				ushort wSignature = r.ReadUInt16();
				if (wSignature == 0x100) {
					stat.nProgress = 1;
				} else if (wSignature == 0xFFF1) {
					// empty volume
					stat.blockSize = 0L;
					return stat;
				}
				ushort wSize = r.ReadUInt16();
				ulong ullParamMask = r.ReadUInt64();
				uint dwFrameRate = r.ReadUInt32();
				uint dwWidth = r.ReadUInt32();
				ulong ullTimeStamp = r.ReadUInt64();
				uint dwFourCC2 = r.ReadUInt32();
				uint dwUTime = r.ReadUInt32();
				// When the 0x100 signature set nProgress, the current UTC time is used. Otherwise
				// dwUTime is read as seconds after 1970-01-01.
				stat.ptFormatTime = garvito.ngp.Common.Utils.ToPosixString(stat.nProgress == 0 ?
					(new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(dwUTime)) :
					DateTime.Now.ToUniversalTime());
				// Example: a 1 GiB volume with 64 MiB blocks gives 16 blocks and 67108864 - 8192 =
				// 67100672 user bytes per block. It also gives (65536 - 8) * 1024 / 32 = 2096896
				// as maxBlocksCount.
				stat.blocksCount = (int)(length / stat.blockSize);
				stat.blockUserSize = stat.blockSize - 8192; //8 - kilobytes
				stat.maxBlocksCount = (int)((((stat.blockSize / 1024) - 8) * 1024 / 32)); //32 - size of index element
			}
			return stat;
		}
	}
}
