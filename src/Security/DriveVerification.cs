/*
 * Lists removable drives through WMI. It walks each Win32_DiskDrive whose MediaType is Removable
 * Media, follows its partitions to their logical disks, and records one entry per logical disk.
 * Each entry holds the logical disk's name together with the physical drive's caption and serial
 * number, so a drive with several partitions yields several entries that share the same caption
 * and serial.
 */
using System.Collections.ObjectModel;
using System.Management;

namespace JalmeRel.Security
{
    /// <summary>
    /// Result record for one logical disk: Caption and SerialNumber come from the physical drive,
    /// and Name comes from the logical disk.
    /// </summary>
    public class FlashDriveClass
    {
        /// <summary>
        /// Caption
        /// </summary>
        public string Caption { get; set; }
        
        /// <summary>
        /// D:
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 裝置序號
        /// </summary>
        public string SerialNumber { get; set; }
    }
    
    /// <summary>
    /// 隨身碟裝置驗證
    /// </summary>
    public class DriveVerification
    {
        /// <summary>
        /// 取得隨身碟列表
        /// </summary>
        public static Collection<FlashDriveClass> GetFlashDrives()
        {
            Collection<FlashDriveClass> Collect = new Collection<FlashDriveClass>();

            try
            {
                //取得電腦連接的所有實體驅動器
                ManagementClass myDiskDrive = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection myCollectionDrivers = myDiskDrive.GetInstances();
                
                //遍歷所有實體驅動器，找出可更換式磁碟（隨身碟都會是可更換式磁碟或實體磁碟）
                foreach (ManagementObject drive in myCollectionDrivers)
                {
                    // A drive whose query throws is skipped, and any entries already added from it
                    // stay in the list; the outer catch likewise returns whatever was collected,
                    // which can be an empty collection.
                    try
                    {
                        // The null check keeps ToString from throwing when the property has no
                        // value.
                        if (drive["MediaType"] != null && drive["MediaType"].ToString() == "Removable Media")
                        {
                            foreach (ManagementObject disk in drive.GetRelated("Win32_DiskPartition"))
                            {
                                foreach (ManagementBaseObject partition in disk.GetRelated("Win32_LogicalDisk"))
                                {
                                    FlashDriveClass DriveItem = new FlashDriveClass();
                                    DriveItem.Name = ParentSys.ToString(partition["Name"], "");
                                    DriveItem.Caption = ParentSys.ToString(drive["Caption"], "");
                                    DriveItem.SerialNumber = ParentSys.ToString(drive["SerialNumber"], "");
                                    Collect.Add(DriveItem);
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {
            }

            return Collect;
        }


        public static bool VerificationUSBDrive(FlashDriveClass Drive, HashPasswordClass.Algorithm algorithm)
        {
            return false;
        }
    }
}
