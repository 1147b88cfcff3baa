// Library replacement (working): MornLocalize; a comma-separated table (header row of columns, a row per key) looked up by column and key.
using System;
using System.Collections.Generic;
using MornGlobal;
using UnityEngine;

namespace MornLocalize
{
    public enum MornLocalizeStringType
    {
        /// <summary>Get answers Key as the text itself.</summary>
        Raw,
        /// <summary>Get looks Key up in the table.</summary>
        Localized,
    }

    /// <summary>A text that is either written as is (Raw) or looked up by key (Localized).</summary>
    [Serializable]
    public class MornLocalizeString
    {
        [SerializeField] private MornLocalizeStringType _stringType;
        [SerializeField] private string _key;

        public MornLocalizeStringType StringType
        {
            get => _stringType;
            set => _stringType = value;
        }

        public string Key
        {
            get => _key;
            set => _key = value;
        }

        /// <summary>The text in that language; null when the key or language is missing from the table.</summary>
        public string Get(string language) =>
            _stringType == MornLocalizeStringType.Localized ? MornLocalizeGlobal.I.Settings.Get(language, _key) : _key;
    }

    /// <summary>Holds the current language.</summary>
    public sealed class MornLocalizeCore
    {
        public MornLocalizeCore(string language)
        {
            CurrentLanguage = language;
        }

        public string CurrentLanguage { get; private set; }

        public void ChangeLanguage(string language) => CurrentLanguage = language;
    }

    public sealed class MornLocalizeGlobal : MornGlobalBase<MornLocalizeGlobal>
    {
        [SerializeField] private TextAsset _table;
        private string _parsedText;
        private MornLocalizeSettings _settings;

        protected override string ModuleName => "MornLocalize";

        /// <summary>The parsed table; parsed once and again only when the table's text changes.</summary>
        public MornLocalizeSettings Settings
        {
            get
            {
                var text = _table != null ? _table.text : null;
                if (_settings == null || !ReferenceEquals(_parsedText, text))
                {
                    _settings = new MornLocalizeSettings(text);
                    _parsedText = text;
                }

                return _settings;
            }
        }
    }

    /// <summary>
    /// The table: the first line is the header (first cell names the key column, then the columns such as
    /// jp, en, startFrame), each further line a key and its cells, separated by commas.
    /// </summary>
    public sealed class MornLocalizeSettings
    {
        private readonly Dictionary<string, int> _columns = new();
        private readonly Dictionary<string, string[]> _rows = new();

        public MornLocalizeSettings(string csv)
        {
            if (string.IsNullOrEmpty(csv)) return;
            var lines = csv.Split('\n');
            var header = SplitLine(lines[0]);
            for (var i = 1; i < header.Length; i++) _columns.TryAdd(header[i].Trim(), i);
            for (var i = 1; i < lines.Length; i++)
            {
                var cells = SplitLine(lines[i]);
                if (cells[0].Length > 0) _rows.TryAdd(cells[0].Trim(), cells);
            }
        }

        /// <summary>The cell at that column and key; null when either is missing.</summary>
        public string Get(string column, string key)
        {
            if (column == null || key == null) return null;
            if (!_columns.TryGetValue(column, out var index) || !_rows.TryGetValue(key, out var cells)) return null;
            return index < cells.Length ? cells[index] : null;
        }

        private static string[] SplitLine(string line) => line.TrimEnd('\r').Split(',');
    }
}
