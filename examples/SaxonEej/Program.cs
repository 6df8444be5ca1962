// J17: the engine's part, played by the stand-in in stubs/SaxonEngine: SaxonEej's functions are taken
// from its function sets by name and arity and called; an extension instruction and the
// serializer parts run on stand-in inputs; EnterpriseConfiguration is asked for a licensed feature.
using System;
using System.IO;
using System.Linq;
using Saxon.Eej.config;
using Saxon.Eej.functions.extfn;
using Saxon.Eej.functions.registry;
using Saxon.Eej.serialize;
using Saxon.Eej.xsltextn.instruct;
using Saxon.Ejavax.xml.transform.stream;
using Saxon.Hej;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.functions.registry;
using Saxon.Hej.om;
using Saxon.Hej.s9api;
using Saxon.Hej.str;
using Saxon.Hej.trans;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.DataModel;

var config = new Configuration();
var context = new XPathContext(config);

GroundedValue Call(BuiltInFunctionSet set, string name, params Sequence[] args)
{
    var f = set.makeFunction(name, args.Length);
    f.setRetainedStaticContext(new RetainedStaticContext(config));
    return f.call(context, args).materialize();
}
string Show(GroundedValue v) => "(" + string.Join(", ", v.asIterable().Select(i => i.getStringValue())) + ")";
Sequence Ints(params long[] xs) => new SequenceExtent.Of<Item>(xs.Select(x => (Item)new Int64Value(x)).ToList());

var fn = XPath40FunctionSet.getInstance();
Console.WriteLine("fn:char('hellip') = " + Call(fn, "char", new StringValue("hellip")).getStringValue());
Console.WriteLine("fn:highest((3, 1, 3, 2)) = " + Show(Call(fn, "highest", Ints(3, 1, 3, 2))));
Console.WriteLine("fn:duplicate-values((1, 2, 1, 3, 2)) = " + Show(Call(fn, "duplicate-values", Ints(1, 2, 1, 3, 2))));
Console.WriteLine("fn:decode-from-uri('a%20b+c') = " + Call(fn, "decode-from-uri", new StringValue("a%20b+c")).getStringValue());
var uri = new ImmMap();
uri.initialPut(new StringValue("scheme"), new StringValue("https"));
uri.initialPut(new StringValue("host"), new StringValue("example.com"));
uri.initialPut(new StringValue("path"), new StringValue("/e-defter"));
uri.initialPut(new StringValue("fragment"), new StringValue("part 1"));
Console.WriteLine("fn:build-uri(...) = " + Call(fn, "build-uri", uri).getStringValue());

var bin = EXPathBinaryFunctionSet.getInstance();
Console.WriteLine("bin:hex('cafe') = " + Call(bin, "hex", new StringValue("cafe")).getStringValue() + " (base64)");
Console.WriteLine("saxon:string-to-utf8('ş') = " + Show(Call(VendorFunctionSetPE.getInstance(), "string-to-utf8", new StringValue("ş"))));
var file = EXPathFileFunctionSet.getInstance();
var path = new StringValue(Path.Combine(Path.GetTempPath(), "saxoneej-example.txt"));
Call(file, "write-text", path, new StringValue("yevmiye"));
Console.WriteLine("file:read-text after file:write-text = " + Call(file, "read-text", path).getStringValue());
Call(file, "delete", path);

// saxon:tabulate-maps over a nested map: the inner map, with its parent's other entries and its key path.
var inner = new ImmMap();
inner.initialPut(new StringValue("amount"), new Int64Value(250));
var root = new ImmMap();
root.initialPut(new StringValue("account"), new StringValue("100"));
root.initialPut(new StringValue("line"), inner);
var tabulate = new TabulateMaps(new Literal(root), new Lookup("line"));
var rows = SequenceTool.toGroundedValue(tabulate.iterate(context));
Console.WriteLine("saxon:tabulate-maps = " + Call(fn, "xdm-to-json", rows).getStringValue());

// The attribute sorter puts the names listed in saxon:attribute-order first, then the rest by name.
var sorter = new AttributeSorter(new PrintingReceiver());
var props = new Saxon.Ejava.util.Properties();
props.setProperty("{http://saxon.sf.net/}attribute-order", "id");
sorter.setOutputProperties(props);
AttributeInfo Att(string name) => new AttributeInfo(new FingerprintedQName("", NamespaceUri.NULL, name), "v");
sorter.startElement(new FingerprintedQName("", NamespaceUri.NULL, "entry"), null, new AttributeMap(new[] { Att("date"), Att("amount"), Att("id") }), new NamespaceMap(), null, 0);

var bytes = new MemoryStream();
var emitter = new Base64BinaryEmitter(new StreamResult(bytes), config.makePipelineConfiguration());
emitter.startDocument(0);
emitter.characters(new UnicodeString("a2ViaXI="), null, 0);
emitter.endDocument();
Console.WriteLine("Base64BinaryEmitter wrote: " + System.Text.Encoding.UTF8.GetString(bytes.ToArray()));

var ee = new EnterpriseConfiguration();
try
{
    ee.addSurrogateSchema(NamespaceUri.of("http://www.xbrl.org/int/gl/cor/2006-10-25"));
}
catch (LicenseException e)
{
    Console.WriteLine("EnterpriseConfiguration refused: " + e.Message);
}

/// <summary>The stand-in for the engine's next pipeline step: prints the attribute names it receives.</summary>
class PrintingReceiver : ProxyReceiver
{
    public PrintingReceiver() : base(null) { }
    public override void startElement(NodeName elemName, SchemaType type, AttributeMap attributes, NamespaceMap namespaces, Location location, int properties)
        => Console.WriteLine("AttributeSorter order: " + string.Join(" ", attributes.asList().Select(a => a.getNodeName().getLocalPart())));
}

/// <summary>The expression ?key on the context item, as the engine would compile it.</summary>
class Lookup : Expression
{
    private readonly string key;
    public Lookup(string key) { this.key = key; }
    public override SequenceIterator iterate(XPathContext context)
        => (((Saxon.Hej.ma.map.MapItem)context.getContextItem()).get(new StringValue(key)) ?? (GroundedValue)EmptySequence.getInstance()).iterate();
}
