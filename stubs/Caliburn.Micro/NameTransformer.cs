// Stand-in for the WPF platform part of Caliburn.Micro: the regex rules that turn a view model's name into view names.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Caliburn.Micro
{
    /// <summary>
    /// Regex rules applied in the order they were added; every rule that matches yields a candidate name.
    /// </summary>
    public class NameTransformer
    {
        private readonly List<KeyValuePair<Regex, string>> rules = new List<KeyValuePair<Regex, string>>();
        private readonly List<Regex> filters = new List<Regex>();

        public void AddRule(string replacePattern, string replaceValue, string globalFilterPattern = null)
        {
            rules.Add(new KeyValuePair<Regex, string>(new Regex(replacePattern), replaceValue));
            filters.Add(string.IsNullOrEmpty(globalFilterPattern) ? null : new Regex(globalFilterPattern));
        }

        public IEnumerable<string> Transform(string source)
        {
            var names = new List<string>();

            for (int i = 0; i < rules.Count; i++)
            {
                var filter = filters[i];
                var replace = rules[i].Key;

                if (filter != null && !filter.IsMatch(source))
                {
                    continue;
                }

                if (!replace.IsMatch(source))
                {
                    continue;
                }

                var name = replace.Replace(source, rules[i].Value);
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }

            return names;
        }
    }
}
