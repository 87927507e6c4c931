using UnityEngine;

//弹窗预制体上挂的组件
public class BaseDialog : MonoBehaviour
{
}
