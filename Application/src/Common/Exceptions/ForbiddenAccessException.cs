/*
 * Exception with no arguments that signals forbidden access and carries the base default message.
 */
using System;

namespace Briravan.ELedger.Desktop.Application.Common.Exceptions;

public class ForbiddenAccessException : Exception
{
    public ForbiddenAccessException() : base()
    {
    }
}
