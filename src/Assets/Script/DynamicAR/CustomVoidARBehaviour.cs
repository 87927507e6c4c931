/*
 * Image target controller that shows a prefab while its target is tracked. On find it fires
 * OnARFind through EventManager, creates the prefab as a child the first time, and shows it. On
 * loss it fires OnARLost and hides the child. Find, lost, load and unload are forwarded to a
 * LuaARBehaviour on that child if one is present.
 */
using UnityEngine;
using easyar;

public class CustomVoidARBehaviour : ImageTargetController
{
    public GameObject TargetPrefab { get; set; }
    /// <summary>
    /// Instance of TargetPrefab, created once and reused, so later finds only reactivate it.
    /// </summary>
    private GameObject tempObject;
    void Awake()
    {
        TargetFound += onFind;
        TargetLost += onLost;
        TargetLoad += OnLoaded;
        TargetUnload += OnUnLoaded;
    }

    /// <summary>
    /// A load or unload that happens before the first find has no instance yet, so it is not
    /// forwarded.
    /// </summary>
    private void OnLoaded(Target target, bool status)
    {
        if (tempObject && tempObject.GetComponent<LuaARBehaviour>())
        {
            tempObject.GetComponent<LuaARBehaviour>().OnLoaded(target, status);

        }
    }

    private void OnUnLoaded(Target target, bool status)
    {
        if (tempObject && tempObject.GetComponent<LuaARBehaviour>())
        {
            tempObject.GetComponent<LuaARBehaviour>().OnUnLoaded(target, status);
        }
    }

    private void onFind()
    {
        EventManager.FireEvent("OnARFind", new CustomEventArgs() { target = this.gameObject });
        if (!tempObject)
        {
            tempObject = GameObject.Instantiate(TargetPrefab);
            // worldPositionStays false keeps the prefab's own local position, rotation and scale
            // relative to the target.
            tempObject.transform.SetParent(transform, false);
        }
        tempObject.SetActive(true);
        if (tempObject.GetComponent<LuaARBehaviour>())
        {
            tempObject.GetComponent<LuaARBehaviour>().OnFind();
        }

    }
    private void onLost()
    {
        EventManager.FireEvent("OnARLost", new CustomEventArgs() { target = this.gameObject });
        if (tempObject)
        {
            tempObject.SetActive(false);
            if (tempObject.GetComponent<LuaARBehaviour>())
            {
                tempObject.GetComponent<LuaARBehaviour>().OnLost();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        TargetFound -= onFind;
        TargetLost -= onLost;
        TargetLoad -= OnLoaded;
        TargetUnload -= OnUnLoaded;

    }
}
