namespace Configurator.Tests
{
    // The services that ResourceLocator hands out, registered once for all tests as the example registers them at its start.
    internal static class Composition
    {
        static Composition()
        {
            Example.Program.RegisterServices();
        }

        /// <summary>
        /// Left empty on purpose. Calling it makes the static constructor run, so the services are
        /// registered once, before the first test needs them.
        /// </summary>
        public static void EnsureRegistered()
        {
        }
    }
}
