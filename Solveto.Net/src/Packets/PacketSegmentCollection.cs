/*
 * Holds sibling packet segments and finds one by exact name, or by a slash-separated path through
 * nested Segments collections. It can also list every descendant with such a path, each parent
 * coming before its children.
 */
using System;
using System.Collections.Generic;

using Solveto.Collection;

namespace Solveto.Net.Packets
{
    #region PacketSegmentCollection
    [Serializable]
    public class PacketSegmentCollection : CollectionBase<PacketSegment>
    {
        public PacketSegment FindByName(string name)
        {
            return Find(
                delegate(PacketSegment segment)
                    {
                        Logging.Assert(segment != null, "segment");
                        // Ordinal, case-sensitive comparison.
                        return segment.Name == name;
                    }
                );
        }

        public T GetValueByName<T>(string name)
        {
            var seg = FindByName(name);
            // A missing name yields default(T), such as 0 for int, rather than an error; a found
            // segment whose Value fails to convert still throws.
            return seg != null ? seg.GetValue<T>() : default(T);
        }

        /// <summary>
        /// Resolves "ip/src" by finding "ip" here and then "src" among its children. A trailing
        /// slash, as in "ip/", returns "ip" itself, and any step that finds nothing returns null.
        /// </summary>
        public PacketSegment FindByNamePath(string path)
        {
            int i = path.IndexOf('/');
            if (i < 0)
                return FindByName(path);

            string name = path.Substring(0, i);
            PacketSegment seg = FindByName(name);
            if (seg == null)
                return null;

            i += 1;
            if (i >= path.Length)
                return seg;

            path = path.Substring(i);
            return seg.Segments.FindByNamePath(path);
        }

        public IEnumerable<KeyValuePair<string, PacketSegment>> GetAllChildrenWithPath()
        {
            return GetAllChildrenWithPath(null);
        }

        /// <summary>
        /// A lazy depth-first walk. The top call has a null prefix, so top-level names stand alone.
        /// Each level appends the parent path plus "/", giving keys such as "ip" and then "ip/src".
        /// </summary>
        private IEnumerable<KeyValuePair<string, PacketSegment>> GetAllChildrenWithPath(string prefix)
        {
            foreach (var segment in this)
            {
                var path = prefix + segment.Name;

                yield return new KeyValuePair<string, PacketSegment>(path, segment);

                var children = segment.Segments;
                if (children.Count > 0)
                {
                    path += "/";
                    foreach (var it in children.GetAllChildrenWithPath(path))
                        yield return it;
                }
            }
        }
    }
    #endregion
}
