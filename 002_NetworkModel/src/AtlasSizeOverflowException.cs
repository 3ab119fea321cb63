/*
 * Atlas size overflow exception that only passes its message on to Exception.
 */
using System;

public class AtlasSizeOverflowException : Exception
{
    public AtlasSizeOverflowException(string message)
        : base(message)
    {
    }
}
