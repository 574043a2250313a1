namespace Common.Client.Messages
{
    public enum GetRoomUsernamesReason : byte
    {
        UpdateRoomUserList
    }
}
