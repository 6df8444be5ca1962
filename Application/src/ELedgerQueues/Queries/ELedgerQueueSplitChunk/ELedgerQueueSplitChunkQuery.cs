/*
 * Writes ordered groups of ledger lines into numbered CSV part files under Datas/<Id>/SourceCsv in
 * the application base directory, never splitting a group across parts. Groups are packed in key
 * order until the next one would pass the line limit, then the pending part is written and
 * recorded with its number, path, line count and first and last entered dates. Finally, begin
 * dates are pulled back so consecutive parts leave no day uncovered.
 */
using MediatR;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;

public record ELedgerQueueSplitChunkQuery : IRequest<List<ELedgerQueueSplitChunkResponse>>
{
    public List<IGrouping<int, ELedgerBaseLine>> GroupedData { get; set; }
    public Guid Id { get; set; }
}

public record ELedgerQueueSplitChunkResponse
{
    public int PartNumber { get; set; }
    public string FilePath { get; set; }
    public int ChunkSize { get; set; }
    public DateTime BeginDate { get; set; }
    public DateTime EndDate { get; set; }
}

public class ELedgerQueueSplitChunkQueryHandler : IRequestHandler<ELedgerQueueSplitChunkQuery, List<ELedgerQueueSplitChunkResponse>>
{
    private readonly ICsvOperation _csvOperation;
    /// <summary>
    /// Line limit per part; a single group larger than this still stays whole in one part.
    /// </summary>
    private readonly int PartMaxLineCount = 25000;

    public ELedgerQueueSplitChunkQueryHandler(ICsvOperation csvOperation)
    {
        _csvOperation = csvOperation;
    }


    public Task<List<ELedgerQueueSplitChunkResponse>> Handle(ELedgerQueueSplitChunkQuery request, CancellationToken cancellationToken)
    {
      
        var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        var responseList = new List<ELedgerQueueSplitChunkResponse>();
        var baseFolder = Path.Combine(baseDirectory + @$"{Path.DirectorySeparatorChar}", "Datas", request.Id.ToString(), "SourceCsv");
        Directory.CreateDirectory(baseFolder);
        int partCount = 0;
        int dataListCount = 0;
        var chunk = new List<IGrouping<int, ELedgerBaseLine>>();
        // Ascending key order here makes part numbers follow key order.
        request.GroupedData.OrderBy(x => x.Key).ToList().ForEach(group =>
        {
            bool groupAdded = false;

            int groupCount = group.Count();

            // Example with limit 25000 and groups of 20000, 10000 and 30000 lines: the second
            // group writes part 1 (20000), the third writes part 2 (10000), and the 30000-line
            // group becomes part 3 after the loop.
            if (groupCount > 0 && dataListCount + groupCount > PartMaxLineCount)
            {
                partCount++;
                // With nothing pending, the oversized group itself becomes this part and is marked
                // as added.
                if (chunk.Count == 0)
                {
                    groupAdded = true;
                    chunk.Add(group);
                }
                else
                {
                    groupAdded = false;
                }

                var chunkData = chunk.SelectMany(eLedgerBaseLines => eLedgerBaseLines).ToList();

                var filePath = $"{baseFolder}/{partCount}.csv";
                responseList.Add(new()
                {
                    PartNumber = partCount,
                    FilePath = filePath,
                    ChunkSize = chunkData.Count,
                    BeginDate = chunkData.First().EnteredDate,
                    EndDate = chunkData.Last().EnteredDate
                });
                _csvOperation.WriteCsvData(filePath, chunkData, null, true);

                chunk = new List<IGrouping<int, ELedgerBaseLine>>();
                dataListCount = 0;
            }

            // The group starts or extends the next pending part.
            if (!groupAdded)
            {
                chunk.Add(group);
                dataListCount += groupCount;
            }
        });


        // Flushes the last pending part; with no groups, no files are written and the list is
        // empty.
        if (chunk.Count > 0)
        {
            partCount += 1;
            var chunkData = chunk.SelectMany(group => group).ToList();

            var filePath = $"{baseFolder}/{partCount}.csv";
            responseList.Add(new()
            {
                PartNumber = partCount,
                FilePath = filePath,
                ChunkSize = chunkData.Count,
                BeginDate = chunkData.First().EnteredDate,
                EndDate = chunkData.Last().EnteredDate
            });
            _csvOperation.WriteCsvData(filePath, chunkData, null, true);
        }

        // Only the responses change, not the written files. A part beginning on day 7 after a part
        // ending on day 3 gets BeginDate day 4; TotalDays counts time of day too.
        for (int i = 1; i < responseList.Count; i++)
        {
            var previousGroup = responseList[i - 1];
            var currentGroup = responseList[i];

            if ((currentGroup.BeginDate - previousGroup.EndDate).TotalDays > 1)
            {
                currentGroup.BeginDate = previousGroup.EndDate.AddDays(1);
            }
        }

        return Task.FromResult(responseList);
    }
}
