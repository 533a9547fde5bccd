/*
 * Splits URI query strings into their '&'-separated parts and splits one part into name and value
 * at its first '='. Split(Uri) takes the query component, which carries no leading '?', and hands
 * it to Split(string), which yields parts lazily; SplitToList copies them into a list.
 */
using System;
using System.Collections.Generic;

namespace Solveto
{
    public class UriQueryCollection
    {
        #region Public

        public static IEnumerable<string> Split(Uri uri)
        {
            if (uri == null)
            {
                // A null URI yields an empty sequence rather than throwing.
                return new string[0];
            }
            string query = uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
            Logging.Assert(query.Length == 0 || query[0] != '?', query);
            return Split(query);
        }

        public static IEnumerable<string> Split(string query)
        {
            if (!string.IsNullOrEmpty(query))
            {
                int cs = 0;
                if (query[0] == '?')
                {
                    ++cs;
                }
                int ce = query.Length;
                // Skips one leading '?' and every empty segment. For "?a=1&&b" it yields "a=1"
                // starting at cs 1, skips the empty part at index 5, then finds no '&' from 6 and
                // yields "b" up to the end.
                while (cs < ce)
                {
                    int n = query.IndexOf('&', cs);
                    if (n == cs)
                    {
                        cs = n + 1;
                    }
                    else
                    {
                        if (n < 0)
                        {
                            n = ce;
                        }
                        yield return query.Substring(cs, n - cs);
                        cs = n + 1;
                    }
                }
            }
        }

        public static List<string> SplitToList(string query)
        {
            var list = new List<string>();
            foreach (var s in Split(query))
            {
                list.Add(s);
            }
            list.TrimExcess();
            return list;
        }

        public static string SplitNameAndValue(string query, out string value)
        {
            return SplitNameAndValue(query, 0, query.Length, out value);
        }

        public static string SplitNameAndValue(string query, int startIndex, int count, out string value)
        {
            // The range must hold a single part; any '&' in it throws ArgumentException.
            int n = query.IndexOf('&', startIndex, count);
            if (n >= 0 && n < startIndex + count)
            {
                throw new ArgumentException(string.Format("\"{0}\" contains '&'", query));
            }
            // Splits at the first '=' only. For "x&a=1" with startIndex 2 and count 3, v is 3,
            // name is "a" and value is "1"; "a=b=c" gives value "b=c", and no '=' gives an empty
            // value.
            int v = query.IndexOf('=', startIndex, count);
            string name;
            if (v < 0)
            {
                name = query.Substring(startIndex, count);
                value = string.Empty;
            }
            else
            {
                name = query.Substring(startIndex, v - startIndex);
                int c = v + 1;
                value = query.Substring(c, startIndex + count - c);
            }
            return name;
        }

        #endregion Public

        #region Internals

        private static char[] _SeparatorArray = new char[] { '&' };

        #endregion Internals
    }
}
