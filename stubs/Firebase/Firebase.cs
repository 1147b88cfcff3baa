// Service stand-in (plain): Firebase; dependencies answer Available and the Realtime Database is an in-memory tree tests read back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther,
    }

    public static class FirebaseApp
    {
        static FirebaseApp()
        {
            EngineLoop.OnReset += () => StandInStatus = DependencyStatus.Available;
        }

        /// <summary>Stand-in only: what CheckAndFixDependenciesAsync answers (Available by default and after Reset).</summary>
        public static DependencyStatus StandInStatus { get; set; } = DependencyStatus.Available;

        /// <summary>A completed task answering <see cref="StandInStatus"/>.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(StandInStatus);
    }
}

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        private static FirebaseDatabase _default;

        static FirebaseDatabase()
        {
            EngineLoop.OnReset += () => _default = null;
        }

        internal readonly Node Root = new();

        /// <summary>The one database; a fresh empty tree after EngineLoop.Reset.</summary>
        public static FirebaseDatabase DefaultInstance => _default ??= new FirebaseDatabase();

        public DatabaseReference RootReference => new(this, Array.Empty<string>());

        internal sealed class Node
        {
            public object Value;
            public readonly Dictionary<string, Node> Children = new();
        }
    }

    public sealed class DatabaseReference
    {
        private static long _pushCount;
        private readonly FirebaseDatabase _db;
        private readonly string[] _path;

        internal DatabaseReference(FirebaseDatabase db, string[] path)
        {
            _db = db;
            _path = path;
        }

        /// <summary>The last path segment; null at the root.</summary>
        public string Key => _path.Length == 0 ? null : _path[^1];

        /// <summary>A reference below this one; the path may hold several '/'-separated segments.</summary>
        public DatabaseReference Child(string pathString) =>
            new(_db, _path.Concat(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());

        /// <summary>A child with a fresh unique, time-ordered key (nothing is written).</summary>
        public DatabaseReference Push() =>
            Child($"-{DateTime.UtcNow.Ticks:x15}{_pushCount++:x5}");

        /// <summary>Stores the value at once (a Dictionary becomes children; null removes the node).</summary>
        public Task SetValueAsync(object value)
        {
            Set(value);
            return Task.CompletedTask;
        }

        /// <summary>Runs the function at once on the stored value and stores the result.</summary>
        public Task RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            try
            {
                Set(transaction(new MutableData(GetValue())).Data.Value);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        /// <summary>Stand-in only: the value stored here (children as a Dictionary&lt;string, object&gt;), or null.</summary>
        public object GetValue() => Read(Find(false));

        private void Set(object value)
        {
            if (value == null)
            {
                if (_path.Length == 0) Clear(_db.Root);
                else Parent()?.Children.Remove(Key);
                return;
            }

            Write(Find(true), value);
        }

        private FirebaseDatabase.Node Parent()
        {
            var node = _db.Root;
            for (var i = 0; i < _path.Length - 1 && node != null; i++) node = node.Children.GetValueOrDefault(_path[i]);
            return node;
        }

        private FirebaseDatabase.Node Find(bool create)
        {
            var node = _db.Root;
            foreach (var segment in _path)
            {
                if (!node.Children.TryGetValue(segment, out var next))
                {
                    if (!create) return null;
                    node.Children[segment] = next = new FirebaseDatabase.Node();
                }

                node = next;
            }

            return node;
        }

        private static void Clear(FirebaseDatabase.Node node)
        {
            node.Value = null;
            node.Children.Clear();
        }

        private static void Write(FirebaseDatabase.Node node, object value)
        {
            Clear(node);
            if (value is IDictionary<string, object> dict)
            {
                foreach (var (key, child) in dict)
                {
                    if (child == null) continue;
                    var childNode = new FirebaseDatabase.Node();
                    Write(childNode, child);
                    node.Children[key] = childNode;
                }
            }
            else
            {
                node.Value = value;
            }
        }

        private static object Read(FirebaseDatabase.Node node)
        {
            if (node == null) return null;
            if (node.Children.Count == 0) return node.Value;
            return node.Children.ToDictionary(p => p.Key, p => Read(p.Value));
        }
    }

    public sealed class MutableData
    {
        internal MutableData(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }

    public sealed class TransactionResult
    {
        private TransactionResult(MutableData data)
        {
            Data = data;
        }

        internal MutableData Data { get; }

        public static TransactionResult Success(MutableData resultData) => new(resultData);
    }
}
