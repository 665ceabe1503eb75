namespace ADuC7038Controls
{
    /// <summary>	The settings chosen in the configuration dialog. </summary>

    public class ConfigurationSettings
    {
        internal bool AutoClear;            // Clear the status window on start.

        internal bool ColorReporting;       // Colored status report.

        internal bool AutoReset;            // Reset the device after flashing.

        /// <summary>
        /// 0 is calculated CRC, 1 is hex file value, and 2 is code development, following the order
        /// of the radio buttons.
        /// </summary>
        internal int Page0CrcType;          // Index of the selected page 0 checksum source.

        /// <summary>
        /// A value of 0 means no NAD has been assigned.
        /// </summary>
        internal int AssignedNAD;           // The NAD assigned to the device.
    }
}
