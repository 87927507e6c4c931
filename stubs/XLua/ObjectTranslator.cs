// Small working replacement for xLua, written from this project's callers: C# objects, types, delegates and generated
// wraps as Lua sees them. Managed code never raises a Lua error (a longjmp through managed frames aborts the process):
// a failing C# function returns a marker, which the Lua-side wrapper around every C# function turns into error().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua
{
    public class ObjectTranslator
    {
        /// <summary>
        /// The xlua.util module registered below holds only cs_generator. xLua's own module also
        /// offers functions such as async_to_sync and createdelegate, which Lua code that requires
        /// it finds as nil here.
        /// </summary>
        const string prelude = @"
local ERR = {}
local function check(first, ...)
  if rawequal(first, ERR) then error((...), 0) end
  return first, ...
end
local function wrap(f) return function(...) return check(f(...)) end end
local util = {}
function util.cs_generator(func, ...)
  local args = table.pack(...)
  local co = coroutine.create(function() return func(table.unpack(args, 1, args.n)) end)
  local gen = {}
  function gen.MoveNext()
    local ok, value = coroutine.resume(co)
    if not ok then error(value, 0) end
    if coroutine.status(co) == 'dead' then return false end
    gen.Current = value
    return true
  end
  return gen
end
package.preload['xlua.util'] = function() return util end
local function init(log, find)
  print = function(...)
    local t = table.pack(...)
    for i = 1, t.n do t[i] = tostring(t[i]) end
    log('LUA: ' .. table.concat(t, '\t'))
  end
  local function namespace(path)
    return setmetatable({}, { __index = function(t, k)
      local name = path == '' and k or path .. '.' .. k
      local v = find(name) or namespace(name)
      rawset(t, k, v)
      return v
    end })
  end
  CS = namespace('')
end
return ERR, wrap, init";

        static readonly MethodInfo invoke = typeof(LuaFunction).GetMethod(nameof(LuaFunction.Invoke), BindingFlags.NonPublic | BindingFlags.Instance);
        readonly LuaEnv env;
        readonly List<object> objects = new List<object>();
        readonly Dictionary<object, int> handles = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Type, TypeRef> typeRefs = new Dictionary<Type, TypeRef>();
        readonly Dictionary<(int, Type), Delegate> delegates = new Dictionary<(int, Type), Delegate>();
        readonly Dictionary<string, int> closures = new Dictionary<string, int>();
        readonly List<KeraLua.LuaFunction> keep = new List<KeraLua.LuaFunction>();
        internal readonly Dictionary<Type, TypeWrap> wraps = new Dictionary<Type, TypeWrap>();
        readonly int errorMarker, wrapper, metaTable, userDataCache, functionIds;
        internal Lua current;

        internal ObjectTranslator(LuaEnv env)
        {
            this.env = env;
            var l = current = env.L;
            l.OpenLibs();
            if (l.LoadBuffer(Encoding.UTF8.GetBytes(prelude), "xlua") != LuaStatus.OK || l.PCall(0, 3, 0) != LuaStatus.OK)
                throw new LuaException(l.ToString(-1, false));
            var init = l.Ref(LuaRegistry.Index);
            wrapper = l.Ref(LuaRegistry.Index);
            errorMarker = l.Ref(LuaRegistry.Index);
            // The userdata cache is a plain table with strong values, and the object metatable
            // built below has no __gc. So every pushed object keeps its slot in objects and
            // handles, and its userdata, for the life of the translator. xLua keeps a weak-valued
            // cache and frees the C# slot from __gc once Lua collects the userdata.
            l.NewTable();
            userDataCache = l.Ref(LuaRegistry.Index);
            l.NewTable();
            functionIds = l.Ref(LuaRegistry.Index);
            l.NewTable();
            PushFunction(l, Index);
            l.SetField(-2, "__index");
            PushFunction(l, NewIndex);
            l.SetField(-2, "__newindex");
            PushFunction(l, Call);
            l.SetField(-2, "__call");
            PushFunction(l, L => Return(L, GetUserObject(State(L), 1).ToString()));
            l.SetField(-2, "__tostring");
            metaTable = l.Ref(LuaRegistry.Index);
            l.RawGetInteger(LuaRegistry.Index, init);
            PushFunction(l, L =>
            {
                UnityEngine.Debug.Log(State(L).ToString(1, false));
                return 0;
            });
            PushFunction(l, FindType);
            l.PCall(2, 0, 0);
        }

        internal static Lua State(IntPtr L)
        {
            var l = Lua.FromIntPtr(L);
            l.Encoding = Encoding.UTF8;
            return l;
        }

        /// <summary>Pushes a C# function as a Lua function that turns its error marker into a Lua error.</summary>
        internal void PushFunction(Lua l, LuaCSFunction f)
        {
            KeraLua.LuaFunction native = L => Guard(L, f);
            keep.Add(native);
            l.RawGetInteger(LuaRegistry.Index, wrapper);
            l.PushCFunction(native);
            l.PCall(1, 1, 0);
        }

        void PushCached(Lua l, string key, Func<LuaCSFunction> make)
        {
            if (!closures.TryGetValue(key, out var reference))
            {
                PushFunction(l, make());
                closures[key] = reference = l.Ref(LuaRegistry.Index);
            }
            l.RawGetInteger(LuaRegistry.Index, reference);
        }

        int Guard(IntPtr L, LuaCSFunction f)
        {
            var previous = current;
            current = State(L);
            try
            {
                return f(L);
            }
            catch (Exception e)
            {
                return Error(L, "c# exception:" + (e is TargetInvocationException t ? t.InnerException : e).Message);
            }
            finally
            {
                current = previous;
            }
        }

        internal int Error(IntPtr L, string message)
        {
            var l = State(L);
            l.RawGetInteger(LuaRegistry.Index, errorMarker);
            l.PushString(message);
            return 2;
        }

        int Return(IntPtr L, object value)
        {
            Push(State(L), value);
            return 1;
        }

        internal object[] PCall(Lua l, int top, int nargs, Type first)
        {
            if (l.PCall(nargs, -1, 0) != LuaStatus.OK)
            {
                var message = l.ToString(-1, false);
                l.SetTop(top);
                throw new LuaException(message);
            }
            var results = new object[l.GetTop() - top];
            for (var i = 0; i < results.Length; i++) results[i] = ToObject(l, top + 1 + i, i == 0 && first != null ? first : typeof(object));
            l.SetTop(top);
            return results;
        }

        internal void Push(Lua l, object o)
        {
            switch (o)
            {
                case null:
                    l.PushNil();
                    return;
                case bool b:
                    l.PushBoolean(b);
                    return;
                case string s:
                    l.PushString(s);
                    return;
                case LuaBase lb:
                    lb.Push(l);
                    return;
            }
            var code = Type.GetTypeCode(o.GetType());
            if (o is Enum) PushObject(l, o);
            else if (code >= TypeCode.SByte && code <= TypeCode.UInt64) l.PushInteger(Convert.ToInt64(o));
            else if (code >= TypeCode.Single && code <= TypeCode.Decimal) l.PushNumber(Convert.ToDouble(o));
            else PushObject(l, o);
        }

        void PushObject(Lua l, object o)
        {
            if (!handles.TryGetValue(o, out var h))
            {
                handles[o] = h = objects.Count;
                objects.Add(o);
            }
            l.RawGetInteger(LuaRegistry.Index, userDataCache);
            if (l.RawGetInteger(-1, h) == LuaType.Nil)
            {
                l.Pop(1);
                Marshal.WriteInt32(l.NewUserData(4), h);
                l.RawGetInteger(LuaRegistry.Index, metaTable);
                l.SetMetaTable(-2);
                l.PushCopy(-1);
                l.RawSetInteger(-3, h);
            }
            l.Remove(-2);
        }

        internal object GetUserObject(Lua l, int index)
        {
            if (l.Type(index) != LuaType.UserData || !l.GetMetaTable(index)) return null;
            l.RawGetInteger(LuaRegistry.Index, metaTable);
            var ours = l.RawEqual(-1, -2);
            l.Pop(2);
            return ours ? objects[Marshal.ReadInt32(l.ToUserData(index))] : null;
        }

        internal object ToObject(Lua l, int index, Type type)
        {
            switch (l.Type(index))
            {
                case LuaType.Boolean:
                    return l.ToBoolean(index);
                case LuaType.Number:
                    if (type == typeof(object)) return l.IsInteger(index) ? l.ToInteger(index) : (object)l.ToNumber(index);
                    type = Nullable.GetUnderlyingType(type) ?? type;
                    return type.IsEnum ? Enum.ToObject(type, l.ToInteger(index)) : Convert.ChangeType(l.ToNumber(index), type);
                case LuaType.String:
                    return l.ToString(index, false);
                case LuaType.Function:
                    if (typeof(Delegate).IsAssignableFrom(type)) return GetDelegate(l, index, type);
                    l.PushCopy(index);
                    return new LuaFunction(l.Ref(LuaRegistry.Index), env);
                case LuaType.Table:
                    l.PushCopy(index);
                    var table = new LuaTable(l.Ref(LuaRegistry.Index), env);
                    return type == typeof(IEnumerator) ? new LuaEnumerator(table) : (object)table;
                case LuaType.UserData:
                    return GetUserObject(l, index);
                default:
                    return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>The delegate of that type for the Lua function: the same function always gives the same delegate.</summary>
        internal Delegate GetDelegate(Lua l, int index, Type type)
        {
            if (l.Type(index) != LuaType.Function) return GetUserObject(l, index) as Delegate;
            index = l.AbsIndex(index);
            var top = l.GetTop();
            l.RawGetInteger(LuaRegistry.Index, functionIds);
            l.PushCopy(index);
            int id;
            if (l.RawGet(-2) == LuaType.Number) id = (int)l.ToInteger(-1);
            else
            {
                l.PushCopy(index);
                id = l.Ref(LuaRegistry.Index);
                l.PushCopy(index);
                l.PushInteger(id);
                l.RawSet(-4);
            }
            l.SetTop(top);
            if (delegates.TryGetValue((id, type), out var d)) return d;
            var signature = type.GetMethod("Invoke");
            var parameters = signature.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression body = Expression.Call(Expression.Constant(new LuaFunction(id, env)), invoke,
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))),
                Expression.Constant(signature.ReturnType, typeof(Type)));
            if (signature.ReturnType != typeof(void)) body = Expression.Convert(body, signature.ReturnType);
            return delegates[(id, type)] = Expression.Lambda(type, body, parameters).Compile();
        }

        /// <summary>How well the Lua value fits a parameter of that type: -1 not at all, higher is closer.</summary>
        int Score(Lua l, int index, Type type)
        {
            switch (l.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return !type.IsValueType || Nullable.GetUnderlyingType(type) != null ? 1 : -1;
                case LuaType.Boolean:
                    return type == typeof(bool) ? 3 : type == typeof(object) ? 1 : -1;
                case LuaType.Number:
                    var t = Nullable.GetUnderlyingType(type) ?? type;
                    return t.IsEnum || t.IsPrimitive && t != typeof(bool) && t != typeof(char) ? 2 : type == typeof(object) ? 1 : -1;
                case LuaType.String:
                    return type == typeof(string) ? 3 : type == typeof(object) ? 1 : -1;
                case LuaType.Function:
                    return type == typeof(LuaFunction) ? 3 : typeof(Delegate).IsAssignableFrom(type) ? 2 : type == typeof(object) ? 1 : -1;
                case LuaType.Table:
                    return type == typeof(LuaTable) ? 3 : type == typeof(IEnumerator) ? 2 : type == typeof(object) ? 1 : -1;
                case LuaType.UserData:
                    var o = GetUserObject(l, index);
                    return o == null ? -1 : o.GetType() == type ? 3 : type.IsInstanceOfType(o) ? 2 : -1;
                default:
                    return -1;
            }
        }

        /// <summary>Calls the overload that the Lua arguments from index first on fit best.</summary>
        int Invoke(IntPtr L, MethodBase[] candidates, object target, int first)
        {
            var l = State(L);
            var count = l.GetTop() - first + 1;
            MethodBase best = null;
            var bestScore = -1;
            foreach (var m in candidates)
            {
                var ps = m.GetParameters();
                var variadic = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute));
                var score = 0;
                for (var i = 0; i < Math.Max(ps.Length, count) && score >= 0; i++)
                {
                    if (variadic && i >= ps.Length - 1) continue;
                    if (i >= ps.Length) score = -1;
                    else if (i >= count) score = ps[i].IsOptional ? score : -1;
                    else score = Score(l, first + i, ps[i].ParameterType) is var s && s >= 0 ? score + s : -1;
                }
                if (score > bestScore)
                {
                    best = m;
                    bestScore = score;
                }
            }
            if (best == null) return Error(L, "invalid arguments to " + candidates.FirstOrDefault()?.Name);
            var parameters = best.GetParameters();
            var args = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                if (i == parameters.Length - 1 && p.IsDefined(typeof(ParamArrayAttribute)))
                {
                    var rest = Array.CreateInstance(p.ParameterType.GetElementType(), Math.Max(0, count - i));
                    for (var j = 0; j < rest.Length; j++) rest.SetValue(ToObject(l, first + i + j, p.ParameterType.GetElementType()), j);
                    args[i] = rest;
                }
                else args[i] = i < count ? ToObject(l, first + i, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null;
            }
            var result = best is ConstructorInfo c ? c.Invoke(args) : best.Invoke(target, args);
            return best is MethodInfo mi && mi.ReturnType == typeof(void) ? 0 : Return(L, result);
        }

        int Index(IntPtr L)
        {
            var l = State(L);
            var obj = GetUserObject(l, 1);
            if (obj is TypeRef tr) return IndexMember(L, tr.type, null, BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (l.Type(2) == LuaType.Number && obj is IList list) return Return(L, list[(int)l.ToInteger(2)]);
            var name = l.ToString(2, false);
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                var w = Wrap(t);
                if (w == null) continue;
                if (w.getters.TryGetValue(name, out var getter))
                {
                    l.SetTop(1);
                    return getter(L);
                }
                if (w.methods.TryGetValue(name, out var method))
                {
                    PushCached(l, t.FullName + ":" + name, () => method);
                    return 1;
                }
            }
            return IndexMember(L, obj.GetType(), obj, BindingFlags.Instance);
        }

        int IndexMember(IntPtr L, Type type, object target, BindingFlags flags)
        {
            var l = State(L);
            var name = l.ToString(2, false);
            var members = type.GetMember(name, BindingFlags.Public | flags);
            switch (members.FirstOrDefault())
            {
                case FieldInfo f:
                    return Return(L, f.GetValue(target));
                case PropertyInfo p:
                    return Return(L, p.GetValue(target));
                case EventInfo e:
                    PushCached(l, type.FullName + "@" + name, () => E =>
                    {
                        var s = State(E);
                        var handler = GetDelegate(s, 3, e.EventHandlerType);
                        var owner = GetUserObject(s, 1) is TypeRef ? null : GetUserObject(s, 1);
                        if (s.ToString(2, false) == "+") e.AddEventHandler(owner, handler);
                        else e.RemoveEventHandler(owner, handler);
                        return 0;
                    });
                    return 1;
                case MethodInfo _:
                    var methods = members.OfType<MethodBase>().ToArray();
                    var isStatic = target == null;
                    PushCached(l, type.FullName + (isStatic ? "." : ":") + name,
                        () => M => Invoke(M, methods, isStatic ? null : GetUserObject(State(M), 1), isStatic ? 1 : 2));
                    return 1;
                case Type nested:
                    return Return(L, TypeOf(nested));
                default:
                    l.PushNil();
                    return 1;
            }
        }

        int NewIndex(IntPtr L)
        {
            var l = State(L);
            var obj = GetUserObject(l, 1);
            var type = obj is TypeRef tr ? tr.type : obj.GetType();
            if (l.Type(2) == LuaType.Number && obj is IList list)
            {
                list[(int)l.ToInteger(2)] = ToObject(l, 3, type.GetElementType() ?? typeof(object));
                return 0;
            }
            var name = l.ToString(2, false);
            for (var t = obj is TypeRef ? null : type; t != null; t = t.BaseType)
                if (Wrap(t) is TypeWrap w && w.setters.TryGetValue(name, out var setter))
                {
                    l.Remove(2);
                    return setter(L);
                }
            var flags = BindingFlags.Public | (obj is TypeRef ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
            switch (type.GetMember(name, flags).FirstOrDefault())
            {
                case FieldInfo f:
                    f.SetValue(obj is TypeRef ? null : obj, ToObject(l, 3, f.FieldType));
                    return 0;
                case PropertyInfo p:
                    p.SetValue(obj is TypeRef ? null : obj, ToObject(l, 3, p.PropertyType));
                    return 0;
                default:
                    return Error(L, "no field or property " + name + " in " + type);
            }
        }

        int Call(IntPtr L)
        {
            var obj = GetUserObject(State(L), 1);
            if (obj is Delegate d) return Invoke(L, new MethodBase[] { d.GetType().GetMethod("Invoke") }, d, 2);
            if (!(obj is TypeRef tr)) return Error(L, "attempt to call " + obj);
            if (Wrap(tr.type)?.constructor is LuaCSFunction constructor) return constructor(L);
            var constructors = tr.type.GetConstructors();
            return constructors.Length == 0 && tr.type.IsValueType ? Return(L, Activator.CreateInstance(tr.type)) : Invoke(L, constructors, null, 2);
        }

        int FindType(IntPtr L)
        {
            var name = State(L).ToString(1, false);
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            return Return(L, type == null ? null : TypeOf(type));
        }

        TypeRef TypeOf(Type type)
        {
            if (!typeRefs.TryGetValue(type, out var tr)) typeRefs[type] = tr = new TypeRef { type = type };
            return tr;
        }

        /// <summary>The generated wrap of the type (XLua.CSObjectWrap.[name]Wrap), registered the first time the type is met.</summary>
        internal TypeWrap Wrap(Type type)
        {
            if (!wraps.TryGetValue(type, out var w))
            {
                wraps[type] = null;
                var name = "XLua.CSObjectWrap." + type.FullName?.Replace(".", "").Replace("+", "") + "Wrap";
                var wrapType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                wrapType?.GetMethod("__Register")?.Invoke(null, new object[] { current.Handle });
                w = wraps[type];
            }
            return w;
        }

        public void Push(IntPtr L, object o) => Push(State(L), o);

        public object FastGetCSObj(IntPtr L, int index) => GetUserObject(State(L), index);

        public object GetObject(IntPtr L, int index, Type type) => ToObject(State(L), index, type);

        public T GetDelegate<T>(IntPtr L, int index) where T : class => GetDelegate(State(L), index, typeof(T)) as T;

        public bool Assignable<T>(IntPtr L, int index) => Score(State(L), index, typeof(T)) >= 0;
    }

    class TypeRef
    {
        internal Type type;

        public override string ToString() => type.FullName;
    }

    public class TypeWrap
    {
        internal readonly Dictionary<string, LuaCSFunction> methods = new Dictionary<string, LuaCSFunction>();
        internal readonly Dictionary<string, LuaCSFunction> getters = new Dictionary<string, LuaCSFunction>();
        internal readonly Dictionary<string, LuaCSFunction> setters = new Dictionary<string, LuaCSFunction>();
        internal LuaCSFunction constructor;
    }

    public class ObjectTranslatorPool
    {
        readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();

        internal void Add(IntPtr L, ObjectTranslator translator) => translators[L] = translator;

        public ObjectTranslator Find(IntPtr L) =>
            translators.TryGetValue(Lua.FromIntPtr(L).MainThread.Handle, out var t) ? t : translators.Values.Last();
    }

    /// <summary>What a generated wrap registers: its methods, getters, setters and constructor.</summary>
    public static class Utils
    {
        public const int METHOD_IDX = 0, GETTER_IDX = 1, SETTER_IDX = 2;
        static TypeWrap registering;

        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int meta_count, int method_count, int getter_count,
            int setter_count, int type_id = -1) => translator.wraps[type] = registering = new TypeWrap();

        /// <summary>
        /// Every index other than METHOD_IDX and GETTER_IDX is filed under setters by name. Object
        /// metamethods and static members that a wrap registers with other indexes therefore land
        /// among the instance setters. xLua keeps metamethods, static methods and static accessors
        /// in separate tables.
        /// </summary>
        public static void RegisterFunc(IntPtr L, int idx, string name, LuaCSFunction func) =>
            (idx == METHOD_IDX ? registering.methods : idx == GETTER_IDX ? registering.getters : registering.setters)[name] = func;

        /// <summary>
        /// The body is empty, so the indexers and base type passed in are ignored, and Index walks
        /// BaseType itself instead. In xLua this call builds the object metatable from them.
        /// </summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, LuaCSFunction csIndexer, LuaCSFunction csNewIndexer,
            Type base_type, LuaCSFunction arrayIndexer, LuaCSFunction arrayNewIndexer) { }

        public static void BeginClassRegister(Type type, IntPtr L, LuaCSFunction creator, int class_field_count, int static_getter_count,
            int static_setter_count) => registering.constructor = creator;

        /// <summary>
        /// The body is empty here, and the class is reached only through FindType and the TypeRef
        /// metatable. In xLua this call completes the class table and its metatable.
        /// </summary>
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator) { }
    }

    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    /// <summary>The Lua API that generated wraps call. luaL_error does not raise: it returns the error marker.</summary>
    public static class Lua
    {
        public static int lua_gettop(IntPtr L) => ObjectTranslator.State(L).GetTop();

        public static string lua_tostring(IntPtr L, int index) => ObjectTranslator.State(L).ToString(index, false);

        public static void lua_pushboolean(IntPtr L, bool value) => ObjectTranslator.State(L).PushBoolean(value);

        public static void lua_pushstring(IntPtr L, string value) => ObjectTranslator.State(L).PushString(value);

        public static bool lua_isnil(IntPtr L, int index) => ObjectTranslator.State(L).IsNil(index);

        public static LuaTypes lua_type(IntPtr L, int index) => (LuaTypes)ObjectTranslator.State(L).Type(index);

        public static int luaL_error(IntPtr L, string message) => ObjectTranslatorPool.Instance.Find(L).Error(L, message);
    }
}
