using System;

using Solveto;
using System.Collections.Generic;

namespace Solveto.Net.Packets.UI
{
	/// <summary>
	/// Contains per-packet state that can be ignored when disposed. 
	/// </summary>
	[Serializable]
	class PacketUIState
	{
		/// <summary>
		/// _Text is not serialized, so a deserialized state rebuilds its text on first read.
		/// </summary>
		readonly PacketDocument _PacketDocument;
		readonly Packet _Packet;

		/// <summary>
		/// Caches the summary text for visible packets.
		/// </summary>
		[NonSerialized]
		string _Text;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="doc">The document.</param>
		/// <param name="packet">The packet.</param>
		public PacketUIState(PacketDocument doc, Packet packet) 
		{
			Logging.ValidateArgumentIsNotNull(doc, "doc");
			_PacketDocument = doc;

			Logging.ValidateArgumentIsNotNull(packet, "packet");
			_Packet = packet;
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
		/// Gets the text to display in the listview.
		/// </summary>
		public string Text 
		{
			get 
			{	
				// null marks an empty cache. An empty result is cached too, because joining no
				// segments gives "" and not null.
				if (_Text != null)
				{
					return _Text;
				}

				// Use the visible segments to build text.
				List<string> segments = new List<string>();

				// Visible status is stored in a dictionary in the packet document
				var doc = this.PacketDocument;
				Logging.Assert(doc != null, "PacketDocument");

				// Each visible, non-empty DisplayText appears once, in traversal order, joined by
				// CRLF. Two segments that both show "TCP" produce a single "TCP" line.
				foreach (var kvp in _Packet.Segments.GetAllChildrenWithPath())
				{
					string path = kvp.Key;
					// The path represents the "unique" way to get to this node
					PacketSegment segment = kvp.Value;

					// Only add visible ones
					if (!doc.IsSegmentVisible(path))
					{
						continue;
					}

					string text = segment.DisplayText;					
					if (String.IsNullOrEmpty(text))
					{
						// Skip empty or null values
						continue;
					}

					bool found = false;
					foreach (string s in segments)
					{
						if (s == text)
						{
							found = true;							
							break;
						}
					}
					if (found)
					{
						// Don't add anything if it's already present						
						continue;
					}

					segments.Add(text);
				}

				// The text stays cached until InvalidateText. Visibility changes are not detected
				// here, so the caller must invalidate.
				_Text = String.Join("\r\n", segments.ToArray());
				return _Text;
			}
		}

		/// <summary>
		/// Uses <see cref="Text"/>.
		/// </summary>
		/// <returns>Text.</returns>
		public override string ToString()
		{
			// This will make PacketHistory values appear correct as well...
			return Text;
		}

		/// <summary>
		/// Invalidates the <see cref="Text"/> property cache.
		/// </summary>
		internal void InvalidateText() 
		{
			// The next read of Text rebuilds it from the current visibility settings.
			_Text = null;
		}
	}
}
