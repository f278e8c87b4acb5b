// Stand-in for WMI: Mono's System.Management throws NotImplementedException. This assembly holds
// only the members DeviceInfo calls and answers its three classes from this machine's /proc and
// /sys: Win32_Processor (Name), Win32_ComputerSystem (Manufacturer, Model, TotalPhysicalMemory)
// and Win32_DisplayConfiguration (Description).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; }
        public object Value { get; }

        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> properties;

        internal PropertyDataCollection(List<PropertyData> properties)
        {
            this.properties = properties;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                var found = properties.FirstOrDefault(p => p.Name == propertyName);
                if (found == null)
                {
                    throw new ManagementException("Not found");
                }
                return found;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObject
    {
        public PropertyDataCollection Properties { get; }

        internal ManagementObject(List<PropertyData> properties)
        {
            Properties = new PropertyDataCollection(properties);
        }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(string className)
        {
            objects = MachineReader.Read(className);
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string className;

        /// <summary>
        /// Takes a query of the form "SELECT * FROM ClassName".
        /// </summary>
        public ManagementObjectSearcher(string queryString)
        {
            // Unlike the real searcher, which parses WQL, this stub takes only the word after
            // FROM. It ignores the select list and any WHERE clause, so all objects of the class
            // come back with all their properties.
            var parts = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var from = Array.FindIndex(parts, p => p.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            if (from < 0 || from + 1 >= parts.Length)
            {
                throw new ManagementException("Invalid query");
            }
            className = parts[from + 1];
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(className);
        }
    }

    public class ManagementClass
    {
        private readonly string className;

        /// <summary>
        /// The real class also accepts a namespaced path such as root\cimv2:Win32_Processor. Here
        /// the whole path is taken as the class name, so such a path throws Invalid class on
        /// GetInstances.
        /// </summary>
        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(className);
        }
    }

    internal static class MachineReader
    {
        internal static List<ManagementObject> Read(string className)
        {
            var properties = new List<PropertyData>();

            switch (className)
            {
                case "Win32_Processor":
                    // Real WMI gives one object per processor socket. This stub gives at most one,
                    // from the first model name line, and none when cpuinfo has no such line.
                    var name = FieldOf("/proc/cpuinfo", "model name");
                    if (name == null) return new List<ManagementObject>();
                    properties.Add(new PropertyData("Name", name));
                    break;
                case "Win32_ComputerSystem":
                    var memoryKb = FieldOf("/proc/meminfo", "MemTotal")?.Split(' ')[0];
                    properties.Add(new PropertyData("Manufacturer", FirstLine("/sys/class/dmi/id/sys_vendor") ?? "Unknown"));
                    properties.Add(new PropertyData("Model", FirstLine("/sys/class/dmi/id/product_name") ?? "Unknown"));
                    properties.Add(new PropertyData("TotalPhysicalMemory", ulong.Parse(memoryKb ?? "0") * 1024));
                    break;
                case "Win32_DisplayConfiguration":
                    var card = Directory.Exists("/sys/class/drm") ? Directory.GetDirectories("/sys/class/drm", "card?").OrderBy(d => d).FirstOrDefault() : null;
                    var driver = card == null ? null : FieldOf(Path.Combine(card, "device", "uevent"), "DRIVER", '=');
                    if (driver == null) return new List<ManagementObject>();
                    properties.Add(new PropertyData("Description", driver));
                    break;
                default:
                    throw new ManagementException("Invalid class");
            }

            return new List<ManagementObject> { new ManagementObject(properties) };
        }

        private static string FirstLine(string path)
        {
            return System.IO.File.Exists(path) ? System.IO.File.ReadLines(path).FirstOrDefault()?.Trim() : null;
        }

        /// <summary>
        /// The value of the first "key: value" line of a file, or null.
        /// </summary>
        private static string FieldOf(string path, string key, char separator = ':')
        {
            if (!System.IO.File.Exists(path)) return null;

            foreach (var line in System.IO.File.ReadLines(path))
            {
                var at = line.IndexOf(separator);
                if (at > 0 && line.Substring(0, at).Trim() == key)
                {
                    return line.Substring(at + 1).Trim();
                }
            }
            return null;
        }
    }
}
