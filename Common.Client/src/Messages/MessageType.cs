namespace Common.Client.Messages
{
    /// <summary>
    /// The number each message writes at byte 1.
    /// </summary>
    public enum MessageType : byte
    {
        SharerConnection = 1,
        ScreenFrame = 3,
        SharerInfo = 12,
        SharerHasLeft = 17,
        SendCommand = 21,
        ViewerConnection = 23,
        RerunAsAdmin = 27,
        PeerInfo = 28,
        PeerUpdateStatus = 29,
        SwitchToDirectConnection = 30,
        GetRoomUsernames = 31,
        Fragment = 32,
        SharerMouse = 33,
        RelayIsUpdating = 71,
        P2PWillDisconnect = 103
    }
}
