// Stand-in for the Zeion framework (Zeion.Exceptions).
using System;

namespace Zeion.Exceptions
{
    public class ZeionException : Exception
    {
        public ZeionException(string mensaje) : base(mensaje)
        {
        }
    }
}
