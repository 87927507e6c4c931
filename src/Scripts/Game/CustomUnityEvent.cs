/*
 * Parameterless UnityEvent subclass, marked Serializable, adding no members of its own.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using XLua;

[Serializable]
public class CustomUnityEvent : UnityEvent 
{

}
