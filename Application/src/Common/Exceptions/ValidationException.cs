/*
 * Exception that collects validation errors as a map from a key to its messages. The parameterless
 * constructor sets the fixed message and an empty map. The other two constructors chain to it and
 * then replace the map: one groups FluentValidation failures by property name, the other files
 * every Result error under one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Exceptions;

public class ValidationException : Exception
{
    public ValidationException()
        : base("One or more validation failures have occurred.")
    {
        Errors = new Dictionary<string, string[]>();
    }

    public ValidationException(IEnumerable<ValidationFailure> failures)
        : this()
    {
        Errors = failures
            .GroupBy(e => e.PropertyName, e => e.ErrorMessage)
            .ToDictionary(failureGroup => failureGroup.Key, failureGroup => failureGroup.ToArray());
    }

    public ValidationException(Result result)
        : this()
    {
        Errors = result.Errors
            .GroupBy(x => ("IdentityCreateResult"), x => x)
            .ToDictionary(g => g.Key, g => g.ToArray());
    }

    public IDictionary<string, string[]> Errors { get; }
}
