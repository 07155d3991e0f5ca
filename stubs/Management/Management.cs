// Stand-in for WMI (System.Management), which Mono does not implement. Only the members that
// Security.DriveVerification calls are here. Win32_DiskDrive instances come from /sys/block,
// their Win32_DiskPartition from the disk's partitions, and the Win32_LogicalDisk of a partition
// from /proc/mounts (Name is the mount point). The environment variable MANAGEMENT_ROOT moves
// both roots under another folder, so a test can lay a fake tree.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementBaseObject
    {
        protected readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        /// <summary>
        /// A property with no value gives null.
        /// </summary>
        public object this[string propertyName]
        {
            // A property name that was never set gives null in this stub, unlike WMI, which throws
            // a ManagementException for an unknown property.
            get { return Properties.TryGetValue(propertyName, out object Value) ? Value : null; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string ClassName, Device;

        internal ManagementObject(string ClassName, string Device)
        {
            this.ClassName = ClassName;
            this.Device = Device;
        }

        protected static string Root
        {
            get { return Environment.GetEnvironmentVariable("MANAGEMENT_ROOT") ?? "/"; }
        }

        private static string ReadValue(string FilePath)
        {
            return File.Exists(FilePath) ? File.ReadAllText(FilePath).Trim() : null;
        }

        internal static ManagementObject DiskDrive(string BlockPath)
        {
            ManagementObject Drive = new ManagementObject("Win32_DiskDrive", BlockPath);
            Drive.Properties["MediaType"] = ReadValue(Path.Combine(BlockPath, "removable")) == "1" ? "Removable Media" : "Fixed hard disk media";
            Drive.Properties["Caption"] = ReadValue(Path.Combine(BlockPath, "device", "model"));
            Drive.Properties["SerialNumber"] = ReadValue(Path.Combine(BlockPath, "device", "serial"));
            return Drive;
        }

        /// <summary>
        /// Any class pair other than the two below gives an empty collection here, unlike WMI,
        /// which follows whatever association it has.
        /// </summary>
        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            List<ManagementObject> Related = new List<ManagementObject>();
            if (ClassName == "Win32_DiskDrive" && relatedClass == "Win32_DiskPartition")
            {
                foreach (string Part in Directory.GetDirectories(Device).Where(d => File.Exists(Path.Combine(d, "partition"))).OrderBy(d => d))
                {
                    ManagementObject Partition = new ManagementObject(relatedClass, Path.GetFileName(Part));
                    // Name is the block device's folder name here, while WMI names a partition in
                    // the form "Disk #0, Partition #0".
                    Partition.Properties["Name"] = Partition.Device;
                    Related.Add(Partition);
                }
            }
            else if (ClassName == "Win32_DiskPartition" && relatedClass == "Win32_LogicalDisk")
            {
                foreach (string Line in File.ReadAllLines(Path.Combine(Root, "proc", "mounts")))
                {
                    string[] Fields = Line.Split(' ');
                    if (Fields.Length > 1 && Fields[0] == "/dev/" + Device)
                    {
                        ManagementObject Disk = new ManagementObject(relatedClass, Device);
                        Disk.Properties["Name"] = Fields[1];
                        Related.Add(Disk);
                    }
                }
            }
            return new ManagementObjectCollection(Related);
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string Path;

        public ManagementClass(string path) : base(null, null)
        {
            Path = path;
        }

        /// <summary>
        /// Only Win32_DiskDrive has instances here.
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            string Block = System.IO.Path.Combine(Root, "sys", "block");
            IEnumerable<ManagementObject> Drives = Path == "Win32_DiskDrive" && Directory.Exists(Block)
                ? Directory.GetDirectories(Block).OrderBy(d => d).Select(DiskDrive)
                : Enumerable.Empty<ManagementObject>();
            return new ManagementObjectCollection(Drives.ToList());
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> Items;

        internal ManagementObjectCollection(List<ManagementObject> Items)
        {
            this.Items = Items;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
