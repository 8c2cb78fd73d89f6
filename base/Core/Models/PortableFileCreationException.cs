using System;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A step of making a portable package failed; the kind is the result the making ends with.
    /// </summary>
    public class PortableFileCreationException : Exception
    {
        public PortableFileCreationException(PortableCreationResultKind kind, string message, Exception innerException)
            : base(message, innerException)
        {
            Kind = kind;
        }

        public PortableCreationResultKind Kind { get; }
    }
}
