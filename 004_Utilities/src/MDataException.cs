using System;

namespace Utilities
{
    /// <summary>
    /// Thrown when the data sent or stored does not allow the step; controllers answer with its
    /// message.
    /// </summary>
    public class MDataException : Exception
    {
        public MDataException() : base()
        {
        }

        public MDataException(string message) : base(message)
        {
        }
    }
}
