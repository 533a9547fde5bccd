/*
 * Tests of reading packets into a PacketDocument. A capture that is not PDML, or PDML that breaks
 * off, goes through an external conversion tool. The tests also cover which PDML elements the
 * reader takes, how source and destination endpoints are chosen, the order of endpoint columns,
 * and the change events of batch edits. EndPoints prints each packet as "source>destination" so
 * one string shows all of them in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using Solveto.Collection;
using Solveto.Net.Packets;
using Solveto.Net.Packets.UI;
using Xunit;

namespace Solveto.Tests
{
	public class PacketTests
	{
		static string EndPoints(PacketDocument doc)
		{
			return string.Join(" ", doc.Packets.Select(p => p.Source + ">" + p.Destination));
		}

		[Fact]
		public void CaptureFileThatIsNoPdmlIsReadThroughTheEtherealTool()
		{
			PacketDocument doc = new PacketDocument();
			// The .pcap file is not PDML, so Read converts it through the external tool; its four
			// packets cover both directions of two conversations.
			doc.Packets.Read(new FileInfo(Path.Combine(Path.GetDirectoryName(typeof(PacketTests).Assembly.Location), "Data", "three-hosts.pcap")));
			Assert.Equal("10.0.0.1:5000>10.0.0.2:53 10.0.0.2:53>10.0.0.1:5000 10.0.0.1:5001>10.0.0.3:7 10.0.0.3:7>10.0.0.1:5001", EndPoints(doc));
			// The timestamp is converted to UTC so the check doesn't depend on the machine's time
			// zone.
			Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 21, 250, DateTimeKind.Utc), doc.Packets[1].Timestamp.ToUniversalTime());

			// PDML that breaks off goes to the tool too, without the packets read before the break.
			string cut = Pdml.TempPath(".pdml");
			// Cutting the text inside the second packet leaves the XML unclosed.
			File.WriteAllText(cut, "<pdml>" + Pdml.ThreeHosts[0] + Pdml.ThreeHosts[1].Substring(0, 300));
			// The failed read throws XmlException, and the four packets already in the document
			// stay as they were.
			Assert.Throws<System.Xml.XmlException>(() => doc.Packets.Read(new FileInfo(cut)));
			Assert.Equal(4, doc.Packets.Count);
		}

		[Fact]
		public void PdmlReaderTakesOnlyShownPartsInsidePdmlAndKeepsWhatATruncatedFileHolds()
		{
			PacketDocument doc = new PacketDocument();
			// A root element other than <pdml> yields no packets at all.
			new PdmlPacketReader().Load(doc.Packets, new StringReader("<capture>" + Pdml.ThreeHosts[0] + "</capture>"));
			Assert.Empty(doc.Packets);

			string hidden = "<packet><proto name=\"geninfo\"><field name=\"timestamp\" value=\"1700000009\" hide=\"yes\"/></proto>"
				+ "<proto name=\"ip\" hide=\"YES\"/><proto name=\"eth\"><field name=\"eth.src\" show=\"aa\"/><field name=\"eth.dst\" show=\"bb\"/></proto></packet>";
			// The packet inside <comment> is skipped. The hidden packet has hide="yes" on its
			// timestamp field and hide="YES" on its ip segment, so the case of the value doesn't
			// matter.
			string truncated = "<pdml>" + Pdml.ThreeHosts[0] + "<comment><packet/></comment>" + hidden + Pdml.ThreeHosts[1].Substring(0, 300);
			Assert.Throws<System.Xml.XmlException>(() => new PdmlPacketReader().Load(doc.Packets, new StringReader(truncated)));
			// The XmlException from the cut at the end still leaves the two whole packets read
			// before it: ThreeHosts[0] and the hidden one.
			Assert.Equal(2, doc.Packets.Count);
			Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), doc.Packets[0].Timestamp.ToUniversalTime());
			// The hidden timestamp is ignored, leaving DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, doc.Packets[1].Timestamp);
			// With the ip segment hidden, the endpoints fall back to the eth addresses.
			Assert.Null(doc.Packets[1].Segments.FindByName("ip"));
			Assert.Equal("aa>bb", doc.Packets[1].Source + ">" + doc.Packets[1].Destination);
		}

		[Fact]
		public void EndPointsComeFromIpWithPortsThenIpAloneThenEth()
		{
			string tcp = "<packet><proto name=\"ip\"><field name=\"ip.src\" show=\"10.0.0.1\"/><field name=\"ip.dst\" show=\"10.0.0.2\"/></proto>"
				+ "<proto name=\"tcp\"><field name=\"tcp.srcport\" show=\"80\"/><field name=\"tcp.dstport\" show=\"1234\"/></proto></packet>";
			string ip = "<packet><proto name=\"ip\"><field name=\"ip.src\" show=\"10.0.0.3\"/><field name=\"ip.dst\" show=\"10.0.0.1\"/></proto></packet>";
			string eth = "<packet><proto name=\"eth\"><field name=\"eth.src\" show=\"aa\"/><field name=\"eth.dst\" show=\"bb\"/></proto></packet>";
			// In order: tcp ports join the ip addresses, udp ports do the same for ThreeHosts[0],
			// an ip-only packet gets port 0, and an eth-only packet shows the raw eth strings.
			Assert.Equal("10.0.0.1:80>10.0.0.2:1234 10.0.0.1:5000>10.0.0.2:53 10.0.0.3:0>10.0.0.1:0 aa>bb", EndPoints(Pdml.Load(tcp, Pdml.ThreeHosts[0], ip, eth)));
		}

		[Fact]
		public void EndPointColumnsAreOrderedByAddress()
		{
			string eth = "<packet><proto name=\"eth\"><field name=\"eth.src\" show=\"bb\"/><field name=\"eth.dst\" show=\"aa\"/></proto></packet>";
			PacketDocument doc = Pdml.Load(eth, Pdml.ThreeHosts[2], Pdml.ThreeHosts[1], Pdml.ThreeHosts[0]);
			// The packets and eth addresses are given in reverse, yet column Index order follows
			// the addresses: the IP hosts ascending, then the eth names.
			Assert.Equal(new[] { "10.0.0.1", "10.0.0.2", "10.0.0.3", "aa", "bb" }, doc.EndPoints.OrderBy(e => e.Index).Select(e => e.EndPoint is IPEndPoint ? ((IPEndPoint)e.EndPoint).Address.ToString() : e.EndPoint.ToString()));
		}

		[Fact]
		public void RemovingARangeOfIndexesRemovesThoseItemsInOneBatchedEvent()
		{
			PacketDocument doc = Pdml.Queries(5);
			List<CollectionChangeEventArgs<Packet>> events = new List<CollectionChangeEventArgs<Packet>>();
			doc.Packets.Changed += (s, e) => events.Add(e);
			// Removing indexes 1, 3 and 4 of "Query 0" to "Query 4" leaves Query 0 and Query 2 and
			// raises a single Refresh event, not one per item.
			doc.Packets.RemoveRange(new[] { 1, 3, 4 });
			Assert.Equal(new[] { "Query 0", "Query 2" }, doc.Packets.Select(p => doc.GetDisplayText(p)));
			Assert.Equal(CollectionChangeAction.Refresh, events.Single().Action);

			events.Clear();
			// Setting an item by index is also reported as a Refresh.
			doc.Packets[1] = doc.Packets[0];
			Assert.Equal(CollectionChangeAction.Refresh, events.Single().Action);
		}
	}
}
