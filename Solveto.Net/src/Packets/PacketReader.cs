using System;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Text;

using Solveto;
using Solveto.Win32;

namespace Solveto.Net.Packets
{
	/// <summary>
	/// Represents a utility object that reads packets.
	/// </summary>
	public abstract class PacketReader
	{
		/// <summary>
		/// Reads packets from the given stream.
		/// </summary>
		/// <param name="list">The list to load into.</param>
		/// <param name="stm">A stream containing some packets.</param>
		public abstract void Load(PacketCollection list, Stream stm);

		/// <summary>
		/// Reads packets from the given file.
		/// </summary>
		/// <param name="list">The list to load into.</param>
		/// <param name="file">A file containing packets.</param>
		public virtual void Load(PacketCollection list, FileInfo file)
		{
			// FileShare.Read lets other processes keep reading the file while it is loaded.
			using (Stream stm = file.Open(FileMode.Open, FileAccess.Read, FileShare.Read)) 
			{	
				Load(list, stm);
			}
		}
	}

	/// <summary>
	/// Represents a class that reads packets from PDML files.
	/// </summary>
	public class PdmlPacketReader : PacketReader
	{
		/// <summary>
		/// PDML timestamps are parsed as seconds since this UTC origin.
		/// </summary>
		static readonly DateTime UnixDateTimeOrigin = new DateTime(1970, 1, 1, 0, 0 , 0, DateTimeKind.Utc);
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public PdmlPacketReader() 
		{
		}

		/// <summary>
		/// Reads the packets from a stream using <see cref="XmlReader"/>.
		/// </summary>
		/// <param name="list">The list to load into.</param>
		/// <param name="stm">A PDML text stream.</param>
		public override void Load(PacketCollection list, Stream stm)
		{
			using (XmlReader reader = XmlReader.Create(stm)) 
			{
				Load(list, reader);
			}
		}

		/// <summary>
		/// Reads the packets from a stream using <see cref="TextReader"/>.
		/// </summary>
		/// <param name="list">The list to load into.</param>
		/// <param name="stm">A PDML text reader.</param>
		public void Load(PacketCollection list, TextReader stm)
		{
			using (XmlReader reader = XmlReader.Create(stm)) 
			{
				Load(list, reader);
			}
		}
	
		/// <summary>
		/// Manually parses a PDML XML stream to load packets that are often not parseable
		/// by the streaming XmlDocument parser, because PDML doesn't conform reliability to 
		/// the W3C nor the PDML DTD in some cases.
		/// </summary>
		/// <param name="list">The list to load into.</param>
		/// <param name="reader">The pdml reader.</param>
		public void Load(PacketCollection list, XmlReader reader)
		{
			// Since we only care about packets, and because we don't want to trust <f>
			// and <pdml> elements to be nested correctly, we manually parse the file until 
			// we find <pdml>.
			int pdmlStartDepth = -1;
			
			while (!reader.EOF)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.LocalName)
						{
							case "pdml":
								// A second, nested pdml element is skipped like any unknown
								// element.
								if (pdmlStartDepth >= 0)
								{
									goto default;
								}
								// An empty pdml element holds no packets.
								if (reader.IsEmptyElement)
								{
									return;
								}
								pdmlStartDepth = reader.Depth;						
								break;
							case "packet":
								// packet elements outside pdml are skipped.
								if (pdmlStartDepth < 0)
								{											
									goto default;
								}
								// ReadPacket leaves the reader after the packet's end tag, so the
								// loop continues without Read; calling Read here would skip the
								// next node.
								Packet packet = ReadPacket(reader);
								// Packet will be null if hidden (show="no")
								if (packet == null)
								{
									continue;
								}
								list.Add(packet);
								// The reader is already positioned after the packet
								continue;
							default:
								Logging.Verbose("Load: Element {0} skipped", reader.LocalName);
								// Skip moves past the whole subtree, so the loop continues without
								// another Read.
								reader.Skip();
								continue;
						}
						break;
					case XmlNodeType.EndElement:
						switch (reader.LocalName)
						{
							case "pdml":
								// The closing pdml tag ends loading; anything after it is ignored.
								Logging.Assert(reader.Depth == pdmlStartDepth, "reader.Depth={0} while pdmlStartDepth={1}", reader.Depth, pdmlStartDepth);
								return;
							default:
								Logging.Verbose("Load: EndElement {0} skipped", reader.LocalName);
								break;
						}
						break;					
					case XmlNodeType.Whitespace:
						break;
					default:
						Logging.Verbose("Load: {0} skipped", reader.NodeType);
						break;
				}

