using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;

using Solveto;

namespace Solveto.Net.Packets.UI
{
	/// <summary>
	/// Represents in an ordered collection of endpoints present in a given <see cref="PacketDocument"/>.
	/// </summary>
	public class PacketUIEndPointCollection : IEnumerable<PacketUIEndPoint>
	{
		readonly PacketDocument _PacketDocument;
		/// <summary>
		/// null means invalidated; the next access through EndPoints rebuilds the dictionary.
		/// </summary>
		IDictionary<EndPoint, PacketUIEndPoint>_EndPoints;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="doc">A packet document.</param>
		public PacketUIEndPointCollection(PacketDocument doc) 
		{
			Logging.ValidateArgumentIsNotNull(doc, "doc");
			_PacketDocument = doc;

			// Does not call rebuild, because it can trigger synchronous events
		}

		private IDictionary<EndPoint, PacketUIEndPoint> EndPoints 
		{
			get 
			{
				IDictionary<EndPoint, PacketUIEndPoint> list = _EndPoints;
				if (list == null)
				{
					// Lazy rebuild
					Rebuild();
					list = _EndPoints;
					Logging.Assert(list != null, "EndPoints");
				}

				return list;
			}
		}

		private bool IsInvalidated
		{
			get
			{
				return _EndPoints == null;
			}
		}

		/// <summary>
		/// Handles invalidation.
		/// </summary>
		internal void Invalidate()
		{
			// Only a valid collection raises Changed, so repeated invalidation raises it once.
			if (_EndPoints != null)
			{				
				Logging.Verbose("PacketUIEndPointCollection: Invalidated");
				// Simply remove
				_EndPoints = null;

				OnChanged(EventArgs.Empty);
			}
		}

		private void Rebuild()
		{
			Logging.Verbose("PacketUIEndPointCollection.Rebuild");

			PacketDocument doc = _PacketDocument;
			Logging.Assert(doc != null, "PacketDocument");

			// With grouping off, EndPointComparer.IgnorePort is used, so endpoints that differ
			// only by port share one entry.
			bool shouldGroup = doc.IsEndPointGroupByPort;
			// SortedList keeps keys in comparer order; that order is what RebuildIndexes turns
			// into Index values.
			_EndPoints = new SortedList<EndPoint, PacketUIEndPoint>(
				shouldGroup ? EndPointComparer.Default : EndPointComparer.IgnorePort);

			foreach (Packet packet in doc.Packets)
			{
				PacketUIState state = packet.UIState;
				if (state != null)
				{
					// Every packet's cached text is dropped, hidden or not, because visibility may
					// have changed since it was built.
					state.InvalidateText();
				}

				// Don't add hidden packets...
				if (doc.IsVisible(packet))
				{
					// Events are suspended during the rebuild. _EndPoints is already non-null
					// here, so Add does not return early as invalidated.
					Add(packet, true);
				}
			}			

			// ...which, plus the fact that they're not sorted by default, means indexes
			// have to be rebuilt.
			RebuildIndexes();
		}

		// Used for ListView.VirtualListSize
		IEnumerator IEnumerable.GetEnumerator()
		{
			return EndPoints.Values.GetEnumerator();
		}

		// Used for foreach..
		public IEnumerator<PacketUIEndPoint> GetEnumerator()
		{
			return EndPoints.Values.GetEnumerator();
		}

		/// <summary>
		/// Gets the number of endpoints.
		/// </summary>
		public int Count
		{
			get
			{
				return EndPoints.Count;
			}
		}

		/// <summary>
		/// Gets the PacketUIEndPoint for source and destination.
		/// </summary>
		/// <param name="packet">A packet.</param>
		/// <param name="source">Will be set to the UI-object for the source address.</param>
		/// <param name="destination">Will be set to the UI-object for the destination address.</param>
		/// <remarks>
		/// This method will not produce results for hidden packets.
		/// </remarks>		
		public void GetEndPointUI(Packet packet, out PacketUIEndPoint source, out PacketUIEndPoint destination)
		{
			bool added = GetEndPointUICore(packet, out source, out destination, false);
			// Add or Rebuild should already have inserted both endpoints. A missing one is still
			// inserted and announced, but that trips this assert.
			Logging.Assert(!added, "EndPointUI should be added before get");
		}

