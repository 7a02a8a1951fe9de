namespace com.belterel.models.Enums
{
    /// <summary>
    /// Kind of a stored blob
    /// </summary>
    public enum AttachmentType
    {
        File = 0,
        URL = 1,
        BlobAttachmentLink = 2,
        ContactPicture = 3
    }
}
