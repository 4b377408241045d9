using System;

namespace DeviceCtrl
{
    /// <summary>
    /// One printer connection, whatever the transport; clsDevUSB, clsDevComPort and clsDevSocket
    /// implement it through clsDevBase and their own code.
    /// </summary>
    interface IDev
    {
        bool bUseReadCallBack { get; set; }

        Action<byte[]> DataReceiveCallback { get; set; }

        ParaComPort ComInfo { get; set; }

        bool Open(out string ErrMsg);

        bool Open(string DeviceName, out string ErrMsg);

        void Close();

        bool WriteByte(byte[] byteData);
    }
}
