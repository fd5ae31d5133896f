/*
 * Pairs a hardware version string with a software.
 */
namespace Configuration.Generator
{
    using Models;

    public class HardwareSoftwarePair
    {
        public string HardwareVersion { get; set; }
        public ISoftware Software { get; set; }

        public HardwareSoftwarePair(string hardwareVersion, ISoftware software)
        {
            HardwareVersion = hardwareVersion;
            this.Software = software;
        }

        public override string ToString()
        {
            // Doubled braces produce literal braces, so version 1.2 gives {"1.2", "…"} with the
            // software's own ToString text in the second slot.
            return $"{{\"{HardwareVersion}\", \"{Software}\"}}";
        }
    }
}
