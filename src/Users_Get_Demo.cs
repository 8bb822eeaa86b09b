using UnityEngine;
using LitJson;

/// <summary>
/// Has no members, so attaching it changes nothing on a GameObject.
/// </summary>
public class Users_Get_Demo : MonoBehaviour
{

}
