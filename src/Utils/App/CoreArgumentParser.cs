/*
 * Splits command-line arguments into .pez file paths and arguments for the embedded browser. The
 * split happens only after the base parser accepts the arguments.
 */
using System;
using System.Linq;
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreArgumentParser : ArgumentParserBase
    {
        /// <summary>
        /// Null-safe: before a successful Parse, PezFilePaths is null and this returns false.
        /// </summary>
        public bool HavePezFilePathArgument => PezFilePaths?.Length > 0;

        public string[] PezFilePaths { get; private set; }

        public string[] CefArguments { get; private set; }

        public override bool Parse(string[] args)
        {
            // On failure both arrays keep their previous values, which are null if Parse has not
            // succeeded before.
            if (!base.Parse(args))
            {
                return false;
            }

            PezFilePaths = args.Where(x => x.EndsWith(".pez", StringComparison.OrdinalIgnoreCase)).ToArray();

            // Example: { "a.PEZ", "--x", "b.txt" } gives PezFilePaths { "a.PEZ" } and CefArguments
            // { "--x", "b.txt" }. The suffix test ignores case, and the bring-to-front argument is
            // dropped from both arrays.
            CefArguments = args.Where(x => !x.EndsWith(".pez", StringComparison.OrdinalIgnoreCase) && !IsBringToFrontAfterStartArgument(x)).ToArray();

            return true;
        }
    }
}
