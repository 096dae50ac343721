/*
 * Compares DeviceDisplay items for hashed collections. It hashes by SerialNumber, giving 0 for
 * null, and decides equality with the DeviceDisplay == operator.
 */
using DranoRio.DisplayClasses;
using System.Collections.Generic;

namespace DranoRio.DisplayClasses {

    public class DeviceIdComparer : IEqualityComparer<DeviceDisplay>
    {
        public int GetHashCode(DeviceDisplay dev)
        {
            if (dev == null)
                return 0;
            else
                return dev.SerialNumber.GetHashCode();
        }

        public bool Equals(DeviceDisplay x1, DeviceDisplay x2)
        {
            return x1 == x2;
        }
    }
}
