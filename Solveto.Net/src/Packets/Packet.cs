using System;
using System.Net;

using Solveto;
using Solveto.Net.Packets.UI;
using System.Runtime.Serialization;

namespace Solveto.Net.Packets
{
	/// <summary>
	/// Represents a structured collection of packet properties.	
	/// </summary>
	[Serializable]
	public class PacketBase
	{
		/// <summary>
		/// Never null; the constructor substitutes an empty collection.
		/// </summary>
		readonly PacketSegmentCollection _Segments;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="segments">Packet segments (for example frame, vlan, ip) or subsegments (for example source / destination ip address). <c>null</c> is allowed and is equivalent with <c>new PacketSegmentCollection()</c>.</param>
		public PacketBase(PacketSegmentCollection segments) 
		{
			if (segments == null) 
			{
				segments = new PacketSegmentCollection();
			}
			_Segments = segments;
		}

		/// <summary>
		/// Gets the packet segments.
		/// </summary>
		public PacketSegmentCollection Segments 
		{
			get 
			{
				return _Segments;
			}
		}
	}

	/// <summary>
	/// Represents a captured packet.
	/// </summary>
	[Serializable]
	public class Packet : PacketBase, IComparable
	{
		/// <summary>
		/// Default format when getting the timestamp as relative.
		/// </summary>
		public const string DefaultTimeStampRelativeFormat = "0.0000000";

		/// <summary>
		/// Default format when getting the timestamp as absolute.
		/// </summary>
		public const string DefaultTimeStampFormat = "HH:mm:ss.fffffff";

		readonly DateTime _Timestamp;

		/// <summary>
		/// Endpoints are not serialized. OnDeserialized derives them again from Segments.
		/// </summary>
		[NonSerialized]
		EndPoint _Source;
		[NonSerialized]
		EndPoint _Destination;

		[NonSerialized]
		PacketUIState _UIState;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="timestamp">The timestamp of the captured packet.</param>
		/// <param name="segments">Packet segments.</param>
		public Packet(DateTime timestamp, PacketSegmentCollection segments) : base(segments)
		{
			_Timestamp = timestamp;

			// Endpoints are derived from the segments once, at construction.
			EnsureEndPoints();
		}

		/// <summary>
		/// Runs once before the first Packet is used, so the IPAddress TypeConverter is registered
		/// with TypeDescriptor by then.
		/// </summary>
		static Packet() 
		{
			// Register Converters
			IPAddressTypeConverter.Register();
		}

		/// <summary>
		/// Any framework calls to deserialization.
		/// </summary>
		/// <param name="context">Framework context.</param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			EnsureEndPoints();
		}

		/// <summary>
		/// Implementes <see cref="IComparable"/>.
		/// </summary>
		/// <param name="obj">A packet.</param>
		/// <returns>1 if this packet is later, 0 if equal and -1 if earlier than the one given.</returns>
		public int CompareTo(object obj)
		{
			return CompareTimeStamp(this, obj);
		}

		/// <summary>
		/// Gets the timestamp of this packet.
		/// </summary>
		public DateTime Timestamp 
		{
			get 
			{
				// The stored value is converted to local time, so comparisons and differences use
				// local time on both sides. A missing timestamp stays MinValue, which a zone ahead
				// of UTC would otherwise move.
				return _Timestamp == DateTime.MinValue ? _Timestamp : _Timestamp.ToLocalTime();
			}
		}

		/// <summary>
		/// Gets the number of second elapsed since the given packet.
		/// </summary>
		/// <param name="basePacket">The otherpacket. <c>null</c> will produce a result of -1.</param>
		/// <returns>Seconds.</returns>
		public double GetTimeStampRelativeSeconds(Packet basePacket) 
		{
			if (basePacket == null) 
			{
				return -1;
			}
	
			DateTime basePacketTimestamp = basePacket.Timestamp;
			// MinValue marks a missing timestamp; the PDML reader leaves it when no timestamp
			// field was parsed.
			if (basePacketTimestamp <= DateTime.MinValue ||
				basePacketTimestamp >= DateTime.MaxValue) 
			{
				return -1;
			}

			DateTime thisTimestamp = Timestamp;
			if (thisTimestamp <= DateTime.MinValue || 
				thisTimestamp >= DateTime.MaxValue) 
			{
				return -1;
			}

			// Packets 1.5 seconds apart differ by 15,000,000 ticks. Dividing by TicksPerSecond
			// (10,000,000) gives 1.5.
			long ticks = thisTimestamp.Ticks - basePacketTimestamp.Ticks;
			// A base packet later than this one returns -1, the same as a missing timestamp.
			if (ticks < 0) 
			{
				Logging.Fail("Ticks={0}", ticks);
				return -1;
			}

			return (double)ticks / TimeSpan.TicksPerSecond;
		}

