namespace com.belterel.models.Enums
{
    /// <summary>
    /// Kind of a stored blob
    /// </summary>
    public enum AttachmentType
    {
        File = 0,
        URL = 1,
        /// <summary>a link to a file, stored without content (the same as URL)</summary>
        BlobAttachmentLink = URL,
        ContactPicture = 2
    }
}
