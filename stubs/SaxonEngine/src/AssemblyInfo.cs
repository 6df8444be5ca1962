// The EE assembly overrides the engine's protected internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SaxonEej")]
