namespace Common.Client.Models
{
    public class UploadedFile
    {
    }
}
