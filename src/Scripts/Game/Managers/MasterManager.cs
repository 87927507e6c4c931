/*
 * Awake calls base.Awake first, so Instance is set before EventManager is added. Start builds the
 * master Lua object only inside preloadMasterLua's callback, after loading ends.
 */
using UnityEngine;

//程序入口：注册单例，挂上事件管理器，下载并运行主lua脚本
public class MasterManager : Singleton<MasterManager>
{
    public ILogger logger = Debug.unityLogger;
    public PlayerDataManager playerDataManager = new PlayerDataManager();
    public IHttpHelper httpHelper = new MyHttpHelper();

    protected override void Awake()
    {
        base.Awake();
        gameObject.AddComponent<EventManager>();
    }

    void Start()
    {
        AssetsLoadHelper.Instance.preloadMasterLua(() =>
        {
            var master = new GameObject("masterManager");
            // The object stays inactive until luaScript is set, so the component's Awake already
            // sees the script.
            master.SetActive(false);
            master.AddComponent<CustomLuaBehaviour>().luaScript = AssetsLoadHelper.Instance.getLuaByName("/masterManager.lua.txt");
            master.SetActive(true);
        });
    }
}
