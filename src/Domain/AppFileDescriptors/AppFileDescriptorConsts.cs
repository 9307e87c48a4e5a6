// Column lengths of AppFileDescriptor.
namespace RenraTia.AppFileDescriptors;

/// <summary>
/// Each constant is a maximum character count for the like-named AppFileDescriptor property;
/// nothing in this class checks a value against it.
/// </summary>
public static class AppFileDescriptorConsts
{
    public const int MaxNameLength = 255;
    public const int MaxMimeTypeLength = 128;
    public const int MaxContainerNameLength = 64;
    public const int MaxFileNameLength = 255;
    public const int MaxBlake3HashLength = 64;
    public const int MaxSourceLength = 64;
    public const int MaxEntityTypeLength = 128;
}
