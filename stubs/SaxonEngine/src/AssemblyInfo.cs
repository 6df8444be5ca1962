// Stand-in detail of the engine assembly: the EE assembly overrides its protected internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SaxonEej")]
