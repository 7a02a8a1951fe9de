/*
 * Wraps a late-bound application object and forwards command execution and command lookup to its
 * Commands member.
 */
namespace com.belterel.dev.Interop.Impl
{
    public class FFComands
    {
        public FFComands(object app)
        {
            _application = app;
        }

        /// <summary>
        /// Members are resolved at run time, so a missing Commands member only fails when a method
        /// is called.
        /// </summary>
        private dynamic _application;

        public void Execute(string command, string parameter = "")
        {
            _application.Commands.Execute(command, parameter);
        }
        public object Command(string command)
        {
            return _application.Commands(command);
        }
    }
}
