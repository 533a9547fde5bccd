/*
 * Orders endpoints for sorting. Null sorts first, then IPEndPoint values before any other endpoint
 * kind. Two IP endpoints compare by address family, then address byte length, then each address
 * byte, and finally port, unless the shared IgnorePort instance is used. Two non-IP endpoints fall
 * back to comparing their ToString text.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Solveto.Net
{
	// IComparer of System.Net.EndPoint
	internal class EndPointComparer : IComparer<EndPoint>
	{
		private static readonly EndPointComparer _Default = new EndPointComparer();
		private static readonly EndPointComparer _IgnorePort = new EndPointComparer(true);
		private bool _IsIgnorePort;

		// default instance
		public static EndPointComparer Default
		{
			get { return _Default; }
		}

		// do not compare ports
		public static EndPointComparer IgnorePort
		{
			get { return _IgnorePort; }
		}

		protected EndPointComparer() { }

		protected EndPointComparer(bool ignorePort)
		{
			_IsIgnorePort = ignorePort;
		}

		#region IComparer<EndPoint> メンバ

		public int Compare(EndPoint ep1, EndPoint ep2)
		{
			if(ep1 == null)
			{
				if(ep2 == null) return 0;
				else return -1;
			}
			if(ep2 == null)
				return 1;
			var ip1 = ep1 as IPEndPoint;
			var ip2 = ep2 as IPEndPoint;
			if(ip1 == null)
			{
				if(ip2 != null) return 1;
			}
			else
			{
				if(ip2 == null) return -1;

				Logging.Assert(ip1 != null && ip2 != null, "wrong logic?");

				var n = ip1.AddressFamily.CompareTo(ip2.AddressFamily);
				if(n != 0)
					return n;


				// compare IP
				var a1 = ip1.Address.GetAddressBytes();
				var a2 = ip2.Address.GetAddressBytes();
				// Equal families normally give equal lengths (4 bytes for IPv4, 16 for IPv6), so
				// this only decides mismatched byte arrays.
				n = a1.Length.CompareTo(a2.Length);
				if(n != 0)
					return n;
				for(var i = 0; i < a1.Length; i++)
				{
					n = a1[i].CompareTo(a2[i]);
					if(n != 0)
						return n;
				}

				if(_IsIgnorePort)
					return 0;

				// compare Port
				return ip1.Port.CompareTo(ip2.Port);
			}

			var s1 = ep1.ToString();
			var s2 = ep2.ToString();
			return s1.CompareTo(s2);
		}

		#endregion
	}
}
