/*
 * MediatR pre-processor that runs before each request of type TRequest reaches its handler. It
 * writes one information-level log entry holding the request type's name, the current user's id
 * and user name from IUser, and the destructured request object. A null id or name is logged as an
 * empty string.
 */
using MediatR.Pipeline;
using Microsoft.Extensions.Logging;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace Briravan.ELedger.Desktop.Application.Common.Behaviours;

public class LoggingBehaviour<TRequest> : IRequestPreProcessor<TRequest>
{
    private readonly ILogger _logger;
    private readonly IUser _user;

    public LoggingBehaviour(ILogger<TRequest> logger, IUser user)
    {
        _logger = logger;
        _user = user;
    }

    public Task Process(TRequest request, CancellationToken cancellationToken)
    {
        var requestName = typeof(TRequest).Name;
        var userId = _user.Id ?? string.Empty;
        var userName = _user.UserName ?? string.Empty;

        _logger.LogInformation("Briravan.ELedger.Desktop Request: {Name} {@UserId} {@UserName} {@Request}",
            requestName, userId, userName, request);

        return Task.CompletedTask;
    }
}