		public static int CompareTimeStamp(object v1, object v2) 
		{
			// null sorts before any value, and two nulls compare equal.
			if (v1 == null) 
			{
				if (v2 == null)
				{
					return 0;
				}
				return -1;
			}
			if (v2 == null) 
			{
				return 1;
			}
			DateTime b1 = GetTimeStamp(v1);
			DateTime b2 = GetTimeStamp(v2);
			return DateTime.Compare(b1, b2);
		}
		
		/// <summary>
		/// Accepts a DateTime or a Packet. Anything else counts as DateTime.MinValue and sorts
		/// first, together with missing timestamps.
		/// </summary>
		private static DateTime GetTimeStamp(object value)
		{
			// Are we being sorted against another DateTime?
			if (value is DateTime)
			{
				return (DateTime)value;
			}

			// Can only compare DateTime with DateTime, Packet with Packet
			Packet otherPacket = value as Packet;
			if (otherPacket != null) 
			{
				// Use the packet timestamp
				return otherPacket.Timestamp;
			}

			// "We don't know" so go with the oldest possible timestamp
			return DateTime.MinValue;
		}
		
		/// <summary>
		/// Gets the source endpoint.
		/// </summary>
		public EndPoint Source
		{
			get
			{		
				EnsureEndPoints();
				return _Source;
			}
		}

		/// <summary>
		/// Gets the destination endpoint.
		/// </summary>
		public EndPoint Destination
		{
			get
			{
				EnsureEndPoints();
				return _Destination;
			}
		}


		private void EnsureEndPoints()
		{
			// Invariant is that both _Source and _Destination are initialized, since in 
			// the Source getter, we have _Destination == null doesn't produce an endpoint - it 
			// will need to be looked up again.
			if ((_Source == null) && (_Destination == null)) 
			{
				GetEndPoint(out _Source, out _Destination);
				Logging.Assert(_Source != null, "No Source");
				Logging.Assert(_Destination != null, "No Destination");
			}
		}

		private void GetEndPoint(out EndPoint source, out EndPoint destination)
		{
			// Order of precedence: ip with tcp ports, then ip with udp ports, then ip with port 0,
			// then eth addresses as UnknownEndPoint.
			PacketSegment ip = Segments.FindByName("ip");			
			if (ip != null) 
			{
				IPAddress srcAddress = ip.Segments.GetValueByName<IPAddress>("ip.src");				
				IPAddress dstAddress = ip.Segments.GetValueByName<IPAddress>("ip.dst");

				PacketSegment tcp = Segments.FindByName("tcp");
				if (tcp != null) 
				{			
					int tcpSource = tcp.Segments.GetValueByName<int>("tcp.srcport");
					int tcpDest = tcp.Segments.GetValueByName<int>("tcp.dstport");
					source = new IPEndPoint(srcAddress, tcpSource);
					destination = new IPEndPoint(dstAddress, tcpDest);				
					return;
				}

				PacketSegment udp = Segments.FindByName("udp");
				if (udp != null) 
				{			
					int udpSource = udp.Segments.GetValueByName<int>("udp.srcport");
					int udpDest = udp.Segments.GetValueByName<int>("udp.dstport");
					source = new IPEndPoint(srcAddress, udpSource);
					destination = new IPEndPoint(dstAddress, udpDest);
					return;
				}

				// Port 0 stands for IP traffic that has no tcp or udp segment.
				source = new IPEndPoint(srcAddress, 0);
				destination = new IPEndPoint(dstAddress, 0);				
				return;
			}
			
			PacketSegment eth = Segments.FindByName("eth");
			if (eth != null) 
			{
				string src = eth.Segments.GetValueByName<string>("eth.src");
				string dst = eth.Segments.GetValueByName<string>("eth.dst");
				source = new UnknownEndPoint(src);
				destination = new UnknownEndPoint(dst);
				return;
			}

			// With neither ip nor eth, both endpoints stay null and the lookup is tried again on
			// the next access.
			Logging.Fail("No src/dst for {0}", this);
			source = null;
			destination = null;
		}

		internal PacketUIState UIState 
		{
			get 
			{
				return _UIState;
			}
			set 
			{
				_UIState = value;
			}
		}			
	}
}
