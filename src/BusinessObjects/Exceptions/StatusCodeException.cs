/*
 * Exception subtype adding no members, giving callers a distinct type to catch.
 */
using System;

namespace Garvifen.BusinessObjects.Exceptions
{
    public class StatusCodeException: Exception
    {
    }
}
