/*
 * Supplies the device and hardware facts used in analytics payloads and API requests, read from
 * WMI classes and network interfaces. Each getter queries on its first call and caches the result
 * in a field, including a fallback such as "Unknown" or 0, so a lookup that finds nothing is not
 * repeated. The device identifier comes from a network adapter's physical address, or else from a
 * GUID persisted in RalvinoSettings, and is hashed on each return.
 */
namespace SelviTo.Analytics
{
    using System.Linq;
    using System.Management;
    using System;
    using System.Net.NetworkInformation;
    using Extensions;

    class DeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// Caches, where empty or -1 means not yet looked up. deviceIdentifier holds the raw value
        /// before hashing.
        /// </summary>
        string deviceIdentifier  = string.Empty;
        string gpu = string.Empty;
        string cpu = string.Empty;
        int ram = -1;
        string model = string.Empty;

        public string GetDeviceIdentifier()
        {
            if (String.IsNullOrEmpty(this.deviceIdentifier))
            {

                // Adapter preference among non-loopback adapters: the first one that is up;
                // otherwise the first Ethernet or Wi-Fi one; otherwise the first of any kind.
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback);

                if (networkInterfaces.Count() > 0)
                {
                    byte[] bytes;

                    var activeNics = networkInterfaces.Where(n => n.OperationalStatus == OperationalStatus.Up);
                    if (activeNics.Count() > 0)
                    {
                        bytes = activeNics.Select(nic => nic.GetPhysicalAddress().GetAddressBytes()).FirstOrDefault();
                    }
                    else
                    {
                        var ethernetOrWirelessNics = networkInterfaces.Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                                                    n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);

                        if (ethernetOrWirelessNics.Count() > 0)
                        {
                            bytes = ethernetOrWirelessNics.Select(nic => nic.GetPhysicalAddress().GetAddressBytes()).FirstOrDefault();
                        }
                        else
                        {
                            bytes = networkInterfaces.Select(nic => nic.GetPhysicalAddress().GetAddressBytes()).FirstOrDefault();
                        }
                    }

                    // Bytes become uppercase hex pairs joined by colons, so {0x0A, 0x1B, 0xFF}
                    // gives "0A:1B:FF". An adapter with an empty address yields an empty string,
                    // which the GUID fallback below then replaces.
                    this.deviceIdentifier = String.Join(":", bytes.Select(b => b.ToString("X2")).ToArray());
                }

                if (String.IsNullOrEmpty(this.deviceIdentifier))
                {
                    // The GUID is persisted, so a machine without a usable adapter address keeps
                    // the same identifier across launches.
                    if (String.IsNullOrEmpty(RalvinoSettings.Default.UUID))
                    {
                        RalvinoSettings.Default.UUID = this.deviceIdentifier = Guid.NewGuid().ToString();
                        RalvinoSettings.Default.Save();
                    }
                    else
                    {
                        this.deviceIdentifier = RalvinoSettings.Default.UUID;
                    }
                }
            }

            // Only the returned value is hashed. The cache and the saved GUID keep the raw form,
            // so each call hashes the same input again.
            return this.deviceIdentifier.HashString();
        }

        public string GetGpuName()
        {
            if (String.IsNullOrEmpty(gpu))
            {
                // Takes the Description of the first display configuration returned, and caches
                // "Unknown" when no object has one.
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DisplayConfiguration");
                foreach (ManagementObject o in managementObjectSearcher.Get())
                {
                    foreach (PropertyData p in o.Properties)
                    {
                        if (p.Name == "Description")
                        {
                            gpu = p.Value.ToString();
                            return gpu;
                        }
                    }
                }
                gpu = "Unknown";
            }

            return gpu;
        }

        public string GetCpuName()
        {
            if (String.IsNullOrEmpty(cpu))
            {
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                foreach (ManagementObject o in managementObjectSearcher.Get())
                {
                    foreach (PropertyData p in o.Properties)
                    {
                        if (p.Name == "Name")
                        {
                            cpu = p.Value.ToString();
                            return cpu;
                        }
                    }
                }
                cpu = "Unknown";
            }

            return cpu;
        }

        public int GetRamSize()
        {
            if (ram < 0)
            {
                ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem");
                foreach (ManagementObject managementObject in managementClass.GetInstances())
                {
                    // TotalPhysicalMemory is in bytes; dividing by 1024 twice and rounding gives
                    // megabytes, e.g. 8589934592 bytes gives 8192. Only the first instance is
                    // read, and 0 is cached when there is none.
                    ram = (int)Math.Round(Convert.ToDouble(managementObject.Properties["TotalPhysicalMemory"].Value) / 1024 / 1024, 0);
                    return ram;
                }
                ram = 0;
            }
            
            return ram;
        }

        public string GetModelName()
        {
            if (String.IsNullOrEmpty(model))
            {
                ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem");
                if (managementClass.GetInstances().Count != 0)
                {
                    foreach (var managementObject in managementClass.GetInstances())
                    {
                        // Manufacturer and model joined by a space, read from the first instance
                        // only.
                        model = managementObject["Manufacturer"].ToString() + " " + managementObject["Model"].ToString();
                        return model;
                    }
                }
                model = "Unknown";
            }

            return model;
        }
    }

}
