// Stand-in for the engine's JSON emitter (Saxon.Hej.serialize.JSONEmitter): writes maps, arrays
// and atomic values as JSON text into a UnicodeBuilder.
using System;
using System.Collections.Generic;
using System.Text;
using Saxon.Hej.@event;
using Saxon.Hej.str;
using Saxon.Hej.value;

namespace Saxon.Hej.serialize
{
    public class JSONEmitter
    {
        private readonly Output output;
        private readonly bool indent;
        private readonly bool escapeSolidus;
        private readonly Stack<bool> first = new Stack<bool>();
        private bool afterKey;

        /// <summary>Where the text goes: a UnicodeBuilder or a writer.</summary>
        private class Output
        {
            private readonly Action<string> write;
            public Output(Action<string> write) { this.write = write; }
            public Output append(string s) { write(s); return this; }
            public Output append(char c) { write(c.ToString()); return this; }
        }

        public JSONEmitter(PipelineConfiguration pipe, System.IO.TextWriter writer, Saxon.Ejava.util.Properties props) : this(props, new Output(writer.Write)) { }

        public JSONEmitter(PipelineConfiguration pipe, UnicodeBuilder buffer, Saxon.Ejava.util.Properties props) : this(props, new Output(s => buffer.append(s))) { }

        private JSONEmitter(Saxon.Ejava.util.Properties props, Output output)
        {
            this.output = output;
            indent = props.getProperty("indent") == "yes";
            escapeSolidus = props.getProperty("escape-solidus") != "no";
        }

        private void separate()
        {
            if (afterKey) { afterKey = false; return; }
            if (first.Count > 0)
            {
                if (!first.Peek()) output.append(',');
                first.Pop();
                first.Push(false);
                if (indent) { output.append('\n'); output.append(new string(' ', first.Count * 2)); }
            }
        }

        private void open(char c) { separate(); output.append(c); first.Push(true); }

        private void close(char c)
        {
            bool empty = first.Pop();
            if (indent && !empty) { output.append('\n'); output.append(new string(' ', first.Count * 2)); }
            output.append(c);
        }

        public void startArray(bool oneLine) => open('[');
        public void endArray() => close(']');
        public void startMap(bool oneLine) => open('{');
        public void endMap() => close('}');

        public void writeKey(string key)
        {
            separate();
            output.append(quote(key)).append(indent ? ": " : ":");
            afterKey = true;
        }

        public void writeStringValue(string value) { separate(); output.append(quote(value)); }

        public void writeAtomicValue(AtomicValue value)
        {
            // Numbers go out as their string value, so NaN or INF is written as bare text, whereas
            // the JSON output method raises serialization error SERE0020 for them.
            separate();
            if (value == null) output.append("null");
            else if (value is NumericValue || value is BooleanValue) output.append(value.getStringValue());
            else output.append(quote(value.getStringValue()));
        }

        private string quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '/': sb.Append(escapeSolidus ? "\\/" : "/"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
