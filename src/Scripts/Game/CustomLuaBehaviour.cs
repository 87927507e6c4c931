/*
 * Runs a Lua script as a MonoBehaviour component. All instances share one static Lua environment,
 * and each instance gets its own table whose metatable falls back to the globals. InitEnv loads
 * the script, either from the inline field or through AssetsLoadHelper. It puts `self`, the
 * injected values and the log helpers into that table, runs the script and calls its `awake` right
 * away. It then caches the other lifecycle functions, which the Unity callbacks below forward to
 * when they exist. It also lets Lua start coroutines from Lua functions and call named functions
 * with arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using Sirenix.OdinInspector;
using XLua;

[LuaCallCSharp(GenFlag.No)]
[CSharpCallLua]
public class CustomLuaBehaviour : SerializedMonoBehaviour
{

    public bool lockInspector =false;

    /// <summary>
    /// Set only at the very end of InitEnv, so a failed or early-returning init can be retried by
    /// calling InitEnv again.
    /// </summary>
    protected bool selfInit = false;

    [SerializeField]
    public bool useAssets = false;

    [SerializeField]
    public string luaAssetsName;

    /// <summary>
    /// One Lua state is shared by every instance, so globals set by one script are visible to all
    /// of them.
    /// </summary>
    protected static LuaEnv luaEnv = new LuaEnv();
    /// <summary>
    /// Guards the one-time `require` of xlua.util. StartCoroutine depends on the `util` global that
    /// this creates.
    /// </summary>
    protected static bool envInit = false;

    /// <summary>
    /// Per-instance script table. Reads of missing names fall through to the globals, while
    /// assignments stay in this table.
    /// </summary>
    protected LuaTable selfEnv;

    protected System.Action luaStart;

    /// <summary>
    /// Shape of xlua.util's cs_generator: it takes a Lua function and returns an IEnumerator that
    /// Unity can run.
    /// </summary>
    [CSharpCallLua]
    public delegate System.Collections.IEnumerator CoroutineDelegate(LuaFunction luaFunction);
    
    [CSharpCallLua]
    protected System.Action<float> luaUpdate;
    protected System.Action luaLateUpdate;
    protected System.Action luaOnEnable;
    protected System.Action luaOnDisable;
    protected System.Action luaOnDestroy;


    /// <summary>
    /// Each key is used as a dotted path inside the script's table, and its value comes from the
    /// injection's GetValue when InitEnv runs.
    /// </summary>
    public Dictionary<string,CustomLuaInjection> injectionsDiction = new Dictionary<string, CustomLuaInjection>();

    public string luaScript;
    protected virtual void Awake()
    {
        InitEnv();
    }

    /// <summary>
    /// Order matters: the environment is built and filled before DoString, so the script's
    /// top-level code already sees `self` and the injections. `awake` runs during this call, and
    /// the other hooks are only looked up after the script has run.
    /// </summary>
    public virtual void InitEnv( )
    {
        if (selfInit)
        {
            return;
        }

        var selfScript = "";
        if (!useAssets)
        {
            selfScript = luaScript;
        }
        else
        {
            // If the asset load throws, init is silently abandoned and selfInit stays false.
            try
            {
                selfScript = AssetsLoadHelper.Instance.getLuaScript(luaAssetsName);
            }
            catch (Exception)
            {
               return;
            }
        }
        
        // This catches an unset inline script. AssetsLoadHelper.getLuaScript returns a Lua snippet
        // rather than null when a script is missing.
        if (selfScript==null)
        {
            print("lua脚本初始化失败");
            return;
        }
        if (!envInit)
        {
            envInit = true;
            luaEnv.DoString("util = require 'xlua.util'");
        }

        selfEnv = luaEnv.NewTable();
        var metaTable = luaEnv.NewTable();
        metaTable.Set("__index", luaEnv.Global);
        selfEnv.SetMetaTable(metaTable);
        // Disposing the C# handle is fine here because the Lua table still holds the metatable.
        metaTable.Dispose();

        selfEnv.Set("self", this);


        if (injectionsDiction != null)
        {
            foreach (var key in injectionsDiction.Keys)
            {
                // SetInPath creates nested tables for dotted keys. For example, "ui.button" ends
                // up as selfEnv.ui.button.
                selfEnv.SetInPath(key, injectionsDiction[key].GetValue());
            }
        }

        selfEnv.Set("Log", new Action<string>(Log));
        selfEnv.Set("Error", new Action<string>(Error));
        selfEnv.Set("Warning", new Action<string>(Warning));

        // The chunk name identifies this script in Lua error messages, and the same name tags log
        // output.
        luaEnv.DoString(selfScript, !useAssets?"CustomLuaBehavior":"CustomLuaBehavior_"+luaAssetsName, selfEnv);
        
        // `awake` is called here, inside InitEnv, rather than stored; every other hook is only
        // cached.
        Action luaAwake = selfEnv.Get<Action>("awake");
        if (luaAwake != null)
        {
            luaAwake();
        }

        // Any hook that the script does not define stays null, and the matching Unity callback
        // then does nothing.
        selfEnv.Get("start", out luaStart);

        selfEnv.Get("update", out luaUpdate);
        
        selfEnv.Get("lateUpdate", out luaLateUpdate);
        selfEnv.Get("onEnable", out luaOnEnable);
        selfEnv.Get("onDisable", out luaOnDisable);
        selfEnv.Get("onDestroy", out luaOnDestroy);

        selfInit = true;

    }

    protected virtual void Start()
    {
        if (luaStart != null)
        {
            luaStart();
        }
    }

    protected virtual void Update()
    {
        if (luaUpdate != null)
        {
            // The Lua `update` receives the frame's delta time as its only argument.
            luaUpdate(Time.deltaTime);
        }
    }

    protected virtual void LateUpdate()
    {
        if (luaLateUpdate != null)
        {
            luaLateUpdate();
        }
    }

    protected virtual void OnDestroy()
    {
        if (luaOnDestroy != null)
        {
            luaOnDestroy();
        }
    }

    /// <summary>
    /// 协程调用相关
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public YieldInstruction waitForEndOfFrame()
    {
        return new WaitForEndOfFrame();
    }

    [LuaCallCSharp(GenFlag.No)]
    public YieldInstruction waitForSeconds( float time)
    {
        return new WaitForSeconds(time);
    }

    /// <summary>
    /// This overloads MonoBehaviour.StartCoroutine. The Lua function is turned into an IEnumerator
    /// and passed to the IEnumerator overload, which fails if the util global has not been set up
    /// yet.
    /// </summary>
    [CSharpCallLua]
    public Coroutine StartCoroutine(LuaFunction luaFunction)
    {
        return StartCoroutine(luaEnv.Global.GetInPath<CoroutineDelegate>("util.cs_generator").Invoke(luaFunction));
    }

    protected virtual void OnEnable()
    {
        if (luaOnEnable != null)
        {
            luaOnEnable();
        }
    }

    protected virtual void OnDisable()
    {
        if (luaOnDisable != null)
        {
            luaOnDisable();
        }
    }

    [CSharpCallLua]
    public void CallLuaButtonActions(string method, params object[] data)
    {
        Action<object[]> action;
        // The function is looked up by name on every call. The whole params array reaches Lua as
        // one argument, and a missing function is ignored.
        selfEnv.Get(method, out action);
        print("call");
        if (action!=null)
        {
            action(data);
        }
    }

    public void Log(string message)
    {
        // Uses the same tag as the chunk name: the plain name for inline scripts, or the name plus
        // the asset name.
        MasterManager.Instance.logger.Log(!useAssets?"CustomLuaBehavior":"CustomLuaBehavior_"+luaAssetsName,message);
    }

    public void Error(string message)
    {
        MasterManager.Instance.logger.LogError(!useAssets?"CustomLuaBehavior":"CustomLuaBehavior_"+luaAssetsName,message);
    }

    public void Warning(string message)
    {
        MasterManager.Instance.logger.LogWarning(!useAssets?"CustomLuaBehavior":"CustomLuaBehavior_"+luaAssetsName,message);
    }
}
