/*
 * Identifies a device by LAN address, MAC address and vendor, with a lenient equality that lets a
 * key lacking MAC and vendor details match a fuller key at the same LAN address.
 */
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;

using garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
	internal class DeviceKey
	{
		public DeviceKey(IConnectionInfo devInfo) : this(devInfo.LANAddress, devInfo.MACAddress, devInfo.Vendor)
		{
		}

		private string _macAddress = string.Empty;
		private string _lanAddress = string.Empty;
		private string _vendor = string.Empty;

		public DeviceKey(string lanAddress, string macAddress, string vendor)
		{
			if (string.IsNullOrEmpty(lanAddress))
				Log.Debug("LanAddress for FactoryMethodKey is Null or Empty");
			_lanAddress = lanAddress;
			_macAddress = macAddress;
			_vendor = vendor;
		}

		public override bool Equals(object obj)
		{
			DeviceKey other = obj as DeviceKey;
			if (null == other)
				return false;

			if (_lanAddress == other._lanAddress)
			{
				if (string.IsNullOrEmpty(_macAddress) || string.IsNullOrEmpty(other._macAddress))
				{
					if (string.IsNullOrEmpty(_vendor) || string.IsNullOrEmpty(other._vendor))
					{
						return true;
					}
				}

				if (_macAddress == other._macAddress && _vendor == other._vendor)
				{
					return true;
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Only the LAN address is hashed, the one field every matching pair shares, so lenient
			// matches still land in the same bucket.
			int hash = global::HashCodeUtilityBl.SEED;
			hash = global::HashCodeUtilityBl.Hash(hash, _lanAddress);
			return hash;
		}

		public static bool operator ==(DeviceKey first, DeviceKey second)
		{
			if (ReferenceEquals(first, second))
				return true;

			if (ReferenceEquals(first, null) || ReferenceEquals(second, null))
				return false;

			return first.Equals(second);
		}

		public static bool operator !=(DeviceKey first, DeviceKey second)
		{
			return !(first == second);
		}
	}
}
