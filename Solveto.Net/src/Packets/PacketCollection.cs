using System;

using System.Collections.Generic;

using System.IO;

using Solveto;
using Solveto.Collection;
using Solveto.Net.Packets.UI;

namespace Solveto.Net.Packets
{
	/// <summary>
	/// Represents a list of <see cref="Packet"/>.
	/// </summary>
	[Serializable]
	public class PacketCollection : CollectionWithBatchEvents<Packet>
	{
		readonly PacketDocument _PacketDocument;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="doc">The document this PacketCollection is associated with.</param>
		public PacketCollection(PacketDocument doc)
		{
			Logging.ValidateArgumentIsNotNull(doc, "doc");
			_PacketDocument = doc;
		}

		/// <summary>
		/// Gets the number of visible packets.
		/// </summary>
		public int CountVisible 
		{
			get 
			{
				return GetCount(true);
			}
		}

		private int GetCount(bool visible)
		{
			int count = 0;
			foreach (int index in GetIndexes(true))
			{
				count++;
			}
			return count;
		}

		private IEnumerable<int> GetIndexes(bool visible)
		{
			PacketDocument doc = _PacketDocument;
			for (int index = 0; index < Count; index++)
			{
				Packet packet = this[index];
				bool v = doc.IsVisible(packet);
				if (v != visible)
				{
					continue;
				}
				yield return index;
			}						
		}
		
		/// <summary>
		/// Removes all packets in the given range.
		/// </summary>
		public void RemoveRange(IEnumerable<int> range)
		{
			// The indexes that should be deleted
			var list = CollectionBase<int>.GetList(range, true);
			// To speed up and avoid searching, we sort the indexes backwards	
			list.Sort((v1, v2) => v2.CompareTo(v1));

			// Batching groups the removals so queued events fire once in EndBatch, even if a
			// RemoveAt throws.
			BeginBatch();
			try 
			{				
				// Indexes are removed highest first so each RemoveAt leaves the indexes still to
				// be removed unchanged. In ascending order, removing 2 and then 5 would delete the
				// item originally at 6.
				foreach (int index in list)
				{					
					RemoveAt(index);
				}
			}
			finally
			{
				EndBatch();
			}
		}
		
		/// <summary>
		/// Removes all packets marked as hidden.
		/// </summary>
		public void RemoveAllHidden()
		{
			// GetIndexes is lazy. RemoveRange copies it into a list before removing anything, so
			// visibility is read against the unchanged collection.
			RemoveRange(GetIndexes(false));
		}

		/// <summary>
		/// Sort packets by timestamp. 
		/// </summary>
		/// <remarks>
		/// PacketCollection is not sorted by default, so it's up to the caller to call Sort()
		/// when needed.
		/// </remarks>
		public void Sort() 
		{
			// Sorting happens in place on the backing List, so one refresh is raised instead of
			// per-item change events.
			List<Packet> list = Items as List<Packet>;
			Logging.Assert(list != null, "{0}", Items);
			list.Sort();
			OnRefreshed();
		}

		/// <summary>
		/// Reads packets from the given file.
		/// </summary>
		public void Read(FileInfo fileName)
		{
			Logging.ValidateArgumentIsNotNull(fileName, "fileName");

			// The whole load, including the fallback reader, runs inside one batch, so listeners
			// see one batch of events.
			BeginBatch();
			int count = Count;
			try 
			{
				try 
				{
					var reader = new PdmlPacketReader();
					reader.Load(this, fileName);
					// Readers append in file order; this sort is the only ordering the collection
					// gets on load.
					Sort();
				}
				catch (Exception ex) 
				{
					Logging.Verbose("PDML failed, try using Ethereal: {0}", ex);

					// If PDML parsing throws, the packets it added are dropped and the file is read
					// again through the external tool.
					while (Count > count)
					{
						RemoveAt(Count - 1);
					}
					var reader = new EtherealPacketReader();
					reader.Load(this, fileName);						
					Sort();
				}
			}
			finally 
			{
				EndBatch();
			}
		}

		protected override void FireBatchQueuedEvents()
		{
			// The document's queued events fire after the collection's own.
			base.FireBatchQueuedEvents ();
			PacketDocument doc = _PacketDocument;
			if (doc != null)
			{
				doc.FireBatchQueuedEvents();
			}
		}
	}
}
