namespace Common.Client
{
    /// <summary>
    /// The sharer's cursor shape, sent as one byte in SharerMouseMessage.
    /// </summary>
    public enum CursorType : byte
    {
        Arrow,
        AppStarting,
        Cross,
        IBeam,
        No,
        SizeAll,
        SizeNeSw,
        SizeNs,
        SizeNwSe,
        SizeWe,
        UpArrow,
        Wait,
        Help,
        NWPen,
        Person,
        Pin,
        Alternate,
        DragLink,
        DragCopy,
        DragMove,
        DragNo,
        LocationSelect,
        Person2,
        ScrollAll,
        ScrollNs,
        ScrollWe,
        Link
    }
}
