namespace Common.Client.Models
{
    public enum MouseAction
    {
    }
}
