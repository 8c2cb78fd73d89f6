using System;
using System.Linq;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Reads the program's command line; derived parsers read their own arguments after calling Parse.
    /// </summary>
    public class ArgumentParserBase
    {
        private const string BringToFrontAfterStartArgument = "--bring-to-front";

        public bool BringToFrontAfterStart { get; private set; }

        /// <summary>
        /// False when there is no command line to read.
        /// </summary>
        public virtual bool Parse(string[] args)
        {
            if (args == null)
            {
                return false;
            }

            this.BringToFrontAfterStart = args.Any(this.IsBringToFrontAfterStartArgument);

            return true;
        }

        public bool IsBringToFrontAfterStartArgument(string argument)
        {
            return string.Equals(argument, BringToFrontAfterStartArgument, StringComparison.OrdinalIgnoreCase);
        }
    }
}
