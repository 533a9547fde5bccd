using System;
using System.Net;

using Solveto;

namespace Solveto.Net.Packets.UI
{
	/// <summary>
	/// Represents a node in the UI tree (left-side).
	/// </summary>
	public class PacketUISegment
	{
		/// <summary>
		/// The document is kept so Apply can write this segment's visibility back to it.
		/// </summary>
		readonly PacketDocument _PacketDocument;
		bool _Visible;
		readonly string _Name;
		string _Text;

		/// <summary>
		/// Constructor.
		/// </summary>
		public PacketUISegment(PacketDocument doc, string name, PacketSegment segment)
		{
			// The document and name must be assigned before the visibility lookup below, which
			// reads both.
			Logging.ValidateArgumentIsNotNull(doc, "doc");
			_PacketDocument = doc;

			Logging.ValidateArgumentIsNotNullNorEmpty(name, "name");
			_Name = name;

			// Safe to assume the invariant that _PacketDocument and _Name have been initialized.
			_Visible = doc.IsSegmentVisible(name);

			// The first segment seeds Text. Later segments with the same name go through
			// AddSegment and only fill Text while it is still null or empty.
			AddSegment(segment);
		}

		/// <summary>
		/// Gets the PacketDocument.
		/// </summary>
		public PacketDocument PacketDocument 
		{
			get
			{
				return _PacketDocument;
			}
		}

		/// <summary>
		/// Gets or sets whether this segment is visible.
		/// </summary>
		public bool Visible 
		{
			get 
			{
				return _Visible;
			}
			set 
			{
				if (value == _Visible)
				{
					return;
				}

				_Visible = value;
			}
		}

		/// <summary>
		/// Gets the name of the segment.
		/// </summary>
		public string Name 
		{
			get 
			{
				return _Name;
			}			
		}

		/// <summary>
		/// Gets the description of the segment. This is shown in the UI as a tree node (left side).
		/// </summary>
		/// <remarks>
		/// May return null.
		/// </remarks>
		public string Text 
		{
			get
			{
				return _Text;
			}
		}

		/// <summary>
		/// Applies the settings of the UI to the underlying PacketDocument.
		/// </summary>
		public void Apply()
		{
			PacketDocument doc = _PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");

			// Changes to Visible stay on this object until Apply stores them in the document,
			// keyed by Name.
			doc.SetSegmentVisible(Name, Visible);
		}

		internal void AddSegment(PacketSegment segment)
		{
			Logging.ValidateArgumentIsNotNull(segment, "segment");

			// Update text to a sensible value
			if (String.IsNullOrEmpty(_Text)) 
			{
				// Only the first non-empty DisplayText is kept; a later segment never overwrites
				// it.
				_Text = segment.DisplayText;
			}
		}
	}

	/// <summary>
	/// Represents an endpoint in the UI (left-side).
	/// </summary>
	public class PacketUIEndPoint
	{
		readonly EndPoint _EndPoint;		
		int _Index;

		internal PacketUIEndPoint(EndPoint ep)
		{
			// Index stays 0 until the owning collection renumbers its entries.
			_EndPoint = ep;
		}

		/// <summary>
		/// Gets the underlying EndPoint.
		/// </summary>
		public EndPoint EndPoint
		{
			get
			{
				return _EndPoint;
			}
		}

		/// <summary>
		/// Gets the zero-based overall index.
		/// </summary>
		public int Index 
		{
			get 
			{
				return _Index;
			}
			internal set 
			{
				_Index = value;
			}
		}
	}
}
