namespace Briravan.ELedger.Desktop.Application.Common.Models;

public interface IResult
{
    string[] Errors { get; }
}

/// <summary>
/// The errors of an operation that ValidationException reports.
/// </summary>
public class Result : IResult
{
    public string[] Errors { get; init; } = [];
}
