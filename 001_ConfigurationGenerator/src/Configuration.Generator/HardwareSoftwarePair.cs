namespace Configuration.Generator
{
    using Models;

    public class HardwareSoftwarePair
    {
        public string HardwareVersion { get; set; }
        public ISoftware Software { get; set; }

        public HardwareSoftwarePair(string hardware, ISoftware software)
        {
            HardwareVersion = hardware;
            this.Software = software;
        }

        public override string ToString()
        {
            return $"{{\"{HardwareVersion}\", \"{Software}\"}}";
        }
    }
}
