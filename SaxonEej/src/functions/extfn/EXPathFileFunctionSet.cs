/*
 * Implements the EXPath file functions as a singleton function library. init registers each
 * function name and arity with a factory for a SystemFunction subclass, a result type and argument
 * types; one subclass often serves several arities by testing arguments.Length inside call. Each
 * call first passes checkAllowedProtocols and then turns its path argument into a File through
 * toFile, which resolves relative paths against the expath.base.directory system property or the
 * current directory. Shared static helpers check preconditions, serialize, copy and delete
 * recursively, and build XPathExceptions whose error code is a QName in the EXPath file namespace.
 * The library object keeps no mutable state of its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text.RegularExpressions;
using Saxon.Ejava;
using Saxon.Ejava.io;
using Saxon.Ejava.util.function;
using Saxon.Ejavax.xml.transform;
using Saxon.Ejavax.xml.transform.stream;
using Saxon.Hej.@event;
using Saxon.Hej.expr;
using Saxon.Hej.functions;
using Saxon.Hej.functions.registry;
using Saxon.Hej.lib;
using Saxon.Hej.om;
using Saxon.Hej.pattern;
using Saxon.Hej.s9api;
using Saxon.Hej.serialize;
using Saxon.Hej.serialize.charcode;
using Saxon.Hej.trans;
using Saxon.Hej.tree.iter;
using Saxon.Hej.type;
using Saxon.Hej.value;
using Saxon.Impl.Helpers;
using Stream = System.IO.Stream;
using File = Saxon.Ejava.io.File;
using IOException = System.IO.IOException;
using FileNotFoundException = Saxon.Ejava.io.FileNotFoundException;
using Objects = Saxon.Ejava.util.Objects;
using Properties = Saxon.Ejava.util.Properties;

namespace Saxon.Eej.functions.extfn
{
    /// <summary>
    /// This class defines the EXPath file extension functions.
    /// It is not part of the interface to Saxon and may change from one release to another. You
    /// should not use any of the classes, interfaces, or methods defined in this package.
    /// </summary>
    public class EXPathFileFunctionSet : BuiltInFunctionSet
    {

        /// <summary>
        /// Version of the function set, held as an exact decimal parsed with the invariant culture
        /// so that reading the decimal point does not depend on the current locale.
        /// </summary>
        public static readonly BigDecimalValue VERSION = new BigDecimalValue(Singulink.Numerics.BigDecimal.Parse("1.0", NumberStyles.Number, CultureInfo.InvariantCulture));

        public static readonly NamespaceUri NAMESPACE = NamespaceUri.EXPATH_FILE;

        /// <summary>
        /// Error codes live in the same namespace as the functions; error() pairs this namespace
        /// with the prefix file and one of the code strings below to form the QName.
        /// </summary>
        public static readonly NamespaceUri ERROR_NAMESPACE = NAMESPACE;

        /// <summary>
        /// Platform line separator read from the system properties. The text-lines writers append
        /// it after every line, and file:line-separator returns it unchanged.
        /// </summary>
        public static readonly String NEWLINE = Saxon.Ejava.lang.System.getProperty("line.separator");

        /// <summary>
        /// Local names of the error codes. Each one becomes the local part of the QName built by
        /// error(), so ERROR_PATH_NOT_EXIST surfaces as file:not-found.
        /// </summary>
        private const String ERROR_PATH_NOT_EXIST = "not-found";

        /// <summary>
        /// The value of this constant is also passed to register in init as the function name, so
        /// it defines file:exists as well as the error code; changing the value renames the
        /// function too.
        /// </summary>
        private const String ERROR_PATH_EXISTS = "exists";

        private const String ERROR_PATH_NOT_DIRECTORY = "no-dir";

        /// <summary>
        /// Also used in init as the name of file:is-dir, so this string serves both as an error
        /// code and as a function name.
        /// </summary>
        private const String ERROR_PATH_IS_DIRECTORY = "is-dir";

        private const String ERROR_UNKNOWN_ENCODING = "unknown-encoding";

        public const String ERROR_INDEX_OUT_OF_BOUNDS = "out-of-range";

        public const String ERROR_IO = "io-error";

        public const String PREFIX = "file";

        public const String ERROR_PREFIX = "file";

        /// <summary>
        /// Created when the class is initialized. The private constructor runs init, so every
        /// function is registered before getInstance can hand the instance out.
        /// </summary>
        private static readonly EXPathFileFunctionSet THE_INSTANCE = new EXPathFileFunctionSet();

        /**
         * Get the singular instance of this function library (which is stateless).
         *
         * @return the singleton instance
         */
        public static EXPathFileFunctionSet getInstance()
        {
            return THE_INSTANCE;
        }

        /**
         * Private constructor. This is a singleton class.
         */
        private EXPathFileFunctionSet()
        {
            init();
        }

        private void init() {

            // Each registration gives the function name and arity, a factory that creates a fresh
            // implementation object, the result type and cardinality, and then each argument's
            // type in position order. The two-argument and three-argument forms of append share
            // FileAppend, which tests arguments.Length to learn whether serialization parameters
            // were supplied.
            register("append", 2, (e) => e.populate(() => new FileAppend(), AnyItemType.getInstance(), STAR, 8704)
                                          .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                          .arg(1, AnyItemType.getInstance(), STAR, null));

            // The third argument must be a single element node; FileAppend and FileWrite cast its
            // head to NodeInfo and read serialization parameters from it.
            register("append", 3, (e) => e.populate(() => new FileAppend(), AnyItemType.getInstance(), STAR, 8704)
                                          .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                          .arg(1, AnyItemType.getInstance(), STAR, null)
                                          .arg(2, NodeKindTest.ELEMENT, ONE, null));

            // append-binary takes the path and one base64Binary value whose bytes are added to the
            // end of the file.
            register("append-binary", 2, (e) => e.populate(() => new FileAppendBinary(), AnyItemType.getInstance(), STAR, 8704)
                                                 .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                 .arg(1, BuiltInAtomicType.BASE64_BINARY, ONE, null));

            // The text functions take an optional final string argument naming the encoding; the
            // implementations fall back to UTF-8 when it is absent.
            register("append-text", 2, (e) => e.populate(() => new FileAppendText(), AnyItemType.getInstance(), STAR, 8704)
                                               .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                               .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("append-text", 3, (e) => e.populate(() => new FileAppendText(), AnyItemType.getInstance(), STAR, 8704)
                                               .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                               .arg(1, BuiltInAtomicType.STRING, ONE, null)
                                               .arg(2, BuiltInAtomicType.STRING, ONE, null));

            // The lines argument accepts any number of strings, including none; each one is
            // written with a trailing line separator.
            register("append-text-lines", 2, (e) => e.populate(() => new FileAppendTextLines(), AnyItemType.getInstance(), STAR, 8704)
                                                     .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                     .arg(1, BuiltInAtomicType.STRING, STAR, null));

            register("append-text-lines", 3, (e) => e.populate(() => new FileAppendTextLines(), AnyItemType.getInstance(), STAR, 8704)
                                                     .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                     .arg(1, BuiltInAtomicType.STRING, STAR, null)
                                                     .arg(2, BuiltInAtomicType.STRING, ONE, null));

            // base-dir may return the empty sequence, which FileBaseDir produces when there is no
            // static base URI or no parent can be derived from it.
            register("base-dir", 0, (e) => e.populate(() => new FileBaseDir(), AnyItemType.getInstance(), OPT, 0));

            register("children", 1, (e) => e.populate(() => new FileChildren(), BuiltInAtomicType.STRING, STAR, LATE)
                                            .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("copy", 2, (e) => e.populate(() => new FileCopy(), AnyItemType.getInstance(), STAR, 8704)
                                        .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                        .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("create-dir", 1, (e) => e.populate(() => new FileCreateDir(), AnyItemType.getInstance(), STAR, 8704)
                                              .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // The optional third argument of the temp functions names the directory in which the
            // temporary entry is created; without it the system temporary directory is used.
            register("create-temp-dir", 2, (e) => e.populate(() => new FileCreateTempDir(), AnyItemType.getInstance(), STAR, 8704)
                                                   .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                   .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("create-temp-dir", 3, (e) => e.populate(() => new FileCreateTempDir(), AnyItemType.getInstance(), STAR, 8704)
                                                   .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                   .arg(1, BuiltInAtomicType.STRING, ONE, null)
                                                   .arg(2, BuiltInAtomicType.STRING, ONE, null));

            register("create-temp-file", 2, (e) => e.populate(() => new FileCreateTempFile(), AnyItemType.getInstance(), STAR, 8704)
                                                    .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                    .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("create-temp-file", 3, (e) => e.populate(() => new FileCreateTempFile(), AnyItemType.getInstance(), STAR, 8704)
                                                    .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                    .arg(1, BuiltInAtomicType.STRING, ONE, null)
                                                    .arg(2, BuiltInAtomicType.STRING, ONE, null));

            register("current-dir", 0, (e) => e.populate(() => new FileCurrentDir(), BuiltInAtomicType.STRING, ONE, 0));

            register("delete", 1, (e) => e.populate(() => new FileDelete(), AnyItemType.getInstance(), STAR, 8704)
                                          .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("delete", 2, (e) => e.populate(() => new FileDelete(), AnyItemType.getInstance(), STAR, 8704)
                                          .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                          .arg(1, BuiltInAtomicType.BOOLEAN, ONE, null));

            register("dir-separator", 0, (e) => e.populate(() => new FileDirSeparator(), BuiltInAtomicType.STRING, ONE, 0));

            // Registered under ERROR_PATH_EXISTS, whose value is the string exists, so this entry
            // is file:exists.
            register(ERROR_PATH_EXISTS, 1, (e) => e.populate(() => new FileExists(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                                                   .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // Registered under ERROR_PATH_IS_DIRECTORY, whose value is is-dir, so this entry is
            // file:is-dir.
            register(ERROR_PATH_IS_DIRECTORY, 1, (e) => e.populate(() => new FileIsDir(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                                                         .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("is-file", 1, (e) => e.populate(() => new FileIsFile(), BuiltInAtomicType.BOOLEAN, ONE, LATE)
                                           .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // The result is an xs:dateTimeStamp built from the file's modification time in
            // FileLastModified.
            register("last-modified", 1, (e) => e.populate(() => new FileLastModified(), BuiltInAtomicType.DATE_TIME_STAMP, ONE, LATE)
                                                 .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("line-separator", 0, (e) => e.populate(() => new FileLineSeparator(), BuiltInAtomicType.STRING, ONE, 0));

            // list has three arities: the directory alone, plus a recursion flag, plus a glob
            // pattern; FileList reads the optional ones from arguments.Length.
            register("list", 1, (e) => e.populate(() => new FileList(), BuiltInAtomicType.STRING, STAR, LATE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("list", 2, (e) => e.populate(() => new FileList(), BuiltInAtomicType.STRING, STAR, LATE)
                                        .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                        .arg(1, BuiltInAtomicType.BOOLEAN, ONE, null));

            register("list", 3, (e) => e.populate(() => new FileList(), BuiltInAtomicType.STRING, STAR, LATE)
                                        .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                        .arg(1, BuiltInAtomicType.BOOLEAN, ONE, null)
                                        .arg(2, BuiltInAtomicType.STRING, ONE, null));

            register("move", 2, (e) => e.populate(() => new FileMove(), AnyItemType.getInstance(), STAR, 8704)
                                        .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                        .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("name", 1, (e) => e.populate(() => new FileName(), BuiltInAtomicType.STRING, ONE, LATE)
                                        .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // parent may return the empty sequence, which FileParent does for the root path.
            register("parent", 1, (e) => e.populate(() => new FileParent(), BuiltInAtomicType.STRING, OPT, LATE) 
                                          .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("path-separator", 0, (e) => e.populate(() => new FilePathSeparator(), BuiltInAtomicType.STRING, ONE, 0));

            register("path-to-native", 1, (e) => e.populate(() => new FilePathToNative(), BuiltInAtomicType.STRING, ONE, LATE)
                                                  .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // path-to-uri returns an xs:anyURI rather than a plain string.
            register("path-to-uri", 1, (e) => e.populate(() => new FilePathToUri(), BuiltInAtomicType.ANY_URI, ONE, LATE)
                                               .arg(0, BuiltInAtomicType.STRING, ONE, null));

            // For read-binary the optional integers are the offset and the length, both validated
            // in FileReadBinary.readBinary.
            register("read-binary", 1, (e) => e.populate(() => new FileReadBinary(), BuiltInAtomicType.BASE64_BINARY, ONE, LATE)
                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("read-binary", 2, (e) => e.populate(() => new FileReadBinary(), BuiltInAtomicType.BASE64_BINARY, ONE, LATE)
                                                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                .arg(1, BuiltInAtomicType.INTEGER, ONE, null));

            register("read-binary", 3, (e) => e.populate(() => new FileReadBinary(), BuiltInAtomicType.BASE64_BINARY, ONE, LATE)
                                                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                .arg(1, BuiltInAtomicType.INTEGER, ONE, null)
                                                .arg(2, BuiltInAtomicType.INTEGER, ONE, null));

            register("read-text", 1, (e) => e.populate(() => new FileReadText(), BuiltInAtomicType.STRING, ONE, LATE)
                                             .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("read-text", 2, (e) => e.populate(() => new FileReadText(), BuiltInAtomicType.STRING, ONE, LATE)
                                             .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                             .arg(1, BuiltInAtomicType.STRING, ONE, null));

            // read-text-lines returns a lazy sequence, so the file is read line by line only as
            // the result is consumed.
            register("read-text-lines", 1, (e) => e.populate(() => new FileReadTextLines(), BuiltInAtomicType.STRING, STAR, LATE)                                                   
                                                   .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("read-text-lines", 2, (e) => e.populate(() => new FileReadTextLines(), BuiltInAtomicType.STRING, STAR, LATE)
                                                   .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                   .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("resolve-path", 1, (e) => e.populate(() => new FileResolvePath(), BuiltInAtomicType.STRING, ONE, LATE)
                                                .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("size", 1, (e) => e.populate(() => new FileSize(), BuiltInAtomicType.INTEGER, ONE, LATE)
                                        .arg(0, BuiltInAtomicType.STRING, ONE, null));

            register("temp-dir", 0, (e) => e.populate(() => new FileTempDir(), BuiltInAtomicType.STRING, ONE, LATE));

            // write shares the serialize helper with append but opens the file in create mode,
            // replacing any existing content.
            register("write", 2, (e) => e.populate(() => new FileWrite(), AnyItemType.getInstance(), STAR, LATE)
                                         .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                         .arg(1, AnyItemType.getInstance(), STAR, null));

            register("write", 3, (e) => e.populate(() => new FileWrite(), AnyItemType.getInstance(), STAR, LATE)
                             .arg(0, BuiltInAtomicType.STRING, ONE, null)
                             .arg(1, AnyItemType.getInstance(), STAR, null)
                             .arg(2, NodeKindTest.ELEMENT, ONE, null));

            // The three-argument write-binary takes an integer offset and patches bytes into the
            // existing file instead of replacing it.
            register("write-binary", 2, (e) => e.populate(() => new FileWriteBinary(), AnyItemType.getInstance(), STAR, 8704)
                                                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                .arg(1, BuiltInAtomicType.BASE64_BINARY, ONE, null));

            register("write-binary", 3, (e) => e.populate(() => new FileWriteBinary(), AnyItemType.getInstance(), STAR, 8704)
                                                .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                .arg(1, BuiltInAtomicType.BASE64_BINARY, ONE, null)
                                                .arg(2, BuiltInAtomicType.INTEGER, ONE, null));

            register("write-text", 2, (e) => e.populate(() => new FileWriteText(), AnyItemType.getInstance(), STAR, 8704)
                                              .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                              .arg(1, BuiltInAtomicType.STRING, ONE, null));

            register("write-text", 3, (e) => e.populate(() => new FileWriteText(), AnyItemType.getInstance(), STAR, 8704)
                                              .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                              .arg(1, BuiltInAtomicType.STRING, ONE, null)
                                              .arg(2, BuiltInAtomicType.STRING, ONE, null));

            register("write-text-lines", 2, (e) => e.populate(() => new FileWriteTextLines(), AnyItemType.getInstance(), STAR, 8704)
                                                    .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                    .arg(1, BuiltInAtomicType.STRING, STAR, null));

            register("write-text-lines", 3, (e) => e.populate(() => new FileWriteTextLines(), AnyItemType.getInstance(), STAR, 8704)
                                                    .arg(0, BuiltInAtomicType.STRING, ONE, null)
                                                    .arg(1, BuiltInAtomicType.STRING, STAR, null)
                                                    .arg(2, BuiltInAtomicType.STRING, ONE, null));
        }

        public override NamespaceUri getNamespace()
        {
            return NamespaceUri.EXPATH_FILE;
        }

        public override String getConventionalPrefix()
        {
            return "file";
        }

        /// <summary>
        /// Every append function opens its stream through this helper, which delegates to
        /// File.makeAppendOutputStream.
        /// </summary>
        private static FileStream makeFileAppendOutputStream(File file) {


            return file.makeAppendOutputStream();

        }

        /// <summary>
        /// Wraps a byte stream in a text writer for the named encoding through IOUtils; the callers
        /// catch UnsupportedEncodingException around it and report file:unknown-encoding.
        /// </summary>
        private static TextWriter newOutputStreamWriter(Stream stream, String encoding) {
            return IOUtils.newOutputStreamWriter(stream, encoding);
        }

        /**
         * Get the canonical file path name from the path. A "file:" URI is converted to a local path.
         * Any other relative path is resolved against the expath.base.directory property, if set;
         * otherwise against the current directory.
         * @param path the supplied file path
         * @return the absolute equivalent. It is not guaranteed that the file or its parent directory exists.
         * @throws XPathException if the path is not a valid path within the underlying operating system
         */

        private static File toFile(String path) {
            // The order of tests matters: an absolute path is returned as given without
            // canonicalizing, and only a non-absolute path is checked for the file: scheme.
            // Example: with expath.base.directory set to /data, the relative path out/a.xml
            // becomes the canonical /data/out/a.xml.
            try {
                File candidateFile = new File(path);
                if (candidateFile.isAbsolute()) {
                    return candidateFile;
                } else if (path.StartsWith("file:")) {
                    // Backslashes are turned into forward slashes before parsing so that a URI
                    // written with Windows separators still parses; LocalPath then yields the
                    // unescaped local path.
                    Uri u = new Uri(path.Replace("\\", "/"), UriKind.RelativeOrAbsolute);
                    candidateFile = new File(u.LocalPath);
                    return candidateFile;
                } else {
                    // A relative path is resolved against this system property when it is set,
                    // otherwise against the current directory; canonicalizing removes . and ..
                    // segments in both cases.
                    String baseURI = Saxon.Ejava.lang.System.getProperty("expath.base.directory");
                    if (baseURI != null) {
                        return new File(baseURI, path).getCanonicalFile();
                    } else {
                        return candidateFile.getCanonicalFile();
                    }
                }
            } catch (UriFormatException err) {
                // These two failures become XPathExceptions without an EXPath error code, unlike
                // the results of the error helper.
                throw new XPathException("URISyntax error in file path:" + path);
            } catch (IOException err) {
                throw new XPathException("IO error in file path:" + path);
            }
        }

        /// <summary>
        /// Precondition helper: behaves like toFile but raises file:not-found when nothing exists
        /// at the path. The result may be either a file or a directory.
        /// </summary>
        private static File toExistingFile(String path) {
            File file = toFile(path);
            if (!file.exists()) {
                throw error("No file exists at " + path, ERROR_PATH_NOT_EXIST);
            }
            return file;
        }

        /// <summary>
        /// Read precondition: the path must exist and must not be a directory, otherwise
        /// file:not-found or file:is-dir is raised.
        /// </summary>
        private static File checkReadSource(String path) {
            File file = toExistingFile(path);
            if (file.isDirectory()) {
                throw error("Path " + path + " is a directory", ERROR_PATH_IS_DIRECTORY);
            }
            if (!file.exists()) {
                throw error("File not found: " + path, ERROR_PATH_NOT_EXIST);
            }
            return file;
        }

        /// <summary>
        /// Write precondition: the target itself may be missing but must not be a directory, and
        /// its parent directory must already exist, otherwise file:no-dir is raised. Nothing is
        /// created here.
        /// </summary>
        private static File checkWriteDestination(String path) {
            File file = toFile(path);
            if (file.isDirectory()) {
                throw error("Path " + path + " is a directory", ERROR_PATH_IS_DIRECTORY);
            }
            if (!file.getParentFile().exists()) {
                throw error("Parent directory does not exist: " + path, ERROR_PATH_NOT_DIRECTORY);
            }
            return file;
        }

        /// <summary>
        /// Raises file:no-dir when nothing exists at the path. It does not itself test that the
        /// entry is a directory, so FileChildren and FileList call isDirectory afterwards.
        /// </summary>
        private static File toExistingDirectory(String path) {
            File file = toFile(path);
            if (!file.exists()) {
                throw error("No directory exists at " + path, ERROR_PATH_NOT_DIRECTORY);
            }
            return file;
        }

        /**
         * Make an XML exception
         *
         * @param message the text of the message
         * @param code    the code for the error condition
         * @return an XPathException which when thrown will be detected as an XML exception
         */

        public static XPathException error(
            String message,
            String code)
        {
            // The error code is a QName with prefix file in ERROR_NAMESPACE, so error(msg,
            // ERROR_IO) produces an exception carrying file:io-error.
            XPathException xe = new XPathException(message);
            xe.setErrorCodeQName(new StructuredQName("file", ERROR_NAMESPACE, code));
            return xe;
        }

        /**
         * Make an XML exception
         *
         * @param message the text of the message
         * @param cause   the cause, typically from a caught exception. May be null.
         * @param code    the code for the error condition
         * @return an XPathException which when thrown will be detected as an XML exception
         */

        public static XPathException error(
            String message,
            Exception cause,
            String code)
        {
            // Same as the two-argument form but keeps the underlying exception as the cause, so
            // its details stay available to the caller.
            XPathException xe = new XPathException(message, cause);
            xe.setErrorCodeQName(new StructuredQName("file", ERROR_NAMESPACE, code));
            return xe;
        }

        /// <summary>
        /// Serializes a sequence into a file, either appending or replacing. The receiver comes
        /// from the configuration's serializer factory with a pipeline made by the current
        /// controller, and the calls run in the order a receiver expects: open, startDocument, one
        /// append per item, endDocument, close.
        /// </summary>
        private static void serialize(XPathContext context, String path, bool append, Sequence contents, SerializationProperties properties) {

            SerializerFactory sf = context.getConfiguration().getSerializerFactory();
            PipelineConfiguration pipe = context.getController().makePipelineConfiguration();
            pipe.setXPathContext(context);
            // A directory at the path is rejected before any stream is opened, so this failure
            // leaves the file system untouched.
            File file = toFile(path);
            if (file.isDirectory()) {
                throw error("Path " + path + " is a directory", ERROR_PATH_IS_DIRECTORY);
            }
            Stream stream;
            try {
                if (append) {
                    stream = makeFileAppendOutputStream(file);
                } else {
                    // FileMode.Create truncates an existing file or creates a new one, so write
                    // replaces the whole content.
                    stream = new FileStream(file.getPath(), FileMode.Create);
                }
            } catch (IOException err) {
                // A failure to open the stream is reported as file:io-error with the original
                // exception attached as cause.
                throw error("Failed to write to file " + path, err, ERROR_IO);
            }

            Result result = new StreamResult(stream);
            try {
                Receiver receiver = sf.getReceiver(result, properties, pipe);
                receiver.open();
                receiver.startDocument(0);
                SequenceIterator iter = contents.iterate();
                Item it;
                // Each item is handed to the receiver unchanged; how atomic values and nodes are
                // rendered depends on the serialization properties passed in.
                while (((it = iter.next()) != null)) {
                    receiver.append(it);
                }
                receiver.endDocument();
                receiver.close();
            } finally {
                // The stream is closed even when serialization fails. A failure to close it is
                // ignored and does not fail the call.
                try {
                    stream.Close();
                } catch (IOException) {
                }
            }
        }

        /// <summary>
        /// Copies the contents of from into to, which must already exist, recursing into
        /// subdirectories. A source subdirectory replaces a plain file of the same name in the
        /// target (delete, then mkdir), reuses an existing directory, or creates a new one. A
        /// source file overwrites its counterpart unless a directory of that name is in the way,
        /// which raises file:is-dir.
        /// </summary>
        private static  void copyDirectory(File from, File to) {
            // The listing is passed through requireNonNull, so a null listing is rejected instead
            // of being treated as an empty directory.
            foreach (File child in Objects.requireNonNull(from.listFiles())) {
                File newChild = new File(to, child.getName());
                if (child.isDirectory()) {
                    if (newChild.exists()) {
                        if (!newChild.isDirectory()) {
                            if (!newChild.delete()) {
                                throw error(
                                    "Failed to delete existing file " + newChild, ERROR_IO);
                            }
                            if (!newChild.mkdir()) {
                                throw error(
                                    "Failed to create new directory " + newChild, ERROR_IO);
                            }
                        }
                    } else {
                        if (!newChild.mkdir()) {
                            throw error(
                                "Failed to create new directory " + newChild, ERROR_IO);
                        }
                    }
                    copyDirectory(child, newChild);
                } else {
                    if (newChild.exists() && newChild.isDirectory()) {
                        throw error(
                            "Cannot copy " + child.getAbsolutePath() +
                            " because directory " + newChild.getAbsolutePath() +
                            " is in the way", ERROR_PATH_IS_DIRECTORY);
                    }
                    copyFile(child, newChild);
                }
            }
        }

        /// <summary>
        /// Thin wrapper over File.copyFile, used both for single-file copies and for every file
        /// copied by copyDirectory.
        /// </summary>
        private static void copyFile(File sourceFile, File destFile)
        {
            File.copyFile(sourceFile, destFile);
        }

        /// <summary>
        /// Marks the entry for deletion at process exit only when the
        /// EXPATH_FILE_DELETE_TEMPORARY_FILES feature is on; otherwise temporary files and
        /// directories created by the functions stay on disk after the run.
        /// </summary>
        private static void deleteTempFile(XPathContext context, File temp) {
            if (context.getConfiguration().getConfigurationProperty(Feature<bool>.EXPATH_FILE_DELETE_TEMPORARY_FILES)) {
                temp.deleteOnExit();
            }
        }

        /// <summary>
        /// Works depth-first: children are removed before their directory, because a directory must
        /// be empty before it can be deleted.
        /// </summary>
        private static void deleteRecursive(File file) {
            if (file.isDirectory()) {
                foreach (File child in Objects.requireNonNull(file.listFiles())) {
                    deleteRecursive(child);
                }
            }
            file.delete();
        }

        /// <summary>
        /// Wraps an IOException as file:io-error and throws it directly, so the call never returns
        /// normally; callers still put throw in front of it so the branch visibly ends there.
        /// </summary>
        private static XPathException handleIOError(IOException err) {
            XPathException e = new XPathException(err);
            e.setErrorCodeQName(new StructuredQName("file", EXPathFileFunctionSet.ERROR_NAMESPACE, EXPathFileFunctionSet.ERROR_IO));
            throw e;
        }




        /// <summary>
        /// Opens a reader on the file in the given encoding. An Ejava IOException raised while
        /// opening is reported as file:unknown-encoding.
        /// </summary>
        private static TextReader getInputStreamReader(File file, String encoding) {
            try {
                return file.getInputStreamReader(encoding);
            } catch (Saxon.Ejava.io.IOException e) {
                throw error("Unsupported encoding " + encoding, ERROR_UNKNOWN_ENCODING);
            }
        }

        /**
  * Get the path of the parent, assuming the path ends with a directory separator
  *
  * @param path the OS-specific path
  * @return the path of the parent directory, or null if none can be found.
  */
        public static String _parent(String path) {
            // The root path has no parent and short-circuits to null. Other paths go through
            // toFile, so a file: URI such as a static base URI is accepted; for file:/a/b/c.xsl
            // the result is /a/b/ with a trailing separator.
            if (path.Equals("/")) {
                return null;
            }

            File file = toFile(path);
            try {
                File parentDir = new File(file.getParent());
                return parentDir.getCanonicalPath() + File.separator;
            } catch (IOException err) {
                // fall through
            }
            // A canonicalization failure falls through to here, so it is reported as no parent
            // rather than as an error.
            return null;
        }


        // ======================================================================

        public class FileBaseDir : SystemFunction {

            public override Expression makeFunctionCall(params Expression[] arguments) {
                // For a relocatable package the base URI is only known at run time, so the normal
                // function call is kept and call computes the result then. Otherwise the result is
                // fixed during compilation as a literal.
                if (getRetainedStaticContext().getPackageData().isRelocatable()) {
                    return base.makeFunctionCall(arguments);
                }

                try {
                    return Literal.makeLiteral(makeResult(getStaticBaseUriString()));
                } catch (XPathException err) {
                    // A failure while computing the literal is wrapped as an error expression, so
                    // it is raised only if the expression is evaluated rather than during
                    // compilation.
                    return new ErrorExpression(new XmlProcessingException(err));
                }
            }


            public override Sequence call(XPathContext context, Sequence[] args) {
                return makeResult(getStaticBaseUriString());
            }

            /// <summary>
            /// Maps a missing base URI, or one from which no parent can be derived, to the empty
            /// sequence; otherwise returns the parent directory as a string.
            /// </summary>
            private static GroundedValue makeResult(String baseURI) {
                if (baseURI == null) {
                    return EmptySequence.getInstance();
                }

                String parent = EXPathFileFunctionSet._parent(baseURI);
                if (parent == null) {
                    return EmptySequence.getInstance();
                }

                return StringValue.makeStringValue(parent);
            }
        }

        // ======================================================================

        public abstract class EXPathFileFunction : SystemFunction {

            /// <summary>
            /// Checks the ALLOWED_PROTOCOLS configuration property. A null value or the exact
            /// string all allows access; otherwise the value is split at commas followed by
            /// optional whitespace, and file must be one of the entries. Example: http, file
            /// passes, while https,ftp throws an IllegalArgumentException, which carries no file:
            /// error code.
            /// </summary>
            protected internal void checkAllowedProtocols(XPathContext context) {
                String protocols = (String)context.getConfiguration().getConfigurationProperty(Feature<object>.ALLOWED_PROTOCOLS);
                if (protocols != null && !"all".Equals(protocols)) {
                    String[] protocolArray = Regex.Split(protocols, ",\\s*");
                    foreach (String p in protocolArray) {
                        if ("file".Equals(p)) {
                            return;
                        }
                    }
                    throw new Saxon.Ejava.lang.IllegalArgumentException("file: protocol access denied");
                }
            }
        }

        // ======================================================================

        public class FileAppend : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments) {
                // Every implementation calls checkAllowedProtocols first, so a configuration that
                // denies file access fails before any path is resolved or touched.
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                SerializationProperties props;
                // With a parameters element, its settings drive serialization through
                // SerializationParamsHandler.
                if (arguments.Length > 2) {
                    SerializationParamsHandler handler = new SerializationParamsHandler();
                    handler.setSerializationParams((NodeInfo)arguments[2].head());
                    props = handler.getSerializationProperties();

                } else {
                    // Without parameters, append forces method=xml, whereas write falls back to
                    // the configuration's default properties.
                    Properties overrideProperties = new Properties();
                    overrideProperties.setProperty("method", "xml");
                    props = new SerializationProperties(overrideProperties);
                }
                // append=true, so the serialized output follows the file's existing bytes.
                serialize(context, path, true, arguments[1], props);
                return EmptySequence.getInstance();
            }
        }

        public class FileAppendBinary : EXPathFileFunction {

            /// <summary>
            /// Appends the decoded bytes of the base64Binary argument to the file at path,
            /// rejecting a directory with file:is-dir.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments) {
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                try {
                    File file = toFile(path);
                    if (file.isDirectory()) {
                        throw error("Path " + path + " is a directory", ERROR_PATH_IS_DIRECTORY);
                    }
                    FileStream stream = makeFileAppendOutputStream(file);
                    Base64BinaryValue v = (Base64BinaryValue)arguments[1].head();
                    stream.Write(v.getBinaryValue(), 0, v.getBinaryValue().Length);
                    stream.Close();
                } catch (FileNotFoundException err) {
                    // A FileNotFoundException from opening the stream is reported as file:no-dir;
                    // any other I/O failure becomes file:io-error.
                    throw error("Failed to create file", err, ERROR_PATH_NOT_DIRECTORY);
                } catch (IOException err) {
                    throw error("Failed to write to file " + path, err, ERROR_IO);
                }
                return EmptySequence.getInstance();
            }
        }

        public class FileAppendText : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments) {
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                String content = arguments[1].head().getStringValue();
                
                // UTF-8 unless a third argument names the encoding.
                String encoding = "UTF-8";
                if (arguments.Length > 2) {
                    encoding = arguments[2].head().getStringValue();
                }

                // Declared before the try so that the io-error handler below can include the
                // file's absolute path in its message.
                File file = null;
                try {
                    file = toFile(path);
                    if (file.isDirectory()) {
                        throw error("Path " + path + " is a directory", ERROR_PATH_IS_DIRECTORY);
                    }
                    // The writer wraps the append stream; closing the writer flushes the text and
                    // closes the underlying stream.
                    TextWriter writer = Objects.requireNonNull(newOutputStreamWriter(makeFileAppendOutputStream(file), encoding));
                    writer.Write(content);
                    writer.Close();
                } catch (UnsupportedEncodingException err) {
                    throw error("Unsupported encoding " + encoding, ERROR_UNKNOWN_ENCODING);
                } catch (FileNotFoundException err) {
                    throw error("Failed to create file", err, ERROR_PATH_NOT_DIRECTORY);
                } catch (IOException err) {
                    throw error("Failed to write to file " + file.getAbsolutePath(), err, ERROR_IO);
                }
                return EmptySequence.getInstance();
            }
        }

        public  class FileAppendTextLines : EXPathFileFunction {

            /// <summary>
            /// Appends each string in the sequence followed by NEWLINE, so every line, including
            /// the last, ends with the platform separator. An empty sequence opens and closes the
            /// file without writing anything.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments) {
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();

                String encoding = "UTF-8";
                if (arguments.Length > 2) {
                    encoding = arguments[2].head().getStringValue();
                }
                try {
                    File file = toFile(path);
                    if (file.isDirectory()) {
                        throw error("Path " + path + " is a directory", ERROR_PATH_IS_DIRECTORY);
                    }
                    TextWriter writer = newOutputStreamWriter(makeFileAppendOutputStream(file), encoding);
                    SequenceIterator iter = arguments[1].iterate();
                    Item it;
                    while ((it = iter.next()) != null) {
                        writer.Write(it.getStringValue());
                        writer.Write(NEWLINE);
                    }
                    writer.Close();
                } catch (UnsupportedEncodingException err) {
                    throw error("Unsupported encoding " + encoding, ERROR_UNKNOWN_ENCODING);
                } catch (FileNotFoundException err) {
                    throw error("Failed to create file", err, ERROR_PATH_NOT_DIRECTORY);
                } catch (IOException err) {
                    throw error("Failed to write to file " + path, err, ERROR_IO);
                }

                
                return EmptySequence.getInstance();
            }
        }
        // ======================================================================

        public  class FileChildren : EXPathFileFunction {

            /// <summary>
            /// Lists the immediate entries of a directory as absolute paths, with a trailing
            /// separator on subdirectories; the order is the order returned by listFiles.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments)  {

                checkAllowedProtocols(context);
                IList<StringValue> result = new List<StringValue>();
                String path = arguments[0].head().getStringValue();
			
                File dir = toExistingDirectory(path);
                // toExistingDirectory only checks existence, so this test gives the same
                // file:no-dir code when the path names a plain file.
                if (!dir.isDirectory()) {
                    throw error("File " + path + " is not a directory", ERROR_PATH_NOT_DIRECTORY);
                }
                foreach (File file in Objects.requireNonNull(dir.listFiles())) {
                    result.Add(new StringValue(
                        file.getAbsolutePath() + (file.isDirectory() ? File.separator : "")));
                }
                return SequenceExtent.makeSequenceExtent(result);
            }
        }

        // ======================================================================

        public class FileCopy : EXPathFileFunction {

            /// <summary>
            /// Copies a file or a directory tree. A directory copied onto an existing directory
            /// becomes a new subdirectory named after the source, so copying /a/src to /b yields
            /// /b/src. Onto a missing target it becomes the target itself, and onto an existing
            /// file it raises file:exists.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                // Neither path is required to exist here; a missing source falls into the
                // plain-file branch and reaches copyFile.
                File sourceFile = toFile(arguments[0].head().getStringValue());
                File destFile = toFile(arguments[1].head().getStringValue());

                if (sourceFile.exists() && sourceFile.isDirectory()) {
                    // copying a directory
                    if (destFile.exists()) {
                        // copying to existing directory (or file)

                        if (destFile.isDirectory()) {
                            // target directory exists, so need to create a new one within it

                            destFile = new File(destFile, sourceFile.getName());
                            // If the subdirectory already exists, copyDirectory merges the source
                            // into it, overwriting files of the same name.
                            destFile.mkdir();

                            copyDirectory(sourceFile, destFile);
                        } else {
                            throw error(
                                "Source is a directory but target is a file", ERROR_PATH_EXISTS);
                        }
                    } else {
                        // target doesn't exist, so create it

                        destFile.mkdir();

                        copyDirectory(sourceFile, destFile);
                    }
                } else {
                    // source is simple file

                    if (destFile.exists() && destFile.isDirectory()) {
                        // Have source-file name, existing directory:
                        // need to copy source file to new destination file.
                        destFile = new File(destFile, sourceFile.getName());
                    }
                    // A plain file is copied to the target path, or inside the target when that is
                    // an existing directory.
                    copyFile(sourceFile, destFile);
                }
                return EmptySequence.getInstance();
            }
        }

        // ======================================================================

        public class FileCreateDir : EXPathFileFunction {

            /// <summary>
            /// Creates a directory together with any missing ancestors. An existing directory is
            /// accepted without error; an existing file, or an mkdirs call that fails, raises
            /// file:exists.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                File file = toFile(path);
                if (file.exists()) {
                    if (!file.isDirectory()) {
                        throw error("Path " + path + " already exists and is not a directory", ERROR_PATH_EXISTS);
                    }
                } else {
                    if (!file.mkdirs()) {
                        throw error("Failed to create directory " + path, ERROR_PATH_EXISTS);
                    }
                }
                return EmptySequence.getInstance();
            }
        }

        // ======================================================================

        public class FileCreateTempDir : EXPathFileFunction {

            /// <summary>
            /// Reserves a unique name by creating a temporary file, deletes that file, and creates
            /// a directory at the same canonical path. The directory is then handed to
            /// deleteTempFile, which arranges removal at exit only when the configuration feature
            /// is on.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                try {
                    String prefix = arguments[0].head().getStringValue();
                    String suffix = arguments[1].head().getStringValue();

                    File tempFile;
                    // Two arguments use the system temporary directory; a third names the parent
                    // directory, which is resolved through toFile.
                    if (arguments.Length == 2) {
                        tempFile = File.createTempFile(prefix, suffix);
                    } else {
                        String tempdir = arguments[2].head().getStringValue();
                        tempFile = File.createTempFile(prefix, suffix, toFile(tempdir));
                    }
                    // The canonical path is captured before the placeholder file is deleted, and
                    // the new directory is created at exactly that path.
                    String path = tempFile.getCanonicalPath();
                    tempFile.delete();
                    File newFile = new File(path);
                    newFile.mkdirs();
                    deleteTempFile(context, newFile);
                    return new StringValue(newFile.getCanonicalPath());
                } catch (IOException err) {
                    throw handleIOError(err);
                }
            }

        }

        // ======================================================================

        public class FileCreateTempFile : EXPathFileFunction {

            /// <summary>
            /// Creates a temporary file with the given prefix and suffix, optionally inside a named
            /// directory, and returns its canonical path; removal at exit depends on
            /// deleteTempFile.
            /// </summary>
            public override  Sequence call(XPathContext context, Sequence[] arguments) {

                checkAllowedProtocols(context);
                try {
                    String prefix = arguments[0].head().getStringValue();
                    String suffix = arguments[1].head().getStringValue();

                    File tempFile;
                    if (arguments.Length == 2) {
                        tempFile = File.createTempFile(prefix, suffix);
                    } else {
                        String tempdir = arguments[2].head().getStringValue();
                        tempFile = File.createTempFile(prefix, suffix, toFile(tempdir));
                    }
                    deleteTempFile(context, tempFile);
                    return new StringValue(tempFile.getCanonicalPath());
                } catch (IOException err) {
                    throw handleIOError(err);
                }
            }
        }

        // ======================================================================

        public class FileCurrentDir : EXPathFileFunction {

            /// <summary>
            /// Resolves . through toFile, so when expath.base.directory is set the result is that
            /// directory rather than the process working directory. A trailing separator is added
            /// when the result is a directory.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                File dir = toFile(".");

                return new StringValue(dir.getAbsolutePath() + (dir.isDirectory() ? File.separator : ""));
            }
        }

        // ======================================================================

        public class FileDelete : EXPathFileFunction {

            /// <summary>
            /// Deletes a file or a directory, which must exist or file:not-found is raised. Without
            /// the recursive flag, a non-empty directory raises file:is-dir and a failed delete
            /// raises file:io-error; with the flag, deleteRecursive removes the whole tree.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                File file = toExistingFile(path);
                bool recursive = false;
                if (arguments.Length == 2) {
                    // The optional second argument is the recursive flag; it defaults to false.
                    recursive = ((BooleanValue)arguments[1].head()).getBooleanValue();
                }
                if (!recursive) {
                    // An empty directory passes this check and is deleted like a file.
                    if (file.isDirectory() && file.list().Length != 0) {
                        throw error("Cannot delete non-empty directory " + file.getAbsolutePath(), ERROR_PATH_IS_DIRECTORY);
                    } else {
                        if (!file.delete()) {
                            throw error("Failed to delete file " + file.getAbsolutePath(), ERROR_IO);
                        }
                    }
                } else {
                    try {
                        deleteRecursive(file);
                    } catch (IOException err) {
                        throw error("Failed to delete " + path, err, ERROR_IO);
                    }
                }
                return EmptySequence.getInstance();
            }

        }

        // ======================================================================

        public class FileDirSeparator : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments)  {

                checkAllowedProtocols(context);
		        // Returns File.separator, the same separator that the other functions append to
		        // directory paths.
		        return new StringValue(File.separator);
            }

        }

        // ======================================================================

        public class FileExists : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments)  {
                checkAllowedProtocols(context);
                // True for any existing entry, whether file or directory; a path that toFile
                // cannot resolve still raises an error.
                return BooleanValue.get(toFile(arguments[0].head().getStringValue()).exists());
            }

        }

        // ======================================================================

        public class FileIsDir : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments)  {
                checkAllowedProtocols(context);
                File file = toFile(arguments[0].head().getStringValue());
                // A missing path yields false rather than an error.
                return BooleanValue.get(file.exists() && file.isDirectory());
            }
        }

        // ======================================================================

        public class FileIsFile : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments)  {

                checkAllowedProtocols(context);
                File file = toFile(arguments[0].head().getStringValue());
                // isFile separates regular files from directories; a missing path yields false.
                return BooleanValue.get(file.exists() && file.isFile());
            }
        }

        // ======================================================================

        public class FileLastModified : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                // lastModified is a count of milliseconds, which is added as a day-time duration
                // to the epoch value to build the timestamp.
                long date = toExistingFile(arguments[0].head().getStringValue()).lastModified();
                return (DateTimeValue)DateTimeValue.EPOCH.add(DayTimeDurationValue.fromMilliseconds(date));
            }
        }

        // ======================================================================

        public class FileLineSeparator : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments) {

                checkAllowedProtocols(context);
                // Same value as NEWLINE, the platform line separator read from the system
                // properties.
                return new StringValue(NEWLINE);

            }
        }

        // ======================================================================

        public class FileList : EXPathFileFunction {

            /// <summary>
            /// Lists a directory's contents as paths relative to it, optionally recursing and
            /// optionally filtered by a glob pattern; directories carry a trailing separator.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments) {
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();

                File dir = toExistingDirectory(path);
                if (!dir.isDirectory()) {
                    throw error("File " + path + " is not a directory", ERROR_PATH_NOT_DIRECTORY);
                }
                bool recurse = false;
                if (arguments.Length > 1) {
                    recurse = ((BooleanValue)arguments[1].head()).getBooleanValue();
                }
                IList<StringValue> result = new List<StringValue>();
                FilenameFilter filter;
                if (arguments.Length > 2) {
                    // The glob is compiled by URIQueryParameters.makeGlobFilter; a null filter
                    // lets listFiles return every entry.
                    filter = URIQueryParameters.makeGlobFilter(arguments[2].head().getStringValue());
                } else {
                    filter = null;
                }
                gatherDirectoryContents(dir, "", recurse, filter, result);
                return SequenceExtent.makeSequenceExtent(result);
            }

            /// <summary>
            /// Adds the entries of dir, each prefixed by the relative path of dir (empty at the
            /// top), then, when recurse is set, descends into every subdirectory. Example: a top
            /// directory holding x.txt and docs, where docs holds y.xml, yields x.txt and docs/ in
            /// listing order, followed by docs/y.xml, using the platform separator.
            /// </summary>
            private static  void gatherDirectoryContents(
                File dir, String prefix, bool recurse, FilenameFilter filter, IList<StringValue> result) {
                // When the filter is a RegexFilter, a directory returned by the filtered listing
                // is kept only if its name matches the pattern; plain files are kept exactly as
                // listed.
                URIQueryParameters.RegexFilter regexFilter = filter is URIQueryParameters.RegexFilter
                    ? (URIQueryParameters.RegexFilter)filter
                    : null;
                foreach (File child in Objects.requireNonNull(dir.listFiles(filter))) {
                    if (regexFilter == null ||
                        !child.isDirectory() ||
                        regexFilter.matches(child.getName())) {
                        // newPrefix is the path relative to the listed directory; at the top level
                        // the prefix is empty, so no leading separator is added.
                        String newPrefix = prefix.Length == 0
                            ? child.getName()
                            : prefix + File.separator + child.getName();
                        if (child.isDirectory()) {
                            newPrefix += File.separator;
                        }
                        result.Add(new StringValue(newPrefix));
                    }
                }
                // The descent uses an unfiltered listing, so a subdirectory is searched even when
                // its own name does not match the pattern.
                if (recurse) {
                    foreach (File child in Objects.requireNonNull(dir.listFiles())) {
                        if (child.isDirectory()) {
                            String newPrefix = prefix.Length == 0
                                ? child.getName()
                                : prefix + File.separator + child.getName();
                            gatherDirectoryContents(child, newPrefix, true, filter, result);
                        }
                    }
                }
            }
        }

        // ======================================================================

        public class FileMove : EXPathFileFunction {

            /// <summary>
            /// Moves a file or a directory; the source must exist. A directory moved onto an
            /// existing directory is renamed into it under its own name, and onto an existing file
            /// it raises file:exists.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                File sourceFile = toExistingFile(arguments[0].head().getStringValue());
                File destFile = toFile(arguments[1].head().getStringValue());
                // The source is a directory; the target decides between renaming into it,
                // rejecting it, or creating a new directory.
                if (sourceFile.isDirectory()) {
                    if (destFile.exists()) {
                        if (destFile.isDirectory()) {
                            if (!sourceFile.renameTo(new File(destFile, sourceFile.getName()))) {
                                throw error("Renaming of " + sourceFile.getName() + " failed", ERROR_IO);
                            }
                        } else {
                            throw error("Target of directory move exists and is not a directory",
                                        ERROR_PATH_EXISTS);
                        }
                    } else {
                        // For a missing target, mkdirs creates it with any missing ancestors, and
                        // the source's children are then renamed into it one by one; the source
                        // directory itself is not renamed.
                        if (!destFile.mkdirs()) {
                            throw error("Creation of " + destFile + " failed", ERROR_IO);
                        }
                        foreach (File child in Objects.requireNonNull(sourceFile.listFiles())) {
                            if (!child.renameTo(new File(destFile, child.getName()))) {
                                throw error("Renaming of " + child + " failed", ERROR_IO);
                            }
                        }
                    }

                } else {
                    // source is simple file
                    if (destFile.isDirectory()) {
                        // A file moved onto a directory goes inside it under its own name.
                        destFile = new File(destFile, sourceFile.getName());
                    }
                    // An existing target file is deleted before the rename; a failed deletion
                    // raises file:io-error.
                    if (destFile.exists() && !destFile.delete()) {
                        throw error("Deletion of existing file " + destFile + " failed", ERROR_IO);
                    }
                    if (!sourceFile.renameTo(destFile)) {
                        throw error(
                            "Moving " + sourceFile + " to " + destFile + " failed ", ERROR_IO);
                    }
                }
                return EmptySequence.getInstance();
            }
        }

        // ======================================================================

        public class FileName : EXPathFileFunction {

            /// <summary>
            /// Returns the last segment of the resolved path. The root and the empty string both
            /// give the empty string before any resolution takes place.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                if (path.Equals("/") || path.Equals("")) {
			        return StringValue.EMPTY_STRING;
                }

                return new StringValue(toFile(path).getName());
            }
        
        }

        // ======================================================================
        //  file:parent function

        public class FileParent : EXPathFileFunction {

            /// <summary>
            /// Returns the canonical parent directory with a trailing separator, and the empty
            /// sequence for the root. Unlike _parent, a canonicalization failure is raised as
            /// file:io-error instead of yielding no result.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments)  {
                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                if (path.Equals("/")) {
			        return EmptySequence.getInstance();
                }

                File file = toFile(path);
                try {
                    File parentDir = new File(file.getParent());
				    return new StringValue(parentDir.getCanonicalPath() + File.separator);
                } catch (IOException err) {
                    throw handleIOError(err);
                }
            }

        }

        // ======================================================================

        public class FilePathSeparator : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments)  {

                checkAllowedProtocols(context);
                // Path.PathSeparator separates entries in a list of paths, such as the PATH
                // variable, and is distinct from the directory separator.
                char c = Path.PathSeparator;
                return new StringValue(c.ToString());
            }
        }

        // ======================================================================

        public class FilePathToNative : EXPathFileFunction {

            /// <summary>
            /// Converts a path or a file: URI to the canonical native path of an existing entry. A
            /// value starting with file:/ is first parsed as a URI, and a missing entry raises
            /// file:not-found on either route.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                String uri = arguments[0].head().getStringValue();
                File f = null;
			
                if (uri.StartsWith("file:/")) {
                    try {
                        f = new File(new Uri(uri, UriKind.RelativeOrAbsolute));
                        if (!f.exists()) {
                            throw error("No file exists at " + uri, ERROR_PATH_NOT_EXIST);
                        }
                    } catch (UriFormatException err) {
                        
                    }
                }
                
                // A URI that failed to parse leaves f null, so the value is then treated as an
                // ordinary path through toExistingFile.
                if (f == null) {
                    f = toExistingFile(uri);
                }
                
                try {
                    return new StringValue(f.getCanonicalPath());
                } catch (IOException err) {
                    throw handleIOError(err);
                }
            }
        }

        // ======================================================================

        public class FilePathToUri : EXPathFileFunction {

            /// <summary>
            /// Builds a file URI for a path, which need not exist. The result is escaped before
            /// becoming an anyURI.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments) {

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();

                Uri uri;
                if (File.separator.Equals("\\")) {
                    // Where the directory separator is a backslash, a path starting with two
                    // separators (a network share) goes through toPath().toUri without toFile
                    // resolution; every other path is resolved by toFile, converted, and
                    // normalized by UriUtils.
                    if (path.StartsWith("\\\\") || path.StartsWith("//")) {
                        uri = new File(path).toPath().toUri();
                    } else {
                        uri = UriUtils.Normalize(toFile(path).toURI());
                    }
                } else {
                    uri = UriUtils.Normalize(toFile(path).toURI());
                }
                return new AnyURIValue(escapeUri(uri.ToString()));
            }

            private static String escapeUri(String s)
            {
                // Uri.EscapeUriString percent-escapes characters that are not allowed in a URI,
                // such as spaces.
                return Uri.EscapeUriString(s);   
            }
        }

        // ======================================================================
        //  file:read-binary function

        public class FileReadBinary : EXPathFileFunction {

            /// <summary>
            /// Reads a byte range from a file as base64Binary. The offset defaults to 0 and the
            /// length to the bytes remaining after the offset. Example: for a 10-byte file,
            /// read-binary(p, 4) reads 6 bytes from offset 4, while read-binary(p, 4, 8) raises
            /// file:out-of-range because 4 + 8 exceeds 10.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                File file = checkReadSource(path);
                long offset = 0;
                if (arguments.Length > 1) {
                    offset = ((NumericValue)arguments[1].head()).longValue();
                }
                // The default length is computed before the offset is validated; an offset of 12
                // on a 10-byte file gives a length of -2, which readBinary reports as a negative
                // length.
                long length = file.length() - offset;
                if (arguments.Length > 2) {
                    length = ((NumericValue)arguments[2].head()).longValue();
                }
                return readBinary(file, path, offset, length);
            }

            /// <summary>
            /// Checks run in a fixed order: negative offset, negative length, then offset plus
            /// length beyond the file size, each raising file:out-of-range. Only after these checks
            /// is the buffer sized to length and the file opened.
            /// </summary>
            private static Base64BinaryValue readBinary(File file, String path, long offset, long length) {
                FileStream stream;
                try {
                    long size = file.length();
                    if (offset < 0) {
                        throw error("Negative offset in binary read:" + offset, ERROR_INDEX_OUT_OF_BOUNDS);
                    }
                    if (length < 0) {
                        throw error("Negative length in binary read:" + length, ERROR_INDEX_OUT_OF_BOUNDS);
                    }
                    if (offset + length > size) {
                        throw error("Length exceeds file length in binary read:" + (offset + length),
                                    ERROR_INDEX_OUT_OF_BOUNDS);
                    }
                    byte[] bytes = new byte[(int)length];
                    stream = System.IO.File.OpenRead(file.getPath());
                    if (offset > 0) {
                        // The stream is freshly opened, so seeking from the current position lands
                        // on the absolute offset; the returned position is compared with the
                        // requested one.
                        long read = stream.Seek(offset, SeekOrigin.Current);
                        if (read != offset) {
                            throw error("Error skipping content at start of binary: " + read + " bytes skipped, but requested " + offset,
                                        ERROR_IO);
                        }
                    }
                    // A single Read must fill the whole buffer; a short read closes the stream and
                    // raises file:io-error.
                    if (stream.Read(bytes, 0, (int)length) != bytes.Length) {
                        stream.Close();
                        throw error("Number of bytes read does not match file length", ERROR_IO);
                    }
                    stream.Close();
                    return new Base64BinaryValue(bytes);

                } catch (IOException err) {
                    throw error("Failed to read file " + path, err, ERROR_IO);
                }
              
            }
        }

        // ======================================================================
        //  file:read-text function

        public class FileReadText : EXPathFileFunction {

            /// <summary>
            /// Reads a whole file as one string, UTF-8 by default, with characters checked by the
            /// configuration's valid-character checker inside UnparsedTextFunction.readFile. Read
            /// and check errors are reported as file:io-error after the reader is closed.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                File file = checkReadSource(path);

                String encoding = "UTF-8";
                if (arguments.Length > 1) {
                    encoding = arguments[1].head().getStringValue();
                }

                // getInputStreamReader raises file:unknown-encoding, so an unsupported encoding
                // fails before the try block is entered.
                TextReader reader = Objects.requireNonNull(getInputStreamReader(file, encoding));
                try {
                    String content = Saxon.Hej.functions.UnparsedTextFunction.readFile(
                        context.getConfiguration().getValidCharacterChecker(), reader).ToString();
                    reader.Close();
                    return new StringValue(content);
                } catch (XPathException err) {
                    try {
                        reader.Close();
                    } catch (IOException e) {
                        // If closing also fails, this error is raised instead, carrying the
                        // original read error as its cause rather than the close failure.
                        throw error("Failed to close file " + file.getAbsolutePath(), err, ERROR_IO);
                    }
                    // The message of the XPathException is kept, but the error is re-raised under
                    // the file:io-error code.
                    throw error(err.Message, ERROR_IO);
                } catch (IOException err) {
                    try {
                        reader.Close();
                    } catch (IOException e) {
                        throw error("Failed to close file " + file.getAbsolutePath(), err, ERROR_IO);
                    }
                    throw error("Failed to read file " + path, err, ERROR_IO);
                }
               
            }
        }

        // ======================================================================

        public class FileReadTextLines : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments) {

                checkAllowedProtocols(context);
                File file = checkReadSource(arguments[0].head().getStringValue());
                String encoding = "UTF-8";
                if (arguments.Length > 1) {
                    encoding = arguments[1].head().getStringValue();
                }
                // Returns a lazy sequence over a line iterator, so lines are read on demand; the
                // iterator's constructor opens the reader and arranges its cleanup through the
                // context.
                return new LazySequence(new TextFileLinesIterator(file, encoding, context));
            }
        }

        /// <summary>
        /// Feeds a TextLinesIterator from a file. The constructor opens a line-numbering reader in
        /// the given encoding, sets the file URI used by the base class, and installs a character
        /// checker.
        /// </summary>
        private class TextFileLinesIterator : TextLinesIterator {

            internal File file;
            internal String encoding;

            public TextFileLinesIterator(File file, String encoding, XPathContext context) {
                this.encoding = encoding;
                this.file = file;
                reader = new Saxon.Impl.Helpers.LineNumberReader(Objects.requireNonNull(getInputStreamReader(file, encoding)));
                uri = file.toURI();
                // Each character is checked against the XML 1.1 rules for valid characters, not
                // against the configuration's own checker as in read-text.
                checker = Saxon.Hej.z.IntPredicateLambda.of(XMLCharacterData.isValid11);
                // arrangeCleanup ties the closing of the reader to the evaluation context, because
                // a lazy sequence may never be read to its end.
                arrangeCleanup(reader, context);
            }

        }

        // ======================================================================

        public class FileResolvePath : EXPathFileFunction {

            /// <summary>
            /// Returns the absolute path of the resolved File, with a trailing separator when it is
            /// an existing directory; the path need not exist.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments) {

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                File file = toFile(path);
                return new StringValue(file.getAbsolutePath() + (file.isDirectory() ? File.separator : ""));
            }
        }

        // ======================================================================

        public class FileSize : EXPathFileFunction {

            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                File file = toExistingFile(arguments[0].head().getStringValue());
                // A directory reports a size of 0 rather than the length the platform gives for
                // it.
                return new Int64Value(file.isDirectory() ? 0 : file.length());
            }

        }

        // ======================================================================


        public class FileTempDir : EXPathFileFunction {

            /// <summary>
            /// Reads java.io.tmpdir from the system properties and guarantees a trailing separator
            /// taken from file.separator.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments)  {

                checkAllowedProtocols(context);
                String sep = Saxon.Ejava.lang.System.getProperty("file.separator");
			
     
                String tempDir = Saxon.Ejava.lang.System.getProperty("java.io.tmpdir");
                // Example: /tmp becomes /tmp/, while /tmp/ is left as it is.
                if (!tempDir.EndsWith(sep)) {
                    tempDir += sep;
                }
                return new StringValue(tempDir);
            }
        }

        // ======================================================================

        public class FileWrite : EXPathFileFunction {

            /// <summary>
            /// Replaces a file with the serialized sequence, using serialization parameters from
            /// the optional element argument.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                String path = arguments[0].head().getStringValue();
                Sequence contents = arguments[1];
                SerializationProperties props;
                if (arguments.Length > 2) {
                    SerializationParamsHandler handler = new SerializationParamsHandler();
                    handler.setSerializationParams((NodeInfo)arguments[2].head());
                    props = handler.getSerializationProperties();
                } else {
                   // Without a parameters element, write uses the configuration's default
                   // serialization properties, unlike append, which forces method=xml.
                   props = context.getConfiguration().obtainDefaultSerializationProperties();
                }
                serialize(context, path, false, contents, props);
                return EmptySequence.getInstance();
            }
        }

        // ======================================================================

        public  class FileWriteBinary : EXPathFileFunction {

            /// <summary>
            /// Writes base64Binary bytes to a file: two arguments replace the file, and three patch
            /// the bytes in at an offset. Example: for a 5-byte file, offset 3 with 4 source bytes
            /// gives a 7-byte buffer holding old bytes 0 to 2 and new bytes 3 to 6; offset 5
            /// appends, and offset 6 raises file:out-of-range.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
               
                String path = arguments[0].head().getStringValue();
                // checkWriteDestination runs before the data is read, so a missing parent raises
                // file:no-dir and a directory raises file:is-dir.
                File file = checkWriteDestination(path);
                byte[] source = ((Base64BinaryValue)arguments[1].head()).getBinaryValue();
                if (arguments.Length == 2) {
                    // overwriting an existing file or creating a new one
                    try {
                        FileStream stream = new FileStream(file.getPath(), FileMode.Create);
                        stream.Write(source, 0, source.Length);
                        stream.Close();
                    } catch (IOException err) {
                        throw error("Failed to write to file " + path, err, ERROR_IO);
                    }
                } else {
                    // overwriting part of an existing file
                    try {
                        long offset = ((NumericValue)arguments[2].head()).longValue();
                        if (offset < 0) {
                            throw error("Negative offset in binary write:" + offset, ERROR_INDEX_OUT_OF_BOUNDS);
                        }
                        int length = source.Length;
                        byte[] target;
                        if (file.exists()) {
                            long end = file.length();
                            if (offset > end) {
                                throw error("Offset exceeds file length in binary write:" + offset,
                                            ERROR_INDEX_OUT_OF_BOUNDS);
                            }
                            // The buffer is the larger of the current length and offset plus the
                            // source length, so a single write can both overwrite and extend the
                            // file.
                            target = new byte[Math.Max((int)end, (int)offset + length)];
                            FileStream stream = System.IO.File.OpenRead(file.getPath());
                            // The whole existing file is read with one Read call; a short read
                            // closes the stream and raises file:io-error.
                            if (stream.Read(target, 0, (int)end) != end) {
                                stream.Close();
                                throw error("Number of bytes read does not match file length", ERROR_IO);
                            }
                            stream.Close();
                        } else {
                            // When the file is missing, the bytes before the offset are zeros.
                            target = new byte[(int)offset + length];
                        }
                        // The source bytes overwrite the buffer from the offset onward, and the
                        // file is then rewritten from scratch with the full buffer.
                        Saxon.Ejava.lang.System.arraycopy(source, 0, target, (int)offset, length);
                        FileStream stream2 = new FileStream(file.getPath(), FileMode.Create);
                        stream2.Write(target, 0, target.Length);
                        stream2.Close();
                    } catch (IOException err) {
                        throw error("Failed to write to file " + path, err, ERROR_IO);
                    }
                }
                return EmptySequence.getInstance();
            }
        }

        // ======================================================================

        public class FileWriteText : EXPathFileFunction {

            /// <summary>
            /// Replaces a file with a single string in the given encoding, UTF-8 by default; the
            /// destination's parent directory must already exist.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                File file = checkWriteDestination(arguments[0].head().getStringValue());
                String content = arguments[1].head().getStringValue();
                String encoding = "UTF-8";
                if (arguments.Length > 2) {
                    encoding = arguments[2].head().getStringValue();
                }

                try {
                    // FileMode.Create truncates the existing file; an unknown encoding raises
                    // file:unknown-encoding through the catch below.
                    TextWriter writer = newOutputStreamWriter(new FileStream(file.getPath(), FileMode.Create), encoding);
                    writer.Write(content);
                    writer.Close();
                } catch (UnsupportedEncodingException err) {
                    throw error("Unsupported encoding " + encoding, ERROR_UNKNOWN_ENCODING);
                } catch (FileNotFoundException err) {
                    throw error("Failed to create file", err, ERROR_PATH_NOT_DIRECTORY);
                } catch (IOException err) {
                    throw error("Failed to write to file " + file.getAbsolutePath(), err, ERROR_IO);
                }
                return EmptySequence.getInstance();
            }
        }

        // ======================================================================

        public class FileWriteTextLines : EXPathFileFunction {

            /// <summary>
            /// Writes each string followed by NEWLINE and replaces any existing file; an empty
            /// sequence leaves an empty file behind.
            /// </summary>
            public override Sequence call(XPathContext context, Sequence[] arguments){

                checkAllowedProtocols(context);
                File file = checkWriteDestination(arguments[0].head().getStringValue());
                // The iterator is obtained before the encoding is read, but items are pulled from
                // it only while writing.
                SequenceIterator iterator = arguments[1].iterate();
                String encoding = "UTF-8";
                if (arguments.Length > 2) {
                    encoding = arguments[2].head().getStringValue();
                }

                try {
                    TextWriter writer = newOutputStreamWriter(new FileStream(file.getPath(), FileMode.Create), encoding);
                    Item item;
                    while (((item = iterator.next()) != null)) {
                        writer.Write(item.getStringValue());
                        writer.Write(NEWLINE);
                    }
                    writer.Close();
                } catch (UnsupportedEncodingException err) {
                    throw error("Unsupported encoding " + encoding, ERROR_UNKNOWN_ENCODING);
                } catch (FileNotFoundException err) {
                    throw error("Failed to create file", err, ERROR_PATH_NOT_DIRECTORY);
                } catch (IOException err) {
                    throw error("Failed to write to file " + file.getAbsolutePath(), err, ERROR_IO);
                }
                return EmptySequence.getInstance();
            }
          
        }
    }
}
