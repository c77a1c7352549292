/*
 * Declares USB drive control: drives are listed as strings, and one of those strings is then
 * passed to query a drive's status or eject it. It also toggles storage device support and
 * declares an observer callback for drive changes.
 */
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi {
    public enum UsbStatus {
        FullyOperational,
        ReadOnly,
        UnknownFileSystem,
        NotPresent,
    }

    public enum UsbEjectStatus {
        DeviceEjected,
        DeviceInUse,
        DeviceNotFound,
        IllegalDevice,
    }

    public interface IUsbControl {
        List<string> GetUsbDrives();

        UsbStatus GetUsbDriveStatus(string drive);

        UsbEjectStatus EjectUsbDrive(string drive);

        bool SetUsbStorageDevicesEnabled(bool isEnabled);

        bool GetUsbStorageDevicesEnabled();
    }

    public interface IUsbDriveNotifications {
        void NotifyUsbDrivesChanged();
    }
}
