/*
 * Picks the date range for one chunk of a queue. A lone chunk spans the queue's own begin and end
 * dates. The first of several chunks starts at the queue's begin date and ends at its own end, and
 * each later chunk uses its own bounds.
 */
using System;
using System.Collections.Generic;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

public static class ELedgerQueueDtoExtensions
{
    public static (DateTime beginDate, DateTime endDate) GetPeriod(this ELedgerQueueDto dto,
        List<ELedgerQueueSplitChunkResponse> chunks, int chunkIndex)
    {
        var chunk = chunks[chunkIndex];
        if (chunks.Count == 1)
        {
            // Here EndEnteredDate must have a value, or the Value access throws.
            return (dto.BeginEnteredDate, dto.EndEnteredDate!.Value);
        }

        if (chunkIndex == 0)
        {
            return (dto.BeginEnteredDate, chunk.EndDate);
        }

        return (chunk.BeginDate, chunk.EndDate);
    }
}
