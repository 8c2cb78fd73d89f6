/*
 * Reads the id from registry storage on every access. When the stored value is missing or empty,
 * it creates a new id and writes it back, so later reads return that same value.
 */
using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// An id of this machine, made once and kept in the program's registry storage.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DeviceIdProvider : IDeviceIdProvider
    {
        private const string DeviceIdValueName = "DeviceId";

        private readonly IRegistryStorage registryStorage;

        public DeviceIdProvider(IRegistryStorage registryStorage)
        {
            this.registryStorage = registryStorage;
        }

        public string DeviceId
        {
            get
            {
                // Not cached in memory, so a value changed in storage is picked up on the next
                // read.
                string deviceId = this.registryStorage.GetValue(DeviceIdValueName);
                if (string.IsNullOrEmpty(deviceId))
                {
                    // The "N" format gives 32 hexadecimal digits without hyphens.
                    deviceId = Guid.NewGuid().ToString("N");
                    this.registryStorage.SetValue(DeviceIdValueName, deviceId);
                }

                return deviceId;
            }
        }
    }
}
