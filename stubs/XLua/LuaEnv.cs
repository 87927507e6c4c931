// Small working replacement for xLua, written from this project's callers: real Lua 5.4 through the NuGet package KeraLua.
using System;
using System.Collections;
using System.Text;
using KeraLua;

namespace XLua
{
    public class LuaEnv
    {
        internal readonly Lua L;
        internal readonly ObjectTranslator translator;

        public LuaEnv()
        {
            L = new Lua { Encoding = Encoding.UTF8 };
            translator = new ObjectTranslator(this);
            ObjectTranslatorPool.Instance.Add(L.Handle, translator);
            L.PushGlobalTable();
            Global = new LuaTable(L.Ref(LuaRegistry.Index), this);
        }

        public LuaTable Global { get; }

        /// <summary>Runs the chunk, with env as its _ENV when one is given; a Lua error becomes a LuaException.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            var l = translator.current;
            var top = l.GetTop();
            if (l.LoadBuffer(Encoding.UTF8.GetBytes(chunk), chunkName) != LuaStatus.OK)
            {
                var message = l.ToString(-1, false);
                l.SetTop(top);
                throw new LuaException(message);
            }
            if (env != null)
            {
                env.Push(l);
                l.SetUpValue(-2, 1);
            }
            return translator.PCall(l, top, 0, null);
        }

        public LuaTable NewTable()
        {
            var l = translator.current;
            l.NewTable();
            return new LuaTable(l.Ref(LuaRegistry.Index), this);
        }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public abstract class LuaBase : IDisposable
    {
        /// <summary>
        /// There is no finalizer, so a reference that is never disposed stays in the registry for
        /// the life of the state. xLua's LuaBase also queues the reference for release from its
        /// finalizer.
        /// </summary>
        internal readonly int reference;
        internal readonly LuaEnv env;
        bool disposed;

        internal LuaBase(int reference, LuaEnv env)
        {
            this.reference = reference;
            this.env = env;
        }

        internal void Push(Lua l) => l.RawGetInteger(LuaRegistry.Index, reference);

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            env.L.Unref(LuaRegistry.Index, reference);
        }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(int reference, LuaEnv env) : base(reference, env) { }

        public T Get<T>(object key)
        {
            Get(key, out T value);
            return value;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            var t = env.translator;
            var l = t.current;
            var top = l.GetTop();
            Push(l);
            t.Push(l, key);
            l.GetTable(-2);
            value = (TValue)t.ToObject(l, -1, typeof(TValue));
            l.SetTop(top);
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            var t = env.translator;
            var l = t.current;
            var top = l.GetTop();
            Push(l);
            t.Push(l, key);
            t.Push(l, value);
            l.RawSet(-3);
            l.SetTop(top);
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            var l = env.translator.current;
            Push(l);
            metaTable.Push(l);
            l.SetMetaTable(-2);
            l.Pop(1);
        }

        public void SetInPath<T>(string path, T value)
        {
            var l = env.translator.current;
            var top = l.GetTop();
            var keys = path.Split('.');
            Push(l);
            for (var i = 0; i < keys.Length - 1; i++)
            {
                if (l.GetField(-1, keys[i]) != LuaType.Table)
                {
                    l.Pop(1);
                    l.NewTable();
                    l.PushCopy(-1);
                    l.SetField(-3, keys[i]);
                }
                l.Remove(-2);
            }
            env.translator.Push(l, value);
            l.SetField(-2, keys[keys.Length - 1]);
            l.SetTop(top);
        }

        public T GetInPath<T>(string path)
        {
            var l = env.translator.current;
            var top = l.GetTop();
            Push(l);
            foreach (var key in path.Split('.'))
            {
                if (l.Type(-1) != LuaType.Table)
                {
                    l.SetTop(top);
                    return default;
                }
                l.GetField(-1, key);
                l.Remove(-2);
            }
            var value = (T)env.translator.ToObject(l, -1, typeof(T));
            l.SetTop(top);
            return value;
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference, LuaEnv env) : base(reference, env) { }

        /// <summary>What a delegate made from this function runs.</summary>
        internal object Invoke(object[] args, Type returnType)
        {
            var t = env.translator;
            var l = t.current;
            var top = l.GetTop();
            l.CheckStack(args.Length + 1);
            Push(l);
            foreach (var arg in args) t.Push(l, arg);
            var results = t.PCall(l, top, args.Length, returnType == typeof(void) ? null : returnType);
            return returnType == typeof(void) || results.Length == 0 ? null : results[0];
        }
    }

    /// <summary>A C# IEnumerator over a Lua table with MoveNext and Current, as util.cs_generator makes.</summary>
    class LuaEnumerator : IEnumerator
    {
        readonly LuaTable table;

        internal LuaEnumerator(LuaTable table) => this.table = table;

        public object Current => table.Get<object>("Current");

        public bool MoveNext() => table.Get<Func<bool>>("MoveNext")();

        public void Reset() { }
    }

    public enum GenFlag
    {
        No = 0,
        GCOptimize = 1
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LuaCallCSharpAttribute : Attribute
    {
        /// <summary>
        /// The flag is dropped here, while xLua's attribute keeps it as a Flag property for its
        /// code generator.
        /// </summary>
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CSharpCallLuaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
