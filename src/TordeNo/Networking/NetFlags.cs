/*
 * Bit flags for network requests; Default is zero and each other flag owns one bit.
 */
namespace TordeNo.Networking
{
    public enum NetFlags { Default = 0, IsImportant = 0x0001, DownloadFile = 0x0004, MinimizeDataSent = 0x8, FirstInLine=0x10 }
}
