/*
 * Names one archive entry and holds its contents as bytes.
 */
namespace Briravan.ELedger.Desktop.Application.Common.Models;

public class ZipInfo
{
    /// <summary>
    /// Leaves both properties null until they are set.
    /// </summary>
    public ZipInfo( )
    {
        
    }
    public ZipInfo(string entryName, byte[] byteArray)
    {
        EntryName = entryName;
        ByteArray = byteArray;
    }

    public string EntryName { get; set; }
    public byte[] ByteArray { get; set; }
}
