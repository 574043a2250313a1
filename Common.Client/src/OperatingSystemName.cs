namespace Common.Client
{
    public enum OperatingSystemName : byte
    {
        Windows,
        MacOs
    }
}