				// Read returns false at end of stream, so truncated output yields the packets read
				// so far.
				if (!reader.Read())
				{
					// Stream could be shorter than expected...
					return;
				}
			}
		}

		private Packet ReadPacket(XmlReader reader)
		{
			Logging.Assert(reader.NodeType == XmlNodeType.Element, "NodeType={0}", reader.NodeType);
			Logging.Assert(reader.LocalName == "packet", "LocalName={0}", reader.LocalName);

			// MinValue remains if no timestamp field is found. ReadSegment can overwrite it
			// through ref from any depth.
			DateTime timestamp = DateTime.MinValue;
			PacketSegmentCollection segments = ReadSegments(reader, ref timestamp);

			return new Packet(timestamp, segments);
		}

		private PacketSegmentCollection ReadSegments(XmlReader reader, ref DateTime timestamp)
		{
			Logging.Assert(reader.NodeType == XmlNodeType.Element, "NodeType={0}", reader.NodeType);
			string startLocalName = reader.LocalName;
			Logging.Assert(
				(startLocalName == "packet") || (startLocalName == "proto") || (startLocalName == "field"), 
				"LocalName={0}", startLocalName);

			int startDepth = reader.Depth;

			// The empty element is consumed so the caller ends up after it. The null result
			// becomes an empty collection in PacketBase.
			if (reader.IsEmptyElement)
			{
				// Not interested in any values
				reader.Read();
				return null;
			}

			// Forward to first element
			if (!reader.Read())
			{
				// A non-empty element with nothing after its start tag means the input ended
				// early.
				throw new XmlException();
			}

			PacketSegmentCollection list = new PacketSegmentCollection();
			while (!reader.EOF)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:	
						switch (reader.LocalName)
						{
							case "proto":
							case "field":
								PacketSegment segment = ReadSegment(reader, ref timestamp);
								if (segment == null)
								{
									// Hidden / not interested in this value
									continue;
								}
								list.Add(segment);							
								// The reader is already positioned after the segment
								continue;
							default:
								Logging.Verbose("LoadPacket: Element {0} skipped", reader.LocalName);
								reader.Skip();
								continue;
						}
					case XmlNodeType.EndElement:
						// Only exit if same element as we entered at the beginning
						if (reader.Depth == startDepth)
						{
							Logging.Assert(reader.LocalName == startLocalName, "reader.LocalName={0}, startLocalName={1}", reader.LocalName, startLocalName);
							// Steps past this element's own end tag so the caller continues at the
							// next sibling.
							reader.Read();
							return list;
						}
						Logging.Verbose("LoadPacket: EndElement {0} skipped", reader.LocalName);
						break;
					case XmlNodeType.Whitespace:
						break;
					default:
						Logging.Verbose("LoadPacket: {0} skipped", reader.NodeType);
						break;
				}

				if (!reader.Read())
				{
					break;
				}
			}
			// Reached only at EOF without the matching end tag; the partial list is returned.
			return list;
		}
				
		private PacketSegment ReadSegment(XmlReader reader, ref DateTime timestamp)
		{
			Logging.Assert(reader.NodeType == XmlNodeType.Element, "NodeType={0}", reader.NodeType);
			Logging.Assert((reader.LocalName == "proto") || (reader.LocalName == "field"), "LocalName={0}", reader.LocalName);

			string attribute = reader.GetAttribute("hide");
			// The comparison ignores case. The whole subtree is skipped, including any timestamp
			// field inside it.
			if (String.Equals(attribute, "yes", StringComparison.OrdinalIgnoreCase)) 
			{
				// This value is not very interesting - skip it
				reader.Skip();
				return null;
			}
			
			// Required in PDML spec
			string name = reader.GetAttribute("name");
			
			// Optional
			string description = reader.GetAttribute("showname");

			// Optional
			string show = reader.GetAttribute("show");

			attribute = reader.GetAttribute("size");
			int size;
			// A missing or non-integer size becomes -1; pos is handled the same way below.
			if (String.IsNullOrEmpty(attribute) || !int.TryParse(attribute, out size))
			{
				Logging.Verbose("size={0}", attribute);
				size = -1;
			}
			
			attribute = reader.GetAttribute("pos");
			int offset;
			if (String.IsNullOrEmpty(attribute) || !int.TryParse(attribute, out offset))
			{
				Logging.Verbose("pos={0}", attribute);
				offset = -1;
			}			
			
			// The raw value attribute is used only for the timestamp; the segment stores show as
			// its Value.
			string value = reader.GetAttribute("value");

			// Read subsegments / children
			PacketSegmentCollection children;			
			if (reader.IsEmptyElement)
			{
				// No children
				children = null;
				// End the READ of the empty element
				reader.Read();
			}
			else 
			{
				// Reads past the end element as well
				children = ReadSegments(reader, ref timestamp);
			}

			// Finally, create the FRAME or PACKET
			switch (name)
			{
				case "timestamp":
				{
					// The value is the number of seconds since the Unix epoch
					double timestampSeconds;						
					if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out timestampSeconds)) 
					{
						// An unparseable value leaves the timestamp unchanged.
						Logging.Fail("{0} not a valid double value", value);
					}
					else 
					{
						// Get the ticks, rounded to the closest tick
						long ticks = (long)Math.Round(timestampSeconds * TimeSpan.TicksPerSecond);
						ticks += UnixDateTimeOrigin.Ticks;
						timestamp = new DateTime(ticks, DateTimeKind.Utc);
						Logging.Verbose("Timestamp: {0} {1}", timestamp, ticks);
						Logging.Assert(timestamp.Ticks == ticks, "{0} != {1}", timestamp.Ticks, ticks);						
					}
					break;
				}
			}

			return new PacketSegment(name, children)
			{
				Description = description,
				Value = show,
				Offset = offset,
				Count = size 
			};
		}
	}

	/// <summary>
	/// Represents a packet reader that outputs PDML by calling the ethereal tool 'tethereal.exe'.
	/// </summary>
	public class EtherealPacketReader : PdmlPacketReader
	{
		/// <summary>
		/// Gets if ethereal is available.
		/// </summary>
		public static bool IsAvailable 
		{
			get 
			{
				FileInfo fileInfo = GetTetherealProgramPath();
				// Exists is checked again because the file can vanish after the lookup.
				return (fileInfo != null) && fileInfo.Exists;					
			}
		}

		private static FileInfo GetTetherealProgramPath()
		{
			// Find via assoc HKEY_CLASSES_ROOT\Applications\ethereal.exe\shell\open\command 
			string dirName = GetEtherealDirectory();
			// No registered application path means the tool is treated as unavailable.
			if (String.IsNullOrEmpty(dirName))
			{
				return null;
			}

			string name = Path.Combine(dirName, "tethereal.exe");
			FileInfo fileInfo = new FileInfo(name);
			if (!fileInfo.Exists)
			{
				return null;
			}
			return fileInfo;
		}

		private static string GetEtherealDirectory()
		{
			// HKEY_CLASSES_ROOT\Applications\ethereal.exe\shell\open\command 
			string path = ShellFileType.FindProgramPathFromApplication("ethereal.exe");
			if (!String.IsNullOrEmpty(path))
			{
				return Path.GetDirectoryName(path);
			}
			return null;
		}

		/// <summary>
		/// Reads the packets from the given file.
		/// </summary>
		/// <param name="list">The list to load into.</param>
		/// <param name="file">A file containing packets.</param>
		public override void Load(PacketCollection list, FileInfo file)
		{
			FileInfo exeName = GetTetherealProgramPath();
			if (exeName == null)
			{
				// Thrown when the tool is not found; this replaces the PDML failure that caused
				// the fallback.
				throw new NotSupportedException();
			}

			StringBuilder args = new StringBuilder(512);
			// The path is quoted so spaces survive. "-T pdml" makes the tool write PDML to
			// standard output, which the base Load parses.
			args.Append("-r \"");
			args.Append(file.FullName);
			args.Append("\" -T pdml");

			ProcessStartInfo startInfo = new ProcessStartInfo(
				exeName.FullName,                    
				args.ToString());
			startInfo.RedirectStandardOutput = true;
			// UseShellExecute must be false for RedirectStandardOutput to work.
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;

			using (Process process = Process.Start(startInfo))
			{
				// Output is parsed as it streams from the process.
				Load(list, process.StandardOutput);
			}
		}
	}
}
