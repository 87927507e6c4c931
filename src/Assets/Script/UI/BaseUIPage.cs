using UnityEngine;

//UI页面预制体上挂的组件
public class BaseUIPage : MonoBehaviour
{
}
