// Stand-in for I2 Localization (I2.Loc): English terms from Resources/Localization.csv beside the game
// (a `Key,English` header, then `Term,Text` lines split at the first comma; `\n` in a text is a line
// break). A term the file lacks, or a missing file, reads as the term itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms;

        public static string GetTermTranslation(string Term)
        {
            if (terms == null)
            {
                terms = new Dictionary<string, string>();
                var asset = Resources.Load<TextAsset>("Localization");
                foreach (var line in asset == null ? new string[0] : asset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Skip(1))
                {
                    int comma = line.IndexOf(',');
                    if (comma > 0) terms[line.Substring(0, comma)] = line.Substring(comma + 1).Replace("\\n", "\n");
                }
            }
            var text = terms.TryGetValue(Term, out var found) ? found : Term;
            Host.Print("[i2] term " + Term + " = " + text.Replace("\n", "\\n"));
            return text;
        }
    }

    /// <summary>Sets the Text on its object to its term's translation when enabled and on SetTerm.</summary>
    public class Localize : MonoBehaviour
    {
        public string mTerm;

        void OnEnable() { if (!string.IsNullOrEmpty(mTerm)) OnLocalize(); }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public void OnLocalize()
        {
            var text = GetComponent<Text>();
            if (text != null) text.text = LocalizationManager.GetTermTranslation(mTerm);
        }
    }
}
