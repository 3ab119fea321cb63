/*
 * Atlas packing failure exception that carries an integer Index with its message.
 */
using System;

public class AtlasPackingException : Exception
{
    public AtlasPackingException(string message, int index)
        : base(message)
    {
        Index = index;
    }

    public int Index { get; private set; }
}
