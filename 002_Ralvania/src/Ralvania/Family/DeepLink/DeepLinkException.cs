/*
 * Exception subclass that only passes its message to the base class.
 */
using System;

namespace Ralvania.Family.DeepLink
{
    public class DeepLinkException : Exception
    {
        public DeepLinkException(string message) : base(message)
        {
        }
    }
}
