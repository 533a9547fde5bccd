/*
 * An IOException whose message formats the given name into a resource string, reporting a path
 * that already exists.
 */
using System.IO;

namespace Solveto.IO
{
    public class PathExistsException : IOException
    {
        public PathExistsException(string name)
            : base(string.Format(Solveto.Properties.Resources.PathExistsException, name))
        {
        }

        public PathExistsException(DirectoryInfo parent, string name)
            : this(name)
        {
        }
    }
}
