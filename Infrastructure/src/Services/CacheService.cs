using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;

/// <summary>
/// The program's ICacheService; nothing in the program calls a member of it yet.
/// </summary>
public class CacheService : ICacheService
{
}
