using System;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// Names a window of the app: the main window, the editor window of one presentation, or the
    /// window following one remote presentation.
    /// </summary>
    public sealed class WindowId : IEquatable<WindowId>
    {
        public static readonly WindowId MainWindow = new WindowId("main");

        private readonly string value;

        private WindowId(string value)
        {
            this.value = value;
        }

        public static WindowId CreateLorvinoWindowId(Lid lid)
        {
            return new WindowId("lorvino:" + lid?.Value);
        }

        public static WindowId CreateFollowWindowId(FollowHtml followHtml)
        {
            return new WindowId("follow:" + followHtml?.Url);
        }

        public bool Equals(WindowId other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return string.Equals(value, other.value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WindowId);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(value);
        }

        public override string ToString()
        {
            return value;
        }

        public static bool operator ==(WindowId left, WindowId right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(WindowId left, WindowId right)
        {
            return !(left == right);
        }
    }
}
