using System;
using System.Collections.Generic;
using System.Management;
using Shared;

namespace Milaren.Desktop.DeviceId
{
  public interface IDeviceIdCheckerLogger
  {
    void Info(string message);

    void Error(string message);
  }

  public interface IDeviceIdCheckerMetrics
  {
    void Record(string metricName);
  }

  /// <summary>
  /// Tells whether this install still runs on the device it was set up on. The machine's product
  /// UUID is kept in HKLM beside the InstallID; another UUID means the install was copied to other
  /// hardware (a cloned image), and with resetDeviceId the copied InstallID is replaced by a new
  /// one. The check runs before metrics can be sent, so its metrics wait for RecordDelayedMetrics.
  /// </summary>
  public class DeviceIdChecker
  {
    private const string DeviceDataName = "DeviceData";
    private const string DeviceIdName = "InstallID";

    private readonly IDeviceIdCheckerLogger logger;
    private readonly bool resetDeviceId;
    private readonly List<string> delayedMetrics = new List<string>();

    public DeviceIdChecker(IDeviceIdCheckerLogger logger, bool resetDeviceId)
    {
      this.logger = logger;
      this.resetDeviceId = resetDeviceId;
    }

    public void CheckDeviceId()
    {
      try
      {
        DeviceData current = new DeviceData { ComputerSystemProductUUID = GetComputerSystemProductUUID() };
        string storedJson = RegistryUtils.GetLocalMachineString(DeviceDataName, null);
        DeviceData stored = null;
        if (storedJson != null)
        {
          try
          {
            stored = DeviceData.FromJsonString(storedJson);
          }
          catch (DeviceDataParsingException e)
          {
            this.logger.Error(e.Message);
            this.delayedMetrics.Add("DeviceDataInvalid");
          }
        }

        if (stored == current)
        {
          this.logger.Info("Device unchanged");
          return;
        }

        // Without stored data this is the first check on this device: only its data is stored.
        if (stored != null)
        {
          this.logger.Info($"Device changed - stored: {storedJson}, current: {current.SerializeToJson()}");
          this.delayedMetrics.Add("DeviceIdDeviceChanged");
          if (this.resetDeviceId)
          {
            RegistryUtils.SetLocalMachineString(DeviceIdName, Guid.NewGuid().ToString());
            this.logger.Info("Device id reset");
            this.delayedMetrics.Add("DeviceIdReset");
          }
        }

        RegistryUtils.SetLocalMachineString(DeviceDataName, current.SerializeToJson());
      }
      catch (Exception e)
      {
        this.logger.Error($"Device id check failed - exception: {e}");
        this.delayedMetrics.Add("DeviceIdCheckFailed");
      }
    }

    public void RecordDelayedMetrics(IDeviceIdCheckerMetrics metrics)
    {
      foreach (string metricName in this.delayedMetrics)
        metrics.Record(metricName);
      this.delayedMetrics.Clear();
    }

    private static string GetComputerSystemProductUUID()
    {
      using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
      {
        foreach (ManagementBaseObject product in searcher.Get())
          return product["UUID"] as string;
      }
      return null;
    }
  }
}
