namespace Common.Client.Interfaces
{
    public interface IUploadDownloadInfo
    {
        long NbBytesUploaded { get; }
        long NbBytesDownloaded { get; }
    }
}
