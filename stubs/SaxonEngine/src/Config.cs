// Stand-in for the engine's configuration and platform (Saxon.Hej.Configuration, Saxon.Hej.Version).
using System;
using System.Collections.Generic;
using System.IO;
using Saxon.Hej.@event;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.z;

namespace Saxon.Hej
{
    public partial class Configuration
    {
        private readonly NamePool namePool = new NamePool();
        private readonly ConversionRules conversionRules = new ConversionRules();

        public NamePool getNamePool() => namePool;
        public ConversionRules getConversionRules() => conversionRules;

        /// <summary>Checks characters as XML 1.0 does.</summary>
        public IntPredicateProxy getValidCharacterChecker() => new IntPredicateProxy(IntPredicateLambda.of(Saxon.Hej.serialize.charcode.XMLCharacterData.isValid10));

        /// <summary>The codepoint collation and the HTML ASCII case-blind collation; other names are unknown.</summary>
        public virtual StringCollator getCollation(string name) => name switch
        {
            NamespaceConstant.CODEPOINT_COLLATION_URI => CodepointCollator.getInstance(),
            NamespaceConstant.HTML5_CASE_BLIND_COLLATION_URI => new AsciiCaseBlindCollator(),
            _ => null
        };

        public PipelineConfiguration makePipelineConfiguration() => new PipelineConfiguration(this);

        /// <summary>
        /// backwardsCompatible is ignored and a plain TypeChecker comes back, where Saxon gives its
        /// XPath 1.0 compatibility checker when the flag is set.
        /// </summary>
        public Saxon.Hej.expr.TypeChecker getTypeChecker(bool backwardsCompatible) => new Saxon.Hej.expr.TypeChecker();

        /// <summary>Licensed features; this edition has a licence for none.</summary>
        public static class LicenseFeature
        {
            public const int PROFESSIONAL_EDITION = 8;
        }

        public virtual bool isLicensedFeature(int feature) => false;

        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public T getConfigurationProperty<T>(Saxon.Hej.lib.Feature<T> feature) => properties.TryGetValue(feature.name, out var v) ? (T)v : feature.defaultValue;
        public void setConfigurationProperty<T>(Saxon.Hej.lib.Feature<T> feature, T value) => properties[feature.name] = value;

        /// <summary>
        /// A new factory comes back on every call, where Saxon returns the one factory the
        /// configuration holds, so changes made to one returned factory are not seen by the next
        /// call.
        /// </summary>
        public SerializerFactory getSerializerFactory() => new SerializerFactory();
        public Saxon.Hej.serialize.SerializationProperties obtainDefaultSerializationProperties() => new Saxon.Hej.serialize.SerializationProperties();
    }

    public class PlatformConfiguration
    {
        /// <summary>Opens a resource that ships in the engine assembly, or null.</summary>
        public Stream locateResource(string name, List<string> messages)
            => typeof(PlatformConfiguration).Assembly.GetManifestResourceStream("Saxon.Resources." + name);
    }

    public static class Version
    {
        public static readonly PlatformConfiguration platform = new PlatformConfiguration();
    }
}

namespace Saxon.Hej.@event
{
    public partial class PipelineConfiguration
    {
        private readonly Configuration config;
        private Saxon.Hej.expr.XPathContext context;
        public PipelineConfiguration(Configuration config) { this.config = config; }
        public void setXPathContext(Saxon.Hej.expr.XPathContext context) { this.context = context; }
        public Configuration getConfiguration() => config;
    }
}

namespace Saxon.Hej.serialize.charcode
{
    public static partial class XMLCharacterData
    {
        public static bool isValid10(int ch)
            => ch == 0x9 || ch == 0xA || ch == 0xD || (ch >= 0x20 && ch <= 0xD7FF) || (ch >= 0xE000 && ch <= 0xFFFD) || (ch >= 0x10000 && ch <= 0x10FFFF);
    }
}

namespace Saxon.Hej.tree.iter
{
    public interface AxisIterator : SequenceIterator { }
}
