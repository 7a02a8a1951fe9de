// Stand-in for the nUpdate library, NOT the real one: an argument the UpdateManager handles before or
// after it installs a package (the stand-in only records it; see UpdateManager.InstallPackage).

namespace nUpdate.Updating
{
    public enum UpdateArgumentExecutionOptions
    {
        BeforeInstallation,
        AfterInstallation
    }

    public class UpdateArgument
    {
        public UpdateArgument(string argument, UpdateArgumentExecutionOptions executionOptions)
        {
            Argument = argument;
            ExecutionOptions = executionOptions;
        }

        public string Argument { get; }

        public UpdateArgumentExecutionOptions ExecutionOptions { get; }

        public override string ToString() => ExecutionOptions + ": " + Argument;
    }
}
