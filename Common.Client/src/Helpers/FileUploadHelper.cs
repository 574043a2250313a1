namespace Common.Client.Helpers
{
    public class FileUploadHelper
    {
    }
}
