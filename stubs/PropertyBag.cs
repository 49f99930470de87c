// Stand-in for evteto.view.mfw.PropertyBag, the message library's bag of named values (the real
// library can't be had): an ordered list of entries, each a name and either a string value or a
// nested bag. Names compare case-insensitively and may repeat. Only the members that src/ calls.
using System;
using System.Collections.Generic;

namespace evteto.view.mfw
{
    public class PropertyBag
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();
        internal string errorText;

        public int size() { return entries.Count; }
        public string getName(int i) { return entries[i].Key; }
        public bool isBag(int i) { return entries[i].Value is PropertyBag; }
        public string get(int i) { return entries[i].Value as string; }
        public PropertyBag getBag(int i) { return entries[i].Value as PropertyBag; }

        public string get(string name)
        {
            foreach (var e in entries) {
                if (Same(e.Key, name) && e.Value is string) { return (string)e.Value; }
            }
            return null;
        }

        public PropertyBag getBag(string name)
        {
            foreach (var e in entries) {
                if (Same(e.Key, name) && e.Value is PropertyBag) { return (PropertyBag)e.Value; }
            }
            return null;
        }

        public void add(string name, string value) { entries.Add(new KeyValuePair<string, object>(name, value)); }
        public void addInt(string name, int value) { add(name, value.ToString()); }
        public void addBool(string name, bool value) { add(name, value ? "true" : "false"); }
        public void addBag(string name, PropertyBag value) { entries.Add(new KeyValuePair<string, object>(name, value)); }

        public void set(string name, string value)
        {
            int i = entries.FindIndex(e => Same(e.Key, name));
            if (i < 0) {
                entries.Add(new KeyValuePair<string, object>(name, value));
            } else {
                entries[i] = new KeyValuePair<string, object>(entries[i].Key, value);
            }
        }

        public void removeAll(string name) { entries.RemoveAll(e => Same(e.Key, name)); }
        public void clear() { entries.Clear(); errorText = null; }
        public string getErrorText() { return errorText; }

        private static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
    }
}
