// Stands in for the core of the Neurotec biometric SDK (namespace Neurotec): the exceptions the
// SDK throws that the biometric windows (013) catch. Only what those callers use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Neurotec
{
    /// <summary>
    /// Thrown when an operation needs a licensed component that is not activated.
    /// </summary>
    public class NotActivatedException : Exception
    {
        public NotActivatedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Several errors from one SDK operation; callers look at the first inner exception.
    /// </summary>
    public class AggregateException : Exception
    {
        public AggregateException(string message, IEnumerable<Exception> innerExceptions)
            : base(message, innerExceptions?.FirstOrDefault())
        {
            InnerExceptions = new ReadOnlyCollection<Exception>((innerExceptions ?? Enumerable.Empty<Exception>()).ToList());
        }

        public ReadOnlyCollection<Exception> InnerExceptions { get; }
    }
}
