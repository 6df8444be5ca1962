namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// The outcome of a client database call: the data, or the failure message.
/// </summary>
public class ClientDatabaseResult<T>
{
    public bool Succeeded { get; init; }
    public T Data { get; init; }
    public string Message { get; init; }

    public static ClientDatabaseResult<T> Success(T data) => new() { Succeeded = true, Data = data };

    public static ClientDatabaseResult<T> Failure(string message) => new() { Succeeded = false, Message = message };
}
