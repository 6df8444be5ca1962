using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

#nullable enable
#pragma warning disable 1591 // disable warning for missing docs

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.3.37.35081")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyVersion = "60.0.0.0";
    internal const string AssemblyFileVersion = "60.1.0";
    internal const string AssemblyInformationalVersion = "60.1.0-alpha.354+0dea83a096";
    internal const string AssemblyName = "ICU4N.LanguageData";
    internal const string AssemblyTitle = "ICU4N.LanguageData";
    internal const string AssemblyConfiguration = "Release";
    internal const string GitCommitId = "0dea83a096048de7ed2be8b700eb382f08659b82";
    internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100d12801609bb37c42c9aa2543be20a461d42954f501628392a51bd57254b0a7c11d7e5f5d8155b6cb732c1c00786acc288202b0940f237a4a97948a37b6713713612d17cac30ff9bc10782334a72dce2326c768685e7ce2ab5335d61c22e6224a7beed58ab3cdba23b48d7ebbbe5c94bc90586e8eae358e1c915d082f36f961e2";
    internal const string PublicKeyToken = "efb17c8e4f0e291b";
    internal const bool IsPublicRelease = true;
    internal const bool IsPrerelease = true;
    internal const string RootNamespace = "ICU4N";
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(637510123150000000L, System.DateTimeKind.Utc);
}
