/*
 * Signals an unmet service requirement, built either from a message and an inner exception or from
 * a format string filled from its arguments.
 */
using System;
using System.Windows;

namespace AttachedServicesLib {

    public class AttachedServiceRequirementException : InvalidOperationException
    {
        public AttachedServiceRequirementException(string message, Exception innerException) : base(message, innerException)
        {
        }
        public AttachedServiceRequirementException(string formatMessage, params object[] args) : base(string.Format(formatMessage, args))
        {
        }
    }
}
