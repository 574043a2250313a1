using System;

namespace Common.Client.Interfaces
{
    public interface ISystemInfoHelper
    {
        object RegRead(string keyName, string valueName, object defaultValue);
        void RegWrite(string keyName, string valueName, object value, object rawValueKind);
        void RegDelete(object rawKey, string keyPath, string valueName);
        string GetOsVersionName(Action<string> log);
        int GetMainScreenWidth();
        int GetMainScreenHeight();
        int GetNumberOfMonitors();
        string GetMachineName();
        string GetUsername();
        string GetMachineGuid();
    }
}
