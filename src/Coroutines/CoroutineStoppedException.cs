/*
 * Exception type for a stopped coroutine; it carries no extra data.
 */
using System;

namespace Cynora.Coroutines
{
    public class CoroutineStoppedException : ApplicationException
    {
        public CoroutineStoppedException()
        {
        }
    }
}
