/*
 * Builds the list of USB printer device paths from the Windows registry. The usbprint service's
 * Enum key gives a count and one device instance ID per index, and each ID is matched against the
 * DeviceInstance value of the subkeys under one DeviceClasses key. Every match yields a \\?\ style
 * device path, plus a display name made from the port description, the USB port number and a
 * segment of the subkey name. The two static hashtables map path to display name and back, and
 * each call rebuilds them from scratch.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Microsoft.Win32;
using System.Collections;

namespace DeviceCtrl
{
    class PrinterControl
    {
        ///USB的DevicePath 為Key 保存 DevicePath(Disp)
        ///DevicePath(Disp) 由Port Description、Port Number組成 電源斷開時仍可對應USB DevicePath
        public static Hashtable UsbStrHash_To_Disp = new Hashtable();

        ///DevicePath(Disp) 為key 保存 USB的DevicePath
        public static Hashtable UsbStrHash_To_Ori = new Hashtable();


        /// <summary>
        /// Get Usb Printer
        /// </summary>
        /// <returns></returns>
        public static List<String> GetUsbPrinter()
        {
            List<String> GetStr = new List<String>();
            try
            {
                string strSubKeyUsbprint = "SYSTEM\\CurrentControlSet\\services\\usbprint\\Enum";
                string strSubKeyDeviceClasses = "SYSTEM\\CurrentControlSet\\Control\\DeviceClasses\\{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";

                int iCount = 0;

                // Cleared before the scan, so entries for printers no longer listed disappear; an
                // early return below leaves both maps empty.
                UsbStrHash_To_Disp.Clear();
                UsbStrHash_To_Ori.Clear();

                using (RegistryKey hklmUsbPrintEnum = Registry.LocalMachine.OpenSubKey(strSubKeyUsbprint))
                {
                    if (hklmUsbPrintEnum == null)
                        return GetStr;

                    Object oCount = hklmUsbPrintEnum.GetValue("Count");
                    if (oCount == null)
                        return GetStr;

                    // Count is read as a string and parsed, so a non-numeric value throws and the
                    // catch returns the still-empty list.
                    iCount = int.Parse(oCount.ToString());
                    using (RegistryKey hklmDeviceClasses = Registry.LocalMachine.OpenSubKey(strSubKeyDeviceClasses))
                    {
                        // windows find what is connected
                        for (int i = 0; i < iCount; i++)
                        {
                            // Index i names a value such as "0" or "1"; a missing value gives null
                            // here, and the resulting exception ends the whole scan with the paths
                            // found so far.
                            string str = hklmUsbPrintEnum.GetValue(i.ToString()).ToString();

                            foreach (string strSubKey in hklmDeviceClasses.GetSubKeyNames())
                            {
                                using (RegistryKey hklmItem = Registry.LocalMachine.OpenSubKey(strSubKeyDeviceClasses + @"\" + strSubKey))
                                {
                                    if (Convert.ToString(hklmItem.GetValue("DeviceInstance")) == str)
                                    {
                                        // Example: instance USB\ABC\123 becomes USB#ABC#123; in
                                        // subkey ##?#USB#ABC#123#{guid} it starts at index 4, the
                                        // prefix ##?# turns back into \\?\, and the path is
                                        // \\?\USB#ABC#123#{guid}.
                                        str = str.Replace('\\', '#');
                                        int nIndex = strSubKey.IndexOf(str);
                                        string myStr = strSubKey.Substring(0, nIndex).Replace('#', '\\');
                                        myStr += strSubKey.Substring(nIndex);
                                        GetStr.Add(myStr);
                                        //添加電源線未連接時的DevicePath索引
                                        {
                                            string strInsPath = strSubKeyDeviceClasses + @"\" + strSubKey + @"\#\Device Parameters";
                                            using (RegistryKey hklmDevParam = Registry.LocalMachine.OpenSubKey(strInsPath))
                                            {
                                                string Names = Convert.ToString(hklmDevParam?.GetValue("Port Description")).Trim();   //廠商Label「Printer Supports」
                                                // With no Device Parameters key both reads give
                                                // empty strings, so Names is empty and Port becomes
                                                // USB000.
                                                string Port = "USB" + Convert.ToString(hklmDevParam?.GetValue("Port Number")).PadLeft(3, '0'); //"USB002"

                                                //USB Device Path #Disp
                                                string[] strSubKeySpiltArr = strSubKey.Split('#');
                                                // The second-to-last '#' segment comes just before
                                                // the final one; for ##?#USB#ABC#123#{guid} it is
                                                // 123.
                                                string strPnPPNP = strSubKeySpiltArr[strSubKeySpiltArr.Length - 2];
                                                string Where = Names + "@" + Port + "#" + strPnPPNP;

                                                // Indexer assignment overwrites, so two devices with
                                                // the same display name leave the reverse map
                                                // pointing at the later path.
                                                UsbStrHash_To_Disp[myStr] = Where;
                                                UsbStrHash_To_Ori[Where] = myStr;
                                            }
                                        }
                                        // Only the first matching subkey is used for each instance
                                        // ID.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogCtrl.Log.Debug(ex.ToString());
            }

            return GetStr;
        }
    }
}
