/*
 * An endpoint of unknown address family that only carries an address string for display; ToString
 * shows that string, or the base text when the string is empty.
 */
using System.Net;
using System.Net.Sockets;

namespace Solveto.Net
{
    class UnknownEndPoint : EndPoint
    {
        private readonly string _Address;

        public UnknownEndPoint(string address)
        {
            _Address = address;
        }

        public override AddressFamily AddressFamily
        {
            get { return AddressFamily.Unknown; }
        }

        public override string ToString()
        {
            return !string.IsNullOrEmpty(_Address) ? _Address : base.ToString();
        }
    }
}
