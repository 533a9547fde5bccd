/*
 * Holds captured packets together with their display state: which segment paths are shown, the
 * endpoint columns, the time mode and GDI+ drawing objects. It draws them as a flow diagram, one
 * row per visible packet. Changes to the packet collection drive the per-packet UI state and
 * automatically show each new packet's last segment path. Visibility changes invalidate the
 * endpoints and raise SegmentVisibleChanged, which is deferred while the packet collection is in a
 * batch and then raised once through FireBatchQueuedEvents. Saving uses BinaryFormatter. Visible
 * names are flattened to an array first, and every non-serialized field is rebuilt after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

using Solveto.Collection;

namespace Solveto.Net.Packets.UI
{
	// packet rendering options
	[Flags]
	public enum PacketRenderOptions
	{
		// render packet flow graph
		FlowGraph = 1 << 0,
		
		// render endpoint horizontal grid lines
		EndPointGrids = 1 << 1,
		
		// time
		Time = 1 << 2,

		// all
		All = 0xfff,

		// column header
		ColumnHeader = 1 << 8,

		// Measure
		Measure = 1<<12,
	}
	
	// a packet document
	[Serializable]
	public class PacketDocument
	{
		public const string DefaultFileExtension = ".capg";
		/// <summary>
		/// Column width used when no content width is given or there are no endpoints.
		/// </summary>
		private const int DefaultEndPointWidth = 48;
		/// <summary>
		/// Size of the arrow cap, also used as the vertical gap above and below each flow line.
		/// </summary>
		private const int _FlowGraphArrowHeight = 5;
		
		/// <summary>
		/// Records that visibility changed during a batch so that a single event can be raised once
		/// the batch ends.
		/// </summary>
		[NonSerialized] private bool _BatchSegmentVisibleChanged;

		public PacketDocument()
		{
			// Must exist before InitializePacketDocument, which asserts it is non-null and
			// subscribes to its Changed event.
			_Packets = new PacketCollection(this);
			InitializePacketDocument();
		}

		private PacketCollection _Packets;

		[OnSerializing] private void OnSerializing(StreamingContext context)
		{
			// The dictionary is not serialized, so its keys are copied into the array field before
			// every save.
			_UISegmentNameArray = CollectionBase<string>.ToArray(_UISegmentNames.Keys);
		}

		/// <summary>
		/// Serialized form of the visible names only; it is read back into the dictionary after
		/// loading and is not kept in sync otherwise.
		/// </summary>
		private string[] _UISegmentNameArray;
		/// <summary>
		/// Used as a set of visible segment paths: each key maps to itself.
		/// </summary>
		[NonSerialized] private IDictionary<string, string> _UISegmentNames;

		[OnDeserialized] private void OnDeserialized(StreamingContext context)
		{
			// BinaryFormatter does not run the constructor, so the Changed subscription,
			// endpoints, name set and graphics objects are recreated here.
			InitializePacketDocument();

			if(_UISegmentNameArray != null)
			{
				// Add throws on a duplicate name; arrays written by OnSerializing come from
				// dictionary keys and so hold distinct names.
				foreach(var s in _UISegmentNameArray) { _UISegmentNames.Add(s, s); }
			}

			// restore UI state of packets
			foreach(var pkt in Packets)
				GetUIState(pkt);
		}

		// initialize packet document
		private void InitializePacketDocument()
		{
			var packets = _Packets;
			Logging.Assert(packets != null, "Packets");
			packets.Changed += OnPacketsChanged;

			var endPoints = new PacketUIEndPointCollection(this);
			// Together with the next assertion, this expects one call per instance, from either
			// the constructor or OnDeserialized.
			Logging.Assert(_EndPoints == null, "EndPoints exists");
			_EndPoints = endPoints;

			Logging.Assert(_UISegmentNames == null, "UISegmentNames exists");
			_UISegmentNames = new Dictionary<string, string>();

			InitializeGraphics();
		}


		// read packet document from the specified file
		public static PacketDocument ReadFrom(FileInfo fileName)
		{
			Logging.ValidateArgumentIsNotNull(fileName, "fileName");

			// Other readers may open the file at the same time, but writers may not.
			using(var stream = fileName.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				var bf = new BinaryFormatter();
				bf.Binder = new DocumentBinder();

				Logging.Verbose("Deserializing...");
				var d = bf.Deserialize(stream);
				Logging.Verbose("Deserialized {0}", d);

				// A file whose root object is of another type ends in FormatException.
				var doc = d as PacketDocument;
				if(doc == null)
				{
					Logging.Fail("Object not expected: {0}", d);
					throw new FormatException();
				}

				return doc;
			}
		}

		// binds only the types that a packet document holds, so a file cannot choose other types to build
		private sealed class DocumentBinder : SerializationBinder
		{
			private static readonly Type[] _Types = {
				typeof(PacketDocument), typeof(PacketCollection), typeof(Packet), typeof(PacketSegmentCollection), typeof(PacketSegment),
				typeof(IList<Packet>), typeof(List<Packet>), typeof(Packet[]), typeof(IList<PacketSegment>), typeof(List<PacketSegment>), typeof(PacketSegment[]),
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Only the simple assembly name is compared, so a different version or culture in
				// the stored name still binds. Any type not in the list throws and aborts
				// Deserialize.
				var name = new System.Reflection.AssemblyName(assemblyName).Name;
				foreach(var type in _Types)
				{
					if(type.FullName == typeName && type.Assembly.GetName().Name == name)
						return type;
				}
				throw new SerializationException(typeName);
			}
		}

		// write packet document to the specified file
		public void WriteTo(FileInfo fileName)
		{
			Logging.ValidateArgumentIsNotNull(fileName, "fileName");

			// FileMode.Create truncates an existing file. No binder is needed for writing.
			using(var stream = fileName.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				var bf = new BinaryFormatter();
				Logging.Verbose("Serializing PacketDocument...");
				bf.Serialize(stream, this);
				Logging.Verbose("Serialized PacketDocument...");
			}
		}

		// true if packet document is in batch events
		private bool IsInBatchEvents
		{
			// Batch state lives in the packet collection; the document keeps no counter of its
			// own.
			get { return Packets.IsInBatchEvents; }
		}

		// prepare to add or remove multiple packets,
		// upon receipt of BeginBatch, the PacketDocument
		// will not fire SegmentVisibleChanged
		public void BeginBatch()
		{
			Packets.BeginBatch();
		}

		// upon receipt of EndBatch, the PacketDocument
		// will resume firing SegmentVisibleChanged
		public void EndBatch()
		{
			Packets.EndBatch();
		}

		/// <summary>
		/// Raises at most one SegmentVisibleChanged for all visibility changes queued during a
		/// batch. It must be called outside a batch, as asserted.
		/// </summary>
		internal void FireBatchQueuedEvents()
		{
			Logging.Verbose("PacketDocument.FireBatchQueuedEvents");
			Logging.Assert(!IsInBatchEvents, "IsInBatchEvents");

			if(_BatchSegmentVisibleChanged)
				OnSegmentVisibleChanged(EventArgs.Empty);
		}
		
		// return a PacketCollection of packets including new packets
		public PacketCollection Packets
		{
			get { return _Packets; }
		}

		// invoked when packets property has changed
		private void OnPacketsChanged(object sender, CollectionChangeEventArgs<Packet> e)
		{
			Logging.Verbose("PacketDocument.OnPacketChanged({0})", e);

			switch(e.Action)
			{
				case CollectionChangeAction.Add:
				{
					var pkt = e.Item;
					// Attaching the UI state first ties the packet to this document before its
					// segments and endpoints are processed.
					GetUIState(pkt);
					AddPrimarySegment(pkt);
					EndPoints.Add(pkt);
					break;
				}

				case CollectionChangeAction.Remove:
				{
					EndPoints.Invalidate();
					break;
				}

				case CollectionChangeAction.Refresh:
				{
					// Each AddPrimarySegment may change visibility; batching collapses those
					// changes into one event when EndBatch is called.
					BeginBatch();
					try
					{
						foreach(var pkt in Packets)
						{
							if(pkt.UIState == null)
							{
								GetUIState(pkt);
								AddPrimarySegment(pkt);
							}
						}
						EndPoints.Invalidate();
					}
					finally { EndBatch(); }
					break;
				}

				default:
				{
					Logging.Fail("{0}", e);
					// An unknown action is logged and then handled as a full refresh.
					goto case CollectionChangeAction.Refresh;
				}
			}
		}

		/// <summary>
		/// Returns null for a null packet or for a packet without a UI state, the latter also being
		/// logged.
		/// </summary>
		public static PacketDocument GetDocument(Packet packet)
		{
			if(packet == null)
				return null;
			var packetUIState = packet.UIState;
			if(packetUIState == null)
			{
				Logging.Fail("UIState: {0}", packet);
				return null;
			}
			return packetUIState.PacketDocument;
		}

		// return non-null string which describes the packet, or empty string
		// if the packet is not visible
		public string GetDisplayText(Packet packet)
		{
			// A missing state is unexpected and logged, but recovered by creating one. If that
			// also fails, the packet's own ToString is returned.
			var state = packet.UIState;
			if(state == null)
			{
				Logging.Fail("UIState: {0}", packet);
				state = GetUIState(packet);
				if(state == null)
				{
					Logging.Fail("GetUIState: {0}", packet);
					return packet.ToString();
				}
			}

			return state.Text;
		}

		public bool IsVisible(Packet packet)
		{
			// Visibility is defined purely by the display text from PacketUIState; null or empty
			// means hidden.
			var text = GetDisplayText(packet);
			return !string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// Lazily attaches a state bound to this document; repeated calls return the same instance.
		/// </summary>
		private PacketUIState GetUIState(Packet packet)
		{
			var state = packet.UIState;
			if(state == null)
			{
				state = new PacketUIState(this, packet);
				packet.UIState = state;
			}
			return state;
		}

		[NonSerialized] private EventHandler _SegmentVisibleChanged;

		public event EventHandler SegmentVisibleChanged { add { _SegmentVisibleChanged += value; } remove { _SegmentVisibleChanged -= value; } }

		public bool IsSegmentVisible(string name)
		{
			return _UISegmentNames.ContainsKey(name);
		}

		/// <summary>
		/// Returns false and raises nothing when the name is already in the requested state. For
		/// example, showing a visible path a second time returns false.
		/// </summary>
		public bool SetSegmentVisible(string name, bool value)
		{
			var segs = _UISegmentNames;
			if(value)
			{
				if(segs.ContainsKey(name))
					return false;
				segs.Add(name, name);
			}
			else
			{
				if(!segs.ContainsKey(name))
					return false;
				segs.Remove(name);
			}
			OnSegmentVisibleChanged(EventArgs.Empty);

			return true;
		}

		private void OnSegmentVisibleChanged(EventArgs e)
		{
			// Inside a batch the change is only flagged; FireBatchQueuedEvents raises it later.
			if(IsInBatchEvents)
			{
				_BatchSegmentVisibleChanged = true;
				return;
			}
			// The flag is cleared and the endpoints are invalidated before subscribers are called.
			_BatchSegmentVisibleChanged = false;
			EndPoints.Invalidate();
			if(_SegmentVisibleChanged != null)
				_SegmentVisibleChanged(this, e);
		}

		/// <summary>
		/// Merges segments of all given packets by path. The first segment met at a path creates a
		/// PacketUISegment, and later ones at the same path are added to it. For example, two
		/// packets that both contain path P yield one entry holding two segments.
		/// </summary>
		public ICollection<PacketUISegment> GetUISegments(IEnumerable<Packet> packets)
		{
			var ht = new Dictionary<string, PacketUISegment>();
			foreach(var pkt in packets)
			{
				foreach(var pf in pkt.Segments.GetAllChildrenWithPath())
				{
					var path = pf.Key;
					var seg = pf.Value;
					PacketUISegment existing;

					if(ht.TryGetValue(path, out existing))
						existing.AddSegment(seg);
					else
					{
						existing = new PacketUISegment(this, path, seg);
						ht.Add(path, existing);
					}
				}
			}
			return ht.Values;
		}



		// add all packet segments that are not yet in other packets
		// returns true if one or more paths are added
		private bool AddPrimarySegment(Packet packet)
		{
			var primarySegments = new List<PacketSegment>();

			var last = packet.Segments.Last;
			if(last != null)
				primarySegments.Add(last);

			if(primarySegments.Count <= 0)
				return false;

			var paths = new List<string>(primarySegments.Count);
			foreach(var kvp in packet.Segments.GetAllChildrenWithPath())
			{
				var path = kvp.Key;
				if(string.IsNullOrEmpty(path))
				{
					Logging.Fail("Empty SegmentName of {0}", kvp.Value);
					continue;
				}
				var seg = kvp.Value;
				if(IsSegmentVisible(path))
					return false;
				foreach(var seg2 in primarySegments)
				{
					if(object.ReferenceEquals(seg2, seg))
					{
						paths.Add(path);
					}
				}
			}
			// Expects each primary segment to be reached exactly once by the path enumeration.
			Logging.Assert(paths.Count == primarySegments.Count, "{0} != {1}", paths.Count, primarySegments.Count);

			bool added = false;
			foreach(var path in paths)
			{
				// The |= operator, unlike ||, still attempts every path after one succeeds.
				added |= SetSegmentVisible(path, true);
			}
			return added;
		}

		#region Endpoint Management

		public PacketUIEndPointCollection EndPoints
		{
			get { return _EndPoints; }
		}

		/// <summary>
		/// Not serialized; InitializePacketDocument rebuilds it.
		/// </summary>
		[NonSerialized] private PacketUIEndPointCollection _EndPoints;

		/// <summary>
		/// When false, RenderColumnHeader labels columns with the address only. Only a real change
		/// invalidates the endpoints.
		/// </summary>
		public bool IsEndPointGroupByPort
		{
			get { return _IsEndPointGroupByPort; }
			set
			{
				if(value == _IsEndPointGroupByPort) return;
				_IsEndPointGroupByPort = value;
				EndPoints.Invalidate();
			}
		}

		private bool _IsEndPointGroupByPort;

		#endregion

		#region Timestamp Management

		// value if true if time is relative to the previous frame
		public bool IsTimeRelative
		{
			get { return _IsTimeRelative; }
			// Raises IsTimeRelativeChanged only on a real change; redrawing is left to
			// subscribers.
			set
			{
				if(value == _IsTimeRelative) return;
				_IsTimeRelative = value;
				if(_IsTimeRelativeChanged != null) _IsTimeRelativeChanged(this, EventArgs.Empty);
			}
		}
		private bool _IsTimeRelative;

		[NonSerialized] private EventHandler _IsTimeRelativeChanged;

		public event EventHandler IsTimeRelativeChanged { add { _IsTimeRelativeChanged += value; } remove { _IsTimeRelativeChanged -= value; } }

		#endregion // Timestamp Management

		#region Graphics

		// height of FlowGraph's arrow cap
		private int FlowGraphArrowHeight
		{
			get { return _FlowGraphArrowHeight; }
		}

		/// <summary>
		/// Splits the content width evenly across the endpoints, with a floor of 2. For example,
		/// 300 px over 4 endpoints gives 75.0, while 3 px over 4 gives 0.75, raised to 2. A
		/// non-positive width or no endpoints gives 48.
		/// </summary>
		private double GetEndPointWidth(int contentWidth)
		{
			double endPointWidth;
			
			if(contentWidth <= 0)
			{
				endPointWidth = DefaultEndPointWidth;
			}
			else
			{
				var endPoints = _EndPoints;
				var endPointCount = endPoints.Count;
				if(endPointCount <= 0)
				{
					endPointWidth = DefaultEndPointWidth;
				}
				else
				{
					endPointWidth = (double) contentWidth/endPointCount;
				}
			}

			if(endPointWidth < 2)
				endPointWidth = 2;

			return endPointWidth;
		}
		
		// initialize Graphics properties
		private void InitializeGraphics()
		{
			_Font = SystemFonts.DefaultFont;
			InitializeStringFormat(StringFormat.GenericDefault);

			var flowGraphLinePen = new Pen(Color.Black, 1);
			var h = FlowGraphArrowHeight;
			// The cap is drawn at the line's end point, so each flow line shows an arrow at its
			// destination column.
			flowGraphLinePen.CustomEndCap = new AdjustableArrowCap(h, h);
			_FlowGraphLinePen = flowGraphLinePen;

			var endPointLinePen = new Pen(Color.Gray);
			endPointLinePen.DashStyle = DashStyle.Dash;
			_EndPointLinePen = endPointLinePen;
		}

		// initialize StringFormat properties
		private void InitializeStringFormat(StringFormat baseFormat)
		{
			// Clones keep the base format unchanged; flow labels use the base format itself.
			var f = (StringFormat) baseFormat.Clone();
			f.FormatFlags |= StringFormatFlags.NoClip; // do not clip text exceeding the boundary
			f.Alignment = StringAlignment.Center; // horiontal center
			f.LineAlignment = StringAlignment.Far; // vertical bottom
			_ColumnHeaderStringFormat = f;

			f = (StringFormat) baseFormat.Clone();
			// Vertical text for columns narrower than 36 px.
			f.FormatFlags |= StringFormatFlags.DirectionVertical;
			f.Alignment = StringAlignment.Far;
			f.LineAlignment = StringAlignment.Center;
			_ColumnHeaderNarrowStringFormat = f;

			f = (StringFormat) baseFormat.Clone();
			f.Alignment = StringAlignment.Far; // horiontal right
			f.LineAlignment = StringAlignment.Center; // vertical center
			_TimeStringFormat = f;

			_FlowGraphStringFormat = baseFormat;
		}

		// if you want to render multiple Documents in a Graphics object, 
		// manage 'index' and 'bounds' by yourself.
		// Render Packets.Document (this), calculate subsequent 'bounds',
		// and feed that 'bounds' to other Document
		public Size Render(Graphics g, PacketRenderOptions options, Rectangle bounds)
		{
			// Starts at the first packet. The assertion expects every packet to be processed,
			// which holds when bounds.Height is zero or negative, because the fit check is then
			// skipped.
			int index = 0;
			var sz = Render(g, ref index, options, bounds);
			Logging.Assert(index == Packets.Count, "{0} != {1}", index, Packets.Count);
			return sz;
		}

		// render as many packets as possible upon the specified boundary
		// return a new size for bounds
		public Size Render(Graphics g, ref int index, PacketRenderOptions options, Rectangle bounds)
		{
			// Draws from index onward, advancing index past each packet handled, and stops before
			// a packet whose row would pass bounds.Bottom. Returns the full width and the height
			// consumed, header included.
			Logging.Verbose("Render({0}, {1}, {2})", index, options, bounds);

			var x0 = bounds.X;
			var y0 = bounds.Y;

			var endPointWidth = GetEndPointWidth(bounds.Width);

			// measure width of the time column
			var timeWidth = 0;
			var packetCount = Packets.Count;
			if((options & PacketRenderOptions.Time) != 0 && packetCount > 0)
			{
				// The time column width is measured once, from the last packet's time text, and
				// used for every row.
				var sz = RenderTime(g, packetCount - 1, PacketRenderOptions.Time | PacketRenderOptions.Measure, bounds);
				timeWidth = sz.Width;
			}
			var x1 = (x0 + timeWidth);

			// The header sits right of the time column, and rows start below it.
			if((options & PacketRenderOptions.ColumnHeader) != 0)
			{
				var sz = RenderColumnHeader(g, options, Rectangle.FromLTRB(x1, y0, bounds.Right, bounds.Bottom));
				y0 += sz.Height;
			}

			if((options & PacketRenderOptions.EndPointGrids) != 0)
			{
				if((options & PacketRenderOptions.Measure) == 0)
				{
					RenderGrids(g, Rectangle.FromLTRB(x1, y0, bounds.Right, bounds.Bottom));
					// Grids are drawn once over the whole remaining area, and the flag is cleared
					// so RenderFlowGraph does not redraw them per row.
					options &= ~PacketRenderOptions.EndPointGrids;
				}
			}

			if((options & (PacketRenderOptions.FlowGraph | PacketRenderOptions.Time)) != 0)
			{
				var firstIndex = index;
				while(index < packetCount)
				{
					// A zero height keeps RenderFlowGraph from clipping the label height.
					var rcFlow = new Rectangle(x1, y0, bounds.Width - timeWidth, 0);

					Size sz;
					// measure packet height
					if(bounds.Height > 0 && index > firstIndex)
					{
						sz = RenderFlowGraph(g, index, options | PacketRenderOptions.Measure, rcFlow);
						if(y0 + sz.Height > bounds.Bottom)
							break;
					}

					sz = RenderFlowGraph(g, index, options, rcFlow);
					var h = sz.Height;
					// Hidden packets return an empty size, so they take no row and get no time,
					// but they are still counted by index.
					if(h > 0)
					{
						if((options & PacketRenderOptions.Time) !=0 && (options&PacketRenderOptions.Measure) == 0)
						{
							// Drawing returns an empty size, so the row height stays that of the
							// flow graph.
							sz = RenderTime(g, index, options, new Rectangle(x0, y0, timeWidth, sz.Height));
							h = Math.Max(h, sz.Height);
						}
						y0 += h;
					}
					++index;
				}
			}

			return new Size(bounds.Width, y0 - bounds.Top);
		}

		// return size of packet columns header
		public Size RenderColumnHeader(Graphics g, PacketRenderOptions options, Rectangle bounds)
		{
			var y0 = bounds.Y;
			var packetEndPoints = _EndPoints;
			var endPointWidth = GetEndPointWidth(bounds.Width);
			var endPointWidth2 = (int) Math.Ceiling(endPointWidth);
			var maxHeight = 0;
			IPAddress previousAddress = null;
			// Below 36 px the narrow vertical format is used, and the address and port are then
			// joined by a space instead of a line break.
			var f = endPointWidth >= 36 ? _ColumnHeaderStringFormat : _ColumnHeaderNarrowStringFormat;
			var lineBreak = (f.FormatFlags & StringFormatFlags.DirectionVertical) != 0 ? " " : "\r\n";
			int columnHeaderHeight;
			// Measuring uses height 0. A header-only draw with a positive height uses that height.
			// Otherwise the method first measures itself to find the height.
			if((options & PacketRenderOptions.Measure) != 0)
			{
				columnHeaderHeight = 0;
			}
			else if(bounds.Height > 0 && (options & PacketRenderOptions.All) == PacketRenderOptions.ColumnHeader)
			{
				columnHeaderHeight = bounds.Height;
			}
			else
			{
				var sz1 = RenderColumnHeader(g, PacketRenderOptions.ColumnHeader | PacketRenderOptions.Measure, bounds);
				columnHeaderHeight = sz1.Height;
			}
			Logging.Verbose("RenderColumnHeaders: y={0}, ColumnHeaderHeight={1}", y0, columnHeaderHeight);
			var groupByAddress = !IsEndPointGroupByPort;
			lock(packetEndPoints)
			{
				foreach(var endPoint in packetEndPoints)
				{
					// Position comes from the endpoint's Index, not the enumeration order; Index 2
					// at width 75 gives X+150.
					var x0 = bounds.X + (int) Math.Round(endPoint.Index*endPointWidth);
					var endPointValue = endPoint.EndPoint; // real endpoint
					string name;
					var ipEndPoint = endPointValue as IPEndPoint;
					if(ipEndPoint != null)
					{
						var addr = ipEndPoint.Address;
						Logging.Assert(addr != null, "Address");
						if(groupByAddress)
						{
							name = addr.ToString();
						}
						else if (!addr.Equals(previousAddress))
						{
							previousAddress = addr;
							name = addr + lineBreak + ipEndPoint.Port;
						}
						else
						{
							name = ipEndPoint.Port.ToString();
						}
					}
					else
					{
						name = endPointValue != null ? endPointValue.ToString() : "Unknown";
					}
					if((options & PacketRenderOptions.Measure) == 0)
						g.DrawString(name, _Font, Brushes.Black, new Rectangle(x0, y0, endPointWidth2, columnHeaderHeight), f);
					else
					{
						// Measured at the same width used for drawing, so the wrapping matches.
						var szF2 = g.MeasureString(name, _Font, endPointWidth2, f);
						var h2 = (int) Math.Ceiling(szF2.Height);
						maxHeight = Math.Max(maxHeight, h2);
					}
				}
			}

			return new Size(bounds.Width, Math.Max(maxHeight, columnHeaderHeight));
		}

		private Size RenderTime(Graphics g, int index, PacketRenderOptions options, Rectangle bounds)
		{
			var pkt = Packets[index];
			string sTime;
			if(IsTimeRelative)
			{
				// Seconds are counted from the first packet of the collection; a negative value
				// leaves the cell empty.
				var seconds = pkt.GetTimeStampRelativeSeconds(Packets.First);
				if(seconds < 0)
					return Size.Empty;
				sTime = seconds.ToString(Packet.DefaultTimeStampRelativeFormat);
			}
			else
			{
				var timestamp = pkt.Timestamp;
				// MinValue and MaxValue timestamps are treated as missing and print nothing.
				if(timestamp <= DateTime.MinValue || timestamp >= DateTime.MaxValue)
					return Size.Empty;
				sTime = timestamp.ToString(Packet.DefaultTimeStampFormat);
			}

			Size sz;
			if((options & PacketRenderOptions.Measure) != 0)
			{
				var s = g.MeasureString(sTime, _Font, bounds.Width, _TimeStringFormat);
				sz = new Size((int) Math.Ceiling(s.Width), (int) Math.Ceiling(s.Height));
			}
			else
			{
				g.DrawString(sTime, _Font, Brushes.Black, bounds, _TimeStringFormat);
				sz = Size.Empty;
			}

			return sz;
		}

		// Returns Size of the rendered area.
		// (Width=specifed width,Height=actual height)
		// if you want to render multiple Documents in a Graphics object, 
		// manage 'index' and 'bounds' by yourself.
		// Render Packets.Document (this), calculate subsequent 'bounds',
		// and feed that 'bounds' to other Document
		public Size RenderFlowGraph(Graphics g, int index, PacketRenderOptions options, Rectangle bounds)
		{
			// An out-of-range index is logged and yields an empty size, as does a hidden packet,
			// so neither takes a row.
			if(index < 0 || index >= Packets.Count)
			{
				Logging.Fail("index={0}", index);
				return Size.Empty;
			}
			var packet = Packets[index];
			var text = GetDisplayText(packet);
			if(text == null || text.Length <= 0)
				return Size.Empty;

			var x0 = bounds.X;
			var y0 = bounds.Y;
			var width = bounds.Width;
			var endPointWidth = GetEndPointWidth(bounds.Width);
			// Lines are centered in their columns. Index 1 at width 75 gives 112.5, which
			// Math.Round's default to-even rounding turns into 112.
			var xOffset = endPointWidth/2;

			if((options & PacketRenderOptions.EndPointGrids) != 0)
			{
				if((options & PacketRenderOptions.Measure) == 0)
					RenderGrids(g, bounds);
			}

			PacketUIEndPoint srcEndPoint, dstEndPoint;
			_EndPoints.GetEndPointUI(packet, out srcEndPoint, out dstEndPoint);
			var xSrc = x0 + (int) Math.Round(srcEndPoint.Index*endPointWidth + xOffset);
			var xDst = x0 + (int) Math.Round(dstEndPoint.Index*endPointWidth + xOffset);

			var arrowHeight = FlowGraphArrowHeight;

			// draw or measure flow label
			if(text.Length > 0)
			{
				var font = _Font;
				// The 32768 layout width keeps the label from wrapping by width.
				var s = g.MeasureString(text, font, 32768, _FlowGraphStringFormat);
				var w = (int) Math.Ceiling(s.Width);
				var h = (int) Math.Ceiling(s.Height);

				if(bounds.Height > 0)
				{
					// With a bounded height, the label is clipped to leave room for the arrow; 20
					// px of space and an arrow of 5 allow at most 15.
					var remainingHeight = bounds.Bottom - y0 - arrowHeight;
					h = Math.Min(h, remainingHeight);
				}

				
				// With no width given, the reported width is the label's own width.
				if(width <= 0) width = w;
				if((options & PacketRenderOptions.Measure) == 0)
				{
					// The label is centered between source and destination, shifted left to stay
					// inside the right edge, and then clamped to the left edge, which wins if both
					// apply.
					var x = (xDst + xSrc)/2;
					var rc = new RectangleF(x - w/2, y0, w, h);
					var dx = (int) rc.Right - bounds.Right;
					if(dx > 0) rc.X -= dx;
					if(rc.X < bounds.X) rc.X = bounds.X;
					g.DrawString(text, font, Brushes.Black, rc, _FlowGraphStringFormat);
				}
				y0 += h;
			}

			// advance Arrow Cap height
			y0 += arrowHeight;

			if((options & PacketRenderOptions.Measure) == 0)
				g.DrawLine(_FlowGraphLinePen, xSrc, y0, xDst, y0);

			y0 += arrowHeight;

			Logging.Verbose("RenderFlowGraph({0}, {1}, {2})->({3}, {4})", index, options, bounds, width, y0 - bounds.Y);
			return new Size(width, y0 - bounds.Y);
		}

		/// <summary>
		/// Draws vertical dashed lines through each column center, from top to bottom, stopping at
		/// the first one at or past the right edge. Spacing uses this bounds' width, which matches
		/// RenderFlowGraph when the same width is passed.
		/// </summary>
		private void RenderGrids(Graphics g, Rectangle bounds)
		{
			var endPointWidth = GetEndPointWidth(bounds.Width);
			var offset = endPointWidth/2;
			var x0 = bounds.X + offset;
			var y0 = bounds.Top;
			var localY = bounds.Bottom;
			var endPointCount = EndPoints.Count;
			for(var i = 0; i < endPointCount; i ++)
			{
				var localX = (int) Math.Round(x0);
				if(localX >= bounds.Right)
					return;
				g.DrawLine(_EndPointLinePen, localX, y0, localX, localY);
				x0 += endPointWidth;
			}
		}

		/// <summary>
		/// These drawing objects are not serialized; InitializeGraphics recreates them after
		/// construction and after loading.
		/// </summary>
		[NonSerialized] private Font _Font;
		[NonSerialized] private StringFormat _ColumnHeaderStringFormat;
		[NonSerialized] private StringFormat _ColumnHeaderNarrowStringFormat;
		[NonSerialized] private StringFormat _TimeStringFormat;
		[NonSerialized] private StringFormat _FlowGraphStringFormat;
		[NonSerialized] private Pen _FlowGraphLinePen;
		[NonSerialized] private Pen _EndPointLinePen;
		#endregion // Graphics
	}
}
