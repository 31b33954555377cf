using Milaren.Desktop.DeviceId;
using Shared;

namespace Milaren.Desktop.UpdateService
{
    /// <summary>
    /// Writes the device id checker's messages to the service log.
    /// </summary>
    internal sealed class DeviceIdCheckerLoggerImpl : IDeviceIdCheckerLogger
    {
        public void Info(string message) => Logger.Info(message);

        public void Error(string message) => Logger.Error(message);
    }

    /// <summary>
    /// Sends the device id checker's metrics once Metrics is initialized.
    /// </summary>
    internal sealed class DeviceIdCheckerMetricsImpl : IDeviceIdCheckerMetrics
    {
        public void Record(string metricName) => Metrics.Record(metricName);
    }
}
