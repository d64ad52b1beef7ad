// Stand-in for the team server's client library, written for this project (not the vendor's code).
// Reads the small WIQL subset the add-in sends:
//   SELECT f1, f2 FROM WorkItems [WHERE cond AND cond ...] [ORDER BY f [ASC|DESC]]
//   cond := f = value | f <> value | f IN (value, ...);  value := number | 'text' ('' escapes a quote)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public class InvalidQueryTextException : Exception
    {
        public InvalidQueryTextException(string message) : base(message) { }
    }

    internal static class Wiql
    {
        enum Kind { Word, Name, Text, Number, Symbol, End }

        struct Token
        {
            public Kind Kind;
            public string Text;
        }

        /// <summary>
        /// Only the subset in the header is read: OR, '&lt;', '&gt;', CONTAINS and '@' macros throw
        /// InvalidQueryTextException here, though the real query language accepts them.
        /// </summary>
        internal static WorkItemCollection Run(WorkItemStore store, string wiql)
        {
            List<Token> tokens = Tokenize(wiql);
            int pos = 0;

            bool Accept(string word)
            {
                Token t = tokens[pos];
                if ((t.Kind != Kind.Word && t.Kind != Kind.Symbol) || !string.Equals(t.Text, word, StringComparison.OrdinalIgnoreCase)) return false;
                pos++;
                return true;
            }
            void Expect(string word)
            {
                if (!Accept(word)) throw Bad("expected " + word.ToUpperInvariant() + " at '" + tokens[pos].Text + "'");
            }
            FieldDefinition ParseField()
            {
                Token t = tokens[pos++];
                FieldDefinition d;
                if (t.Kind != Kind.Word && t.Kind != Kind.Name) throw Bad("expected a field name at '" + t.Text + "'");
                if (!store.KnownFields.TryGetValue(t.Text, out d)) throw Bad("unknown field '" + t.Text + "'");
                return d;
            }
            string ParseValue()
            {
                Token t = tokens[pos++];
                if (t.Kind != Kind.Text && t.Kind != Kind.Number) throw Bad("expected a value at '" + t.Text + "'");
                return t.Text;
            }
            Func<IDictionary<string, object>, bool> ParseCondition()
            {
                string field = ParseField().ReferenceName;
                var values = new List<string>();
                bool negate = Accept("<>");
                if (negate || Accept("=")) values.Add(ParseValue());
                else
                {
                    Expect("in");
                    Expect("(");
                    do values.Add(ParseValue()); while (Accept(","));
                    Expect(")");
                }
                return row => values.Any(v => Compare(Get(row, field), v) == 0) != negate;
            }

            Expect("select");
            var display = new List<FieldDefinition> { ParseField() };
            while (Accept(",")) display.Add(ParseField());
            Expect("from");
            Expect("workitems");
            var conditions = new List<Func<IDictionary<string, object>, bool>>();
            if (Accept("where"))
                do conditions.Add(ParseCondition()); while (Accept("and"));
            string order = null;
            bool descending = false;
            if (Accept("order"))
            {
                Expect("by");
                order = ParseField().ReferenceName;
                descending = Accept("desc");
                if (!descending) Accept("asc");
            }
            if (tokens[pos].Kind != Kind.End) throw Bad("unexpected '" + tokens[pos].Text + "'");

            lock (store.Data)
            {
                var rows = store.Data.Items.Where(r => conditions.All(c => c(r.Value)));
                if (order != null)
                {
                    var comparer = Comparer<string>.Create(Compare);
                    rows = descending ? rows.OrderByDescending(r => Get(r.Value, order), comparer) : rows.OrderBy(r => Get(r.Value, order), comparer);
                }
                var items = rows.Select(r => store.Make(r.Key, r.Value, false)).ToList();
                return new WorkItemCollection(items, new FieldDefinitionCollection(display));
            }
        }

        static List<Token> Tokenize(string s)
        {
            var tokens = new List<Token>();
            void Add(Kind kind, string text) => tokens.Add(new Token { Kind = kind, Text = text });
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c)) i++;
                else if (c == '[')
                {
                    i = s.IndexOf(']', start);
                    if (i < 0) throw Bad("missing ']'");
                    Add(Kind.Name, s.Substring(start + 1, i++ - start - 1).Trim());
                }
                else if (c == '\'')
                {
                    var text = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= s.Length) throw Bad("unterminated text");
                        if (s[i] != '\'') text.Append(s[i]);
                        else if (i + 1 < s.Length && s[i + 1] == '\'') text.Append(s[i++]);
                        else break;
                    }
                    i++;
                    Add(Kind.Text, text.ToString());
                }
                else if (char.IsDigit(c) || (c == '-' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    for (i++; i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'); i++) { }
                    Add(Kind.Number, s.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    for (i++; i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || s[i] == '_'); i++) { }
                    Add(Kind.Word, s.Substring(start, i - start));
                }
                else if (c == '<' && i + 1 < s.Length && s[i + 1] == '>')
                {
                    i += 2;
                    Add(Kind.Symbol, "<>");
                }
                else if ("=,()".IndexOf(c) >= 0)
                {
                    i++;
                    Add(Kind.Symbol, c.ToString());
                }
                else throw Bad("unexpected '" + c + "'");
            }
            Add(Kind.End, "end of query");
            return tokens;
        }

        static string Get(IDictionary<string, object> row, string field)
        {
            object value;
            row.TryGetValue(field, out value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Numbers compare as numbers, anything else as text ignoring case.
        static int Compare(string a, string b)
        {
            double x, y;
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static InvalidQueryTextException Bad(string problem) => new InvalidQueryTextException("Invalid query: " + problem + ".");
    }
}