		/// <summary>
		/// Handles possibly adding a new endpoint.
		/// </summary>
		/// <param name="packet">A packet.</param>
		/// <remarks>
		/// This method will check if an endpoint is missing, and if so raise <see cref="Changed"/> event.
		/// </remarks>
		public void Add(Packet packet)
		{
			Add(packet, false);
		}

		private void Add(Packet packet, bool suspendEvents)
		{
			// Still invalid, so don't bother
			if (IsInvalidated)
			{
				// While invalidated, a new packet needs no work; the next rebuild picks it up.
				return;
			}

			// This will cause the dictionary to be updated, so we always need
			// to call it...
			PacketUIEndPoint src;
			PacketUIEndPoint dst;
			GetEndPointUICore(packet, out src, out dst, suspendEvents);
		}

		private bool GetEndPointUICore(Packet packet, out PacketUIEndPoint source, out PacketUIEndPoint destination, bool suspendEvents)
		{
			Logging.ValidateArgumentIsNotNull(packet, "packet");

			// The non-short-circuit |= makes both lookups run, so source and destination are both
			// inserted when missing.
			bool result = !TryGetValueOrAdd(packet.Source, out source);
			result |= !TryGetValueOrAdd(packet.Destination, out destination);

			// Something was added
			if ((result) && (!suspendEvents)) 
			{				
				// Need to possible build new inexes because of a new endpoint was added
				RebuildIndexes();
				OnChanged(EventArgs.Empty);
			}

			return result;
		}
		
		/// <summary>
		/// Gets the PacketUIEndPoint for the given endpoint.
		/// </summary>
		/// <param name="ep">A destination or source endpoint.</param>
		/// <param name="value">Will be set to the corresponding <see cref="PacketUIEndPoint"/>.</param>
		/// <returns><c>true</c> if no endpoint was added to the dictionary, <c>false</c> if an endpoint was added.</returns>
		private bool TryGetValueOrAdd(EndPoint ep, out PacketUIEndPoint value) 
		{
			Logging.ValidateArgumentIsNotNull(ep, "ep");

			var list = EndPoints;
			Logging.Assert(list != null, "EndPoints");

			// First time around?
			if (!list.TryGetValue(ep, out value)) 
			{
				// Index is assigned later by RebuildIndexes, not here.
				value = new PacketUIEndPoint(ep);
				list.Add(new KeyValuePair<EndPoint, PacketUIEndPoint>(ep, value));

				// Assert contains invariant
				Logging.Assert(list.ContainsKey(ep), "{0}", ep);
				return false;
			}

			// Already contains the item
			return true;
		}
		
		/// <summary>
		/// The <see cref="PacketUIEndPoint.Index"/> property is built by incrementing a counter 
		/// and traversing the dictionary by calling RebuildIndexes.
		/// </summary>
		private void RebuildIndexes()
		{
			Logging.Verbose("PacketUIEndPointCollection.RebuildIndexes");
			IDictionary<EndPoint, PacketUIEndPoint> endpoints = _EndPoints;
			Logging.Assert(endpoints != null, "EndPoints");

			int counter = 0;
			foreach (KeyValuePair<EndPoint, PacketUIEndPoint> kvp in endpoints)
			{
				PacketUIEndPoint endpointUI = kvp.Value;
				// Index equals the 0-based position in comparer order.
				endpointUI.Index = counter++;
			}
		}

		/// <summary>
		/// Raises <see cref="Changed"/>.
		/// </summary>
		/// <param name="e">Arguments.</param>
		private void OnChanged(EventArgs e)
		{
			if (Changed != null)
			{
				Changed(this, e);
			}
		}

		/// <summary>
		/// Raised when the collection changes.
		/// </summary>
		public event EventHandler Changed;		
	}
}
