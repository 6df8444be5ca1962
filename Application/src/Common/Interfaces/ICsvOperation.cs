namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Reads entry lines from CSV and Excel files and writes them back to CSV.
/// </summary>
public interface ICsvOperation
{
    Task<List<T>> ReadFromCsvAsync<T>(string path, Dictionary<string, int>? mapping, string dateFormat, string decimalSeperator, string delimiter, bool hasHeaderRecord = true);

    Task<List<T>> ReadFromCsvAsync<T>(string path, string delimiter = null, bool hasHeaderRecord = true);

    Task<List<T>> ReadFromCsvAsync<T>(byte[] content, string delimiter, bool hasHeaderRecord = true);

    Task WriteCsvData<T>(string destinationPath, List<T> data, string delimiter, bool hasHeaderRecord = true);

    Task<List<T>> ReadFromExcel<T>(string path, Dictionary<string, int>? mapping, string dateFormat, string decimalSeperator);
}
