namespace Common.Client.Interfaces
{
    public interface IFingerprintHelper
    {
        string Get(bool withUsername);
    }
}
