/// <summary>
/// The image file types that CRMImageDownloader keeps on disk, read from the image's address.
/// </summary>
public enum ImageExtension
{
    UNKNOWN = 0,
    PNG = 1,
    JPG = 2
}
