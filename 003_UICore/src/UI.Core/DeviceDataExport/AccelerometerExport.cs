using System;
using System.IO;

namespace UI.Core.DeviceDataExport
{
    /// <summary>
    /// Accelerometer data export file of a device: {logDir}/{fmType}_{imei}_Accelerometer_{yyyyMMdd_HHmmss}.csv
    /// </summary>
    public sealed class AccelerometerExport
    {
        public AccelerometerExport(string fmType, string imei, string logDir)
        {
            LogPath = Path.Combine(logDir, $"{fmType}_{imei}_Accelerometer_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
        }

        public string LogPath { get; }
    }
}
