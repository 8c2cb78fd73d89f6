/*
 * Passes .pez file paths from a second launch to the instance that is already running. After the
 * base single-instance check, the paths are joined with a semicolon and sent as one string, and
 * the check's result is returned unchanged.
 */
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreSingleInstance : SingleInstance
    {
        public readonly CoreArgumentParser argumentParser;
        /// <summary>
        /// The receiving instance has to split the string on this same character to recover the
        /// paths.
        /// </summary>
        public const char PezFilePathConcatChar = ';';

        public CoreSingleInstance(string uniqueId, CoreArgumentParser argumentParser)
            : base(uniqueId, "Lorvino Classic")
        {
            this.argumentParser = argumentParser;
        }

        public override bool CheckAndNotify()
        {
            var isFirstInstance = base.CheckAndNotify();

            // Nothing is sent from the first instance itself, or from a second instance launched
            // without .pez arguments.
            if (!isFirstInstance && argumentParser.HavePezFilePathArgument)
            {
                // Example: { "a.pez", "b.pez" } becomes "a.pez;b.pez".
                var fileParam = string.Join(PezFilePathConcatChar.ToString(), argumentParser.PezFilePaths);

                SendStringDataToRunningInstance(fileParam);
            }

            return isFirstInstance;
        }
    }
}
